// Stand-in for AForge.NET's AForge.Imaging.Filters (not served by any registry here): own code,
// written from the calls in src/ChrStudio.cs, with only the members that it calls.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace AForge.Imaging.Filters
{
	public interface IFilter
	{
		Bitmap Apply(Bitmap image);
	}

	static class Pixels
	{
		// Hands the bytes of the image, in the given format, to edit with the row stride, then writes them back.
		public static void Edit(Bitmap image, PixelFormat format, Action<byte[], int> edit)
		{
			BitmapData data = image.LockBits(new Rectangle(0, 0, image.Width, image.Height), ImageLockMode.ReadWrite, format);
			byte[] bytes = new byte[data.Stride * image.Height];
			Marshal.Copy(data.Scan0, bytes, 0, bytes.Length);
			edit(bytes, data.Stride);
			Marshal.Copy(bytes, 0, data.Scan0, bytes.Length);
			image.UnlockBits(data);
		}
	}

	public abstract class ChannelCorrection
	{
		protected abstract double Map(int value);

		/// <summary>
		/// Here any pixel format is edited through a 32-bit ARGB copy, with the alpha bytes left
		/// alone; AForge's in-place filters check the format instead and throw
		/// UnsupportedImageFormatException for one they do not support.
		/// </summary>
		public void ApplyInPlace(Bitmap image)
		{
			Pixels.Edit(image, PixelFormat.Format32bppArgb, (bytes, stride) =>
			{
				for(int i=0; i<bytes.Length; i++)
					if(i % 4 != 3) bytes[i] = (byte)Math.Max(0, Math.Min(255, Math.Round(Map(bytes[i]))));
			});
		}
	}

	public class BrightnessCorrection : ChannelCorrection
	{
		double adjust;
		public BrightnessCorrection(double adjustValue) { adjust = adjustValue; }
		protected override double Map(int value) { return value + adjust; }
	}

	public class ContrastCorrection : ChannelCorrection
	{
		double factor;
		public ContrastCorrection(double factor) { this.factor = factor; }
		protected override double Map(int value) { return 128 + (value - 128) * factor; }
	}

	public class Grayscale : IFilter
	{
		public static class CommonAlgorithms
		{
			public static readonly Grayscale RMY = new Grayscale(0.5, 0.419, 0.081);
		}

		double red, green, blue;

		public Grayscale(double cr, double cg, double cb) { red = cr; green = cg; blue = cb; }

		public Bitmap Apply(Bitmap image)
		{
			int width = image.Width, height = image.Height;
			Bitmap gray = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
			ColorPalette palette = gray.Palette;
			for(int i=0; i<256; i++) palette.Entries[i] = Color.FromArgb(i, i, i);
			gray.Palette = palette;
			Pixels.Edit(image, PixelFormat.Format32bppArgb, (src, srcStride) => Pixels.Edit(gray, PixelFormat.Format8bppIndexed, (dst, dstStride) =>
			{
				for(int y=0; y<height; y++)
					for(int x=0; x<width; x++)
					{
						int p = y * srcStride + x * 4;
						dst[y * dstStride + x] = (byte)(red * src[p + 2] + green * src[p + 1] + blue * src[p]);
					}
			}));
			return gray;
		}
	}

	public class OrderedDithering
	{
		static readonly int[,] matrix = { { 0, 8, 2, 10 }, { 12, 4, 14, 6 }, { 3, 11, 1, 9 }, { 15, 7, 13, 5 } };

		public void ApplyInPlace(Bitmap image)
		{
			Pixels.Edit(image, PixelFormat.Format8bppIndexed, (bytes, stride) =>
			{
				for(int y=0; y<image.Height; y++)
					for(int x=0; x<image.Width; x++)
						bytes[y * stride + x] = (byte)(bytes[y * stride + x] > matrix[y % 4, x % 4] * 16 + 8 ? 255 : 0);
			});
		}
	}

	public class ErrorDiffusionToAdjacentNeighbors
	{
		int[][] matrix;
		public int ThresholdValue = 128;

		public ErrorDiffusionToAdjacentNeighbors(int[][] coefficients) { matrix = coefficients; }

		public void ApplyInPlace(Bitmap image)
		{
			int width = image.Width, height = image.Height, sum = 0;
			foreach(int[] row in matrix) foreach(int weight in row) sum += weight;
			Pixels.Edit(image, PixelFormat.Format8bppIndexed, (bytes, stride) =>
			{
				double[] values = new double[width * height];
				for(int i=0; i<values.Length; i++) values[i] = bytes[i / width * stride + i % width];
				for(int y=0; y<height; y++)
					for(int x=0; x<width; x++)
					{
						double value = values[y * width + x];
						byte result = (byte)(value >= ThresholdValue ? 255 : 0);
						bytes[y * stride + x] = result;
						for(int r=0; r<matrix.Length; r++)
							for(int k=0; k<matrix[r].Length; k++)
							{
								int nx = r == 0 ? x + 1 + k : x - matrix[r].Length / 2 + k, ny = y + r;
								if(nx >= 0 && nx < width && ny < height) values[ny * width + nx] += (value - result) * matrix[r][k] / sum;
							}
					}
			});
		}
	}

	public class FloydSteinbergDithering : ErrorDiffusionToAdjacentNeighbors
	{
		public FloydSteinbergDithering() : base(new int[][] { new int[] { 7 }, new int[] { 3, 5, 1 } }) {}
	}
}
