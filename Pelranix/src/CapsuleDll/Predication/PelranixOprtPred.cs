/*
 * Wraps a native operation-prediction library behind a lazily created singleton. GetInstance
 * builds the object, pushes the configured dictionary directory and OS type to the native side,
 * and then calls the native init. ReGetInstance finishes the native side and repeats that setup.
 * Most properties go straight to native getters and setters and keep no managed copy. Candidates
 * come back as OprtCandidate arrays, either fetched by 1-based index after Pred returns a count,
 * or walked by seeking through the native list after PelranixOprtTrans. TrayPredSetAppDic picks
 * the application dictionary, first looking up the window handle in a shared-memory tray table.
 */
using System;
using System.Runtime.InteropServices;	//ここはサンプルです。自由に変えてください。
using System.Text;						//ここはサンプルです。自由に変えてください。
using System.Windows.Forms;				//ここはサンプルです。自由に変えてください。
using System.Threading;					//ここはサンプルです。自由に変えてください。

using Com.MemMap.Pelranix;
using Pelranix.Data;


namespace Pelranix.CapsuleDll.Predication{


	
	/// <summary>  
	///	Operation入力予測用
	/// </summary>
	internal class PelranixOprtPred
	{
		////
		//InternalApiに関わるところです。いじってはいけない。
		////
		/// <summary>キー操作辞書</summary>
		public const int  APPLISTTYPE_DICFILE = 0;
		/// <summary>IDラベル辞書</summary>
		public const int APPLISTTYPE_KEYBOARD = 1;

		[DllImport("PelranixOprtPred.dll")]
		extern static bool PredInitCheck();

		[DllImport("PelranixOprtPred.dll")]
		extern static void SetPredTrialLock(bool mode);

		[DllImport("PelranixOprtPred.dll")]
		extern static bool GetPredTrialLock();

		/// <summary>
		/// The PredDicDirectory getter calls this twice: first with null, taking the return value
		/// as the text length, then with a buffer one larger.
		/// </summary>
		[DllImport("PelranixOprtPred.dll")]
		extern static uint GetPredDicDirectory(StringBuilder dicDirectoryName);

		[DllImport("PelranixOprtPred.dll")]
		extern static void SetPredDicDirectory(StringBuilder dicDirectoryName);

		[DllImport("PelranixOprtPred.dll")]
		extern static uint GetPredAppListFile(StringBuilder PredAppListFilename);

		[DllImport("PelranixOprtPred.dll")]
		extern static void SetPredAppListFile(StringBuilder PredAppListFilename);

		[DllImport("PelranixOprtPred.dll")]
		extern static void SetWordPredOsType(uint ostype);

		[DllImport("PelranixOprtPred.dll")]
		extern static uint GetWordPredOsType();

		[DllImport("PelranixOprtPred.dll")]
		extern static bool PredInit();

		[DllImport("PelranixOprtPred.dll")]
		extern static bool PredFinish();

		[DllImport("PelranixOprtPred.dll")]
		public extern static uint Pred();

		/// <summary>
		/// Index is 1-based, since Convert passes i + 1. Like the other candidate getters, a call
		/// with a null buffer returns the length to allocate.
		/// </summary>
		[DllImport("PelranixOprtPred.dll")]
		public extern static int PredGetCandidateCode(uint index, StringBuilder code);

		[DllImport("PelranixOprtPred.dll")]
		public extern static int PredGetCandidateName(uint index, StringBuilder name);

		[DllImport("PelranixOprtPred.dll")]
		public extern static int PredGetCandidateMacro(uint index, StringBuilder macro);

		[DllImport("PelranixOprtPred.dll")]
		public extern static void PredStudy(string code, string name);

		[DllImport("PelranixOprtPred.dll")]
		extern static void PredSetAppDic(string ClassName);

		[DllImport("PelranixOprtPred.dll")]
		extern static IntPtr PredAppListSearch(string ClassName, int type);

		[DllImport("PelranixOprtPred.dll")]
		public extern static uint PelranixOprtTrans(uint max);

		/// <summary>
		/// Returns a pointer to ANSI text. The lookup helpers copy that text and then hand the
		/// pointer to PelranixFree.
		/// </summary>
		[DllImport("PelranixOprtPred.dll", CharSet=CharSet.Ansi)]
		extern static IntPtr PredGetName(string code);

