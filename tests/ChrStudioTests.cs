/*
 * xUnit tests that drive ChrStudio's static frame list and Properties.Settings directly, writing
 * their input pictures and charsets to the temp folder. Most tests start from FramesInit and a
 * two-character charset, then check import, binarization, character conversion, the project file
 * round trip and frame operations. xUnit runs the tests of one class one at a time, which matters
 * here because they all share that static state.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using Xunit;

namespace Blocdetector.Tests
{
	public class ChrStudioTests
	{
		static string Temp(string name) { return Path.Combine(Path.GetTempPath(), name); }

		// A picture with no pure black or white pixel: its left half dark, its right half light.
		static string Picture(string name, int width, int height)
		{
			using(Bitmap b = new Bitmap(width, height))
			{
				using(Graphics g = Graphics.FromImage(b))
				{
					g.Clear(Color.FromArgb(40, 40, 40));
					// The rectangle runs past the edge and is clipped. For 16x8 this makes x 0 to
					// 7 level 40 and x 8 to 15 level 220, one dark and one light cell.
					g.FillRectangle(new SolidBrush(Color.FromArgb(220, 220, 220)), width / 2, 0, width, height);
				}
				b.Save(Temp(name));
			}
			return Temp(name);
		}

		static void AddPictures(int count)
		{
			ChrStudio.FramesInit();
			// Each 16x8 picture holds exactly two 8x8 cells.
			for(int i=0; i<count; i++) ChrStudio.AddImageFile(Picture("pic" + i + ".png", 16, 8));
		}

		static void LoadCharset()
		{
			byte[] charset = new byte[16];
			// Code 0 is eight empty rows and code 1 eight full rows. The dark cell then matches
			// code 0 and the light cell code 1, each with 0 differing pixels.
			for(int i=8; i<16; i++) charset[i] = 0xFF;
			File.WriteAllBytes(Temp("chars.bin"), charset);
			Assert.True(ChrStudio.BConverter.LoadCharset(Temp("chars.bin")));
		}

		[Fact]
		public void ImportAddsPicturesAndSplitsAnimatedGifs()
		{
			ChrStudio.FramesInit();
			Assert.Equal(1, ChrStudio.AddImageFile(Picture("photo.png", 16, 8)));
			Assert.Equal("photo.png", ChrStudio.FrameName(0));

			File.WriteAllText(Temp("notes.txt"), "text");
			// Neither a non-image file nor a missing file adds a frame; both give -1.
			Assert.Equal(-1, ChrStudio.AddImageFile(Temp("notes.txt")));
			Assert.Equal(-1, ChrStudio.AddImageFile(Temp("missing.png")));
			Assert.Single(ChrStudio.frames);

			ChrStudio.FramesInit();
			// A relative path, so anim.gif must be in the test's working directory. Its three
			// frames get two-digit numbered names.
			ChrStudio.AddImageFile("anim.gif");
			Assert.Equal(new[] { "anim00.gif", "anim01.gif", "anim02.gif" }, ChrStudio.frames.ConvertAll(f => f.Name));
			Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), ((Bitmap)ChrStudio.frames[1].Source).GetPixel(3, 3).ToArgb());
		}

		[Fact]
		public void EveryBinarizationLeavesOnlyBlackAndWhite()
		{
			AddPictures(1);
			// 0 to 3 are the four entries of the settings dialog's binarization list.
			for(int method=0; method<4; method++)
			{
				Properties.Settings.Default.binarization_method = method;
				Bitmap b = ChrStudio.BlackNWhite((Bitmap)ChrStudio.frames[0].Source);
				for(int x=0; x<16; x++)
					for(int y=0; y<8; y++)
						Assert.Contains(b.GetPixel(x, y).ToArgb() & 0xFFFFFF, new[] { 0, 0xFFFFFF });
			}

			Properties.Settings.Default.binarization_method = 0;
			ChrStudio.treshold = 0;
			// With threshold 0 even the dark half at level 40 must turn white; with 255 the light
			// half at 220 must turn black.
			Assert.Equal(Color.White.ToArgb(), ChrStudio.BlackNWhite((Bitmap)ChrStudio.frames[0].Source).GetPixel(1, 1).ToArgb());
			ChrStudio.treshold = 255;
			Assert.Equal(Color.Black.ToArgb(), ChrStudio.BlackNWhite((Bitmap)ChrStudio.frames[0].Source).GetPixel(15, 1).ToArgb());
			// Restored because the threshold is static and later tests would inherit it.
			ChrStudio.treshold = 128;
		}

		[Fact]
		public void ConvertToCharsPicksTheClosestCharacter()
		{
			Assert.False(ChrStudio.BConverter.LoadCharset(Temp("missing.bin")));
			File.WriteAllBytes(Temp("seven.bin"), new byte[7]);
			// Seven bytes is not a multiple of 8, so the charset is rejected.
			Assert.False(ChrStudio.BConverter.LoadCharset(Temp("seven.bin")));

			LoadCharset();
			AddPictures(1);
			Properties.Settings.Default.binarization_method = 0;
			Assert.True(ChrStudio.ConvertToChars(0));
			Assert.Equal(new byte[] { 0, 1 }, ChrStudio.frames[0].Data);
			Bitmap conversion = (Bitmap)ChrStudio.frames[0].Conversion;
			// Pixel (3,3) lies in the left cell, drawn from the empty code 0 in the background
			// colour; (12,3) lies in the right cell, drawn from code 1 in the character colour.
			Assert.Equal(Properties.Settings.Default.color2.ToArgb(), conversion.GetPixel(3, 3).ToArgb());
			Assert.Equal(Properties.Settings.Default.color1.ToArgb(), conversion.GetPixel(12, 3).ToArgb());
		}

		[Fact]
		public void ProjectSavesAndLoadsBack()
		{
			LoadCharset();
			AddPictures(2);
			ChrStudio.ConvertToChars(0);
			// Frame 1 is resized but never converted, so its conversion and data are saved as
			// zero-length blocks and must come back null.
			ChrStudio.FrameResize(1, 24, 16, InterpolationMode.NearestNeighbor);
			Assert.True(Files.SaveAsBin(Temp("test.chrstudio")));
			// The project name is the file name without its extension.
			Assert.Equal("test", ChrStudio.ProjectName);

			ChrStudio.FramesInit();
			Assert.True(Files.LoadBinary(Temp("test.chrstudio")));
			Assert.Equal(new[] { "pic0.png", "pic1.png" }, ChrStudio.frames.ConvertAll(f => f.Name));
			Assert.Equal(new Size(24, 16), ChrStudio.frames[1].Source.Size);
			Assert.Equal(new byte[] { 0, 1 }, ChrStudio.frames[0].Data);
			Assert.Equal(Properties.Settings.Default.color1.ToArgb(), ((Bitmap)ChrStudio.frames[0].Conversion).GetPixel(12, 3).ToArgb());
			Assert.Null(ChrStudio.frames[1].Conversion);
			Assert.Null(ChrStudio.frames[1].Data);
		}

		[Fact]
		public void FramesResizeConvertAndClear()
		{
			LoadCharset();
			AddPictures(3);
			Assert.True(ChrStudio.FrameResize(0, 32, 24, InterpolationMode.HighQualityBicubic));
			Assert.Equal(new Size(32, 24), ChrStudio.frames[0].Source.Size);

			// These asserts pin down Converteds: 0 before any conversion, -1 once all three frames
			// are converted, and 1 after frame 1's conversion is freed.
			Assert.Equal(0, ChrStudio.Converteds());
			for(int i=0; i<3; i++) ChrStudio.ConvertToChars(i);
			Assert.Equal(-1, ChrStudio.Converteds());
			ChrStudio.FreeConversion(1);
			Assert.Equal(1, ChrStudio.Converteds());

			// FrameClear removes the frame entirely, so the later frames move down one index.
			ChrStudio.FrameClear(0);
			Assert.Equal(new[] { "pic1.png", "pic2.png" }, ChrStudio.frames.ConvertAll(f => f.Name));
		}
	}
}
