/*
 * Wraps the native word-prediction engine in one lazily created object: GetInstance builds it,
 * copies candidate mode, IME mode and dictionary folder from PelranixReadSetting into the engine
 * and then calls TransInit, while ReGetInstance shuts the current engine down with TransFinish and
 * repeats that setup on a fresh object. Callers set Yomi, then call Convert for a plain lookup or
 * Convert(max) for a frequency-ordered one; both return an array of candidate strings and also
 * keep it in a field. Strings cross the native boundary either through StringBuilder buffers sized
 * by a first call with null, or as ANSI pointers.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Pelranix.Data;

namespace Pelranix.CapsuleDll.Predication
{
    // Pelranix WordPredの管理を行う
    class PelranixWordPred
    {
        // IMEの種類　字が違うので注意！
        // Wordで設定しているCode
        public const int PELRANIX_IME_MODE_NON = 0;
        /// <summary>
        /// Codes are not contiguous: 2 to 7 run in sequence, but the last two jump to 11 and 21, so
        /// code testing a range of these modes cannot assume one unbroken span.
        /// </summary>
        public const int PELRANIX_IME_MODE_ELSE_IME = 1;
        public const int PELRANIX_IME_MODE_IME95 = 2;
        public const int PELRANIX_IME_MODE_IME97 = 3;
        public const int PELRANIX_IME_MODE_IME98 = 4;
        public const int PELRANIX_IME_MODE_IME2000 = 5;
        public const int PELRANIX_IME_MODE_IME2002 = 6;
        public const int PELRANIX_IME_MODE_IME2007 = 7;
        public const int PELRANIX_IME_MODE_ATOK = 11;
        public const int PELRANIX_IME_MODE_TSF = 21;


        /// <summary>
        /// Result of the latest Convert call; each overload assigns a new array here, so arrays
        /// already returned to callers are not modified by later calls.
        /// </summary>
        private string[] pelranixCandidates;
        /// <summary>
        /// Stays null until GetInstance runs; ReGetInstance replaces it only when it is already
        /// set.
        /// </summary>
        private static PelranixWordPred pelranixWordPred;
        /// <summary>
        /// Input reading for both Convert overloads; it is changed only through Yomi and keeps its
        /// value between conversions, so it must be set before converting.
        /// </summary>
        private string yomi;

        // PelranixWordPred.dllをimportで使う場合は,dllexportをつけないと駄目
        // EntryPointはAPI名をstring で指定
        // 実際の関数名と別名で使いたい場合,呼べないので注意

        [DllImport("PelranixWordPred.dll", EntryPoint = "TransInitCheck")]
        private static extern bool TransInitCheck();
        [DllImport("PelranixWordPred.dll", EntryPoint = "SetCandidateMode")]
        private static extern void SetCandidateMode(uint mode);
        [DllImport("PelranixWordPred.dll", EntryPoint = "GetCandidateMode")]
        private static extern uint GetCandidateMode();
        [DllImport("PelranixWordPred.dll", EntryPoint = "SetTransTrialLock")]
        private static extern void SetTransTrialLock(bool mode);
        [DllImport("PelranixWordPred.dll", EntryPoint = "GetTransTrialLock")]
        private static extern bool GetTransTrialLock();
        [DllImport("PelranixWordPred.dll", EntryPoint = "SetModeImeOnly")]
        private static extern void SetModeImeOnly(bool mode);
        [DllImport("PelranixWordPred.dll", EntryPoint = "GetModeImeOnly")]
        private static extern bool GetModeImeOnly();
        [DllImport("PelranixWordPred.dll", EntryPoint = "SetModeUserOnly")]
        private static extern void SetModeUserOnly(bool mode);
        [DllImport("PelranixWordPred.dll", EntryPoint = "GetModeUserOnly")]
        private static extern bool GetModeUserOnly();
        [DllImport("PelranixWordPred.dll", EntryPoint = "SetWordImeMode")]
        private static extern void SetWordImeMode(uint mode);
        [DllImport("PelranixWordPred.dll", EntryPoint = "GetWordImeMode")]
        private static extern uint GetWordImeMode();
        /// <summary>
        /// The TransDicDirectory getter calls it first with null and uses the result as the buffer
        /// length, then calls it again to fill the buffer.
        /// </summary>
        [DllImport("PelranixWordPred.dll", EntryPoint = "GetTransDicDirectory")]
        private static extern uint GetTransDicDirectory(System.Text.StringBuilder dicDirectoryName);
        [DllImport("PelranixWordPred.dll", EntryPoint = "SetTransDicDirectory")]
        private static extern void SetTransDicDirectory(System.Text.StringBuilder dicDirectoryName);
        [DllImport("PelranixWordPred.dll", EntryPoint = "TransInit")]
        private static extern bool TransInit();
        [DllImport("PelranixWordPred.dll", EntryPoint = "TransFinish")]
        private static extern bool TransFinish();
        /// <summary>
        /// Its result is the candidate count; Convert treats zero as no candidates and returns
        /// null.
        /// </summary>
        [DllImport("PelranixWordPred.dll", EntryPoint = "Trans")]
        public static extern uint Trans(string Yomi);
        /// <summary>
        /// Convert calls it twice per candidate: with null for the length, then with a buffer one
        /// larger for the terminating character.
        /// </summary>
        [DllImport("PelranixWordPred.dll", EntryPoint = "TransGetCandidate")]
        public static extern int TransGetCandidate(uint index, System.Text.StringBuilder cand);
        [DllImport("PelranixWordPred.dll", EntryPoint = "TransStudy")]
        public static extern void TransStudy(string result, string read);
        [DllImport("PelranixWordPred.dll", EntryPoint = "TransRegisterWord")]
        public static extern void TransRegisterWord(string result, string read);
        [DllImport("PelranixWordPred.dll", EntryPoint = "TransClearRead")]
        public static extern IntPtr TransClearRead();
        /// <summary>
        /// Takes a raw ANSI pointer; Convert(max) frees that buffer as soon as this call returns,
        /// so the text is only valid during the call.
        /// </summary>
        [DllImport("PelranixWordPred.dll", EntryPoint = "TransAddRead")]
        public static extern IntPtr TransAddRead(IntPtr str);
        [DllImport("PelranixWordPred.dll", EntryPoint = "TransGetRead")]
        private static extern IntPtr TransGetRead();
        [DllImport("PelranixWordPred.dll", EntryPoint = "TransDelRead")]
        public static extern IntPtr TransDelRead();
        [DllImport("PelranixWordPred.dll", EntryPoint = "TransGetPre")]
        private static extern IntPtr TransGetPre();
        [DllImport("PelranixWordPred.dll", EntryPoint = "TransDelPre")]
        public static extern IntPtr TransDelPre();
        [DllImport("PelranixWordPred.dll", EntryPoint = "PelranixWordTrans")]
        public static extern uint PelranixWordTrans(uint max);
        [DllImport("PelranixWordPred.dll", EntryPoint = "TransGetCandidateCnt")]
        public static extern uint TransGetCandidateCnt();
        /// <summary>
        /// Same two-step sizing as TransGetCandidate, used by GetCandidateNow for the candidate at
        /// the current seek position.
        /// </summary>
        [DllImport("PelranixWordPred.dll", EntryPoint = "TransGetCandidateNow")]
        private static extern int TransGetCandidateNow(System.Text.StringBuilder cand);
        /// <summary>
        /// Convert(max) calls it with PELRANIX_CANDIDATE_FIRST and then PELRANIX_CANDIDATE_NEXT,
        /// stopping when it returns -1.
        /// </summary>
        [DllImport("PelranixWordPred.dll", EntryPoint = "TransCandidateSeek")]
        public static extern int TransCandidateSeek(uint pos, uint n);
        [DllImport("PelranixWordPred.dll", EntryPoint = "TransCandidateBookmarkClear")]
        public static extern void TransCandidateBookmarkClear();
        [DllImport("PelranixWordPred.dll", EntryPoint = "TransCandidateBookmark")]
        public static extern int TransCandidateBookmark(bool onoff);
        [DllImport("PelranixWordPred.dll", EntryPoint = "TransGetStructCandidates")]
        public static extern IntPtr TransGetStructCandidates();
        [DllImport("PelranixWordPred.dll", EntryPoint = "TransReleaseCand")]
        public static extern bool TransReleaseCand();
        [DllImport("PelranixWordPred.dll", EntryPoint = "PelranixTransExtract")]
        public static extern IntPtr PelranixTransExtract(uint start, uint max);
        [DllImport("PelranixWordPred.dll", EntryPoint = "PelranixTransExtractRelease")]
        public static extern void PelranixTransExtractRelease(IntPtr cd);



        // コンストラクタをprivateにして外部から new させない
        private PelranixWordPred()
        {
        }

        // インスタンスを返す
        public static PelranixWordPred GetInstance()
        {
            // The first call creates the wrapper and initializes the engine; later calls return it
            // untouched.
            if (pelranixWordPred == null) // もしインスタンスが未作成の場合
            {
                // Stored before moduleInitialize because that method assigns through the static
                // field rather than through this.
                pelranixWordPred = new PelranixWordPred();// 　新しいインスタンスを作成
                pelranixWordPred.moduleInitialize();  // 初期化を行っておく
            }

            return pelranixWordPred; // あればインスタンスを返す
        }
        
        public static PelranixWordPred ReGetInstance()
        {
            // Only an existing instance is rebuilt, with TransFinish run on the old one before
            // TransInit runs for the new one; if none exists yet, nothing is created and null is
            // returned.
            if (pelranixWordPred != null) // もしインスタンスが作成済みの場合
            {
                pelranixWordPred.Finalize();          // ファインナライズを行っておく
                pelranixWordPred = new PelranixWordPred();// 　新しいインスタンスを作成
                pelranixWordPred.moduleInitialize();  // 初期化を行っておく
            }

            return pelranixWordPred; // あればインスタンスを返す
        }

        // 各種設定を読み出してモジュールの初期化・設定を行う
        private void moduleInitialize()
        {
            PelranixReadSetting prs = PelranixReadSetting.GetInstance();
            // CandidateMode is applied both before and after the IME mode and dictionary folder
            // are set, so the engine holds it last.
            pelranixWordPred.CandidateMode = prs.CandidateMode;
            // An ImeMode of 0 (PELRANIX_IME_MODE_NON) leaves the engine's own IME mode as it is,
            // rather than overwriting it with zero.
            if (prs.ImeMode != 0)
            {
                pelranixWordPred.WordImeMode = prs.ImeMode;
            }
            // Set before Initialize, so TransInit runs with the configured dictionary folder
            // already in place.
            pelranixWordPred.TransDicDirectory = prs.TransDir;
            pelranixWordPred.CandidateMode = prs.CandidateMode;

            // TransInit's bool result is not kept; TransInitFlag asks the engine afresh when a
            // caller needs to know whether initialization worked.
            pelranixWordPred.Initialize();
        }

        #region プロパティ
        // WordPredの初期化状態を返す
        public bool TransInitFlag
        {
            get { return TransInitCheck(); }
        }

        // 読み文字列を指定／サーチ
        public string Yomi
        {
            get { return this.yomi; }
            set { this.yomi = value; }
        }

        // 試用モード（CandidateModeにのみ有効）
        // 0x00000010 :ユーザー辞書の語順に従う
        // 0x00000004 :候補を更新頻度の多い順に（有効）
        // 0x00000008 :試用オプション(辞書から、システム辞書のみ？)
        // 0x00000020 :候補を出現ランダムのタイミングごとに
        // 0x00000001 :処理を低負荷
        // 0xffffffff :将来の拡張のために預約

        public uint CandidateMode
        {
            // The value goes to the engine unchanged, and reads always come back from the engine
            // rather than from a field.
            get { return GetCandidateMode(); }
            set { SetCandidateMode(value); }
        }

        // システム辞書, ユーザー辞書の連結(使う前にTrueにしておいて)
        // 知的学習は行われません。
        public bool TrialLock
        {
            get { return GetTransTrialLock(); }
            set { SetTransTrialLock(value); }
        }

        // システム辞書のみ
        public bool ModeImeOnly
        {
            get { return GetModeImeOnly(); }
            set { SetModeImeOnly(value); }
        }

        // ユーザー辞書のみ
        public bool ModeUserOnly
        {
            get { return GetModeUserOnly(); }
            set { SetModeUserOnly(value); }
        }

        //mode : PELRANIX_IME_MODE_***
        public uint WordImeMode
        {
            get { return GetWordImeMode(); }
            set { SetWordImeMode(value); }
        }


        // 辞書のディレクトリ
        public string TransDicDirectory
        {
            get
            {
                // The call with null yields the length; one extra slot leaves room for the
                // terminator, so a reported length of 20 gives a capacity of 21.
                System.Text.StringBuilder sb = new System.Text.StringBuilder((int)GetTransDicDirectory(null) + 1);
                GetTransDicDirectory(sb);
                return sb.ToString();
            }
            set { SetTransDicDirectory(new System.Text.StringBuilder(value)); }
        }
        #endregion プロパティ

        #region メソッド
        // 変換エンジンの初期化・開放
        // 初期化を行う
        private void Initialize()
        {
            TransInit(); // 内部で初期化を行う
        }

        // wordPred開放しシステム辞書トライ更新
        public bool Finalize()
        {
            return TransFinish(); // 終了(終了時システム辞書のトライ等の更新)
        }

        // 変換の実行

        // 通常の変換です
        public string[] Convert()
        {
            // Cleared first, so a zero count returns null instead of the previous result.
            pelranixCandidates = null;

            uint candCount;
            //変換候補数を取得し、候補が取得できていたら実行
            if ((candCount = Trans(yomi)) != 0)
            {
                // One slot per reported candidate; indices sent to the engine are one-based, so a
                // count of 3 fetches candidates 1, 2 and 3 into slots 0, 1 and 2.
                pelranixCandidates = new string[candCount];
                for (uint i = 0; i < candCount; i++)
                {
                    // Plus one for the terminating character after the length reported by the null
                    // call.
                    System.Text.StringBuilder sb = new System.Text.StringBuilder(PelranixWordPred.TransGetCandidate(i + 1, null) + 1);
                    PelranixWordPred.TransGetCandidate(i + 1, sb);
                    pelranixCandidates[i] = sb.ToString();
                }
            }
            return pelranixCandidates;
        }

        // Read文字列をDllから
        public string GetReadDllYomi()
        {
            // Read as ANSI text; a null pointer from the engine gives null, as PtrToStringAnsi
            // does for IntPtr.Zero.
            return Marshal.PtrToStringAnsi(TransGetRead());
        }

        // 前側の Read文字列をDllから
        public string GetPreReadDllYomi()
        {
            return Marshal.PtrToStringAnsi(TransGetPre());
        }


        // 更新頻度優先の変換です
        // (ユーザー辞書から登録語順一致)
        public string[] Convert(uint max)
        {
            pelranixCandidates = null;

            // PelranixWordTrans takes only max, so the reading is handed over beforehand by
            // clearing and refilling the engine's read buffer.
            TransClearRead();	//Readのクリア
            // Marshalled as ANSI and freed right after TransAddRead returns.
            IntPtr read = Marshal.StringToHGlobalAnsi(yomi);
            TransAddRead(read);
            Marshal.FreeHGlobal(read);

            // 実行
            uint candCount = PelranixWordTrans(max); // 出現頻度の多い順（混合辞書）

            // The array is sized from the count PelranixWordTrans returns, and the walk stops there.
            pelranixCandidates = new string[candCount];
            // Member3までシーク
            int rr = PelranixWordPred.TransCandidateSeek(PelranixEnviroment.PELRANIX_CANDIDATE_FIRST, 0);
            // Stops at whichever comes first, the end of the seek (-1) or the array length; if
            // seeking ends early the remaining slots stay null, so a count of 5 with the seek
            // failing after 3 candidates gives three strings followed by two nulls.
            for (int i = 0; rr != -1 && i < candCount; i++)
            {
                pelranixCandidates[i] = this.GetCandidateNow(); ; // MeberX文字列取得
                rr = PelranixWordPred.TransCandidateSeek(PelranixEnviroment.PELRANIX_CANDIDATE_NEXT, 0); // next_member文字列取得
            }

            return pelranixCandidates;
        }

        public string GetCandidateNow()
        {
            // Same sizing as in Convert: the length from a null call plus one.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(TransGetCandidateNow(null) + 1);
            TransGetCandidateNow(sb);
            return sb.ToString();
        }
        #endregion メソッド
    }
}
