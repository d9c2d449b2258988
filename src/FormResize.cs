/*
 * A fixed-size dialog that asks for a width and height, each 1 to 4096 pixels. It sets no title,
 * so the caller sets Text, NewWidth and NewHeight, shows it modally and reads the sizes back after
 * OK.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Blocdetector
{
	public class FormResize : Form
	{
		NumericUpDown width = new NumericUpDown();
		NumericUpDown height = new NumericUpDown();

		public int NewWidth
		{
			get { return (int)width.Value; }
			// NumericUpDown throws ArgumentOutOfRangeException for a value outside 1 to 4096, so
			// the caller must give a size in range.
			set { width.Value = value; }
		}

		public int NewHeight
		{
			get { return (int)height.Value; }
			set { height.Value = value; }
		}

		public FormResize()
		{
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			ClientSize = new Size(230, 100);

			// Raising Minimum to 1 also raises the initial Value of 0 to 1.
			width.Minimum = height.Minimum = 1;
			width.Maximum = height.Maximum = 4096;
			width.SetBounds(80, 10, 80, 20);
			height.SetBounds(80, 40, 80, 20);

			Button ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(30, 70) };
			Button cancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(120, 70) };
			Controls.AddRange(new Control[] { new Label() { Text = "Width", Location = new Point(10, 12), AutoSize = true }, width,
				new Label() { Text = "Height", Location = new Point(10, 42), AutoSize = true }, height, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}
	}
}
