using System;
using System.Windows.Forms;
using Pelranix.CapsuleDll.Predication;

namespace Pelranix.Main
{
	/// <summary>
	///	単語登録ウィンドウ。読みと単語を変換辞書に登録する。
	/// </summary>
	internal class TransRegisterForm : PelranixForm<TransRegisterForm>
	{
		public TransRegisterForm() : base("単語登録")
		{
			TextBox read = AddTextBox("読み", 30, PelranixWordPred.GetInstance().GetReadDllYomi());
			TextBox word = AddTextBox("単語", 90, "");
			AddButton("登録", 10, 190, delegate {
				// Both fields must be non-empty. Otherwise the click does nothing and the form
				// stays open.
				if (read.Text.Length > 0 && word.Text.Length > 0) {
					PelranixWordPred.TransRegisterWord(word.Text, read.Text);
					Close();
				}
			});
			AddButton("閉じる", 220, 190, delegate { Close(); });
		}
	}
}
