/*
 * Wraps the native logging DLL behind one lazily created instance whose properties read and write
 * the DLL's settings directly. GetInstance is the entry point: on first use it finishes any
 * session the DLL already reports, copies file names and on/off modes from PelranixReadSetting
 * into the DLL, then calls LogInit. Nothing is cached on the managed side, so every property get
 * calls into the DLL again. The public static imports such as WriteLog and AddCounter can also be
 * called without the instance.
 */
namespace Pelranix.CapsuleDll.Lowlevel
{
    using System.Runtime.InteropServices;
    using System.Text;
    using Pelranix.Data;

    /// <summary>
    /// PelranixLogOutDll の機能を使用するクラス
    /// </summary>
    internal class PelranixLogOut
    {
        /// <summary>
        /// Counter kinds for the type argument of AddCounter; each value is a separate bit.
        /// </summary>
        public const uint PELRANIX_COUNTER_CLICK = 0x0001;
        public const uint PELRANIX_COUNTER_CHAR = 0x0002;
        public const uint PELRANIX_COUNTER_CHARBS = 0x0004;

        /// <summary>
        /// The single shared instance, assigned only inside GetInstance; once it is non-null it is
        /// returned as is and the settings are not read again.
        /// </summary>
        private static PelranixLogOut pelranixLogOut;

        /// <summary>
        /// Private so that instances come only from GetInstance.
        /// </summary>
        private PelranixLogOut()
        {
        } 

        [DllImport("PelranixLogOut.dll")]
        private static extern bool LogInitCheck();
        [DllImport("PelranixLogOut.dll")]
        private static extern bool GetLoggingMode();
        [DllImport("PelranixLogOut.dll")]
        private static extern bool SetLoggingMode(bool Mode);
        [DllImport("PelranixLogOut.dll")]
        private static extern bool GetCounterMode();
        [DllImport("PelranixLogOut.dll")]
        private static extern bool SetCounterMode(bool Mode);
        [DllImport("PelranixLogOut.dll")]
        private static extern uint GetLogFile(StringBuilder LogFileNeme);
        [DllImport("PelranixLogOut.dll")]
        private static extern bool SetLogFile(StringBuilder LogFileNeme);
        [DllImport("PelranixLogOut.dll")]
        private static extern uint GetCounterFile(StringBuilder CounterFilename);
        [DllImport("PelranixLogOut.dll")]
        private static extern bool SetCounterFile(StringBuilder CounterFilename);
        [DllImport("PelranixLogOut.dll")]
        public static extern bool GetEvtLogMode();
        [DllImport("PelranixLogOut.dll")]
        public static extern bool SetEvtLogMode(bool Mode);
        [DllImport("PelranixLogOut.dll")]
        private static extern uint GetEvtLogFile(StringBuilder LogFileNeme);
        [DllImport("PelranixLogOut.dll")]
        private static extern bool SetEvtLogFile(StringBuilder LogFileNeme);
        [DllImport("PelranixLogOut.dll")]
        private static extern bool LogInit();
        [DllImport("PelranixLogOut.dll")]
        private static extern bool LogFinish();
        [DllImport("PelranixLogOut.dll")]
        public static extern bool WriteLog(string type, string msg);
        [DllImport("PelranixLogOut.dll")]
        public static extern int AddCounter(uint type, bool reset);
        [DllImport("PelranixLogOut.dll")]
        public static extern bool WriteEvtLog(string pMsgType, string pMessage);
        [DllImport("PelranixLogOut.dll")]
        public static extern bool WriteKeyEvtLog(string pMsgType, uint wParam, uint lParam);
        [DllImport("PelranixLogOut.dll")]
        public static extern bool WriteMouseEvtLog(string pMsgType, uint wParam, uint mouse_x, uint mouse_y);

        /// <summary>
        /// PelranixLogOutのインスタンスを取得します。外部からはこの関数で呼び出してください。
        /// </summary>
        /// <returns></returns>
        public static PelranixLogOut GetInstance()
        {
            if (pelranixLogOut == null)
            {
                pelranixLogOut = new PelranixLogOut();
                // If the DLL reports an earlier initialization, LogFinish is called first, before
                // any setting is changed and before LogInit runs again.
                if (pelranixLogOut.LogInitFlag) pelranixLogOut.Finalize();

                PelranixReadSetting pelranixReadSetting = Pelranix.Data.PelranixReadSetting.GetInstance();
                pelranixLogOut.LogFile = pelranixReadSetting.LogFile;
                pelranixLogOut.CounterFile = pelranixReadSetting.CounterFile;
                pelranixLogOut.LoggingMode = pelranixReadSetting.LoggingMode;
                pelranixLogOut.CounterMode = pelranixReadSetting.CounterMode;
                pelranixLogOut.EvtLogFile = pelranixReadSetting.EvtLogFile;
                pelranixLogOut.EvtLogMode = pelranixReadSetting.EvtLogMode;
                // LogInit runs only after all six settings have been pushed; its result is
                // ignored, so the instance is stored and returned even if initialization fails.
                pelranixLogOut.Initialize();
            }
            return pelranixLogOut;
        }

        /// <summary>
        /// Asks the DLL on every read whether logging is initialized.
        /// </summary>
        public bool LogInitFlag
        {
            get
            {
                return LogInitCheck();
            }
        }
        public bool LoggingMode
        {
            get
            {
                return GetLoggingMode();
            }
            set
            {
                SetLoggingMode(value);
            }
        }
        public bool CounterMode
        {
            get
            {
                return GetCounterMode();
            }
            set
            {
                SetCounterMode(value);
            }
        }
        public string LogFile
        {
            get
            {
                // Two-call pattern: the first call with a null buffer returns the name length, the
                // buffer gets one extra slot for the terminating null, and the second call fills
                // it; a 12-character path gives capacity 13.
                StringBuilder CStr = new StringBuilder((int)GetLogFile(null) + 1);
                GetLogFile(CStr);
                return CStr.ToString();
            }
            set
            {
                // The string is wrapped in a StringBuilder to match the import's parameter type;
                // the bool result of SetLogFile is dropped, as it is in the other setters.
                SetLogFile(new StringBuilder(value));
            }
        }
        public string CounterFile
        {
            get
            {
                StringBuilder sb = new StringBuilder((int)GetCounterFile(null) + 1);
                GetCounterFile(sb);
                return sb.ToString();
            }
            set
            {
                SetCounterFile(new StringBuilder(value));
            }
        }
        public bool EvtLogMode
        {
            get
            {
                return GetEvtLogMode();
            }
            set
            {
                SetEvtLogMode(value);
            }
        }
        public string EvtLogFile
        {
            // string型のPublicを返す
            get
            {
                // 格納する変数のサイズを取得する。
                StringBuilder CStr = new StringBuilder((int)GetEvtLogFile(null) + 1);
                GetEvtLogFile(CStr);
                return CStr.ToString();
            }
            // string型を引数に持つPublicを定義する
            set
            {
                SetEvtLogFile(new StringBuilder(value));
            }
        }

        public bool Initialize()
        {
            return LogInit();
        }
        /// <summary>
        /// Returns LogFinish's result unchanged; GetInstance calls it to close a session that was
        /// already open.
        /// </summary>
        public bool Finalize()
        {
            return LogFinish();
        }
    }
}
