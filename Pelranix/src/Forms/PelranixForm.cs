using System;
using System.Drawing;
using System.Windows.Forms;

namespace Pelranix.Main
{
	/// <summary>
	///	キーボードから開くウィンドウの共通部分。
	///	スキャンを止めないようにモードレスで一つだけ表示する。
	/// </summary>
	internal class PelranixForm<T> : Form where T : PelranixForm<T>, new()
	{
		/// <summary>
		///	表示位置 (設定 DesktopPos) 0:画面中央 1:画面上端 2:画面下端
		/// </summary>
		public static int DesktopPos = 0;

		/// <summary>
		/// This field is static in a generic class, so each derived form type keeps its own single
		/// instance.
		/// </summary>
		private static T form = null;

		public static void Execute()
		{
			// A hidden or disposed form counts as absent and is rebuilt. A visible one is only
			// activated.
			if (!ExecuteStatus()) {
				form = new T();
				// Manual is needed, or the Location set next is ignored at Show.
				form.StartPosition = FormStartPosition.Manual;
				form.Location = Position(form.Size);
				form.Show();
			}
			form.Activate();
		}

		public static bool ExecuteStatus()
		{
			return form != null && !form.IsDisposed && form.Visible;
		}

		private static Point Position(Size size)
		{
			Rectangle area = Screen.PrimaryScreen.WorkingArea;
			// Centred in the primary screen's working area using the outer size. A 1920-wide area
			// at 0 and a 436-wide form give x = 742.
			int x = area.Left + (area.Width - size.Width) / 2;
			switch (DesktopPos) {
			case 1:
				return new Point(x, area.Top);
			case 2:
				return new Point(x, area.Bottom - size.Height);
			default:
				return new Point(x, area.Top + (area.Height - size.Height) / 2);
			}
		}

		protected PelranixForm(string title)
		{
			Text = title;
			Font = new Font(FontFamily.GenericSansSerif, 14);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			TopMost = true;
			ClientSize = new Size(420, 240);
		}

		protected Button AddButton(string text, int x, int y, EventHandler click)
		{
			Button button = new Button();
			button.Text = text;
			button.SetBounds(x, y, 190, 40);
			button.Click += click;
			Controls.Add(button);
			return button;
		}

		protected TextBox AddTextBox(string label, int y, string value)
		{
			Label caption = new Label();
			caption.Text = label;
			caption.SetBounds(10, y, 120, 30);
			Controls.Add(caption);
			TextBox box = new TextBox();
			box.Text = value;
			box.SetBounds(130, y, 280, 30);
			Controls.Add(box);
			return box;
		}
	}
}
