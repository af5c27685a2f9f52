/*
 * Wraps PelranixKeybDisp.dll in a singleton created on first use. Building it does one native
 * thing: it copies the window position from Data.PelranixReadSetting into the DLL. The private
 * exports back read-through properties, while the drawing, key-state, sizing and zone exports are
 * public static and take IntPtr handles directly. Window setup goes through the separate
 * KeybDispInit export, which receives two Main.CallBackWinProc delegates; the caller must keep
 * these referenced while the DLL can invoke them, because the marshaller does not keep them alive.
 */
using System;
using System.Runtime.InteropServices;

namespace Pelranix.CapsuleDll.Display
{
    /// <summary>
    /// Process-wide wrapper over PelranixKeybDisp.dll, the keyboard window's drawing, sizing and
    /// selection layer.
    /// </summary>
    class PelranixKeybDisp
    {
        /// <summary>
        /// Lazily created, with no locking, as in PelranixKeybConf.
        /// </summary>
        private static PelranixKeybDisp pelranixKeybDisp = null;

        #region DLLのインポート

        #region setter/getter
        /// <summary>
        /// KeybDispInitFlag calls this on every read. Nothing in this class caches the
        /// initialization state.
        /// </summary>
        [DllImport("PelranixKeybDisp.dll")]
        private static extern bool KeybDispInitCheck();
        [DllImport("PelranixKeybDisp.dll")]
        private static extern IntPtr GetPelranixHwnd();
        [DllImport("PelranixKeybDisp.dll")]
        private static extern IntPtr GetCurrentFont();
        /// <summary>
        /// The window position is an int held by the DLL, and PelranixWindPos reads and writes it
        /// live.
        /// </summary>
        [DllImport("PelranixKeybDisp.dll")]
        private static extern int GetPelranixWindPos();
        [DllImport("PelranixKeybDisp.dll")]
        private static extern void SetPelranixWindPos(int pos);
        #endregion
        /// <summary>
        /// Private, and reached only through the instance's Finalize.
        /// </summary>
        [DllImport("PelranixKeybDisp.dll")]
        private static extern bool KeybDispFinish();
        //マウスクリックによるキーの検索
        [DllImport("PelranixKeybDisp.dll")]
        public static extern IntPtr GetMouseKey();

        //ハンドルからペテ君ウィンドウを判定
        [DllImport("PelranixKeybDisp.dll")]
        public static extern IntPtr GetKeyFromWindow(IntPtr hwnd);

        //座標からキーを取得
        [DllImport("PelranixKeybDisp.dll")]
        public static extern IntPtr GetKeyFromPt(IntPtr hwnd, Data.POINT pt);

        //翻訳ツールキー
        [DllImport("PelranixKeybDisp.dll")]
        public static extern bool CreateTransKey(IntPtr hparent,IntPtr cd, IntPtr hcolor, bool zoneSelect);

        //共通部分を利用するボタンの作成
        //予測変換用ボタンの作成
        [DllImport("PelranixKeybDisp.dll")]
        public static extern bool CreatePredKey(IntPtr hparent, IntPtr cd, IntPtr hcolor, bool zoneSelect);
        //URL予測変換用ボタンの作成
        [DllImport("PelranixKeybDisp.dll")]
        public static extern bool CreateUrlPredKey(IntPtr hparent, IntPtr cd, IntPtr hcolor, bool zoneSelect);

        //キーボードウィンドウの初期化
        [DllImport("PelranixKeybDisp.dll")]
        public static extern bool KeybDispInit(IntPtr hThisInst, IntPtr hPrevInst, String lpszArgs, int nWinMode, Main.CallBackWinProc MainProc, Main.CallBackWinProc proc, String MainClassName, String MainWinName, int IDIcon);

        //URL読みの変更
        [DllImport("PelranixKeybDisp.dll")]
        public static extern bool ChangeUrlYomi(IntPtr hkey, String yomi);
        
        //ペテ君ウィンドウの判定
        [DllImport("PelranixKeybDisp.dll")]
        public static extern bool IsPelranixWindow(IntPtr hwnd);

        //キーボードウィンドウのコールバックジョブ
        [DllImport("PelranixKeybDisp.dll")]
        public static extern void KeybDispCallback(IntPtr hwndAccessBar, uint uNotifyMsg, int lParam);
        /// <summary>
        /// Display-side reload by file name. Like every string import here, it marshals as ANSI
        /// because no CharSet is given.
        /// </summary>
        [DllImport("PelranixKeybDisp.dll")]
        public static extern bool ReloadKeybd(String FileName);
        

