using System;
using System.Drawing;
using System.IO;

namespace Blocdetector
{
	public class Blocs
	{
		byte[] charset;

		public byte[] Data;

		/// <summary>
		/// A charset file holds raw 8x8 characters, 8 bytes each, top row first, bit 7 the leftmost
		/// pixel. The first 256 characters are used.
		/// </summary>
		public bool LoadCharset(string filename)
		{
			if(!File.Exists(filename)) return false;
			byte[] bytes = File.ReadAllBytes(filename);
			if(bytes.Length == 0 || bytes.Length % 8 != 0) return false;

			charset = new byte[Math.Min(bytes.Length, 256 * 8)];
			Array.Copy(bytes, charset, charset.Length);
			return true;
		}

		public bool CharsetLoaded()
		{
			return charset != null;
		}

		public Bitmap Treshold(Bitmap src, byte treshold)
		{
			Bitmap b = new Bitmap(src.Width, src.Height);
			for(int y=0; y<src.Height; y++)
				for(int x=0; x<src.Width; x++)
				{
					Color c = src.GetPixel(x, y);
					b.SetPixel(x, y, 0.299 * c.R + 0.587 * c.G + 0.114 * c.B > treshold ? Color.White : Color.Black);
				}
			return b;
		}

		/// <summary>
		/// Cuts the image into 8x8 cells (a partial cell at the right or bottom edge is left out) and
		/// draws each with the character that differs from it in the fewest pixels.
		/// </summary>
		public Bitmap ConvertImage(Bitmap bw)
		{
			int columns = bw.Width / 8, rows = bw.Height / 8;
			Color color1 = Properties.Settings.Default.color1;
			Color color2 = Properties.Settings.Default.color2;
			Bitmap result = new Bitmap(columns * 8, rows * 8);
			Data = new byte[columns * rows];
			byte[] cell = new byte[8];

			for(int row=0; row<rows; row++)
				for(int column=0; column<columns; column++)
				{
					for(int y=0; y<8; y++)
					{
						cell[y] = 0;
						for(int x=0; x<8; x++)
							if(bw.GetPixel(column * 8 + x, row * 8 + y).GetBrightness() >= 0.5) cell[y] |= (byte)(0x80 >> x);
					}

					int best = 0, bestDiff = 65;
					for(int code=0; code<charset.Length / 8; code++)
					{
						int diff = 0;
						for(int y=0; y<8; y++)
							for(int bits=cell[y] ^ charset[code * 8 + y]; bits != 0; bits &= bits - 1) diff++;
						if(diff < bestDiff) { best = code; bestDiff = diff; }
					}
					Data[row * columns + column] = (byte)best;

					for(int y=0; y<8; y++)
						for(int x=0; x<8; x++)
							result.SetPixel(column * 8 + x, row * 8 + y, (charset[best * 8 + y] & (0x80 >> x)) != 0 ? color1 : color2);
				}
			return result;
		}
	}
}
