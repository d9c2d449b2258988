using System.Drawing;

namespace Blocdetector
{
	public class FrameSCII
	{
		public string Name;
		public Image Source;

		/// <summary>
		/// Null until the frame is converted.
		/// </summary>
		public Image Conversion;

		/// <summary>
		/// The character codes of the conversion, one a cell, row by row.
		/// </summary>
		public byte[] Data;
	}
}
