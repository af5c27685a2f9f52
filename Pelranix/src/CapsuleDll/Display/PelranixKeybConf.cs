/*
 * Wraps the native PelranixKeybConf.dll in a singleton that is created on first use. Its
 * properties forward straight to the DLL's Get and Register exports. On the first GetInstance
 * call, moduleInitialize copies the key and colour configuration file paths from
 * Data.PelranixReadSetting into the DLL, then runs KeybdInit and stores the result in
 * goodKeybConf. The navigation and query exports are public static, so callers pass IntPtr handles
 * to them without going through the instance. Finalize returns KeybdFinish's result but leaves the
 * singleton in place.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Pelranix.CapsuleDll.Display
{
    /// <summary>
    /// Process-wide wrapper over PelranixKeybConf.dll. The key and colour properties are live reads and
    /// writes of native state, so nothing is cached on the managed side and every get calls into
    /// the DLL again.
    /// </summary>
    class PelranixKeybConf
    {
        /// <summary>
        /// Holds the result of KeybdInit and is written only by Initialize when the instance is
        /// first built. GoodKeybConf returns this stored value, while KeybConfInitFlag asks the DLL
        /// again on every read.
        /// </summary>
        private bool goodKeybConf;
        /// <summary>
        /// Set once by GetInstance and never cleared, not even by Finalize.
        /// </summary>
        private static PelranixKeybConf pelranixKeybConf = null;

        #region DLLのインポート

        #region Setter/Getter
        /// <summary>
        /// None of these imports sets CharSet, so string and StringBuilder arguments marshal as
        /// ANSI text. Bool results and arguments marshal as a four-byte Win32 BOOL.
        /// </summary>
        [DllImport("PelranixKeybConf.dll")]
        static extern bool KeybConfInitCheck();
        [DllImport("PelranixKeybConf.dll")]
        static extern uint GetKeyCfgFile(StringBuilder KeyCfgFilename);
        [DllImport("PelranixKeybConf.dll")]
        static extern bool SetKeyCfgFile(StringBuilder KeyCfgFilename);
        [DllImport("PelranixKeybConf.dll")]
        static extern uint GetColorCfgFile(StringBuilder ColorCfgFilename);
        [DllImport("PelranixKeybConf.dll")]
        static extern bool SetColorCfgFile(StringBuilder ColorCfgFilename);
        #endregion
        #region 関数ポインタ
        /// <summary>
        /// Each Get/Register pair reads or replaces one IntPtr value held by the DLL. The
        /// properties below forward to these pairs and discard whatever Register returns.
        /// </summary>
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr GetKeyboardKey();
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr RegisterKeyboardKey(IntPtr hkey);
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr GetYosokuKey();
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr RegisterYosokuKey(IntPtr hkey);
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr GetPYosokuKey();
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr RegisterPYosokuKey(IntPtr hkey);
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr GetUYosokuKey();
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr RegisterUYosokuKey(IntPtr hkey);
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr GetYomiKey();
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr RegisterYomiKey(IntPtr hkey);
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr GetUrlYomiKey();
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr RegisterUrlYomiKey(IntPtr hkey);
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr GetKanjiPalletKey();
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr RegisterKanjiPalletKey(IntPtr hkey);
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr GetAuthorityKey();
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr RegisterAuthorityKey(IntPtr hkey);
        /// <summary>
        /// Font height is the only value in this group that crosses as a uint instead of an IntPtr.
        /// </summary>
        [DllImport("PelranixKeybConf.dll")]
        static extern uint GetFontHightSize();
        [DllImport("PelranixKeybConf.dll")]
        static extern uint RegisterFontHightSize(uint fontsize);
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr GetHomeKey();
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr RegisterHomeKey(IntPtr hkey);
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr GetStartKey();
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr RegisterStartKey(IntPtr hkey);
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr GetFocusKey();
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr RegisterFocusKey(IntPtr hkey);
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr GetFirstKey();
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr GetLastKey();
        #endregion
        #region 色ポインタ
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr GetYosokuColor();
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr RegisterYosokuColor(IntPtr hcolor);
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr GetPYosokuColor();
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr RegisterPYosokuColor(IntPtr hcolor);
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr GetUYosokuColor();
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr RegisterUYosokuColor(IntPtr hcolor);
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr GetYosokuColor2();
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr RegisterYosokuColor2(IntPtr hcolor);
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr GetPYosokuColor2();
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr RegisterPYosokuColor2(IntPtr hcolor);
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr GetUYosokuColor2();
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr RegisterUYosokuColor2(IntPtr hcolor);
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr GetNextCandidateColor();
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr RegisterNextCandidateColor(IntPtr hcolor);
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr GetPreviousCandidateColor();
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr RegisterPreviousCandidateColor(IntPtr hcolor);
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr GetImeCandidateColor();
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr RegisterImeCandidateColor(IntPtr hcolor);
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr GetUserCandidateColor();
        [DllImport("PelranixKeybConf.dll")]
        static extern IntPtr RegisterUserCandidateColor(IntPtr hcolor);
        #endregion
        #region ロードアンロード
        /// <summary>
        /// KeybdInit is called only from Initialize, and KeybdFinish only from the public Finalize.
        /// </summary>
        [DllImport("PelranixKeybConf.dll")]
        static extern bool KeybdInit();
        [DllImport("PelranixKeybConf.dll")]
        static extern bool KeybdFinish();
        /// <summary>
        /// Both are public, so other code loads or reloads a configuration file by name directly.
        /// Neither is called inside this class, and both return an int.
        /// </summary>
        [DllImport("PelranixKeybConf.dll")]
        public static extern int LoadKeybdCfg(string FileName);
        [DllImport("PelranixKeybConf.dll")]
        public static extern int ReloadKeybdCfg(string FileName);
        #endregion
        #region 操作系DLL
        [DllImport("PelranixKeybConf.dll")]
        public static extern bool IsActivePetekey(IntPtr hkey);
        [DllImport("PelranixKeybConf.dll")]
        public static extern bool IsPetekey(IntPtr hkey);
        [DllImport("PelranixKeybConf.dll")]
        public static extern bool IsChildless(IntPtr hkey);
        [DllImport("PelranixKeybConf.dll")]
        public static extern bool IsTabKey(IntPtr hkey);
        [DllImport("PelranixKeybConf.dll")]
        public static extern bool IsKeyVisible(IntPtr hkey);
        [DllImport("PelranixKeybConf.dll")]
        public static extern bool IsKeyChanged(IntPtr hkey);
        /// <summary>
        /// These lookups take and return raw IntPtr values. The managed side does no IntPtr.Zero
        /// check on either the argument or the result.
        /// </summary>
        [DllImport("PelranixKeybConf.dll")]
        public static extern IntPtr GetOtherKey(IntPtr hkey);
        [DllImport("PelranixKeybConf.dll")]
        public static extern IntPtr GetOtherActiveKey(IntPtr hkey);
        [DllImport("PelranixKeybConf.dll")]
        public static extern IntPtr GetOtherPrevKey(IntPtr hkey);
        [DllImport("PelranixKeybConf.dll")]
        public static extern IntPtr GetOtherPrevActiveKey(IntPtr hkey);
        [DllImport("PelranixKeybConf.dll")]
        public static extern IntPtr GetParentKey(IntPtr hkey);
        [DllImport("PelranixKeybConf.dll")]
        public static extern IntPtr GetNextKey(IntPtr hkey, bool cycle);
        [DllImport("PelranixKeybConf.dll")]
        public static extern IntPtr GetNextActiveKey(IntPtr hkey, bool cycle);
        [DllImport("PelranixKeybConf.dll")]
        public static extern IntPtr GetNextVisibleKey(IntPtr hkey);
        [DllImport("PelranixKeybConf.dll")]
        public static extern IntPtr GetPrevKey(IntPtr hkey, bool cycle);
        [DllImport("PelranixKeybConf.dll")]
        public static extern IntPtr GetPrevActiveKey(IntPtr hkey, bool cycle);
        [DllImport("PelranixKeybConf.dll")]
        public static extern IntPtr GetTopKey(IntPtr hkey);
        [DllImport("PelranixKeybConf.dll")]
        public static extern IntPtr GetTopActiveKey(IntPtr hkey);
        [DllImport("PelranixKeybConf.dll")]
        public static extern IntPtr GetTopVisibleKey(IntPtr hkey);
        [DllImport("PelranixKeybConf.dll")]
        public static extern IntPtr GetKey(IntPtr hkey);
        /// <summary>
        /// FindKey looks a key up by string and GetKeyFromID by a numeric ID. Both return an IntPtr
        /// of the same kind the other lookups accept.
        /// </summary>
        [DllImport("PelranixKeybConf.dll")]
        public static extern IntPtr FindKey(string hkey);
        [DllImport("PelranixKeybConf.dll")]
        public static extern IntPtr GetKeyFromID(uint ID);

        [DllImport("PelranixKeybConf.dll")]
        public static extern bool DestroyChildKey(IntPtr hkey);
        [DllImport("PelranixKeybConf.dll")]
        public static extern bool KeybdWriteLog(string Type, string Msg, IntPtr hkey);
        /// <summary>
        /// RegisterColors takes one IntPtr and returns nothing, so the caller gets no result from
        /// it.
        /// </summary>
        [DllImport("PelranixKeybConf.dll")]
        public static extern void RegisterColors(IntPtr set);
        #endregion
        #endregion

        /// <summary>
        /// Private, so an instance can only come from GetInstance. That ensures moduleInitialize
        /// runs once for the stored instance.
        /// </summary>
        private PelranixKeybConf()
        {
        }

        public static PelranixKeybConf GetInstance()
        {
            // Only the first call enters this block. Later calls return the stored instance even
            // when KeybdInit failed; callers can tell that case apart only through GoodKeybConf.
            if (pelranixKeybConf == null)
            {
                pelranixKeybConf = new PelranixKeybConf();
                // Must follow the assignment above. moduleInitialize writes through the static
                // field rather than through this, so calling it earlier would hit a null
                // reference.
                pelranixKeybConf.moduleInitialize();
            }

            return pelranixKeybConf;
        }

        private void moduleInitialize()
        {
            // The paths come from the shared settings singleton, whose own GetInstance runs before
            // any native call in this method.
            Data.PelranixReadSetting pelranixRS = Data.PelranixReadSetting.GetInstance();

            // Both paths are written into the DLL before Initialize calls KeybdInit. Moving
            // Initialize above these two lines would run KeybdInit before SetKeyCfgFile and
            // SetColorCfgFile are called.
            pelranixKeybConf.KeyCfgFile = pelranixRS.KeyCfgFile;
            pelranixKeybConf.ColorCfgFile = pelranixRS.ColorCfgFile;

            pelranixKeybConf.Initialize();
        }

        public bool GoodKeybConf {
            get {
                return this.goodKeybConf;
            }
        }

        /// <summary>
        /// Unlike GoodKeybConf, this calls KeybConfInitCheck on every read rather than returning a
        /// stored value.
        /// </summary>
        public bool KeybConfInitFlag
        {
            get
            {
                return KeybConfInitCheck();
            }
        }

        #region Setter/Getter

        public String KeyCfgFile
        {
            get
            {
                // Two-pass read: the null-buffer call returns the length, and the extra slot
                // leaves room for the terminating NUL. For example, if the first call returns 20,
                // the buffer capacity is 21 and the second call fills it.
                StringBuilder KeyCfgFilename = new StringBuilder((int)GetKeyCfgFile(null) + 1);
                GetKeyCfgFile(KeyCfgFilename);
                return KeyCfgFilename.ToString();
            }
            set
            {
                // The bool returned by SetKeyCfgFile is not passed back, because a property setter
                // has no result.
                SetKeyCfgFile(new StringBuilder(value));
            }
        }

        public String ColorCfgFile
        {
            get
            {
                // Uses the same length-then-fill read as KeyCfgFile: the buffer is sized to the
                // returned count plus one.
                StringBuilder ColorCfgFilename = new StringBuilder((int)GetColorCfgFile(null) + 1);
                GetColorCfgFile(ColorCfgFilename);
                return ColorCfgFilename.ToString();
            }
            set
            {
                SetColorCfgFile(new StringBuilder(value));
            }
        }
        #endregion
        #region プロパティ
        /// <summary>
        /// Every property in this region is a pass-through. Each get is a fresh native call, and
        /// each set calls the matching Register export and discards its IntPtr result.
        /// </summary>
        public IntPtr KeyboardKey {
            get{
                return GetKeyboardKey();
            }
            set {
                RegisterKeyboardKey(value);
            }
        }
        public IntPtr YosokuKey {
            get {
                return GetYosokuKey();
            }
            set {
                RegisterYosokuKey(value);
            }
        }
        public IntPtr PYosokuKey
        {
            get
            {
                return GetPYosokuKey();
            }
            set
            {
                RegisterPYosokuKey(value);
            }
        }
        public IntPtr UYosokuKey
        {
            get
            {
                return GetUYosokuKey();
            }
            set
            {
                RegisterUYosokuKey(value);
            }
        }
        public IntPtr YomiKey
        {
            get
            {
                return GetYomiKey();
            }
            set
            {
                RegisterYomiKey(value);
            }
        }
        public IntPtr UrlYomiKey
        {
            get
            {
                return GetUrlYomiKey();
            }
            set
            {
                RegisterUrlYomiKey(value);
            }
        }
        public IntPtr KanjiPalletKey
        {
            get
            {
                return GetKanjiPalletKey();
            }
            set
            {
                RegisterKanjiPalletKey(value);
            }
        }
        public IntPtr AuthorityKey
        {
            get
            {
                return GetAuthorityKey();
            }
            set
            {
                RegisterAuthorityKey(value);
            }
        }

        /// <summary>
        /// Follows the same pass-through pattern with a uint, and the uint returned by
        /// RegisterFontHightSize is discarded.
        /// </summary>
        public uint FontHightSize
        {
            get
            {
                return GetFontHightSize();
            }
            set
            {
                RegisterFontHightSize(value);
            }
        }

        public IntPtr HomeKey
        {
            get
            {
                return GetHomeKey();
            }
            set
            {
                RegisterHomeKey(value);
            }
        }
        public IntPtr StartKey
        {
            get
            {
                return GetStartKey();
            }
            set
            {
                RegisterStartKey(value);
            }
        }
        public IntPtr FocusKey
        {
            get
            {
                return GetFocusKey();
            }
            set
            {
                RegisterFocusKey(value);
            }
        }
        /// <summary>
        /// Read-only, because the DLL exports only getters for the first and last entries, with no
        /// Register counterpart.
        /// </summary>
        public IntPtr FirstKey
        {
            get
            {
                return GetFirstKey();
            }
        }
        public IntPtr LastKey
        {
            get
            {
                return GetLastKey();
            }
        }

        /// <summary>
        /// The colour slots follow the same pattern as the keys: IntPtr values held by the DLL,
        /// read and written on every access with no managed copy.
        /// </summary>
        public IntPtr YosokuColor {
            get {
                return GetYosokuColor();
            }
            set {
                RegisterYosokuColor(value);
            }
        }
        public IntPtr PYosokuColor {
            get {
                return GetPYosokuColor();
            }
            set {
                RegisterPYosokuColor(value);
            }
        }
        public IntPtr UYosokuColor
        {
            get
            {
                return GetUYosokuColor();
            }
            set
            {
                RegisterUYosokuColor(value);
            }
        }
        public IntPtr YosokuColor2
        {
            get
            {
                return GetYosokuColor2();
            }
            set
            {
                RegisterYosokuColor2(value);
            }
        }
        public IntPtr PYosokuColor2
        {
            get
            {
                return GetPYosokuColor2();
            }
            set
            {
                RegisterPYosokuColor2(value);
            }
        }
        public IntPtr UYosokuColor2
        {
            get
            {
                return GetUYosokuColor2();
            }
            set
            {
                RegisterUYosokuColor2(value);
            }
        }
        public IntPtr NextCandidateColor
        {
            get
            {
                return GetNextCandidateColor();
            }
            set
            {
                RegisterNextCandidateColor(value);
            }
        }
        public IntPtr PreviousCandidateColor
        {
            get
            {
                return GetPreviousCandidateColor();
            }
            set
            {
                RegisterPreviousCandidateColor(value);
            }
        }
        public IntPtr ImeCandidateColor
        {
            get
            {
                return GetImeCandidateColor();
            }
            set
            {
                RegisterImeCandidateColor(value);
            }
        }
        public IntPtr UserCandidateColor
        {
            get
            {
                return GetUserCandidateColor();
            }
            set
            {
                RegisterUserCandidateColor(value);
            }
        }
        #endregion
        /// <summary>
        /// Records whether KeybdInit succeeded. It is called only from moduleInitialize, so it runs
        /// once for the stored instance.
        /// </summary>
        private void Initialize()
        {
            this.goodKeybConf = PelranixKeybConf.KeybdInit();
        }

        /// <summary>
        /// Returns KeybdFinish's result without clearing the singleton or goodKeybConf. A later
        /// GetInstance returns this same object and does not call KeybdInit again.
        /// </summary>
        public bool Finalize()
        {
            return PelranixKeybConf.KeybdFinish();
        }
    }
}
