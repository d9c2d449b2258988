/*
 * Keeps a shared list of frames loaded from image files, turns each frame's source into a
 * black-and-white bitmap and, if a charset is loaded, a character rendering, and writes the
 * converted frames to an AVI. Import runs from ImportPictures through AddImageFile, which either
 * calls AddFrame directly or sends multi-frame GIFs to GifExtractFrames. ConvertToChars and
 * ConvertToBW both go through BlackNWhite, which reads the shared brightness, contrast and
 * treshold fields and the binarization_method setting, then store the result in the frame's
 * Conversion. SaveAvi refuses to run until Converteds finds no frame without a Conversion.
 * Messages, previews and progress go out through static events, and each raise is skipped when
 * nothing is subscribed.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using AForge.Imaging.Filters;

using ImageManipulation;

namespace Blocdetector
{
	public static class ChrStudio
	{
		public static string ProjectName { get; set; }

		/// <summary>
		/// Every FrameNumber parameter is an index into this list, so removing a frame shifts the
		/// index of each later one.
		/// </summary>
		public static List<FrameSCII> frames = new List<FrameSCII>();
		
		/// <summary>
		/// Cutoff for threshold mode 0 and the ThresholdValue of dithering modes 2 and 3; ordered
		/// dithering (mode 1) does not read it.
		/// </summary>
		public static byte treshold = 128;
		
		/// <summary>
		/// Read again on every BlackNWhite call, so a change affects only conversions made
		/// afterwards; 0 and 1 are the starting values.
		/// </summary>
		public static double brightness = 0;
		public static double contrast = 1;

		/// <summary>
		/// One converter shared by all frames; ConvertToChars copies its Data straight after
		/// ConvertImage, so that Data belongs to the frame just converted.
		/// </summary>
		public static Blocs BConverter = new Blocs();

		/// <summary>
		/// Backing delegates for the custom event accessors below; each raise method checks for
		/// null because invoking a null delegate throws.
		/// </summary>
		static MyEventHandler Handler;
		static ShowFrameEventHandler FrameHandler;
		static NewMsgEventHandler MsgHandler;
		static SetProgressHandler SetProgressMaxHandler;
		static SetProgressValue SetProgressPosHandler;

		public static event MyEventHandler NewBitmap
		{
			add {Handler += value;}
			remove {Handler -= value;}
		}

		public static void ShowBitmap(Bitmap bmp) { if(Handler != null) Handler(bmp);}
		
		public static event ShowFrameEventHandler ShowFrame
		{
			add {FrameHandler += value;}
			remove {FrameHandler -= value;}
		}
		
		public static void ShowFrameNumber(int frameNumber) { if(FrameHandler != null) FrameHandler(frameNumber);}
		
		public static event NewMsgEventHandler NewMsg
		{
			add {MsgHandler += value;}
			remove {MsgHandler -= value;}
		}

		public static void Msg(string txt) { if(MsgHandler != null) MsgHandler(txt);}

		public static event SetProgressHandler SetProgressMax
		{
			add {SetProgressMaxHandler += value;}
			remove {SetProgressMaxHandler -= value;}
		}

		public static void SetProgressMaxValue(int max) { if(SetProgressMaxHandler != null) SetProgressMaxHandler(max);}

		public static event SetProgressValue SetProgressPos
		{
			add {SetProgressPosHandler += value;}
			remove {SetProgressPosHandler -= value;}
		}

		public static void SetProgressPosition(int position) { if(SetProgressPosHandler != null) SetProgressPosHandler(position);}

		public delegate void MyEventHandler(Bitmap bmp);
		public delegate void ShowFrameEventHandler(int frameNumber);
		public delegate void NewMsgEventHandler(string txt);
		public delegate void SetProgressHandler(int max);
		public delegate void SetProgressValue(int position);
		
		/// <summary>
		/// Builds one text block from the frame's source image; an index outside the list makes the
		/// List indexer throw. Non-indexed formats report a palette length of 0.
		/// </summary>
		public static void FrameInfo(int FrameNumber)
		{
			string info = "";
			FrameSCII F = frames[FrameNumber];

			info = "Frame #" + FrameNumber + "\n";
			info += "Name: " + F.Name + "\n";
			info += "Size: " + F.Source.Width + "x" + F.Source.Height + "px\n";
			info += "Format: " + F.Source.PixelFormat + "\n";
			info += "Palette: " + F.Source.Palette + "\n";
			info += "Palette Length: " + F.Source.Palette.Entries.Length + "\n";
			info += "RawFormat: " + F.Source.RawFormat + "\n";

			MessageBox.Show(info, "Frame info",MessageBoxButtons.OK,MessageBoxIcon.Information);
		}
		
		/// <summary>
		/// Shows the encoder count, then one message box per installed GDI+ encoder; with no
		/// encoders it stops after the count.
		/// </summary>
		public static void GetImageEncodersExample()
		{
		ImageCodecInfo[] codecs;
		codecs = ImageCodecInfo.GetImageEncoders();

		int numCodecs;
		numCodecs = codecs.GetLength(0);
		MessageBox.Show("numCodecs=" + numCodecs);
		string Msg;

		int i;
		if (numCodecs == 0)
		    return;

		for (i=0; i < numCodecs; i = i + 1)
		{
		        Msg = "Codec #" + i + "\n";
		    Msg = Msg + "Codec Name = " + codecs[i].CodecName + "\n";
		    Msg = Msg + "Class ID = " + codecs[i].Clsid.ToString() + "\n";
		    Msg = Msg + "DLL Name = " + codecs[i].DllName + "\n";
		    Msg = Msg + "Filename Ext. = " + codecs[i].FilenameExtension + "\n";
		    Msg = Msg + "Flags = " + codecs[i].Flags.ToString() + "\n";
		    Msg = Msg + "Format Descrip. = " + codecs[i].FormatDescription + "\n";
		    Msg = Msg + "Format ID = " + codecs[i].FormatID.ToString() + "\n";
		    Msg = Msg + "MimeType = " + codecs[i].MimeType + "\n";
		    Msg = Msg + "Version = " + codecs[i].Version.ToString() + "\n";
		    MessageBox.Show(Msg,"Codec[" + i + "]");
		}
		}
		
		/// <summary>
		/// Replaces Source with a new 24bpp copy at the requested size; any failure, including a
		/// bad index, is shown and reported as false.
		/// </summary>
		public static bool FrameResize(int FrameNumber, int Width, int Height, InterpolationMode interpol)
		{
			try {
				frames[FrameNumber].Source = resizeImage(frames[FrameNumber].Source, Width, Height, interpol);
			}
			catch(Exception ex) { MessageBox.Show(ex.Message, "FrameResize error");return false;}
			
			return true;
		}
		
		public static string FrameName(int FrameNumber)
		{
			return frames[FrameNumber].Name;
		}

		/// <summary>
		/// With Conversion set to null, Converteds reports this frame as unconverted, so SaveAvi
		/// will refuse until it is converted again.
		/// </summary>
		public static bool FreeConversion(int FrameNumber)
		{
			frames[FrameNumber].Data = null;
			frames[FrameNumber].Conversion = null;
			
			return true;
		}
		
		/// <summary>
		/// Cancelling the dialog returns false and adds nothing. The file names read before
		/// ShowDialog are only a starting value and are replaced on OK. DoEvents lets the status
		/// message repaint between files. AddImageFile's -1 for a skipped file is not checked.
		/// </summary>
		public static bool ImportPictures()
		{
			OpenFileDialog dlg = new OpenFileDialog();
			
			dlg.Title = "Select picture(s)";
			dlg.Filter ="Image Files|*.gif;*.png;*.jpg;*.jpeg;*.bmp|PNG Files(*.png)|*.png|JPEG Files(*.jpg;*.jpeg)|*.jpg;*.jpeg|GIF Files(*.gif)|*.gif|BMP Files(*.bmp)|*.bmp";
			dlg.FilterIndex=0;
			dlg.FileName = "";
			dlg.Multiselect=true;
			
			string[] fileNames = dlg.FileNames;
			if(dlg.ShowDialog() == DialogResult.OK)	{
				fileNames = dlg.FileNames;
			}
			else
				return false;
			
			Application.DoEvents();
			for(int i=0; i<fileNames.Length; i++)
			{
				string filename = fileNames[i];

				Msg("Adding "+ Path.GetFileName(filename) + " (" + (i+1) +"/"+fileNames.Length + ")");
				AddImageFile(filename);
				Application.DoEvents();
			}
			return true;
		}
		
		public static bool FramesInit()
		{
			frames.Clear();
			return true;
		}
	
		/// <summary>
		/// A bad index is only shown to the user; the method still returns true.
		/// </summary>
		public static bool FrameClear(int frameNumber)/*index*/
		{
			try {
				frames.RemoveAt(frameNumber);
			}
			catch(Exception ex) { MessageBox.Show(ex.Message);}
			
			return true;
		}

		public static void SetConversion(int frameNumber, Image image)
		{
			frames[frameNumber].Conversion = image;
		}

		/// <summary>
		/// Returns the very same instance when the size already matches, so a caller that disposes
		/// both input and result would dispose one bitmap twice.
		/// </summary>
		public static Bitmap ResizeBitmap(Bitmap b, int nWidth, int nHeight, InterpolationMode interpol)
		{
			if(b.Width == nWidth && b.Height == nHeight) return b;
			
			Bitmap result = new Bitmap(nWidth, nHeight);
			using (Graphics g = Graphics.FromImage(result))
			{
				g.InterpolationMode = interpol;
				g.DrawImage(b, 0, 0, nWidth, nHeight);
			}
			return result;
		}

		/// <summary>
		/// Always draws into a new 24bpp bitmap. SaveAvi uses it with nearest-neighbour sampling to
		/// scale each converted frame to the video size.
		/// </summary>
		private static Image resizeImage(Image imgToResize, int destWidth, int destHeight, InterpolationMode interpol)
		{
			Bitmap b = new Bitmap(destWidth, destHeight, PixelFormat.Format24bppRgb);
			Graphics g = Graphics.FromImage(b);
			g.InterpolationMode = interpol;

			g.DrawImage(imgToResize, 0, 0, destWidth, destHeight);
			g.Dispose();
			
			return b;
		}
		
		/// <summary>
		/// Works on a copy, so Source is left unchanged: brightness first, then contrast, then the
		/// binarization chosen by the setting. A setting outside 0–3 returns the adjusted colour
		/// copy unbinarized. The grayscale filter returns a new bitmap, so the copy held in color
		/// is disposed only when b now points to a different object.
		/// </summary>
		public static Bitmap BlackNWhite(Bitmap src)
		{
			if(src == null) return null;
			Bitmap b = new Bitmap(src);

			// create filter
			BrightnessCorrection filter = new BrightnessCorrection(brightness);
			// apply the filter
			filter.ApplyInPlace(b);
			
			ContrastCorrection filter2 = new ContrastCorrection( contrast );
			filter2.ApplyInPlace(b);

			AForge.Imaging.Filters.IFilter toGray = AForge.Imaging.Filters.Grayscale.CommonAlgorithms.RMY;
			Bitmap color = b;
			
			// create filter
			switch(Properties.Settings.Default.binarization_method)
			{
				case 0:
					b = BConverter.Treshold(b, treshold);

					break;
				case 1:
					// Grayscale
					b = toGray.Apply(b);
				    
					// Order dithering
					OrderedDithering filter4 = new OrderedDithering();
					// apply the filter
					filter4.ApplyInPlace(b);
					
					break;
				case 2:
					// Grayscale
					b = toGray.Apply(b);

					// AForge reads the first array as weights for pixels to the right on the
					// current row and each later array as a following row centred under the pixel.
					// The weights sum to 32, so the right-hand neighbour gets 5/32 of a pixel's
					// error.
					int[][] diffusionMatrix = new int[][]
					{
						new int[] { 5, 3 }, 
						new int[] { 2, 4, 5, 4, 2 },
						new int[] { 2, 3, 2 }
					};
					
					// ErrorDiffusionToAdjacentNeighbors
					var dithering = new AForge.Imaging.Filters.ErrorDiffusionToAdjacentNeighbors(diffusionMatrix);
					
					dithering.ThresholdValue = treshold; 

					dithering.ApplyInPlace(b);

					break;
				case 3:
					// Grayscale
					b = toGray.Apply(b);

					// FloydSteinbergDithering
					var dithering2 = new AForge.Imaging.Filters.FloydSteinbergDithering();

					dithering2.ThresholdValue = treshold;
					dithering2.ApplyInPlace(b);
				    break;
			}
			if(b != color) color.Dispose();
			
			return b;
		}
		
		/// <summary>
		/// Fails early without a charset. The intermediate black-and-white bitmap is disposed once
		/// ConvertImage has produced the character image, and only the character image and its Data
		/// are kept on the frame.
		/// </summary>
		public static bool ConvertToChars(int frameNumber)
		{
			if(!BConverter.CharsetLoaded())
			{
				MessageBox.Show("Load a charset first", "No charset loaded",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return false;
			}
			
			Bitmap dst;

			Msg("Convert frame" + frameNumber);
			dst = BlackNWhite((Bitmap)frames[frameNumber].Source);
			
			Bitmap cnv = BConverter.ConvertImage(dst);
			dst.Dispose();

			frames[frameNumber].Data = BConverter.Data;
			frames[frameNumber].Conversion = cnv;
			
			return true;
		}
		
		/// <summary>
		/// Stores the black-and-white bitmap itself as the conversion; Data is set to null because
		/// no character data exists for this path.
		/// </summary>
		public static bool ConvertToBW(int frameNumber)
		{
			Bitmap dst;

			Msg("Convert frame" + frameNumber);
			dst = BlackNWhite((Bitmap)frames[frameNumber].Source);
			
			frames[frameNumber].Data = null;
			frames[frameNumber].Conversion = dst;
			
			return true;
		}
		
		/// <summary>
		/// Returns -1 for a missing file, an extension outside the five accepted ones (compared
		/// lowercased, so ".PNG" passes), or a multi-frame GIF, whose frames are added one by one.
		/// Otherwise it returns AddFrame's new list count.
		/// </summary>
		public static int AddImageFile(string filename)
		{
			string filenameWOPath = Path.GetFileName(filename);
			string ext = Path.GetExtension(filename).ToLower();
			
			if(!File.Exists(filename))
			{
				return -1;
			}

			switch(ext)
			{
				case ".jpeg":
				case ".jpg":
				case ".bmp":
				case ".gif":
				case ".png":
					break;
				default:
					return -1;
			}
			
			Msg("AddImageFile(" + filenameWOPath + ")");

			// Is it a gif with at least 2 frames ?
			if(ext == ".gif" )
			{
				// The GIF is opened here only to count frames, and the handle is released before
				// GifExtractFrames opens the file again.
				using (Image myImage = Image.FromFile(filename))
				{
					FrameDimension dimension = new FrameDimension(myImage.FrameDimensionsList[0]);
					int frameCount = myImage.GetFrameCount(dimension);
					
					if(frameCount > 1)
					{
						GifExtractFrames(filename);
						return -1;
					}
				}
				
			}
			
			return AddFrame(filenameWOPath, Image.FromFile(filename));
		}
		
		/// <summary>
		/// For each frame: select it, quantize to 255 colours, preview it, then encode to GIF bytes
		/// and decode them, so the stored frame does not depend on myImage, which is disposed at
		/// the end. Names get a two-digit index, e.g. anim.gif gives anim00.gif, anim01.gif. If
		/// selection fails, the error is logged and whatever frame is active is still added.
		/// </summary>
		private static int GifExtractFrames(string filename)
		{
		using (Image myImage = Image.FromFile(filename))
		{
			OctreeQuantizer quan = null;

			FrameDimension dimension = new FrameDimension(myImage.FrameDimensionsList[0]);
			int frameCount = myImage.GetFrameCount(dimension);
				
			Msg(filename + " -> " + frameCount + " frames");
		    for (int i = 0; i < frameCount; i++)
		    {
		        try { myImage.SelectActiveFrame(dimension, i); }
				catch (Exception ex) { Msg(ex.Message + ", " + Path.GetFileName(filename) +" frame#" + i); }

					quan = new OctreeQuantizer(255, 8);
	
					Bitmap bitmap = quan.Quantize(myImage);

					try
					{
						string nfname = Path.GetFileNameWithoutExtension(filename);
							
						ShowBitmap(bitmap);
						
						byte[] array = imageToByteArray(bitmap, ImageFormat.Gif);
						
						Application.DoEvents();

						AddFrame(nfname + string.Format ("{0:D2}", i) + ".gif", byteArrayToImage(array));
					}
					finally { if (bitmap != null) bitmap.Dispose(); }
		    }
		}

		return -1;
		}
		
		/// <summary>
		/// The returned count is the one-based position, e.g. the first frame added to an empty
		/// list returns 1 at index 0.
		/// </summary>
		public static int AddFrame(string fileName, Image source)
		{
			frames.Add(new FrameSCII());
			
			frames[frames.Count-1].Name = fileName;
			
			frames[frames.Count-1].Source = source;
			
			Msg("Add frame"+fileName);
			
			return frames.Count;
		}

		/// <summary>
		/// Returns the index of the first frame without a Conversion, or -1 when every frame has
		/// one, which includes an empty list.
		/// </summary>
		public static int Converteds()
		{
			for(int fr=0; fr < frames.Count; fr++)
				if(frames[fr].Conversion == null) return fr;
				
			return -1;
		}

		/// <summary>
		/// Cancelling the size dialog keeps the first frame's source size, but cancelling the
		/// frame-rate dialog aborts. Frames are written in list order at 20 fps unless changed.
		/// Progress max is the frame count and the position is i+1 after each frame is written.
		/// </summary>
		public static bool SaveAvi()
		{
			if(frames.Count == 0)return false;
			if(Converteds() >= 0)
			{
				MessageBox.Show("All frames must be converteds first\n(Frame #" + Converteds() + " is not converted)" , "Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return false;
			}

			string filename = "";

			SaveFileDialog dlg = new SaveFileDialog();
		    
			dlg.FileName = "*.avi";
		    dlg.Filter = "Avi (*.avi) | *.avi";
		    
		    if (dlg.ShowDialog() == DialogResult.OK)
		    {
			    filename = dlg.FileName;
		    } else return false;
			
			int width = frames[0].Source.Width;
			int height = frames[0].Source.Height;
			
			FormResize formSize = new FormResize();
			formSize.Text = "Set video size";
			formSize.NewWidth = width;
			formSize.NewHeight = height;

			if (formSize.ShowDialog() == DialogResult.OK)
			{
			    width = formSize.NewWidth;
				height = formSize.NewHeight;
			}

			AForge.Video.VFW.AVIWriter writer = null;
			int i=0;
			int FrameRate = 20;
			
			FormFrameRate FPS = new FormFrameRate();
			FPS.FrameRate = FrameRate;
			if(FPS.ShowDialog() == DialogResult.OK)FrameRate = FPS.FrameRate;
			else return false;

			try
			{
				writer = new AForge.Video.VFW.AVIWriter();
				
				writer.FrameRate = FrameRate;
				
				writer.Open(filename, width, height);
				
				Bitmap bitmap;
				SetProgressMaxValue(frames.Count);
				for(i=0; i < frames.Count; i++)
				{
					bitmap = (Bitmap)resizeImage(frames[i].Conversion, width, height, InterpolationMode.NearestNeighbor);
					
					writer.AddFrame(bitmap);
					bitmap.Dispose();
					
					SetProgressPosition(i+1);
				}
				
				writer.Close();
			}
			catch (Exception ex)
			{
				// Closing sits in its own try so a second failure cannot replace the original
				// message; i shows which frame failed.
				try { if(writer != null) writer.Close(); } catch (Exception) {}
				MessageBox.Show(ex.Message, "SaveAvi() Error at frame #" + i + "/" + frames.Count, MessageBoxButtons.OK,MessageBoxIcon.Error);
				return false;
			}
			
			return true;
		}

		/// <summary>
		/// Encodes as PNG; a null image gives null, and encoding errors are shown with their stack
		/// trace and also give null.
		/// </summary>
		public static byte[] imageToByteArray(Image imageIn)
		{
			if(imageIn == null)return null;
		
			try
			{
				MemoryStream ms = new MemoryStream();
				
				imageIn.Save(ms, System.Drawing.Imaging.ImageFormat.Png);

				return  ms.ToArray();
			}
			catch (Exception ex)
			{
				string s = ex.Message + "\n";
				s += ex.Data + "\n";
				s += ex.Source + "\n";
				s += ex.StackTrace;

				MessageBox.Show(s, "imageToByteArray Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return null;
			}
		}
		
		/// <summary>
		/// Same as the PNG overload but with a caller-chosen format; GifExtractFrames uses it with
		/// Gif. The message also shows the image's RawFormat.
		/// </summary>
		public static byte[] imageToByteArray(Image imageIn, ImageFormat format)
		{
			if(imageIn == null)return null;
			
			try
			{
				MemoryStream ms = new MemoryStream();
				
				imageIn.Save(ms, format);

				return  ms.ToArray();
			}
			catch (Exception ex)
			{
				string s = ex.Message + "\n";
				s += ex.Data + "\n";
				s += ex.Source + "\n";
				s += ex.StackTrace + "\n";
				s += "RawFormat=" + imageIn.RawFormat + "\n";

				MessageBox.Show(s, "imageToByteArray Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return null;
			}
		}
		
		/// <summary>
		/// The MemoryStream is not disposed because GDI+ needs the source stream to stay open for
		/// the life of an Image created from it. A decoding error gives null, and AddFrame would
		/// then store a null source.
		/// </summary>
		public static Image byteArrayToImage(byte[] byteArrayIn)
		{
			try
			{
				MemoryStream ms = new MemoryStream(byteArrayIn);
				Image returnImage = Image.FromStream(ms);

				return returnImage;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, "byteArrayToImage()",MessageBoxButtons.OK,MessageBoxIcon.Error);
				return null;
			}
		}
		
		/// <summary>
		/// Cancelling gives false; otherwise the result of Files.SaveAsBin is returned.
		/// </summary>
		public static bool SaveProject()
		{
			SaveFileDialog dlg = new SaveFileDialog();
			dlg.FileName = "*.chrstudio";
			
			if(dlg.ShowDialog() == DialogResult.OK)
			{
				string filepath = dlg.FileName;

				Msg("Saving " + Path.GetFileName(filepath));
				Application.DoEvents();

				return Files.SaveAsBin(filepath);
			}
			
			return false;
		}
		
		/// <summary>
		/// Cancelling gives false; otherwise the result of Files.LoadBinary is returned.
		/// </summary>
		public static bool LoadProject()
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.FileName = "*.chrstudio";
			
			if(dlg.ShowDialog() == DialogResult.OK)
			{
				string filepath = dlg.FileName;

				Msg("Loading " + Path.GetFileName(filepath));
				Application.DoEvents();

				return Files.LoadBinary(filepath);
			}
			
			return false;
		}
	}
}
