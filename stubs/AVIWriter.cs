// Stand-in for AForge.NET's AForge.Video.VFW.AVIWriter, which calls Windows' avifil32.dll: own code,
// written from SaveAvi in src/ChrStudio.cs. It writes an uncompressed AVI: 24-bit DIB frames and an idx1 index.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace AForge.Video.VFW
{
	public class AVIWriter
	{
		BinaryWriter file;
		int width, height, frameSize, frames;

		public int FrameRate { get; set; }

		public AVIWriter()
		{
			FrameRate = 25;
		}

		public void Open(string fileName, int width, int height)
		{
			this.width = width;
			this.height = height;
			frameSize = (width * 3 + 3) / 4 * 4 * height;
			frames = 0;
			file = new BinaryWriter(File.Create(fileName));
			WriteHeaders();
		}

		public void AddFrame(Bitmap frameImage)
		{
			if(frameImage.Width != width || frameImage.Height != height)
				throw new ArgumentException("The frame is " + frameImage.Width + "x" + frameImage.Height + ", the video " + width + "x" + height);

			BitmapData data = frameImage.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
			Text("00db");
			file.Write(frameSize);
			byte[] row = new byte[frameSize / height];
			// A DIB is stored bottom row first.
			for(int y=height-1; y>=0; y--)
			{
				Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, width * 3);
				file.Write(row);
			}
			frameImage.UnlockBits(data);
			frames++;
		}

		// The file is released even when the index can't be written.
		public void Close()
		{
			try
			{
				Text("idx1");
				file.Write(frames * 16);
				for(int i=0; i<frames; i++)
				{
					Text("00db");
					Ints(0x10, 4 + i * (8 + frameSize), frameSize);
				}
				WriteHeaders();
			}
			finally { file.Close(); }
		}

		// Written at Open, then again at Close with the frame count.
		void WriteHeaders()
		{
			int movi = 4 + frames * (8 + frameSize);
			file.Seek(0, SeekOrigin.Begin);
			Text("RIFF");
			file.Write(220 + movi + frames * 16);
			Text("AVI LIST");
			file.Write(192);
			Text("hdrlavih");
			Ints(56, 1000000 / FrameRate, frameSize * FrameRate, 0, 0x10, frames, 0, 1, frameSize, width, height, 0, 0, 0, 0);
			Text("LIST");
			file.Write(116);
			Text("strlstrh");
			file.Write(56);
			Text("vidsDIB ");
			Ints(0, 0, 0, 1, FrameRate, 0, frames, frameSize, -1, 0, 0, width | height << 16);
			Text("strf");
			Ints(40, 40, width, height, 1 | 24 << 16, 0, frameSize, 0, 0, 0, 0);
			Text("LIST");
			file.Write(movi);
			Text("movi");
			file.Seek(0, SeekOrigin.End);
		}

		void Text(string fourcc) { file.Write(Encoding.ASCII.GetBytes(fourcc)); }

		void Ints(params int[] values) { foreach(int value in values) file.Write(value); }
	}
}
