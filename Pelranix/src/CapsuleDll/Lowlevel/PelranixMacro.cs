/*
 * Drives one native macro slot, chosen by a handle from 0 to 9, through init, reading a macro
 * string, walking its candidates and finishing. ExecMacro walks the candidates and sends each one
 * as a message through PelranixTools, while GetMacroCandidates copies them into MacroCandidate
 * objects. A rejected handle leaves the slot at -1, and most methods then return a fixed result
 * without calling the DLL. MacroInitStat is the exception and passes -1 through.
 */
namespace Pelranix.CapsuleDll.Lowlevel
{
    using System;
    using System.Runtime.InteropServices;
    using System.Text;
    using Pelranix.Data;

    /// <summary>
    /// Plain holder filled by GetMacroCandidates with one candidate's group, function value and
    /// argument text.
    /// </summary>
    public class MacroCandidate
    {
        // 処理グループ
        public UInt32 grp;
        // ファンクションインデックス
        public IntPtr fnc;
        // 処理引数
        public string arg;
    }

    /// <summary>
    /// PelranixMacroDll の機能を使用するクラス
    /// </summary>
    internal class PelranixMacro : IDisposable
    {
        /// <summary>
        /// Exclusive upper bound for handles; with 10 the constructor accepts 0 through 9.
        /// </summary>
        public static int PELRANIX_MACROHANDLE_MAX = 10;

        private MacroCandidate[] pelranixCandidates;

        /// <summary>
        /// -1 means no slot; it stays -1 when the constructor rejects a handle such as 10 or -3.
        /// </summary>
        private int pelranixMacroHandle = -1;

        [DllImport("PelranixMacro.dll")]
        private static extern bool MacroInitCheck(int pmHandle);
        [DllImport("PelranixMacro.dll")]
        private static extern bool MacroInit(int pmHandle, uint max);
        [DllImport("PelranixMacro.dll")]
        private static extern bool ReadMacro(int pmHandle, string str);
        [DllImport("PelranixMacro.dll")]
        private static extern bool MacroFinish(int pmHandle);
        [DllImport("PelranixMacro.dll")]
        private static extern int MacroGetCandidateNow(int pmHandle, out IntPtr group, out IntPtr func, StringBuilder arg);
        [DllImport("PelranixMacro.dll")]
        private static extern bool IsLockMacroCancel(int fnc);
        [DllImport("PelranixMacro.dll")]
        public static extern bool IsLockMacro(int func);
        [DllImport("PelranixMacro.dll")]
        private static extern int MacroCandidateSeek(int pmHandle, uint pos, uint n);
        [DllImport("PelranixMacro.dll")]
        private static extern uint MacroGetCandidateCnt(int pmHandle);
        [DllImport("PelranixMacro.dll")]
        private static extern uint MacroGetCandidate(int pmHandle, uint n, out IntPtr group, out IntPtr func, StringBuilder arg);

        public PelranixMacro(int pmHandle)
        {
            if ((pmHandle >= 0) && (pmHandle < PELRANIX_MACROHANDLE_MAX))
            {
                this.pelranixMacroHandle = pmHandle;
            }
        }

        /// <summary>
        /// Does nothing; the native slot is released only by Finalize.
        /// </summary>
        public void Dispose()
        {
        }

        public bool MacroInitStat()
        {
            return PelranixMacro.MacroInitCheck(this.pelranixMacroHandle);
        }

        public bool Initialize(string macro)
        {
            return this.Initialize(macro, 0);
        }

        public bool Initialize(string macro, uint max)
        {
            if (this.pelranixMacroHandle >= 0)
            {
                // Both calls always run, even if MacroInit fails, and the result is true only when
                // both succeed.
                bool bStat = PelranixMacro.MacroInit(this.pelranixMacroHandle, max);
                bool pStat = PelranixMacro.ReadMacro(this.pelranixMacroHandle, macro);
                return bStat & pStat;
            }
            return false;
        }

        public bool Finalize()
        {
            if (this.pelranixMacroHandle >= 0)
            {
                return PelranixMacro.MacroFinish(this.pelranixMacroHandle);
            }
            return false;
        }

