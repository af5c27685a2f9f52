/*
 * Wraps the native hardware-keyboard library behind a single lazily created object whose
 * properties forward straight to the library's getter and setter exports, so nothing is cached on
 * the managed side and each read reflects the library's current state. The first GetInstance call
 * builds the object and pushes the stored settings from PelranixReadSetting into the library
 * through those properties; later calls reuse it. Keyboard input itself starts only when a caller
 * passes a window handle to Initialize(hwnd), and Finalize ends it. The kanji palette and
 * direct-key exports are public statics, callable without the instance.
 */
using System;
using System.Runtime.InteropServices;
using Pelranix.Data;

namespace Pelranix.CapsuleDll.Display
{
    // PelranixHardKeyb.dllの管理をする
    class PelranixHardKeyb
    {

        // PelranixHardKeybのkeyboardDオプションの種類(引数に入れる定数の値)
        // (このpeteHardKeyb.dllのみここに定数記述、ハード関数でよく使われるので。)
        public const int PETEHARDKEYB_KEYDOWN = 1;	
        public const int PETEHARDKEYB_KEYUP = 2;
        
        //漢字パレット（拡張機能）の種類(引数に入れる定数の値)(それ以外はProgConst参照)
        public const int PELRANIX_KANJIPALLET_MODE=1;
        public const int PELRANIX_KANJIPALLET_SUBMODE=2;
        public const int PELRANIX_KANJIPALLET_DAISHO_MODE=3;
        public const int PELRANIX_KANJIPALLET_EIJI_MODE=4;
        public const int PELRANIX_KANJIPALLET_KIGOU_MODE=5;

        /// <summary>
        /// Holds the single instance; it stays null until the first GetInstance call and is never
        /// cleared in this class, so the settings push in moduleInitialize happens only once.
        /// </summary>
        private static PelranixHardKeyb pelranixHardKeyb;

        #region PelranixHardKeyb.dllのimport

        //  関数名：       HardKeybInitCheck
        //
        //  機能：         ハードウェアキーボードの初期化状態を返す
        //
        //  注意：         このＤＬＬがロードされている間トライリード状態に持っていく

        [DllImport("PelranixHardKeyb.dll", EntryPoint = "HardKeybInitCheck")]
        private static extern bool HardKeybInitCheck();

