using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Pelranix.Luncher {
	/// <summary>
	/// XML形式で定義したコマンドを実行するクラス
	/// </summary>
    public class PelranixLuncher {
		/// <summary>
		/// Passed as uCmdShow to WinExec to show the window normally.
		/// </summary>
		const int SW_SHOWNORMAL = 1;
		uint ostype;
		string execcommand;

		//PInvoke : WinExec
		[DllImport("kernel32.dll")]
		static extern uint WinExec(string lpCmdLine, uint uCmdShow);

		/// <summary>
		/// OSのタイプを設定／取得するプロパティ
		/// </summary>
		public uint OsType {
			get { return ostype; }
			// Set by the constructor from the native helper; Run passes it to GetOsTypeString, so
			// a caller-set value replaces the detected version.
			set { ostype = value; }
		}
		/// <summary>
		/// XML定義による実行プログラムを設定／取得するプロパティ
		/// </summary>
		public string ExecCommand {
			get { return execcommand; }
			// Run reads this as a command name, optionally followed by a version name after a
			// space; the XML line it selects is what actually gets started.
			set { execcommand = value; }
		}
		/// <summary>
		/// 主にコンストラクタ
		/// </summary>
		public PelranixLuncher() {

			//プロパティの初期化（OsTypeプロパティはPInvokeで整数を受け取る関数の戻り値を利用する）
			ostype = PelranixLuncherTools.OsType;

		}
		/// <summary>
		/// 定義された設定の実行実装メソッド
		/// </summary>
		public void Run() {

			//OSタイプの文字列を取得
			string ostypestr = PelranixLuncherTools.GetOsTypeString(OsType);

			//テキストプロパティがNULLであったらOsType/実行XMLをチェックして実行を省略
			if (ostypestr != null && ExecCommand != null) {

				//空白で分割
				string[] items = ExecCommand.Split(' ');

				//空白で分割されるので始めから１が引数となる
				string args = null;

				//配列によって処理を分ける
				if (items.Length > 0) {

					//始めからチェックする
					bool execflg = true;

					//指定された引数を設定
					for (int i = 1; i < items.Length; i++) {
						
						// Split(' ') yields empty items for repeated spaces, so "cmd  xp" still
						// takes "xp" as the version name; only the first non-empty item after the
						// command is used and the rest is dropped.
						if(items[i] != null && items[i].Length != 0){
							args = items[i];
							execflg = false;
							break;
						}
					}

					//シングルトンインスタンスを取得
					LuncherXml xmlobj = LuncherXml.GetInstance();

					//コンストラクタでファイルが読めたらそのまま実行
					if (xmlobj.Status) {

						//データ定義で<default>の値を記憶
						string defexec_txt = null;

						//実行指定ファイルを取得
						if (execflg) {

							//OSが合っている実行指定ファイルを取得
							defexec_txt = xmlobj.GetCmdText(ostypestr, items[0]);

						}
						else {

							//引数で指定されたOSの実行指定ファイルを取得
							defexec_txt = xmlobj.GetCmdText(args, items[0]);

						}

						//実行指定条件が成立したらファイル名を取りだして実行
						if (defexec_txt != null) {

							//Process.Startで起動し、例外発生時はWinExecで起動する

							try {

								//特にオプションがなければ単一で起動
								Process.Start(defexec_txt);

							}
							catch {

								//WinExec関数を呼び出す
								WinExec(defexec_txt, SW_SHOWNORMAL);

							}
						}

					}//if (xmlobj.Status)

				}//if (0 < items.Length)

			}//if (ostypestr != null && ExecCommand != null)

		}//public void Run()

	}//public class PelranixLuncher
}
