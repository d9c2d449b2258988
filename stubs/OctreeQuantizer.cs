// Stand-in for the ImageManipulation octree quantizer (not served by any registry here): own code,
// written from its caller, GifExtractFrames in src/ChrStudio.cs.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace ImageManipulation
{
	public class OctreeQuantizer
	{
		class Node
		{
			public Node[] Children = new Node[8];
			public bool Leaf;
			public int Red, Green, Blue, Count, Index;
		}

		int maxColors, maxColorBits, leaves;
		Node root;
		List<Node>[] reducible;

		/// <summary>
		/// Neither argument is checked here, while the ImageManipulation quantizer throws
		/// ArgumentOutOfRangeException when maxColors is above 255 or maxColorBits is outside 1 to
		/// 8.
		/// </summary>
		public OctreeQuantizer(int maxColors, int maxColorBits)
		{
			this.maxColors = maxColors;
			this.maxColorBits = maxColorBits;
		}

		public Bitmap Quantize(Image source)
		{
			int width = source.Width, height = source.Height;
			Rectangle rect = new Rectangle(0, 0, width, height);
			int[] pixels = new int[width * height];
			using(Bitmap copy = new Bitmap(source))
			{
				BitmapData data = copy.LockBits(rect, ImageLockMode.ReadOnly, PixelFormat.Format32bppArgb);
				for(int y=0; y<height; y++) Marshal.Copy(data.Scan0 + y * data.Stride, pixels, y * width, width);
				copy.UnlockBits(data);
			}

			root = new Node();
			leaves = 0;
			reducible = new List<Node>[maxColorBits];
			for(int i=0; i<maxColorBits; i++) reducible[i] = new List<Node>();
			reducible[0].Add(root);
			foreach(int pixel in pixels) AddColor(pixel);
			while(leaves > maxColors) Reduce();

			Bitmap result = new Bitmap(width, height, PixelFormat.Format8bppIndexed);
			ColorPalette palette = result.Palette;
			int count = 0;
			MakePalette(root, palette, ref count);
			result.Palette = palette;

			BitmapData bits = result.LockBits(rect, ImageLockMode.WriteOnly, PixelFormat.Format8bppIndexed);
			byte[] row = new byte[width];
			for(int y=0; y<height; y++)
			{
				for(int x=0; x<width; x++) row[x] = (byte)FindLeaf(pixels[y * width + x]).Index;
				Marshal.Copy(row, 0, bits.Scan0 + y * bits.Stride, width);
			}
			result.UnlockBits(bits);
			return result;
		}

		// The child index at a level takes one bit of red, green and blue, the most significant first.
		static int ChildIndex(int color, int level)
		{
			int bit = 7 - level;
			return ((color >> (16 + bit)) & 1) << 2 | ((color >> (8 + bit)) & 1) << 1 | ((color >> bit) & 1);
		}

		void AddColor(int color)
		{
			Node node = root;
			for(int level=0; !node.Leaf; level++)
			{
				int index = ChildIndex(color, level);
				if(node.Children[index] == null)
				{
					Node child = new Node();
					if(level + 1 == maxColorBits) { child.Leaf = true; leaves++; }
					else reducible[level + 1].Add(child);
					node.Children[index] = child;
				}
				node = node.Children[index];
			}
			node.Red += (color >> 16) & 255;
			node.Green += (color >> 8) & 255;
			node.Blue += color & 255;
			node.Count++;
		}

		// Merges the children of the last node of the deepest level that still has one; they are all leaves.
		void Reduce()
		{
			int level = maxColorBits - 1;
			while(reducible[level].Count == 0) level--;
			Node node = reducible[level][reducible[level].Count - 1];
			reducible[level].RemoveAt(reducible[level].Count - 1);
			foreach(Node child in node.Children)
				if(child != null)
				{
					node.Red += child.Red;
					node.Green += child.Green;
					node.Blue += child.Blue;
					node.Count += child.Count;
					leaves--;
				}
			node.Children = new Node[8];
			node.Leaf = true;
			leaves++;
		}

		void MakePalette(Node node, ColorPalette palette, ref int count)
		{
			if(node.Leaf)
			{
				node.Index = count;
				palette.Entries[count++] = Color.FromArgb(node.Red / node.Count, node.Green / node.Count, node.Blue / node.Count);
			}
			else foreach(Node child in node.Children)
				if(child != null) MakePalette(child, palette, ref count);
		}

		Node FindLeaf(int color)
		{
			Node node = root;
			for(int level=0; !node.Leaf; level++) node = node.Children[ChildIndex(color, level)];
			return node;
		}
	}
}
