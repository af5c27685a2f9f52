using System;
using System.Windows.Forms;
using Pelranix.CapsuleDll.Lowlevel;

namespace Pelranix.Main
{
	/// <summary>
	///	ライセンス情報ウィンドウ。状態を表示し、解除キーを受け付ける。
	/// </summary>
	internal class LicenseKeyForm : PelranixForm<LicenseKeyForm>
	{
		public LicenseKeyForm() : base("ライセンス情報")
		{
			Label state = new Label();
			// Results 3 and 2 get their own text. Any other result, 1 included, shows the trial
			// text.
			switch (PelranixTools.PelranixVerify()) {
			case 3:
				state.Text = "ライセンス登録済み";
				break;
			case 2:
				state.Text = "試用期間が過ぎています";
				break;
			default:
				state.Text = "試用期間中";
				break;
			}
			state.SetBounds(10, 30, 400, 30);
			Controls.Add(state);
			TextBox key = AddTextBox("解除キー", 90, "");
			AddButton("登録", 10, 190, delegate {
				// The key is written only if the check passes. 2305 must equal
				// WM_PELRANIX_DISP_PROPERTY_CHANGE, whose handler reruns PelranixVerify and
				// updates the trial lock.
				if (PelranixTools.PelranixPasswdCheck(key.Text) && PelranixTools.PelranixWriteIDFile(key.Text)) {
					PelranixTools.PelranixPostMessage(2305, IntPtr.Zero, IntPtr.Zero);		// WM_PELRANIX_DISP_PROPERTY_CHANGE
					Close();
				} else {
					MessageBox.Show("解除キーが正しくありません。", "Pelranix Warning");
				}
			});
			AddButton("閉じる", 220, 190, delegate { Close(); });
		}
	}
}