		[DllImport("PelranixOprtPred.dll", CharSet=CharSet.Ansi)]
		extern static IntPtr PredGetCode(string macro);

		[DllImport("PelranixOprtPred.dll", CharSet = CharSet.Ansi)]
		extern static IntPtr PredGetMacro(string code);


		[DllImport("PelranixOprtPred.dll")]
		public extern static uint PredGetCandidateCnt();

		[DllImport("PelranixOprtPred.dll")]
		extern static int PredGetCandidateNowCode(StringBuilder code);

		[DllImport("PelranixOprtPred.dll")]
		extern static int PredGetCandidateNowName(StringBuilder name);

		[DllImport("PelranixOprtPred.dll")]
		extern static int PredGetCandidateNowMacro(StringBuilder macro);

		/// <summary>
		/// Moves the native current-candidate position. Convert(uint) starts with
		/// PELRANIX_CANDIDATE_FIRST and then repeats PELRANIX_CANDIDATE_NEXT until this returns -1.
		/// The GetCandidateNow getters read whatever entry the last seek left current.
		/// </summary>
		[DllImport("PelranixOprtPred.dll")]
		public extern static int PredCandidateSeek(uint pos, uint n);

		[DllImport("PelranixOprtPred.dll")]
		public extern static void PredCandidateBookmarkClear();

		[DllImport("PelranixOprtPred.dll")]
		public extern static int PredCandidateBookmark(bool onoff);

		[DllImport("PelranixOprtPred.dll")]
		public extern static IntPtr PredGetStructCandidates();

		[DllImport("PelranixOprtPred.dll")]
		public extern static bool PredReleaseCand();


		[DllImport("PelranixOprtPred.dll")]
		public extern static IntPtr  PelranixPredExtract(uint start, uint max);

		[DllImport("PelranixOprtPred.dll")]
		public extern static void PelranixPredExtractRelease(IntPtr cd);


		private PelranixOprtPred(){
		}

		public static PelranixOprtPred GetInstance(){
			// The instance is created and initialized on the first call only; later calls return
			// the same object and do no native work.
			if (pelranixOprtPred == null ) {
				pelranixOprtPred = new PelranixOprtPred();
				pelranixOprtPred.moduleInitialize();
			} 
			return pelranixOprtPred;
		}

		public static PelranixOprtPred ReGetInstance(){
			// With no existing instance this does nothing and returns null. Otherwise the native
			// side is finished before a fresh instance is built and set up again.
			if (pelranixOprtPred != null ) {
				pelranixOprtPred.Finalize();
				pelranixOprtPred = new PelranixOprtPred();
				pelranixOprtPred.moduleInitialize();
			} 
			return pelranixOprtPred;
		}

		/// <summary>
		/// This writes through the static pelranixOprtPred field rather than through this. It works
		/// because both callers assign the field just before calling here. Keep that order if the
		/// calls are rearranged.
		/// </summary>
		private void moduleInitialize(){
			Pelranix.Data.PelranixReadSetting setting = Pelranix.Data.PelranixReadSetting.GetInstance();
			pelranixOprtPred.PredDicDirectory = setting.OperationDir;
			// Both the directory and the OS type reach the native side before PredInit runs inside
			// Initialize.
			this.OsType = setting.OsType;
			pelranixOprtPred.Initialize();
		}

		private OprtCandidate[] pelranixCandidates;

		//--------- public メンバー --------------------------
		////
		//ここから先は自由に改造してください。
		////
		/// <summary>
		/// <para>初期化チェックを行います</para>
		/// <para>正常ならtrue、異常ならfalseが帰ります</para>
		/// </summary>
		public bool PredInitFlag
		{
			// Queried from the native side on every read; no result is kept here.
			get { return PredInitCheck(); }
		}
		//---- property ----
		/// <summary>スタジオ試用版ではtrue</summary>
		public bool TrialLock
		{
			set { SetPredTrialLock(value); }
			get { return GetPredTrialLock(); }
		}

