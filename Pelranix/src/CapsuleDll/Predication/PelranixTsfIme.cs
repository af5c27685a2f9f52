/*
 * Runs a native kana-to-candidate conversion behind a singleton whose constructor calls the native
 * init itself. The caller sets Yomi and CharType, and then Convert starts a conversion in either
 * the multibyte or the wide form. It asks for the candidate count, sizes a buffer for each
 * candidate from a separate size query, and ends the conversion once every candidate has been
 * read.
 */
using System;
using System.Runtime.InteropServices;	//ここはサンプルです。自由に変えてください。
using System.Text;						//ここはサンプルです。自由に変えてください。

namespace Pelranix.CapsuleDll.Predication{


	/// <summary>  
	///	予測用クラス
	/// </summary>
	internal class PelranixTsfIme
	{
		////
		//InternalApiに関わるところです。いじってはいけない。
		////
		[DllImport("PelranixTsfIme.dll")]
		extern static bool TsfConvInitCheck();

		[DllImport("PelranixTsfIme.dll")]
		extern static bool TsfConvInit();

		[DllImport("PelranixTsfIme.dll")]
		extern static void TsfConvFinish();

		[DllImport("PelranixTsfIme.dll")]
		extern static uint TsfGetCandidateCount();

		//---------------------------------------------

		[DllImport("PelranixTsfIme.dll")]
		extern static void TsfConvEnd();

		//一文字のみ(ﾜｲﾄﾞ版)
		[DllImport("PelranixTsfIme.dll", CharSet = CharSet.Unicode)]
		extern static bool TsfConvStartWideChar(string yomi);

		[DllImport("PelranixTsfIme.dll")]
		extern static bool TsfGetCandidateSizeWideChar(uint n,out IntPtr size);

		[DllImport("PelranixTsfIme.dll", CharSet = CharSet.Unicode)]
		extern static bool TsfGetCandidateWideChar(uint n, StringBuilder buff);

		//一文字のみ
		[DllImport("PelranixTsfIme.dll")]
		extern static bool TsfConvStartMultiByte(string yomi);

		[DllImport("PelranixTsfIme.dll")]
		extern static bool TsfGetCandidateSizeMultiByte(uint n,out IntPtr size);

		[DllImport("PelranixTsfIme.dll")]
		extern static bool TsfGetCandidateMultiByte(uint n,StringBuilder buff,uint buffsize);

		private PelranixTsfIme(){
			Initialize();
		}

		public static PelranixTsfIme GetInstance(){
			if (pelranixTsfIme == null ) {
				pelranixTsfIme = new PelranixTsfIme();
			}
			return pelranixTsfIme;
		}

		/// <summary>
		/// Returns null when no instance exists. Otherwise the native side is finished, and the new
		/// instance runs TsfConvInit again in its constructor.
		/// </summary>
		public static PelranixTsfIme ReGetInstance(){
			if (pelranixTsfIme != null ) {
				pelranixTsfIme.Finalize();
				pelranixTsfIme = new PelranixTsfIme();
			}
			return pelranixTsfIme;
		}

		private string[] tsfCandidates;
		private static PelranixTsfIme pelranixTsfIme;

		//--------- public メンバー --------------------------
		////
		//ここから先は自由に改造してください。
		////
		/// <summary>
		/// <para>初期化チェックを行います</para>
		/// <para>正常ならtrue、異常ならfalseが帰ります</para>
		/// </summary>
		public bool TsfConvInitFlag
		{
			get { return TsfConvInitCheck(); }
		}

		private string yomi;
		//---- property ----
		/// <summary>平仮名カタカナでの入力(読み仮名)</summary>
		public string Yomi
		{
			// Kept only in managed state; the next Convert passes it to the native start call.
			set { yomi = value; }
			get { return yomi; }
		}

		/// <summary>
		/// Defaults to true, so Convert takes the multibyte path unless this is set to false.
		/// </summary>
		private bool charType = true;

		/// <summary>true:MultiByte、false:WideChar</summary>
		public bool CharType
		{
			set { charType = value; }
			get { return charType; }
		}
		//---- method ----


		/// <summary>内部変数を初期化</summary>
		private void Initialize()
		{
			TsfConvInit();
		}
		/// <summary>内部変数を解放</summary>
		public bool Finalize()
		{
			// Returns true whatever TsfConvFinish does.
			TsfConvFinish();
			return (true);
		}

		/// <summary>自動的に候補を検索しにいく。</summary>
		public string[] Convert()
		{
			// Reset first, so a conversion that fails to start yields null rather than the
			// previous candidates.
			tsfCandidates = null;

			//一発変換(文字種別版)
			if (charType) {
				return CovertMulti();
			}else{
				//一発変換(ワイド版)
				return CovertWide();
			}
		}

		/// <summary>一発変換(ワイド文字版)</summary>
		private string[] CovertWide()
		{
			if (TsfConvStartWideChar(yomi)){

				uint candCount = TsfGetCandidateCount();
				tsfCandidates = new String [candCount];

				for(uint i = 0;i < candCount;i++)
				{
					IntPtr ptr1;
					// Native candidates are 1-based, so slot i is read from index i + 1. The size
					// arrives in an IntPtr and is narrowed with ToInt32.
					TsfGetCandidateSizeWideChar(i + 1,out ptr1);

					StringBuilder sb = new StringBuilder(ptr1.ToInt32() + 1);

					TsfGetCandidateWideChar(i + 1,sb); //候補取得

					tsfCandidates[i] = sb.ToString();
				}
				// TsfConvEnd runs only after a successful start.
				TsfConvEnd();
			}
			return ( tsfCandidates );
		}

		/// <summary>一発変換(文字種別版)</summary>
		private string[] CovertMulti()
		{
			if (TsfConvStartMultiByte(yomi)){

				uint candCount = TsfGetCandidateCount();
				tsfCandidates = new String [candCount];

				for(uint i = 0;i < candCount;i++)
				{
					IntPtr ptr1;
					TsfGetCandidateSizeMultiByte(i + 1,out ptr1);

					// Example: a reported size of 4 gives capacity 5, while 4 is passed as the
					// buffer size.
					StringBuilder sb = new StringBuilder(ptr1.ToInt32() + 1);

					TsfGetCandidateMultiByte(i + 1,sb,(uint)ptr1.ToInt32()); //候補取得

					tsfCandidates[i] = sb.ToString();
				}
				TsfConvEnd();
			}
			return ( tsfCandidates );
		}

	}

}
