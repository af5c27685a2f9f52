using System;
using System.Windows.Forms;
using Pelranix.Function;

namespace Pelranix.Main
{
	/// <summary>
	///	スキャンスピードウィンドウ。スキャン間隔 (100ms 単位) を変える。
	/// </summary>
	internal class ScanSpeedForm : PelranixForm<ScanSpeedForm>
	{
		private NumericUpDown interval = new NumericUpDown();

		public ScanSpeedForm() : base("スキャンスピード")
		{
			PelranixGlobalVariable peteglobalvariable = PelranixGlobalVariable.GetInstance();
			Label caption = new Label();
			caption.Text = "スキャン間隔 (0.1秒)";
			caption.SetBounds(10, 40, 200, 30);
			Controls.Add(caption);
			interval.Minimum = 1;
			interval.Maximum = 100;
			// NumericUpDown.Value throws outside 1–100, so the stored interval is clamped. 0 shows
			// as 1, and saving never writes 0.
			interval.Value = Math.Max(1, Math.Min(100, peteglobalvariable.TimerInterval));
			interval.SetBounds(220, 40, 100, 30);
			Controls.Add(interval);
			AddButton("設定", 10, 190, delegate {
				peteglobalvariable.TimerInterval = (int)interval.Value;
				Close();
			});
			AddButton("閉じる", 220, 190, delegate { Close(); });
		}
	}
}