		/// <summary>辞書ファイルのディレクトリパス</summary>
		public string PredDicDirectory
		{
			set { SetPredDicDirectory(new StringBuilder(value)); }
			get 
			{ 
				// Example: if the native side reports 12, the buffer gets capacity 13, which
				// leaves one slot beyond the text.
				StringBuilder sb = new StringBuilder((int)GetPredDicDirectory(null) + 1);
				GetPredDicDirectory(sb); 
				return sb.ToString();
			}
		}

		public string PredAppListFile
		{
			set { SetPredAppListFile(new StringBuilder(value)); }
			get 
			{ 
				StringBuilder sb = new StringBuilder((int)GetPredAppListFile(null) + 1);
				GetPredAppListFile(sb); 
				return sb.ToString();
			}
		}

		/// <summary>OSタイプ</summary>
		public uint OsType
		{
			set { SetWordPredOsType(value); }
			get { return GetWordPredOsType(); }
		}
		//---- method ----


		private void Initialize()
		{
			PredInit();
		}

		public bool Finalize()
		{
			return PredFinish();
		}

		/// <summary>予測の命令と候補の取得を自動的に行う</summary>
		public OprtCandidate[] Convert()
		{
			// The field is reset first, so when Pred returns 0 the method returns null rather than
			// an empty array, and the previous result is dropped.
			pelranixCandidates = null;
			uint ret;
			if ((ret = Pred()) != 0) {
				pelranixCandidates = new OprtCandidate [ret];
				for (uint i = 0; i < ret; i ++) {
					pelranixCandidates[i] = new OprtCandidate();

					// Each field is read twice: once with null to get its length, then into a
					// buffer of that length + 1. Example: with ret = 3, native indices 1, 2 and 3
					// fill array slots 0, 1 and 2.
					StringBuilder c = new StringBuilder(PredGetCandidateCode(i + 1, null) + 1);
					PredGetCandidateCode(i + 1, c);
					pelranixCandidates[i].code = c.ToString();

					StringBuilder n = new StringBuilder(PredGetCandidateName(i + 1, null) + 1);
					PredGetCandidateName(i + 1, n);
					pelranixCandidates[i].name = n.ToString();

					StringBuilder m = new StringBuilder(PredGetCandidateMacro(i + 1, null) + 1);
					PredGetCandidateMacro(i + 1, m);
					pelranixCandidates[i].macro = m.ToString();
				}
			}
			return pelranixCandidates;
		}

		public static void TrayPredSetAppDic(string ClassName, IntPtr hWnd){
			// When hWnd equals the last handle already resolved, the shared memory is skipped and
			// ClassName is used as given.
			if(memhWnd != hWnd){
				// The tray mapping is opened lazily and stays open in the static reader. A failed
				// open only bumps memTrayOpenChk, and the call falls through to ClassName.
				if(!memTrayRead.IsOk()){
					if(!memTrayRead.Open(MemMapDef.MEMMAP_TRAY)){
						memTrayOpenChk++;	//本当に構わないので回避メソッドを記入していない。
					}
				}
				if(memTrayRead.IsOk()){
					StringBuilder sb = new StringBuilder("", 1024);
					// Up to 16 records are read, each split at a tab into a decimal window handle
					// and a class name. Each successful read that doesn't match pumps messages and
					// sleeps 300 ms, so if all 16 reads succeed without a match, the call blocks
					// for up to 16 × 300 = 4800 ms before falling back to ClassName.
					for(int ii = 0; ii < 16; ii ++){
						if(memTrayRead.Read(ref sb) > 0){
							string sbstr = sb.ToString();
							string[] sArray=sbstr.Split('\t'); 
							IntPtr readhWnd = new IntPtr( int.Parse(sArray[0]));
							if(readhWnd == hWnd){
								// The class name from the tray record replaces ClassName. The
								// handle is remembered, so the next call for the same window takes
								// the direct path.
								PredSetAppDic(sArray[1]);
								memhWnd = hWnd;
								return;
							}
							Application.DoEvents();
							Thread.Sleep(300);
						}
					}
				}
			}
			PredSetAppDic(ClassName);
		}

		//Appリストのクラス名を調べる
		public string AppListSearch(string ClassName, int type)
		{
			//stringに変換
			return ( Marshal.PtrToStringAnsi(PredAppListSearch(ClassName,type)) );
		}

