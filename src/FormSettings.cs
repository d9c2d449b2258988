/*
 * A dialog for the binarization method, the character and background colours and the autosize
 * option, read from and written to Properties.Settings.Default. The controls start from the stored
 * values. OK copies them back and saves, while Cancel leaves the settings untouched. Either way,
 * closing stores the dialog position and saves again.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Blocdetector
{
	public class FormSettings : Form
	{
		ComboBox method = new ComboBox();
		Button color1 = new Button();
		Button color2 = new Button();
		CheckBox autosize = new CheckBox();

		public FormSettings()
		{
			Properties.Settings settings = Properties.Settings.Default;

			Text = "Settings";
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			StartPosition = FormStartPosition.Manual;
			// Manual start position is needed, or the stored Location would be ignored when the
			// dialog is shown.
			Location = settings.SettingsPosition;
			ClientSize = new Size(320, 170);

			method.DropDownStyle = ComboBoxStyle.DropDownList;
			// The item order matters because SelectedIndex itself is stored as
			// binarization_method, 0 to 3; a stored value outside that range makes the next line
			// throw.
			method.Items.AddRange(new object[] { "Threshold", "Ordered dithering", "Error diffusion", "Floyd-Steinberg" });
			method.SelectedIndex = settings.binarization_method;
			method.SetBounds(130, 10, 180, 20);
			color1.BackColor = settings.color1;
			color1.SetBounds(130, 40, 60, 23);
			color1.Click += PickColor;
			color2.BackColor = settings.color2;
			color2.SetBounds(130, 70, 60, 23);
			color2.Click += PickColor;
			autosize.Text = "Resize imported pictures to the picture size";
			autosize.Checked = settings.autosize;
			autosize.SetBounds(10, 100, 300, 20);

			Button ok = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(130, 135) };
			Button cancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(220, 135) };
			// This runs before the dialog closes through its DialogResult, so the settings are
			// saved by the time ShowDialog returns.
			ok.Click += delegate
			{
				settings.binarization_method = method.SelectedIndex;
				settings.color1 = color1.BackColor;
				settings.color2 = color2.BackColor;
				settings.autosize = autosize.Checked;
				settings.Save();
			};
			// Runs for OK, Cancel and the close box alike. Save writes every setting held in
			// memory, including ones other code changed without saving, such as the charset path.
			FormClosed += delegate
			{
				settings.SettingsPosition = Location;
				settings.Save();
			};

			Controls.AddRange(new Control[] { new Label() { Text = "Binarization", Location = new Point(10, 12) }, method,
				new Label() { Text = "Character colour", Location = new Point(10, 44), AutoSize = true }, color1,
				new Label() { Text = "Background colour", Location = new Point(10, 74), AutoSize = true }, color2, autosize, ok, cancel });
			AcceptButton = ok;
			CancelButton = cancel;
		}

		/// <summary>
		/// Shared by both colour buttons; the chosen colour lives only in the button's BackColor
		/// until OK copies it.
		/// </summary>
		void PickColor(object sender, EventArgs e)
		{
			Button button = (Button)sender;
			ColorDialog dlg = new ColorDialog();
			dlg.Color = button.BackColor;
			if(dlg.ShowDialog() == DialogResult.OK) button.BackColor = dlg.Color;
		}
	}
}