        public bool IsPelranixLockMacroCancel()
        {
            if (this.pelranixMacroHandle >= 0)
            {
                IntPtr group = new IntPtr(0);
                IntPtr func = new IntPtr(0);
                // The null-buffer call yields the argument length and the second call fills a
                // buffer one larger; only func is then used, to ask whether the current
                // candidate's lock may be cancelled.
                StringBuilder arg = new StringBuilder(PelranixMacro.MacroGetCandidateNow(this.pelranixMacroHandle, out group, out func, null) + 1);
                PelranixMacro.MacroGetCandidateNow(this.pelranixMacroHandle, out group, out func, arg);
                return PelranixMacro.IsLockMacroCancel(func.ToInt32());
            }
            return false;
        }

        public bool ExecMacro(bool start)
        {
            return this.ExecMacro(start, true);
        }

        public bool ExecMacro(bool start, bool lockexecf)
        {
            IntPtr group = new IntPtr(0);
            IntPtr func = new IntPtr(0);
            if (this.pelranixMacroHandle < 0)
            {
                return true;
            }

            int ret;
            // With start the walk seeks PELRANIX_CANDIDATE_FIRST; otherwise it uses the same NEXT
            // seek the loop advances with, so calling again with false carries on from where a
            // walk stopped.
            if (start)
            {
                ret = PelranixMacro.MacroCandidateSeek(this.pelranixMacroHandle, PelranixEnviroment.PELRANIX_CANDIDATE_FIRST, 0);            
            }
            else
            {
                ret = PelranixMacro.MacroCandidateSeek(this.pelranixMacroHandle, PelranixEnviroment.PELRANIX_CANDIDATE_NEXT, 0);
            }
            // -1 ends the walk; any other seek result is taken as the current argument's length,
            // and the buffer gets one more.
            while (ret != -1)
            {
                StringBuilder arg = new StringBuilder(ret + 1);
                PelranixMacro.MacroGetCandidateNow(this.pelranixMacroHandle, out group, out func, arg);
                // A lock function is sent and ends the walk with false only when lockexecf is
                // true; with lockexecf false it is skipped unsent. Other functions are always sent
                // and the walk continues.
                if (IsLockMacro(func.ToInt32()))
                {
                    if (lockexecf)
                    {
                        // 排他制御機能付ファンクションは処理が返されるまで次を処理しない。
                        PelranixTools.PelranixSendMessage((uint)group.ToInt32(), func, Marshal.StringToHGlobalAnsi(arg.ToString()));
                        return false;
                    }
                }
                else
                {
                    // 排他制御機能無し関数
                    PelranixTools.PelranixSendMessage((uint)group.ToInt32(), func, Marshal.StringToHGlobalAnsi(arg.ToString()));
                }
                ret = PelranixMacro.MacroCandidateSeek(this.pelranixMacroHandle, PelranixEnviroment.PELRANIX_CANDIDATE_NEXT, 0);
            }

            // true means the candidates ran out or there is no valid slot.
            return true;
        }

        public MacroCandidate[] GetMacroCandidates()
        {
            // Reset first, so no valid slot or zero candidates yields null rather than an empty
            // array or a stale result.
            this.pelranixCandidates = null;
            if (this.pelranixMacroHandle < 0)
            {
                return this.pelranixCandidates;
            }
            uint numberOfCandidates = PelranixMacro.MacroGetCandidateCnt(this.pelranixMacroHandle);
            if (numberOfCandidates != 0)
            {
                this.pelranixCandidates = new MacroCandidate[(int)numberOfCandidates];

                for (uint i = 0; i < numberOfCandidates; ++i)
                {
                    this.pelranixCandidates[(int)i] = new MacroCandidate();

                    IntPtr group;

                    // The DLL numbers candidates from 1, so index i asks for i + 1; the
                    // null-buffer call gives the argument length, and fnc is written straight into
                    // the candidate.
                    StringBuilder arg = new StringBuilder((int)PelranixMacro.MacroGetCandidate(this.pelranixMacroHandle, i + 1, out group, out this.pelranixCandidates[(int)i].fnc, null) + 1);

                    PelranixMacro.MacroGetCandidate(this.pelranixMacroHandle, i + 1, out group, out this.pelranixCandidates[(int)i].fnc, arg);


                    this.pelranixCandidates[(int)i].grp = (uint)(group).ToInt32();
                    this.pelranixCandidates[(int)i].arg = arg.ToString();
                }
            }
            return this.pelranixCandidates;
        }
    }
}
