/*
 * Wraps a native URL-prediction library in a lazily created singleton. The singleton sets its
 * dictionary directory from UrlPredDir and then calls the native init, and ReGetInstance finishes
 * the native side and repeats that setup. Results come back as UrlCandidate objects holding code,
 * title and url. They are filled either by 1-based index after UrlPred returns a count, or by
 * seeking through the native list after PelranixUrlTrans. The lookup helpers copy native ANSI
 * strings and then free them with PelranixFree.
 */
using System;
using System.Runtime.InteropServices;	//ここはサンプルです。自由に変えてください。
using System.Text;						//ここはサンプルです。自由に変えてください。
using Pelranix.Data;

namespace Pelranix.CapsuleDll.Predication{


	
	/// <summary>  
	///	URL入力予測用
	/// </summary>
	public class UrlCandidate{
		public UrlCandidate(){}
        /// <summary>
        /// The constructor sets none of these fields; they stay null until Convert fills them from
        /// the matching native getters.
        /// </summary>
        public String title;
		public String code;
		public String url;
	}



	/// <summary>  
	///	汎用入力予測用
	/// </summary>
	internal class PelranixUrlPred
	{
		////
		//InternalApiに関わるところです。いじってはいけない。
		////
		[DllImport("PelranixUrlPred.dll")]
		extern static bool UrlPredInitCheck();

		[DllImport("PelranixUrlPred.dll")]
		extern static void SetUrlPredTrialLock(bool mode);

		[DllImport("PelranixUrlPred.dll")]
		extern static bool GetUrlPredTrialLock();

		/// <summary>
		/// The getter below calls this with null to learn the length, then again with a buffer one
		/// larger.
		/// </summary>
		[DllImport("PelranixUrlPred.dll")]
		extern static uint GetUrlPredDicDirectory(StringBuilder dicDirectoryName);

		[DllImport("PelranixUrlPred.dll")]
		extern static void SetUrlPredDicDirectory(StringBuilder dicDirectoryName);

		[DllImport("PelranixUrlPred.dll")]
		extern static bool UrlPredInit();

		[DllImport("PelranixUrlPred.dll")]
		extern static bool UrlPredFinish();

		[DllImport("PelranixUrlPred.dll")]
		public extern static uint UrlPred();

		/// <summary>
		/// Index is 1-based, since Convert passes i + 1. A call with a null buffer returns the
		/// length to allocate.
		/// </summary>
		[DllImport("PelranixUrlPred.dll")]
		public extern static int UrlPredGetCandidateCode(uint index,StringBuilder code);

		[DllImport("PelranixUrlPred.dll")]
		public extern static int UrlPredGetCandidateTitle(uint index,StringBuilder title);

		[DllImport("PelranixUrlPred.dll")]
		public extern static int UrlPredGetCandidateUrl(uint index,StringBuilder url);

		[DllImport("PelranixUrlPred.dll")]
		public extern static void UrlPredStudy(string url,string title);
		
		[DllImport("PelranixUrlPred.dll")]
		public extern static uint PelranixUrlTrans(uint max);

		[DllImport("PelranixUrlPred.dll",CharSet=CharSet.Ansi)]
		extern static IntPtr UrlPredGetTitle(string code);

		[DllImport("PelranixUrlPred.dll", CharSet=CharSet.Ansi)]
		extern static IntPtr UrlPredGetCode(string url);

		[DllImport("PelranixUrlPred.dll", CharSet = CharSet.Ansi)]
		extern static IntPtr UrlPredGetUrl(string code);


		[DllImport("PelranixUrlPred.dll")]
		public extern static uint PredGetCandidateCnt();

		[DllImport("PelranixUrlPred.dll")]
		extern static int UrlPredGetCandidateNowCode(StringBuilder code);

		[DllImport("PelranixUrlPred.dll")]
		extern static int UrlPredGetCandidateNowTitle(StringBuilder title);

		[DllImport("PelranixUrlPred.dll")]
		extern static int UrlPredGetCandidateNowUrl(StringBuilder url);