		public OprtCandidate[] Convert(uint max)
		{
			//先にクラスの候補を作ってしまう
			pelranixCandidates = null;
			// The array is sized from PelranixOprtTrans(max) before any candidate is read. The walk
			// starts with seek 2, repeats seek 4, and stops when the native side returns -1. The
			// number of entries must not exceed candCount.
			uint candCount = PelranixOprtTrans(max);
			// If the walk ends before the array is full, the remaining slots stay null. Example:
			// with candCount 5 and -1 after three reads, slots 3 and 4 are null.
			pelranixCandidates = new OprtCandidate[candCount];

			int ret = PredCandidateSeek(PelranixEnviroment.PELRANIX_CANDIDATE_FIRST,0);
			int i = 0;
			while (ret != -1) {
				//クラス作成
				pelranixCandidates[i] = new OprtCandidate();
				// These read the entry that the last seek made current, so they must run after
				// that seek and before the next one.
				pelranixCandidates[i].code	= this.GetCandidateNowCode();
				pelranixCandidates[i].name	= this.GetCandidateNowName();
				pelranixCandidates[i].macro = this.GetCandidateNowMacro();
				ret = PredCandidateSeek(PelranixEnviroment.PELRANIX_CANDIDATE_NEXT,0);
				i++;
			}
			return ( pelranixCandidates );
		}

		public string GetNameFromCode(string code)
		{
			// The native side returns an ANSI string that it allocated. It is copied into a
			// managed string first and only then released with PelranixFree.
			IntPtr buff = PredGetName(code);
			string tmp = Marshal.PtrToStringAnsi(buff);
			Pelranix.CapsuleDll.Lowlevel.PelranixTools.PelranixFree(buff);
			return ( tmp );
		}

		public string GetCodeFromMacro(string macro)
		{
			// This uses the same copy-then-PelranixFree order as GetNameFromCode.
			IntPtr buff = PredGetCode(macro);
			string tmp = Marshal.PtrToStringAnsi(buff);
			Pelranix.CapsuleDll.Lowlevel.PelranixTools.PelranixFree(buff);
			return ( tmp );
		}

		public string GetMacroFromCode(string code)
		{
			// Same copy-then-PelranixFree order as the other lookups. A null pointer from the
			// native side becomes a null string through PtrToStringAnsi.
			IntPtr buff = PredGetMacro(code);
			string tmp = Marshal.PtrToStringAnsi(buff);
			Pelranix.CapsuleDll.Lowlevel.PelranixTools.PelranixFree(buff);
			return ( tmp );
		}

		public string GetCandidateNowCode()
		{
			// Two-step read of the current candidate: the null call gives its length, for example
			// 7, and the buffer then gets capacity 8.
			int count = PredGetCandidateNowCode(null);
			StringBuilder sb = new StringBuilder(count + 1);
			PredGetCandidateNowCode(sb);
			return sb.ToString();
		}

		public string GetCandidateNowName()
		{
			int count = PredGetCandidateNowName(null);
			StringBuilder sb = new StringBuilder(count + 1);
			PredGetCandidateNowName(sb);
			return sb.ToString();
		}

		public string GetCandidateNowMacro()
		{
			int count = PredGetCandidateNowMacro(null);
			StringBuilder sb = new StringBuilder(count + 1);
			PredGetCandidateNowMacro(sb);
			return sb.ToString();
		}

		/// <summary>
		/// Created when the type is first used and shared by every TrayPredSetAppDic call. Open is
		/// tried again on each call while IsOk is false.
		/// </summary>
		private static MemMapRead memTrayRead = new MemMapRead(MemMapDef.MEMMAP_TRAY);
		/// <summary>
		/// Counts failed opens of the tray mapping; it is only ever incremented.
		/// </summary>
		private static int memTrayOpenChk = 0;
		/// <summary>
		/// The last window handle matched in the tray table; it starts as IntPtr.Zero.
		/// </summary>
		private static IntPtr memhWnd = IntPtr.Zero;
		/// <summary>
		/// Singleton set by GetInstance and replaced by ReGetInstance; moduleInitialize also
		/// reaches the instance through this field.
		/// </summary>
		private static PelranixOprtPred pelranixOprtPred = null;
	}

}