        // 関数名：       GetIntKeyword
        //
        // 機能：         ハードウェアキーボードの連想スピードを読み出す
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "GetIntKeyword")]
        private static extern int GetIntKeyword();
	
        // 関数名：       SetIntKeyword
        //
        // 機能：         ハードウェアキーボードの連想スピードを設定する
        //  注意：         （２０００ｍｓ引く設定値ミリ秒たつと強制的に連想スキップする）
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "SetIntKeyword")]
        private static extern bool SetIntKeyword(int IntKeyword);
        
        //   GetHardKeyFlag  true:ハードキーボード実仕様中
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "GetHardKeyFlag")]
        private static extern bool GetHardKeyFlag();
        
        //   GetMultiSwitch
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "GetMultiSwitch")]
        private static extern bool GetMultiSwitch();
        
        //   GetHardKeyboardOpt  キーボードオプション状態
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "GetHardKeyboardOpt")]
        private static extern bool GetHardKeyboardOpt();
        //   SetHardKeyboardOpt	キーボードオプション状態設定
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "SetHardKeyboardOpt")]
        private static extern bool SetHardKeyboardOpt(bool opt);
        
        //  ベープ発音モード取得
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "GetBeepMode")]
        private static extern bool GetBeepMode();
        //  ベープ発音モード設定
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "SetBeepMode")]
        private static extern bool SetBeepMode(bool mode);
        
        //  ハードキー使用制御設定初期化（シフトオールキー押下状態、ソフトキーオフ状態）
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "GetHK_Active_Mode")]
        private static extern int GetHK_Active_Mode();
        /// <summary>
        /// Like the other setter imports below, its bool result is not passed on, because the
        /// matching property setter returns nothing.
        /// </summary>
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "SetHK_Active_Mode")]
        private static extern bool SetHK_Active_Mode(int mode);
        
        //  HK_Eiji_Mode	ハードキー使用状態英字入力モード
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "GetHK_Eiji_Mode")]
        private static extern int GetHK_Eiji_Mode();
        /// <summary>
        /// Being private, it is reached only through the HK_Eiji_Mode property, which ignores its
        /// result.
        /// </summary>
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "SetHK_Eiji_Mode")]
        private static extern bool SetHK_Eiji_Mode(int mode);
        
        //  PelranixPressKey	後置シフトキー設定
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "GetPelranixPressKey")]
        private static extern int GetPelranixPressKey();
        /// <summary>
        /// Private, so the post-shift key can only be changed from outside through the
        /// PelranixPressKey property, which moduleInitialize also uses to load the saved value.
        /// </summary>
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "SetPelranixPressKey")]
        private static extern bool SetPelranixPressKey(int key);
        
        //  PelranixPressKey2	カナ拡張キー０設定
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "GetPelranixPressKey2")]
        private static extern int GetPelranixPressKey2();
        /// <summary>
        /// The press-key setters take plain int key codes with no range check on the managed side;
        /// whatever value the settings hold is passed through unchanged.
        /// </summary>
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "SetPelranixPressKey2")]
        private static extern bool SetPelranixPressKey2(int key);
        
        //  PelranixPressKey3	ローマ字拡張キー０設定
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "GetPelranixPressKey3")]
        private static extern int GetPelranixPressKey3();
        /// <summary>
        /// Reached through PelranixPressKey3, which moduleInitialize assigns from the setting of
        /// the same name.
        /// </summary>
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "SetPelranixPressKey3")]
        private static extern bool SetPelranixPressKey3(int key);
        
        //  PelranixPressKey4	連想拡張キー０設定
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "GetPelranixPressKey4")]
        private static extern int GetPelranixPressKey4();
        /// <summary>
        /// Reached through PelranixPressKey4; its int argument is forwarded as given.
        /// </summary>
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "SetPelranixPressKey4")]
        private static extern bool SetPelranixPressKey4(int key);
        
        //  PelranixPressKey5	記号拡張キー０設定
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "GetPelranixPressKey5")]
        private static extern int GetPelranixPressKey5();
        /// <summary>
        /// Reached through PelranixPressKey5, the last of the press keys that moduleInitialize
        /// sends before HK_Mode.
        /// </summary>
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "SetPelranixPressKey5")]
        private static extern bool SetPelranixPressKey5(int key);

        //  HK_Mode	ハードキーボード使用モード
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "GetHK_Mode")]
        private static extern int GetHK_Mode();
        /// <summary>
        /// Reached through HK_Mode; moduleInitialize sets it after HK_Active_Mode and all five
        /// press keys, so the library has those values before this one arrives.
        /// </summary>
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "SetHK_Mode")]
        private static extern bool SetHK_Mode(int key);
        
        //  HK_InputMode	ハードキー使用状態
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "GetHK_InputMode")]
        private static extern int GetHK_InputMode();
        /// <summary>
        /// Reached through HK_InputMode, assigned right after HK_Mode in moduleInitialize.
        /// </summary>
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "SetHK_InputMode")]
        private static extern bool SetHK_InputMode(int key);
        
        //  HK_Kanji	ハードキー使用状態漢字モード
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "GetHK_Kanji")]
        private static extern int GetHK_Kanji();
        /// <summary>
        /// Reached through HK_Kanji; the int mode value is forwarded without checking.
        /// </summary>
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "SetHK_Kanji")]
        private static extern bool SetHK_Kanji(int key);
        
        //  HK_Kigou	ハードキー使用状態記号モード
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "GetHK_Kigou")]
        private static extern int GetHK_Kigou();
        /// <summary>
        /// Reached through HK_Kigou; the int mode value is forwarded without checking.
        /// </summary>
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "SetHK_Kigou")]
        private static extern bool SetHK_Kigou(int key);

        
        //  HK_Tango	ハードキー使用状態単語入力モード
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "GetHK_Tango")]
        private static extern int GetHK_Tango();
        /// <summary>
        /// Reached through HK_Tango, which moduleInitialize sets between HK_Kigou and HK_dakuten.
        /// </summary>
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "SetHK_Tango")]
        private static extern bool SetHK_Tango(int key);
        
        //  HK_dakutem	ハードキー使用状態濁点モード
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "GetHK_dakuten")]
        private static extern int GetHK_dakuten();
        /// <summary>
        /// Reached through HK_dakuten; its result is dropped by the property.
        /// </summary>
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "SetHK_dakuten")]
        private static extern bool SetHK_dakuten(int key);
        
        //  HK_handaktem	ハードキー使用状態半濁点モード
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "GetHK_handakuten")]
        private static extern int GetHK_handakuten();
        /// <summary>
        /// Reached through HK_handakuten; its result is dropped by the property.
        /// </summary>
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "SetHK_handakuten")]
        private static extern bool SetHK_handakuten(int key);
        
        //  HK_Samllkana	ハードキー使用状態小文字モード
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "GetHK_Smallkana")]
        private static extern int GetHK_Smallkana();
        /// <summary>
        /// Reached through HK_Smallkana, the last mode value sent before the timer settings.
        /// </summary>
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "SetHK_Smallkana")]
        private static extern bool SetHK_Smallkana(int key);

        //   GetPelranixTimerFlag  true:タイマスタート中
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "GetPelranixTimerFlag")]
        private static extern bool GetPelranixTimerFlag();
        
        //   SetPelranixTimerFlag
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "SetPelranixTimerFlag")]
        private static extern bool SetPelranixTimerFlag(bool flag);
        
        //   GetPelranixTimerInterval  タイマインターバル
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "GetPelranixTimerInterval")]
        private static extern int GetPelranixTimerInterval();
        //   SetPelranixTimerInterval	タイマインターバル設定
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "SetPelranixTimerInterval")]
        private static extern bool SetPelranixTimerInterval(int interval);

        // 関数名：  HardKeybInit	ハードキーボードのためのＤＬＬの初期化
        // 機能：    このＤＬＬがハードキーボードの入力を行うようにするための初期化
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "HardKeybInit")]
        private static extern bool HardKeybInit(IntPtr hwnd);

        // 関数名： HardKeybFinish	ハードキーボードのためのＤＬＬの開放
        // 機能：   このＤＬＬがハードキーボードの入力を終了する
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "HardKeybFinish")]
        private static extern bool HardKeybFinish();

        // 関数名： KanjiPalletSet	漢字パレット（拡張機能）の表示設定
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "KanjiPalletSet")]
        public static extern void KanjiPalletSet(uint type, uint num);
        
        // 関数名： KanjiPalletDisp	漢字パレット（拡張機能）の表示
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "KanjiPalletDisp")]
        public static extern void KanjiPalletDisp();
        
        // 関数名： KanjiPalletHide	漢字パレット（拡張機能）の非表示
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "KanjiPalletHide")]
        public static extern void KanjiPalletHide();

        // 関数名： HardKeybDirect	キーボード入力へディレクトメッセージを送信する
        // 機能：   与えられたキーコードで下げて上げるメッセージを発生する。
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "HardKeybDirect")]
        public static extern void HardKeybDirect(int key, int updownf ); // 定数はDllから定義済み
        
        // 関数名： HardKeybBS	ハードキーのBS　直接BSを送る(とりあえず)
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "HardKeybBS")]
        public static extern bool HardKeybBS();
        
        // 関数名： HardKeybDirectClearRead	ハードキーの前Reading入力を取る(とりあえず)
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "HardKeybDirectClearRead")]
        public static extern IntPtr HardKeybDirectClearRead();

        // 関数名： HardKeybToggleHardKey	ハードキーのオン・オフ設定切り替え
        // 機能：   アクティブオプションの値によってキーボード入力オン・オフを切り替えて描画する

        [DllImport("PelranixHardKeyb.dll", EntryPoint = "HardKeybToggleHardKey")]
        public static extern bool HardKeybToggleHardKey();
        
        // 機能：		予測モードと漢字あてモードを切り替える「無変換」キー切り替えをトグル
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "HardKeybToggleMultiSwitch")]
        public static extern bool HardKeybToggleMultiSwitch();
        
        // 機能： HardKeybSendToWin  現在使用していないので注意
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "HardKeybSendToWin")]
        public static extern void HardKeybSendToWin(IntPtr sendto, string str);

        // 関数名：  HardKeybTransCopyRead
        // 関数CopyReadingへの登録 
        // str   copyしたい文字列へのポインタ
        [DllImport("PelranixHardKeyb.dll", EntryPoint = "HardKeybTransCopyRead")]
        public static extern IntPtr HardKeybTransCopyRead(IntPtr str);

        #endregion

        // コンストラクタをprivateにして外部から new させない
        private PelranixHardKeyb()
        {
        }

        // インスタンスを返す
        public static PelranixHardKeyb GetInstance()
        {
            // Only the first call creates and configures the instance; later calls go straight to
            // the return, so settings changed after that point are not re-applied here.
            if (pelranixHardKeyb == null) // もしインスタンスが未作成の場合
            {
                // The new object is stored in the static field before moduleInitialize runs, which
                // matters because moduleInitialize writes through that field rather than through
                // this.
                pelranixHardKeyb = new PelranixHardKeyb();// 　新しいインスタンスを作成
                pelranixHardKeyb.moduleInitialize();  // 初期化を行っておく
            }

            return pelranixHardKeyb; // あればインスタンスを返す
        }
 
        // 各種設定を読み出してモジュールの初期化・設定を行う
        private void moduleInitialize()
        {
            // Settings come from the shared PelranixReadSetting instance; each assignment below
            // goes through a property setter, so every value is sent to the native library
            // immediately and in this order.
            PelranixReadSetting prs = PelranixReadSetting.GetInstance();
            
            // Assigns through the static field, which GetInstance set to this same object just
            // before the call, so these writes land on the instance being built.
            pelranixHardKeyb.HardKeyboardOpt = prs.HardKeyboardOpt;
            pelranixHardKeyb.BeepMode = prs.BeepMode;
            pelranixHardKeyb.HK_Active_Mode = prs.HK_Active_Mode;
            pelranixHardKeyb.HK_Eiji_Mode = prs.HK_Eiji_Mode;
            pelranixHardKeyb.PelranixPressKey = prs.PelranixPressKey;
            pelranixHardKeyb.PelranixPressKey2 = prs.PelranixPressKey2;
            pelranixHardKeyb.PelranixPressKey3 = prs.PelranixPressKey3;
            pelranixHardKeyb.PelranixPressKey4 = prs.PelranixPressKey4;
            pelranixHardKeyb.PelranixPressKey5 = prs.PelranixPressKey5;
            pelranixHardKeyb.HK_Mode = prs.HK_Mode;
            pelranixHardKeyb.HK_InputMode = prs.HK_InputMode;
            pelranixHardKeyb.HK_Kanji = prs.HK_Kanji;
            pelranixHardKeyb.HK_Kigou = prs.HK_Kigou;
            pelranixHardKeyb.HK_Tango = prs.HK_Tango;
            pelranixHardKeyb.HK_dakuten = prs.HK_dakuten;
            pelranixHardKeyb.HK_handakuten = prs.HK_handakuten;
            pelranixHardKeyb.HK_Smallkana = prs.HK_Smallkana;
            // The settings names are TimerFlag and TimerInterval, while the properties here carry
            // the Pelranix prefix.
            pelranixHardKeyb.PelranixTimerFlag = prs.TimerFlag;
            // The interval is written after the timer flag, so the library receives the flag
            // first.
            pelranixHardKeyb.PelranixTimerInterval = prs.TimerInterval;

            // This calls the parameterless private Initialize, not Initialize(IntPtr), so
            // HardKeybInit is not reached here; a caller must still pass a window handle to
            // Initialize(hwnd) before input is handled.
            pelranixHardKeyb.Initialize();
        }
        #region プロパティ
        // 関数名：	HardKeybInitCheck
        // 機能：	ハードウェアキーボード（フック）の初期化状態を返す
        // $true:初期化済み
        // $false:未初期化
        public bool HardKeybInitFlag
        {
            // Queries the library on every read; there is no managed flag, so the value follows
            // Initialize(hwnd) and Finalize as the library records them.
            get { return HardKeybInitCheck(); }
        }
        
        // 機能：ハードウェアキーボードの連想スピードを読み出す、設定する
        public int IntKeyword
        {
            // Both accessors go straight to the library, so reading back after a set returns
            // whatever the library stored, not necessarily the value passed in.
            get { return GetIntKeyword(); }
            set { SetIntKeyword(value); }
        }
        
        // 機能：ハードウェアキーボードの状態（実行中状態）を読み出す
        //	GetHardKeyFlag()  true:ハードキーボード実行中
        public bool HardKeyFlag
        {
            // Read-only here; this class offers no setter, so the flag changes only inside the
            // library.
            get { return GetHardKeyFlag(); }
        }
        
        // 機能：ハードウェアキーボードの状態（マルチスイッチ）を読み出す
        public bool MultiSwitch
        {
            // Read-only as well; the value is fetched from the library on each access rather than
            // kept in a field.
            get { return GetMultiSwitch(); }
        }
        
        // 機能：ハードウェアキーボードのアクティブオプションの設定をする-読み出す
        //	GetHardKeyboardOpt() アクティブオプションの状態、キーボードオプション状態
        //	SetHardKeyboardOpt()	アクティブオプションの状態	のフラグ設定
        //	PETEHARDKEYB_KEYDOWN:キーが押された状態(add,set) PETEHARDKEYB_KEYUP:離された(add,set)
        public bool HardKeyboardOpt
        {
            // Loaded first of all the settings in moduleInitialize; the setter drops the library's
            // bool result.
            get { return GetHardKeyboardOpt(); }
            set { SetHardKeyboardOpt(value); }
        }
        
        // 機能：キーが押されたときのベープ発音設定をする-読み出す
        //	 bell mode  Play beep when pressing a key.
        //	  True on
        public bool BeepMode
        {
            // The setter discards the library's bool result, so a caller cannot tell from this
            // property whether the mode was accepted.
            get { return GetBeepMode(); }
            set { SetBeepMode(value); }
        }
        
        // 機能：ハードキーの使用制御を行う-読み出す
        //	  Shiftキーを使われるまでキーボードでの入力が一部不可能になる？？（不明）
        //	  初期化時HK_Modeがオンの場合trueでシフトキーが押されている状態
        //	  key mode    Hardwear Key-Board using mode.
        //	  0 : nomal,from Wizard98.
        //	  1 : Active from L'Arc.
        public int HK_Active_Mode
        {
            // The int is passed through unvalidated; only 0 and 1 are listed above, but any int
            // reaches SetHK_Active_Mode.
            get { return GetHK_Active_Mode(); }
            set { SetHK_Active_Mode(value); }
        }
        
        // 機能：ハードキー使用状態英字入力モードの設定-読み出す
        //  GetHK_Eiji_Mode()  HK_Eiji_Mode	ハードキー使用状態英字入力モード
        //	  eiji(英字) mode  Hardwear Key-Board using mode.
        //	  0 : nomal,from Wizard98.
        //	  1 : direct input.(CASIO wordSPC uses this mode)
        public int HK_Eiji_Mode
        {
            // Like HK_Active_Mode, any int is forwarded and the getter reports what the library
            // holds.
            get { return GetHK_Eiji_Mode(); }
            set { SetHK_Eiji_Mode(value); }
        }
        
        // 機能：PelranixPressKey	後置シフトキー設定-読み出す
        //	press key Hardwear Key-Board tou mode key.
        public int PelranixPressKey
        {
            // Set during moduleInitialize before the four extension keys, each read from the
            // settings entry of the same name.
            get { return GetPelranixPressKey(); }
            set { SetPelranixPressKey(value); }
        }
        
        // 機能：PelranixPressKey2	カナ拡張キー０設定-読み出す
        public int PelranixPressKey2
        {
            // Same pass-through pattern as PelranixPressKey; no caching, no validation.
            get { return GetPelranixPressKey2(); }
            set { SetPelranixPressKey2(value); }
        }
        
        // 機能：	PelranixPressKey3	ローマ字拡張キー０設定-読み出す
        public int PelranixPressKey3
        {
            get { return GetPelranixPressKey3(); }
            set { SetPelranixPressKey3(value); }
        }
        
        // 機能：	PelranixPressKey4	連想拡張キー０設定-読み出す
        public int PelranixPressKey4
        {
            get { return GetPelranixPressKey4(); }
            set { SetPelranixPressKey4(value); }
        }
        
        // 機能：	PelranixPressKey5	記号拡張キー０設定-読み出す
        public int PelranixPressKey5
        {
            get { return GetPelranixPressKey5(); }
            set { SetPelranixPressKey5(value); }
        }
        
        // 機能：	HK_Mode	ハードキーボード使用モードの設定
        //	active key Hardwear Key-Board using mode.
        //	  0 : nomal,from HK,this mode is useful for HK95.
        //	  1 : HK-control,for Lark LARCM.../init All Control
        //	  2 : HK-control2,for kouPet speCARE plug-in
        public int HK_Mode
        {
            get { return GetHK_Mode(); }
            set { SetHK_Mode(value); }
        }
        
        // 機能：   HK_InputMode	ハードキー使用状態の設定-読み出す
        //  Input mode   Hardwear Key-Boatd using mode.
        public int HK_InputMode
        {
            // Assigned after HK_Mode in moduleInitialize; the value is forwarded as given.
            get { return GetHK_InputMode(); }
            set { SetHK_InputMode(value); }
        }
        
        // 機能：  HK_Kanji	ハードキー使用状態漢字モードの設定-読み出す
        //  kanji(漢字) mode    Hardwear Key-Board using mode.
        public int HK_Kanji
        {
            // Each read is a fresh call into the library.
            get { return GetHK_Kanji(); }
            set { SetHK_Kanji(value); }
        }
        
        // 機能：   HK_Kigou	ハードキー使用状態記号モードの設定-読み出す
        //  kigou(記号) mode  Hardwear Key-Board using mode.
        public int HK_Kigou
        {
            // Each read is a fresh call into the library.
            get { return GetHK_Kigou(); }
            set { SetHK_Kigou(value); }
        }

        
        // 機能：  HK_Tango	ハードキー使用状態単語入力モードの設定-読み出す
        //  toku(特?)mode   Hardwear Key-Board using mode.
        public int HK_Tango
        {
            // Each read is a fresh call into the library.
            get { return GetHK_Tango(); }
            set { SetHK_Tango(value); }
        }
        
        // 機能：   HK_dakutem	ハードキー使用状態濁点モードの設定-読み出す
        //	daku(濁)mode  Hardwear Key-Board using mode.
        public int HK_dakuten
        {
            // Each read is a fresh call into the library.
            get { return GetHK_dakuten(); }
            set { SetHK_dakuten(value); }
        }
        
        // 機能：   HK_handaktem	ハードキー使用状態半濁点モードの設定-読み出す
        //	  handaku(半濁)mode  Hardwear Key-Board using mode.
        public int HK_handakuten
        {
            // Each read is a fresh call into the library.
            get { return GetHK_handakuten(); }
            set { SetHK_handakuten(value); }
        }
        
        // 機能： HK_Samllkana	ハードキー使用状態小文字モードの設定-読み出す
        //	 small k(小文字)mode  Hardwear Key-Board using mode.
        //	  0 : nomal,
        //   1 : small 
        public int HK_Smallkana
        {
            // Only 0 and 1 are listed above; the setter does not restrict the value to these.
            get { return GetHK_Smallkana(); }
            set { SetHK_Smallkana(value); }
        }

        // 機能：   GetPelranixTimerFlag		実行状態取得
        //	GetPelranixTimerFlag()  true:タイマスタート中
        public bool PelranixTimerFlag
        {
            // Pushed once from settings in moduleInitialize; changes made later through this
            // property are not written back to PelranixReadSetting, since this class never assigns
            // to it.
            get { return GetPelranixTimerFlag(); }
            set { SetPelranixTimerFlag(value); }
        }
        
        // 機能：	タイマインターバル設定
        //	GetPelranixTimerInterval()	タイマインターバル	のためのタイマインターバル(mm)設定
        //	SetPelranixTimerInterval()	タイマインターバル	のためのタイマインターバル(mm)設定
        public int PelranixTimerInterval
        {
            // Assigned right after PelranixTimerFlag in moduleInitialize; no conversion or bounds
            // check happens between the property and the library.
            get { return GetPelranixTimerInterval(); }
            set { SetPelranixTimerInterval(value); }
        }
        #endregion プロパティ
        
        #region メソッド
        // 各種初期化
        private void Initialize()
        {
        }

        // ハードウェアキーボードのための初期化処理
        public void Initialize(IntPtr hwnd)
        {
            // Starts keyboard handling for the given window; the library's bool result is dropped,
            // so success has to be checked afterwards through HardKeybInitFlag.
            HardKeybInit(hwnd); // 内部で初期化を行う
        }

        // ハードウェアキーボードのための終了処理
        public bool Finalize()
        {
            // Unlike Initialize(hwnd), this returns the library's result; the instance stays in
            // the static field afterwards, so GetInstance keeps returning it and will not run
            // moduleInitialize again.
            return HardKeybFinish(); // 終了処理
        }
        #endregion メソッド
    }
}
