using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Pelranix.Function;

namespace Pelranix.Main
{
	/// <summary>
	///	タスク一覧ウィンドウ。選んだプログラムを前面に出す。
	/// </summary>
	internal class ProcessListForm : PelranixForm<ProcessListForm>
	{
		private ListBox list = new ListBox();
		private List<PelranixProcessData> processes;

		public ProcessListForm() : base("タスク一覧")
		{
			// The list is taken once here and is not refreshed while the form stays open.
			processes = new PelranixProcess().GetProcessList();
			foreach (PelranixProcessData data in processes) {
				list.Items.Add(data.title);
			}
			if (list.Items.Count > 0) {
				list.SelectedIndex = 0;
			}
			list.SetBounds(10, 10, 400, 170);
			list.DoubleClick += delegate { Change(); };
			list.KeyDown += delegate(object sender, KeyEventArgs e) { if (e.KeyCode == Keys.Enter) Change(); };
			Controls.Add(list);
			AddButton("切り替え", 10, 190, delegate { Change(); });
			AddButton("閉じる", 220, 190, delegate { Close(); });
		}

		private void Change()
		{
			if (list.SelectedIndex >= 0) {
				// Items were added in the same order as processes, so SelectedIndex indexes both.
				// The entry is read before Close.
				PelranixProcessData data = processes[list.SelectedIndex];
				Close();
				new PelranixProcess().TaskChange(data);
			}
		}
	}
}
