/*
 * The main window, built entirely in code: a menu, a row of brightness, contrast and threshold
 * fields, the frame list and two picture boxes showing a frame's source and conversion. Each menu
 * command goes through AddItem, which runs the job on ChrStudio's shared state and then rebuilds
 * the list and title with ShowFrames. ChrStudio's static events push status text, progress,
 * converted bitmaps and frame selection back into the controls. Window position and size come from
 * the settings and are saved on closing.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.IO;
using System.Windows.Forms;

namespace Blocdetector
{
	public class MainForm : Form
	{
		ListBox list = new ListBox();
		PictureBox source = new PictureBox();
		PictureBox conversion = new PictureBox();
		ToolStripStatusLabel status = new ToolStripStatusLabel();
		ToolStripProgressBar progress = new ToolStripProgressBar();

		public MainForm()
		{
			Properties.Settings settings = Properties.Settings.Default;
			// Mono writes a setting still at its default as an empty value, which reads back as
			// Color.Empty: setting the colours has them written.
			settings.color1 = settings.color1;
			settings.color2 = settings.color2;

			Text = "ChrStudio";
			StartPosition = FormStartPosition.Manual;
			Location = settings.Position;
			Size = settings.Size;
			// The return value is ignored, so a stored file that no longer loads leaves no charset
			// without any message.
			if(File.Exists(settings.charset)) ChrStudio.BConverter.LoadCharset(settings.charset);

			MenuStrip menu = new MenuStrip();
			ToolStripMenuItem file = new ToolStripMenuItem("File");
			AddItem(file, "New project", () => ChrStudio.FramesInit());
			AddItem(file, "Open project...", () => ChrStudio.LoadProject());
			AddItem(file, "Save project...", () => ChrStudio.SaveProject());
			AddItem(file, "Import pictures...", () =>
			{
				// The old count marks where new frames start, so only imported pictures are
				// resized, and only when autosize is on.
				int first = ChrStudio.frames.Count;
				if(ChrStudio.ImportPictures() && settings.autosize)
					for(int i=first; i<ChrStudio.frames.Count; i++)
						ChrStudio.FrameResize(i, settings.Picture_size.Width, settings.Picture_size.Height, InterpolationMode.HighQualityBicubic);
			});
			AddItem(file, "Load charset...", LoadCharset);
			AddItem(file, "Export AVI...", () => ChrStudio.SaveAvi());
			AddItem(file, "Settings...", () => new FormSettings().ShowDialog());
			AddItem(file, "Exit", Close);

			ToolStripMenuItem frame = new ToolStripMenuItem("Frame");
			AddFrameItem(frame, "Info", ChrStudio.FrameInfo);
			AddFrameItem(frame, "Resize...", i =>
			{
				FormResize dlg = new FormResize();
				dlg.Text = "Resize frame";
				dlg.NewWidth = settings.Picture_size.Width;
				dlg.NewHeight = settings.Picture_size.Height;
				// Picture_size is stored only when the resize succeeds, and it becomes the default
				// both for this dialog and for autosized imports.
				if(dlg.ShowDialog() == DialogResult.OK && ChrStudio.FrameResize(i, dlg.NewWidth, dlg.NewHeight, InterpolationMode.HighQualityBicubic))
					settings.Picture_size = new Size(dlg.NewWidth, dlg.NewHeight);
			});
			AddFrameItem(frame, "Convert to chars", i => ChrStudio.ConvertToChars(i));
			AddItem(frame, "Convert all to chars", () =>
			{
				for(int i=0; i<ChrStudio.frames.Count; i++)
				{
					ChrStudio.ShowFrameNumber(i);
					// Stops at the first frame whose conversion returns false, leaving the later
					// frames as they were.
					if(!ChrStudio.ConvertToChars(i)) break;
				}
			});
			AddFrameItem(frame, "Convert to black and white", i => ChrStudio.ConvertToBW(i));
			AddFrameItem(frame, "Clear conversion", i => ChrStudio.FreeConversion(i));
			AddFrameItem(frame, "Remove", i => ChrStudio.FrameClear(i));

			ToolStripMenuItem help = new ToolStripMenuItem("Help");
			AddItem(help, "Image encoders", ChrStudio.GetImageEncodersExample);
			menu.Items.AddRange(new ToolStripItem[] { file, frame, help });

			FlowLayoutPanel tools = new FlowLayoutPanel() { Dock = DockStyle.Top, Height = 30 };
			NumericUpDown brightness = AddNumber(tools, "Brightness", -255, 255, 0);
			// These fields are written only on ValueChanged, so the starting values shown here are
			// not pushed to ChrStudio until the user changes them.
			brightness.ValueChanged += delegate { ChrStudio.brightness = (double)brightness.Value; };
			NumericUpDown contrast = AddNumber(tools, "Contrast", 0, 10, 1);
			contrast.DecimalPlaces = 1;
			// With one decimal place and a 0.1 step, contrast runs from 0 to 10 in tenths.
			contrast.Increment = 0.1m;
			contrast.ValueChanged += delegate { ChrStudio.contrast = (double)contrast.Value; };
			NumericUpDown treshold = AddNumber(tools, "Threshold", 0, 255, 128);
			// The 0 to 255 range keeps the byte cast exact.
			treshold.ValueChanged += delegate { ChrStudio.treshold = (byte)treshold.Value; };

			TableLayoutPanel pictures = new TableLayoutPanel() { Dock = DockStyle.Fill, ColumnCount = 2 };
			pictures.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
			pictures.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
			pictures.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
			source.Dock = conversion.Dock = DockStyle.Fill;
			source.SizeMode = conversion.SizeMode = PictureBoxSizeMode.Zoom;
			pictures.Controls.Add(source);
			pictures.Controls.Add(conversion);

			list.Dock = DockStyle.Left;
			list.Width = 180;
			list.SelectedIndexChanged += delegate { ShowPictures(); };

			StatusStrip statusStrip = new StatusStrip();
			statusStrip.Items.AddRange(new ToolStripItem[] { status, progress });

			// The last control added is docked first.
			Controls.AddRange(new Control[] { pictures, list, tools, statusStrip, menu });
			MainMenuStrip = menu;

			// These handlers set controls directly, so ChrStudio must raise the events on the UI
			// thread.
			ChrStudio.NewMsg += txt => status.Text = txt;
			ChrStudio.SetProgressMax += max => progress.Maximum = max;
			ChrStudio.SetProgressPos += position => progress.Value = position;
			// The bitmap is copied, so the box does not share the object the converter may keep
			// changing.
			ChrStudio.NewBitmap += bmp => conversion.Image = new Bitmap(bmp);
			// Setting SelectedIndex fires SelectedIndexChanged, which runs ShowPictures and
			// replaces the conversion box with the frame's stored Conversion.
			ChrStudio.ShowFrame += frameNumber => list.SelectedIndex = frameNumber;

			FormClosing += delegate
			{
				settings.Size = Size;
				settings.Position = Location;
				settings.Save();
			};
		}

		static NumericUpDown AddNumber(FlowLayoutPanel panel, string text, int minimum, int maximum, int value)
		{
			// The object initializer sets the properties in written order, so Minimum and Maximum
			// are in place before Value. With the default range of 0 to 100, setting -255 or 128
			// first would throw.
			NumericUpDown number = new NumericUpDown() { Minimum = minimum, Maximum = maximum, Value = value, Width = 60 };
			panel.Controls.Add(new Label() { Text = text, AutoSize = true, Margin = new Padding(3, 6, 0, 0) });
			panel.Controls.Add(number);
			return number;
		}

		void AddItem(ToolStripMenuItem menu, string text, Action job)
		{
			// Every command rebuilds the list afterwards, so added, removed or renamed frames and
			// a new project name show up at once.
			menu.DropDownItems.Add(text, null, delegate { job(); ShowFrames(); });
		}

		// Frame items work on the chosen frame, and do nothing when none is chosen.
		void AddFrameItem(ToolStripMenuItem menu, string text, Action<int> job)
		{
			// The selection is read when the item is clicked, not when the menu is built.
			AddItem(menu, text, () => { if(list.SelectedIndex >= 0) job(list.SelectedIndex); });
		}

		void LoadCharset()
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Title = "Select a charset";
			if(dlg.ShowDialog() != DialogResult.OK) return;

			if(ChrStudio.BConverter.LoadCharset(dlg.FileName))
			{
				// The path is kept in memory only; it reaches disk at the next Save, when the main
				// window or the settings dialog closes.
				Properties.Settings.Default.charset = dlg.FileName;
				ChrStudio.Msg("Charset " + Path.GetFileName(dlg.FileName) + " loaded");
			}
			else MessageBox.Show(Path.GetFileName(dlg.FileName) + " is not a charset", "Load charset",MessageBoxButtons.OK,MessageBoxIcon.Error);
		}

		void ShowFrames()
		{
			int selected = list.SelectedIndex;
			list.Items.Clear();
			for(int i=0; i<ChrStudio.frames.Count; i++) list.Items.Add(ChrStudio.FrameName(i));
			// The selection is kept across Clear: if item 2 was chosen and two items remain,
			// Math.Min(2, 1) selects the last one. An empty list gives -1, which clears the
			// selection.
			list.SelectedIndex = Math.Min(selected, list.Items.Count - 1);
			ShowPictures();
			// ProjectName stays null until a project is saved or loaded.
			Text = ChrStudio.ProjectName == null ? "ChrStudio" : "ChrStudio - " + ChrStudio.ProjectName;
		}

		void ShowPictures()
		{
			int i = list.SelectedIndex;
			// The frame's own Image objects are shown, not copies; no selection empties both
			// boxes.
			source.Image = i < 0 ? null : ChrStudio.frames[i].Source;
			conversion.Image = i < 0 ? null : ChrStudio.frames[i].Conversion;
		}
	}
}
