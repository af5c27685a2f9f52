/*
 * Exposes the native shared-memory functions of PelranixComnMem.dll as instance methods over one
 * stored handle. Init, InitCheck and Finish act library-wide and take no handle. Create stores the
 * handle it returns and every later call passes it, so a second Create replaces the first. Read
 * and Write choose between the plain and Ex native entry points by the sign of the wait time.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace Pelranix.Common.CommonMemory
{
    /// <summary>
    /// Wraps one handle to a named shared-memory area in PelranixComnMem.dll. Create must succeed
    /// before any other instance call, since they all pass the stored handle.
    /// </summary>
    public class WelbeVio
    {
        /// <summary>
        /// Write returns one of these codes; PelranixComnMemBase treats only SUCCESS as a completed
        /// write.
        /// </summary>
        public const int PELRANIX_COMNMEM_RESULT_SUCCESS = 0;
        public const int PELRANIX_COMNMEM_RESULT_FAILURE = 1;
        public const int PELRANIX_COMNMEM_RESULT_READWAIT = 2;

        /// <summary>
        /// No CharSet is given, so string and StringBuilder arguments are marshalled as ANSI text;
        /// the native read fills the StringBuilder up to readSize.
        /// </summary>
        [DllImport("PelranixComnMem.dll")]
        private static extern bool PelranixMemInitCheck();

        [DllImport("PelranixComnMem.dll")]
        private static extern bool PelranixMemInit();

        [DllImport("PelranixComnMem.dll")]
        private static extern bool PelranixMemFinish();

        [DllImport("PelranixComnMem.dll")]
        private static extern int PelranixMemCreate(string id);
        [DllImport("PelranixComnMem.dll")]
        private static extern int PelranixMemCreateEx(string id, int memSize1, int memSize2);

        [DllImport("PelranixComnMem.dll")]
        private static extern bool PelranixMemRelease(int handler);

        [DllImport("PelranixComnMem.dll")]
        private static extern int PelranixGetMemSizeRead(int handler);
        [DllImport("PelranixComnMem.dll")]
        private static extern int PelranixGetMemSizeWrite(int handler);

        [DllImport("PelranixComnMem.dll")]
        private static extern int PelranixMemRead(int handler, StringBuilder readData, int readSize);
        [DllImport("PelranixComnMem.dll")]
        private static extern int PelranixMemReadEx(int handler, StringBuilder readData, int readSize, int waitTime);

        [DllImport("PelranixComnMem.dll")]
        private static extern int PelranixMemWrite(int handler, string writeData, bool overWrite);
        [DllImport("PelranixComnMem.dll")]
        private static extern int PelranixMemWriteEx(int handler, string writeData, bool overWrite, int waitTime);
        [DllImport("PelranixComnMem.dll")]
        private static extern bool PelranixMemAppend(int handler, string writeData);
        [DllImport("PelranixComnMem.dll")]
        private static extern bool PelranixMemAppendEx(int handler, string writeData, int waitTime);

        /// <summary>
        /// Holds the value from the last Create, including a negative failure value; it stays 0
        /// before any Create.
        /// </summary>
        private int handler;

        public bool InitCheck()
        {
            return PelranixMemInitCheck();
        }

        public bool Init()
        {
            return PelranixMemInit();
        }

        public bool Finish()
        {
            return PelranixMemFinish();
        }

        public int Create(string id)
        {
            this.handler = PelranixMemCreate(id);
            return this.handler;
        }
        /// <summary>
        /// PelranixComnMemBase.Initialize passes the write size as memSize1 and the read size as
        /// memSize2.
        /// </summary>
        public int Create(string id, int memSize1, int memSize2)
        {
            this.handler = PelranixMemCreateEx(id, memSize1, memSize2);
            return this.handler;
        }
        public bool Release()
        {
            return PelranixMemRelease(this.handler);
        }
        public int GetMemSizeRead()
        {
            return PelranixGetMemSizeRead(this.handler);
        }
        public int GetMemSizeWrite()
        {
            return PelranixGetMemSizeWrite(this.handler);
        }
        public int Read(StringBuilder readData, int readSize)
        {
            return PelranixMemRead(this.handler, readData, readSize);
        }
        /// <summary>
        /// A negative waitTime, such as the base class default -1, selects the plain read; zero or
        /// more goes to the Ex variant with that wait. PelranixComnMemBase counts a positive result
        /// as data read.
        /// </summary>
        public int Read(StringBuilder readData, int readSize, int waitTime)
        {
            int ret;

            if (waitTime < 0)
            {
                ret = PelranixMemRead(this.handler, readData, readSize);
            }
            else
            {
                ret = PelranixMemReadEx(this.handler, readData, readSize, waitTime);
            }

            return ret;
        }
        public int Write(string writeData, bool overWrite)
        {
            return PelranixMemWrite(this.handler, writeData, overWrite);
        }
        /// <summary>
        /// Uses the same sign rule as Read: a negative waitTime selects the plain write, otherwise
        /// the Ex variant.
        /// </summary>
        public int Write(string writeData, bool overWrite, int waitTime)
        {
            int ret;

            if (waitTime < 0)
            {
                ret = PelranixMemWrite(this.handler, writeData, overWrite);
            }
            else
            {
                ret = PelranixMemWriteEx(this.handler, writeData, overWrite, waitTime);
            }
            return ret;
        }

        /// <summary>
        /// Unlike Write, the append calls return a bool rather than a result code.
        /// </summary>
        public bool Append(string writeData)
        {
            return PelranixMemAppend(this.handler, writeData);
        }
        public bool Append(string writeData, int waitTime)
        {
            return PelranixMemAppendEx(this.handler, writeData, waitTime);
        }

    }
}
