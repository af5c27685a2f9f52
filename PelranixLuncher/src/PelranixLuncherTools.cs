using System;
using System.Runtime.InteropServices;

namespace Pelranix.Luncher {
    /// <summary>
    /// Peteパッケージのランチャー下回りインスタンスを定義するクラス
    /// ここで定義する具体的なインスタンスはPeteTools.dllが実装の要の役を担っている。
    /// </summary>
    internal class PelranixLuncherTools {
        //OSの定義
        public const uint WINTYPENOTYET = 0;
        /// <summary>
        /// The numbers have a gap between 4 and 10; they must match what PelranixGetOsType returns
        /// and what PelranixGetOsTypeString accepts.
        /// </summary>
        public const uint WIN98 = 1;
        public const uint WIN2000 = 2;
        public const uint WINXP = 3;
        public const uint WINUNSUP = 4;
        public const uint WINVISTA = 10;
        public const uint WINSEVEN = 11;

        //PInvoke : PelranixTools.dll
        [DllImport("PelranixTools.dll")]
        static extern uint PelranixGetOsType();
        /// <summary>
        /// The returned pointer is read as ANSI text and never freed here. A zero pointer becomes
        /// null, which makes Run skip execution.
        /// </summary>
        [DllImport("PelranixTools.dll")]
        static extern System.IntPtr PelranixGetOsTypeString(uint OsType);
        /// <summary>
        /// The native bool is marshalled as a 4-byte Win32 BOOL by default.
        /// </summary>
        [DllImport("PelranixTools.dll")]
        static extern bool PelranixCheckOsTypeString(string OsName);

        /// <summary>
        /// OS種別を取得するプロパティ
        /// </summary>
        public static uint OsType { get { return PelranixGetOsType(); } }
        /// <summary>
        /// 初期化
        /// </summary>
        public void Initialize() {
        }
        /// <summary>
        /// 終了処理
        /// </summary>
        public Boolean Finalize() {
            // Always returns true; nothing is released here.
            return true;
        }
        /// <summary>
        /// PInvoke関数PeteGetOsTypeStringをラップした文字列を取得する
        /// </summary>
        /// <returns>OS種別の文字列</returns>
        public static string GetOsTypeString(uint OsType) {
            // Reads the ANSI string only up to its first null character; an unknown OsType giving
            // a zero pointer returns null.
            return Marshal.PtrToStringAnsi(PelranixGetOsTypeString(OsType));
        }
        /// <summary>
        /// PInvoke関数PeteCheckOsTypeStringをラップしてOS種別の文字列をチェックする
        /// </summary>
        /// <returns>チェック結果</returns>
        public static bool CheckOsTypeString(string OsName) {
            return PelranixCheckOsTypeString(OsName);
        }
    }
}