		/// <summary>
		/// Sets the native current position that the GetCandidateNow getters read; a return of -1
		/// ends the walk in Convert(uint).
		/// </summary>
		[DllImport("PelranixUrlPred.dll")]
		public extern static int UrlPredCandidateSeek(uint pos, uint n);

		[DllImport("PelranixUrlPred.dll")]
		public extern static void UrlPredCandidateBookmarkClear();

		[DllImport("PelranixUrlPred.dll")]
		public extern static int UrlPredCandidateBookmark(bool onoff);

		[DllImport("PelranixUrlPred.dll")]
		public extern static IntPtr UrlPredGetStructCandidates();

		[DllImport("PelranixUrlPred.dll")]
		public extern static bool UrlPredReleaseCand();


		[DllImport("PelranixUrlPred.dll")]
		public extern static IntPtr  PelranixUrlPredExtract(uint start, uint max);

		[DllImport("PelranixUrlPred.dll")]
		public extern static void PelranixUrlPredExtractRelease(IntPtr cd);


		private PelranixUrlPred(){
		}

		public static PelranixUrlPred GetInstance(){
			// The native setup runs on the first call only.
			if (pelranixUrlPred == null ) {
				pelranixUrlPred = new PelranixUrlPred();
				pelranixUrlPred.moduleInitialize();
			} 
			return pelranixUrlPred;
		}

		public static PelranixUrlPred ReGetInstance(){
			// Returns null if GetInstance was never called. Otherwise the native side is finished
			// before the instance is rebuilt.
			if (pelranixUrlPred != null ) {
				pelranixUrlPred.Finalize();
				pelranixUrlPred = new PelranixUrlPred();
				pelranixUrlPred.moduleInitialize();
			} 
			return pelranixUrlPred;
		}

		///Ｕrl予測モジュールの初期化
		private void moduleInitialize(){
			Pelranix.Data.PelranixReadSetting setting = Pelranix.Data.PelranixReadSetting.GetInstance();
			// Only the dictionary directory is set before UrlPredInit; there is no OS type step
			// here.
			pelranixUrlPred.UrlPredDicDirectory = setting.UrlPredDir;
			pelranixUrlPred.Initialize();
		}

		private UrlCandidate[] pelranixCandidates;
		private static PelranixUrlPred pelranixUrlPred;

		//--------- public メンバー --------------------------
		////
		//ここから先は自由に改造してください。
		////
		/// <summary>
		/// <para>初期化チェックを行います</para>
		/// <para>正常ならtrue、異常ならfalseが帰ります</para>
		/// </summary>
		public bool UrlPredInitFlag
		{
			// Queried from the native side on every read.
			get { return UrlPredInitCheck(); }
		}
		//---- property ----
		/// <summary>スタジオ試用版ではtrue</summary>
		public bool TrialLock
		{
			set { SetUrlPredTrialLock(value); }
			get { return GetUrlPredTrialLock(); }
		}

		/// <summary>辞書ファイルのディレクトリパス</summary>
		public string UrlPredDicDirectory
		{
			set { SetUrlPredDicDirectory(new StringBuilder(value)); }
			get 
			{ 
				// Example: a reported length of 20 gives a buffer of capacity 21.
				StringBuilder sb = new StringBuilder((int)GetUrlPredDicDirectory(null) + 1);
				GetUrlPredDicDirectory(sb); 
				return sb.ToString();
			}
		}
		//---- method ----


		private void Initialize()
		{
			UrlPredInit();
		}

		public bool Finalize()
		{
			return UrlPredFinish();
		}

		/// <summary>予測の命令と候補の取得を自動的に行う</summary>
		public UrlCandidate[] Convert()
		{
			// Reset first, so a count of 0 from UrlPred returns null rather than the previous
			// result.
			pelranixCandidates = null;
			uint ret;
			if ((ret = UrlPred()) != 0) {
				pelranixCandidates = new UrlCandidate [ret];
				for (uint i = 0; i < ret; i ++) {
					pelranixCandidates[i] = new UrlCandidate();

					// Each field takes a length query with null, then a read into a buffer one
					// larger. Slot i uses native index i + 1, so a count of 2 reads indices 1 and
					// 2.
					StringBuilder c = new StringBuilder(UrlPredGetCandidateCode(i + 1, null) + 1);
					UrlPredGetCandidateCode(i + 1, c);
					pelranixCandidates[i].code = c.ToString();

					StringBuilder n = new StringBuilder(UrlPredGetCandidateTitle(i + 1, null) + 1);
					UrlPredGetCandidateTitle(i + 1, n);
					pelranixCandidates[i].title = n.ToString();

					StringBuilder m = new StringBuilder(UrlPredGetCandidateUrl(i + 1, null) + 1);
					UrlPredGetCandidateUrl(i + 1, m);
					pelranixCandidates[i].url = m.ToString();
				}
			}
			return pelranixCandidates;
		}

