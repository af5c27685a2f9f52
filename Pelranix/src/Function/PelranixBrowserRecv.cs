/*
 * Takes command text that the browser writes into a shared-memory channel, runs it as macro
 * candidates, and writes a one-line reply back through the same interface object. PollingCmdStart
 * arms an asynchronous read whose callback, PelranixBrowserCommand, runs the command and then arms
 * the next read. This repeats until bRecvEnd is set by PollingCmdStop or Finalize. The interface
 * base, macro parser and URL predictor are static, so every instance and call shares them. The
 * same channel also carries the URL candidate list out, and BrowserUrlStudy turns a tab-separated
 * report into a learning call.
 */
using System;
using System.Runtime.InteropServices;
using Pelranix.Common.CommonMemory;
using Pelranix.CapsuleDll.Common;
using Pelranix.CapsuleDll.Lowlevel;
using Pelranix.CapsuleDll.Predication;
using Pelranix.Data;

namespace Pelranix.Function
{
    /// <summary>
    /// Receives commands from the browser over the "BrowserToPelranix" shared memory and answers with
    /// "OK" or "NG". It also sends URL candidates and records URLs the browser reports.
    /// </summary>
    internal class PelranixBrowserRecv
    {
        private static PelranixBrowserInterfaceBase petebrowserinterfacebase = new PelranixBrowserInterfaceBase();
        private static PelranixGlobalVariable peteglobalvariable = PelranixGlobalVariable.GetInstance();
        private static PelranixMacro petemacro = new PelranixMacro(PelranixEnviroment.PETEBROWSER_MACROHANDLE);
        private static PelranixUrlPred peteurlpred = PelranixUrlPred.GetInstance();

        /// <summary>
        /// Lazily created by GetInstance; the check-then-create has no locking.
        /// </summary>
        private static PelranixBrowserRecv pelranixBrowserRecv = null;

        /// <summary>
        /// Only OK, NG and UNKNOWN produce a reply; ELSE, which is set when an exit-type function
        /// is run, makes BrowserCommandExecute write nothing.
        /// </summary>
        private int PELRANIX_RESP_OK = 1;
        private int PELRANIX_RESP_NG = 2;
        private int PELRANIX_RESP_ELSE = 3;
        private int PELRANIX_RESP_UNKNOWN = 0;
        /// <summary>
        /// Checked by the read callback after each command; while it is false the callback arms
        /// another read.
        /// </summary>
        private bool bRecvEnd = false;

        public PelranixBrowserRecv()
        {
            // Because the interface base is static, each construction writes the same channel ID
            // and write size again; BrowserUrlCandSet limits its reply with GetMemSizeWrite().
            petebrowserinterfacebase.MemID = "BrowserToPelranix";
            petebrowserinterfacebase.WriteMemSize = 10240;
        }

        public static PelranixBrowserRecv GetInstance()
        {
            if (pelranixBrowserRecv == null)
            {
                pelranixBrowserRecv = new PelranixBrowserRecv();
            }
            return pelranixBrowserRecv;
        }

        public Boolean Initialize()
        {
            return(petebrowserinterfacebase.Initialize());
        }

        public Boolean Finalize()
        {
            // bRecvEnd is set before ThreadExit, so a callback that is still running does not arm
            // a new read after shutdown.
            if (petemacro.MacroInitStat())
            {
                petemacro.Finalize();
            }
            bRecvEnd = true;
            petebrowserinterfacebase.ThreadExit();
            return (petebrowserinterfacebase.Finalize());
        }

        public void PollingCmdStart()
        {
            // The flag is cleared before the read is armed; otherwise the first callback would
            // stop the loop at once.
            bRecvEnd = false;
            petebrowserinterfacebase.AsyncMemReadInfinite(PelranixBrowserCommand);
        }

        public void PollingCmdStop()
        {
            bRecvEnd = true;
            petebrowserinterfacebase.SuspendReadInfinite();
        }

        /// <summary>
        /// While the global exit flag is set, commands are read but not run, and reading continues
        /// until bRecvEnd is set.
        /// </summary>
        private void PelranixBrowserCommand(String cmd)
        {
            if (!peteglobalvariable.PelranixExitFlag)
            {
                BrowserCommandExecute(cmd);
            }
            if (!bRecvEnd)
            {
                petebrowserinterfacebase.AsyncMemReadInfinite(PelranixBrowserCommand);
            }
        }

