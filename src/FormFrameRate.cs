/*
 * A fixed-size dialog that asks for a frame rate of 1 to 100 frames per second. The caller sets
 * FrameRate, shows it modally and reads FrameRate back after OK; the buttons only set
 * DialogResult.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Blocdetector
{
	public class FormFrameRate : Form
	{
		NumericUpDown rate = new NumericUpDown();

		public int FrameRate
		{
			get { return (int)rate.Value; }
			// NumericUpDown throws ArgumentOutOfRangeException for a value outside 1 to 100.
			set { rate.Value = value; }
		}

		public FormFrameRate()
		{
			Text = "Set frame rate";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			ClientSize = new Size(230, 70);

			rate.Minimum = 1;
			rate.Maximum = 100;
			rate.SetBounds(120, 10, 80, 20);

			Button ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(30, 40) };
			Button cancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(120, 40) };
			Controls.AddRange(new Control[] { new Label() { Text = "Frames per second", Location = new Point(10, 12), AutoSize = true }, rate, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}
	}
}