		//----method-----
		public UrlCandidate[] Convert(uint max)
		{
			//先にクラスの候補を作ってしまう
			pelranixCandidates = null;
			// The array size comes from PelranixUrlTrans(max). The walk begins with seek 2 and
			// continues with seek 4 until -1, and it must not produce more entries than candCount.
			uint candCount = PelranixUrlTrans(max);
			pelranixCandidates = new UrlCandidate[candCount];

			int ret = UrlPredCandidateSeek(PelranixEnviroment.PELRANIX_CANDIDATE_FIRST, 0);
			int i = 0;
			// The i < candCount guard stops the walk once the array is full, even while seeks
			// still succeed. With candCount 3, only slots 0, 1 and 2 are read. If -1 comes first,
			// the later slots stay null.
			while (ret != -1 && i < candCount) {
				pelranixCandidates[i] = new UrlCandidate();
				// Read after each seek, so they take the entry that seek made current.
				pelranixCandidates[i].code = this.GetCandidateNowCode();
				pelranixCandidates[i].title = this.GetCandidateNowTitle();
				pelranixCandidates[i].url = this.GetCandidateNowUrl();
				ret = UrlPredCandidateSeek(PelranixEnviroment.PELRANIX_CANDIDATE_NEXT, 0);
				i++;
			}
			return (pelranixCandidates);
		}

		//----method-----
		public string GetTitleFromCode(string code)
		{
			// The native ANSI string is copied before PelranixFree releases it. Reversing the order
			// would read released memory.
			IntPtr buff = UrlPredGetTitle(code);
			string tmp = Marshal.PtrToStringAnsi(buff);
			Pelranix.CapsuleDll.Lowlevel.PelranixTools.PelranixFree(buff);
			return ( tmp );
		}

		//----method-----
		public string GetCodeFromUrl(string url)
		{
			// This uses the same copy-then-PelranixFree order as GetTitleFromCode.
			IntPtr buff = UrlPredGetCode(url);
			string tmp = Marshal.PtrToStringAnsi(buff);
			Pelranix.CapsuleDll.Lowlevel.PelranixTools.PelranixFree(buff);
			return ( tmp );
		}

		//----method-----
		public string GetUrlFromCode(string code)
		{
			// Same copy-then-free order as the other lookups. A null pointer becomes a null string
			// through PtrToStringAnsi.
			IntPtr buff = UrlPredGetUrl(code);
			string tmp = Marshal.PtrToStringAnsi(buff);
			Pelranix.CapsuleDll.Lowlevel.PelranixTools.PelranixFree(buff);
			return ( tmp );
		}

		//----method-----
		public string GetCandidateNowCode()
		{
			// Length query with null first, then a read into a buffer of count + 1.
			int count = UrlPredGetCandidateNowCode(null);
			StringBuilder sb = new StringBuilder(count + 1);
			UrlPredGetCandidateNowCode(sb);
			return sb.ToString();
		}

		//----method-----
		public string GetCandidateNowTitle()
		{
			int count = UrlPredGetCandidateNowTitle(null);
			StringBuilder sb = new StringBuilder(count + 1);
			UrlPredGetCandidateNowTitle(sb);
			return sb.ToString();
		}

		//----method-----
		public string GetCandidateNowUrl()
		{
			// Same two-step length-then-read pattern as the code and title getters.
			int count = UrlPredGetCandidateNowUrl(null);
			StringBuilder sb = new StringBuilder(count + 1);
			UrlPredGetCandidateNowUrl(sb);
			return sb.ToString();
		}


	}

}