        private void BrowserCommandExecute(String cmd)
        {
            int result;
            // Newlines become spaces so the macro parser receives a single line; tabs stay, as
            // they part the title from the URL of a URL to study.
            string repcmd = cmd.Replace("\n", " ");
            // A command the macro parser rejects gets NG. Finalize runs on both paths, so the next
            // command starts from a fresh parse.
            if (petemacro.Initialize(repcmd))
            {
                result = BrowserExecMacro();
            }
            else
            {
                result = PELRANIX_RESP_NG;
            }
            petemacro.Finalize();

            //make response msg
            if (result == PELRANIX_RESP_OK)
            {
                petebrowserinterfacebase.AsyncMemWrite("OK\n", null);
            }
            // UNKNOWN comes back when the parse gives no candidates, so the browser still gets NG
            // rather than no reply.
            if (result == PELRANIX_RESP_NG ||
                result == PELRANIX_RESP_UNKNOWN)
            {
                petebrowserinterfacebase.AsyncMemWrite("NG\n", null);
            }
        }

        private int BrowserExecMacro()
        {
            // Worked example: candidates [normal, EXIT] give OK and then ELSE. With [EXIT,
            // normal], ELSE stays, because once res is ELSE the update is skipped. A non-null
            // empty array leaves UNKNOWN.
            int res = PELRANIX_RESP_UNKNOWN;
            // Exit-type functions change the response to PELRANIX_RESP_ELSE.
            int[] PERMIT_FUNCTION = {   (int)KeybFuncId.PELRANIX_KEYB_EXIT,
                                        (int)KeybFuncId.PELRANIX_KEYB_REQUEST_EXIT,
                                        (int)KeybFuncId.PELRANIX_KEYB_ABORT_EXIT};

            MacroCandidate[] macrocand = petemacro.GetMacroCandidates();
            if (macrocand == null)
            {
                return res;
            }

            foreach (var item in macrocand)
            {
                // Lock macros are not sent, but they still count toward the response code below.
                if (!PelranixMacro.IsLockMacro((int)item.fnc))
                {
                    // The argument is copied into unmanaged ANSI memory, and that pointer is
                    // passed as the message parameter.
                    PelranixTools.PelranixSendMessage(item.grp,
                                              item.fnc,
                                              Marshal.StringToHGlobalAnsi(item.arg));
                }

                if (res == PELRANIX_RESP_UNKNOWN || res == PELRANIX_RESP_OK)
                {
                    res = PELRANIX_RESP_OK;
                    for (int i = 0; i < PERMIT_FUNCTION.Length; i++)
                    {
                        if ((int)item.fnc == PERMIT_FUNCTION[i])
                        {
                            res = PELRANIX_RESP_ELSE;
                        }
                    }
                }
            }
            return res;
        }

        public void BrowserUrlCandSet(UInt32 maxcand)
        {
            // The header line is always written, even when there are no candidates.
            String strBuff = "UrlCandidates\n";

            PelranixUrlPred.PelranixUrlTrans(maxcand);
            UrlCandidate[] urlcand = peteurlpred.Convert();
            if (urlcand != null)
            {
                foreach (var item in urlcand)
                {
                    String strBuff2;

                    //title, tab, url, \n
                    strBuff2 = item.title + "\t" + item.url + "\n";
                    //write size limit
                    if (strBuff.Length + strBuff2.Length > petebrowserinterfacebase.GetMemSizeWrite())
                    {
                        break;
                    }
                    strBuff += strBuff2;
                }
            }
            petebrowserinterfacebase.AsyncMemWrite(strBuff, null);
        }

        public void BrowserUrlStudy(String buff)
        {
            String[] str;
            String strBuff = buff.Replace('\r','\0').Replace('\n','\0');
            str = strBuff.Split('\t');
            if (str.Length >= 2)
            {
                PelranixUrlPred.UrlPredStudy(str[1], str[0]);
            }
        }
    }
}