        [DllImport("PelranixKeybDisp.dll")]
        public static extern bool ShowKey(IntPtr hkey);
        [DllImport("PelranixKeybDisp.dll")]
        public static extern bool HideKey(IntPtr hkey);
        [DllImport("PelranixKeybDisp.dll")]
        public static extern bool DrawKey(IntPtr hpetekey);
        [DllImport("PelranixKeybDisp.dll")]
        public static extern bool RedrawKeyChange(IntPtr hpetekey);
        [DllImport("PelranixKeybDisp.dll")]
        public static extern void SetPelranixMetrics(IntPtr hwnd);
        /// <summary>
        /// The select, focus, unselect and unfocus setters each take one IntPtr and return a bool
        /// that this class never sees.
        /// </summary>
        [DllImport("PelranixKeybDisp.dll")]
        public static extern bool KeybdSetStateSelect(IntPtr hpetekey);
        [DllImport("PelranixKeybDisp.dll")]
        public static extern bool KeybdSetStateFocus(IntPtr hpetekey);
        [DllImport("PelranixKeybDisp.dll")]
        public static extern bool KeybdSetStateUnselect(IntPtr hpetekey);
        [DllImport("PelranixKeybDisp.dll")]
        public static extern bool KeybdSetStateUnfocus(IntPtr hpetekey);
        [DllImport("PelranixKeybDisp.dll")]
        public static extern bool KeybdSelectedKey(IntPtr hpetekey);
        /// <summary>
        /// The size exports return void, so nothing reaches the caller about whether a resize or
        /// save took effect.
        /// </summary>
        [DllImport("PelranixKeybDisp.dll")]
        public static extern void KeybDispSizeChange(uint size, bool save);
        [DllImport("PelranixKeybDisp.dll")]
        public static extern void KeybDispSizeChangeAbs(uint size, bool save);
        [DllImport("PelranixKeybDisp.dll")]
        public static extern void KeybDispSizeChangeAbsX(uint size, bool save);
        [DllImport("PelranixKeybDisp.dll")]
        public static extern void KeybDispSizeChangeAbsY(uint size, bool save);
        [DllImport("PelranixKeybDisp.dll")]
        public static extern void KeybDispSizeChangeRcv();
        [DllImport("PelranixKeybDisp.dll")]
        public static extern void KeybDispSizeUp();
        [DllImport("PelranixKeybDisp.dll")]
        public static extern void KeybDispSizeDown();

        [DllImport("PelranixKeybDisp.dll")]
        public static extern void ZoneSelectInit(int Window_type);
        [DllImport("PelranixKeybDisp.dll")]
        public static extern void ZoneSelectMode(int select_key);
        [DllImport("PelranixKeybDisp.dll")]
        public static extern void ZoneSelectChange();
        #endregion

        private PelranixKeybDisp() {
        }

        /// <summary>
        /// The first call creates the instance and runs moduleInitialize; later calls return it
        /// unchanged.
        /// </summary>
        public static PelranixKeybDisp GetInstance()
        {
            if (pelranixKeybDisp == null)
            {
                pelranixKeybDisp = new PelranixKeybDisp();
                // Must come after the assignment, because moduleInitialize writes through the
                // static field rather than through this.
                pelranixKeybDisp.moduleInitialize();
            }

            return pelranixKeybDisp;
        }
        private void moduleInitialize()
        {
            Data.PelranixReadSetting pelranixRS = Data.PelranixReadSetting.GetInstance();
            // This is the only native write made during construction; KeybDispInit is not called
            // here.
            pelranixKeybDisp.PelranixWindPos = pelranixRS.PelranixWindPos;
            pelranixKeybDisp.Initialize();
        }

        public bool KeybDispInitFlag
        {
            get
            {
                return KeybDispInitCheck();
            }
        }

        public IntPtr PelranixHwnd
        {
            get
            {
                return GetPelranixHwnd();
            }
        }
        public IntPtr CurrentFont
        {
            get
            {
                return GetCurrentFont();
            }
        }
        public int PelranixWindPos
        {
            get
            {
                return GetPelranixWindPos();
            }
            set
            {
                SetPelranixWindPos(value);
            }
        }
        /// <summary>
        /// Empty, so building this wrapper does nothing in the DLL beyond setting the window
        /// position.
        /// </summary>
        private void Initialize()
        {

        }

        /// <summary>
        /// Returns KeybDispFinish's result and leaves the singleton in place, so a later
        /// GetInstance does not run moduleInitialize again.
        /// </summary>
        public bool Finalize()
        {
            return PelranixKeybDisp.KeybDispFinish();
        }

    }
}
