/*
 * Exposes settings read by a native library as a single shared object with read-only properties.
 * Construction initializes the library, asks it to read a base and a master settings file whose
 * names come from SettingFileNames, and records whether that read succeeded. Every property getter
 * then calls straight into the library, so no value is cached on the managed side and each read
 * reflects the library's current state. ReGetInstance ends the current native session through
 * Finalize and builds a fresh instance, which reruns initialization and the read.
 */
using System;
using System.Linq.Expressions;
using System.Windows.Forms;
using System.Text;
using System.Runtime.InteropServices;

namespace Pelranix.Data
{
    /// <summary>
    /// The constructor has no access modifier and so is private; GetInstance and ReGetInstance are
    /// the only ways to get an instance, and both store it in the static field.
    /// </summary>
    class PelranixReadSetting
    {
        /// <summary>
        /// Result of the native read made in the constructor; set once per instance and exposed
        /// through GoodReadSetting.
        /// </summary>
        bool goodReadSetting;

        /// <summary>
        /// Shared instance; null until the first GetInstance or ReGetInstance call, after which it
        /// is only ever replaced with a new object and never set back to null.
        /// </summary>
        private static PelranixReadSetting pelranixReadSetting = null;

        /// <summary>
        /// Every import below binds by method name to an export of the same library. With no
        /// CharSet given, string and StringBuilder arguments are marshalled as ANSI, and bool
        /// results as a four-byte Win32 BOOL. Imports returning IntPtr hand back a pointer to text
        /// held by the library; the getters copy that text into a managed string and never free the
        /// pointer.
        /// </summary>
        [DllImport("PelranixReadSettings.dll")]
        static extern bool SettingInit();
        [DllImport("PelranixReadSettings.dll")]
        static extern bool PelranixReadSettings(string SettingFilename, string SettingMasterFilename);
        [DllImport("PelranixReadSettings.dll")]
        static extern uint GetSettingFile(StringBuilder SettingFilename);
        [DllImport("PelranixReadSettings.dll")]
        static extern uint GetSettingMasterFile(StringBuilder SettingFilename);
        [DllImport("PelranixReadSettings.dll")]
        static extern uint SPGetPelranixMaxCandidates();
        [DllImport("PelranixReadSettings.dll")]
        static extern IntPtr SPGetLogFile();
        [DllImport("PelranixReadSettings.dll")]
        static extern IntPtr SPGetCounterFile();
        [DllImport("PelranixReadSettings.dll")]
        static extern bool SPGetLoggingMode();
        [DllImport("PelranixReadSettings.dll")]
        static extern bool SPGetCounterMode();
        [DllImport("PelranixReadSettings.dll")]
        static extern IntPtr SPGetEvtLogFile();
        [DllImport("PelranixReadSettings.dll")]
        static extern bool SPGetEvtLogMode();
        [DllImport("PelranixReadSettings.dll")]
        static extern IntPtr SPGetKillOnQuit();
        [DllImport("PelranixReadSettings.dll")]
        static extern uint SPGetKillProcessWait();
        [DllImport("PelranixReadSettings.dll")]
        static extern IntPtr SPGetProcessOnQuit();
        [DllImport("PelranixReadSettings.dll")]
        static extern IntPtr SPGetPelranixBrowserKeyCfg();
        [DllImport("PelranixReadSettings.dll")]
        static extern IntPtr SPGetPelranixBrowserHome();
        [DllImport("PelranixReadSettings.dll")]
        static extern IntPtr SPGetPelranixBrowserMacroAtInput();
        [DllImport("PelranixReadSettings.dll")]
        static extern IntPtr SPGetPelranixBrowserMacroAtInputEnd();
        [DllImport("PelranixReadSettings.dll")]
        static extern IntPtr SPGetPelranixBrowserMacroAtEnd();
        [DllImport("PelranixReadSettings.dll")]
        static extern int SPGetPelranixBrowserScanSpeed();
        [DllImport("PelranixReadSettings.dll")]
        static extern IntPtr SPGetPelranixBrowserFontSize();
        [DllImport("PelranixReadSettings.dll")]
        static extern bool SPGetPelranixBrowserFontBold();
        [DllImport("PelranixReadSettings.dll")]
        static extern int SPGetTimerInterval();
        [DllImport("PelranixReadSettings.dll")]
        static extern int SPGetTimerCtDefault();
        [DllImport("PelranixReadSettings.dll")]
        static extern int SPGetLockInterval();
        [DllImport("PelranixReadSettings.dll")]
        static extern int SPGetLockIntervalSlow();
        [DllImport("PelranixReadSettings.dll")]
        static extern int SPGetLockIntervalQuick();
        [DllImport("PelranixReadSettings.dll")]
        static extern bool SPGetTimerFlag();
        [DllImport("PelranixReadSettings.dll")]
        static extern bool SPGetHardKeyFlag();
        [DllImport("PelranixReadSettings.dll")]
        static extern bool SPGetHardKeyboardOpt();
        [DllImport("PelranixReadSettings.dll")]
        static extern bool SPGetMultiSwitch();
        [DllImport("PelranixReadSettings.dll")]
        static extern int SPGetHK_Active_Mode();
        [DllImport("PelranixReadSettings.dll")]
        static extern int SPGetHK_Eiji_Mode();
        [DllImport("PelranixReadSettings.dll")]
        static extern int SPGetHK_Mode();
        [DllImport("PelranixReadSettings.dll")]
        static extern int SPGetHK_InputMode();
        [DllImport("PelranixReadSettings.dll")]
        static extern int SPGetHK_Kanji();
        [DllImport("PelranixReadSettings.dll")]
        static extern int SPGetHK_Kigou();
        [DllImport("PelranixReadSettings.dll")]
        static extern int SPGetHK_Tango();
        [DllImport("PelranixReadSettings.dll")]
        static extern int SPGetHK_dakuten();
        [DllImport("PelranixReadSettings.dll")]
        static extern int SPGetHK_handakuten();
        [DllImport("PelranixReadSettings.dll")]
        static extern int SPGetHK_Smallkana();
        [DllImport("PelranixReadSettings.dll")]
        static extern uint SPGetPelranixFrameWidth();
        [DllImport("PelranixReadSettings.dll")]
        static extern IntPtr SPGetKeyCfgFile();
        [DllImport("PelranixReadSettings.dll")]
        static extern IntPtr SPGetColorCfgFile();
        [DllImport("PelranixReadSettings.dll")]
        static extern IntPtr SPGetTransDir();
        [DllImport("PelranixReadSettings.dll")]
        static extern IntPtr SPGetOperationDir();
        [DllImport("PelranixReadSettings.dll")]
        static extern IntPtr SPGetUrlPredDir();
        [DllImport("PelranixReadSettings.dll")]
        static extern IntPtr SPGetAuthenCfgFile();
        [DllImport("PelranixReadSettings.dll")]
        static extern IntPtr SPGetAuthen2CfgFile();
        [DllImport("PelranixReadSettings.dll")]
        static extern uint SPGetMainWindowSize();
        [DllImport("PelranixReadSettings.dll")]
        static extern uint SPGetPelranixMediumFontSize();
        [DllImport("PelranixReadSettings.dll")]
        static extern uint SPGetPelranixMediumFontSizeX();
        [DllImport("PelranixReadSettings.dll")]
        static extern uint SPGetPelranixMediumFontSizeY();
        [DllImport("PelranixReadSettings.dll")]
        static extern bool SPGetPelranixFontBold();
        [DllImport("PelranixReadSettings.dll")]
        static extern int SPGetPelranixPressKey();
        [DllImport("PelranixReadSettings.dll")]
        static extern int SPGetPelranixPressKey2();
        [DllImport("PelranixReadSettings.dll")]
        static extern int SPGetPelranixPressKey3();
        [DllImport("PelranixReadSettings.dll")]
        static extern int SPGetPelranixPressKey4();
        [DllImport("PelranixReadSettings.dll")]
        static extern int SPGetPelranixPressKey5();
        [DllImport("PelranixReadSettings.dll")]
        static extern uint SPGetPelranixSameGroupMax();
        [DllImport("PelranixReadSettings.dll")]
        static extern uint SPGetPelranixMetricsMode();
        [DllImport("PelranixReadSettings.dll")]
        static extern bool SPGetPelranixMouseOnScan();
        [DllImport("PelranixReadSettings.dll")]
        static extern uint SPGetForceMouseMove();
        [DllImport("PelranixReadSettings.dll")]
        static extern bool SPGetBeepMode();
        [DllImport("PelranixReadSettings.dll")]
        static extern uint SPGetOsType();
        [DllImport("PelranixReadSettings.dll")]
        static extern uint SPGetImeMode();
        [DllImport("PelranixReadSettings.dll")]
        static extern uint SPGetCandidateMode();
        [DllImport("PelranixReadSettings.dll")]
        static extern int SPGetPelranixWindPos();
        [DllImport("PelranixReadSettings.dll")]
        static extern int SPGetDesktopPos();
        [DllImport("PelranixReadSettings.dll")]
        static extern int SPGetMouseMoveValue();
        /// <summary>
        /// Called only from Finalize.
        /// </summary>
        [DllImport("PelranixReadSettings.dll")]
        static extern bool SettingFinish();

        /// <summary>
        /// Order matters: SettingInit runs before PelranixReadSettings, and the read result is kept
        /// rather than thrown, so callers must check GoodReadSetting before trusting any value.
        /// </summary>
        PelranixReadSetting()
        {
            // The return value is ignored; only the outcome of the read below is recorded.
            SettingInit();
            // Supplies the base and master file names that are passed to the read.
            SettingFileNames sfn = SettingFileNames.GetInstance();
            // A false result does not stop construction, so the instance is still stored and its
            // getters still call into the library.
            goodReadSetting = PelranixReadSettings(sfn.BaseSettingFile, sfn.MasterSettingFile);
        }

        public static PelranixReadSetting GetInstance()
        {
            // Lazy creation: the first call pays for native initialization and the file read, and
            // later calls return the same object without reading again.
            if (pelranixReadSetting == null)
            {
                pelranixReadSetting = new PelranixReadSetting();
            }
            return pelranixReadSetting;
        }

        public static PelranixReadSetting ReGetInstance()
        {
            if (pelranixReadSetting != null)
            {
                // Ends the previous native session through SettingFinish before the new
                // constructor calls SettingInit again; the bool result is discarded.
                pelranixReadSetting.Finalize();
            }
            // Old references stay usable, and because the imports are static, their getters read
            // the same library state as the new instance; only GoodReadSetting can differ, since
            // it is stored per instance.
            pelranixReadSetting = new PelranixReadSetting();
            return pelranixReadSetting;
        }

        /// <summary>
        /// Reflects only the read done when this instance was built, not any later native state.
        /// </summary>
        public bool GoodReadSetting
        {
            get { return goodReadSetting; }
        }

        public string SettingFile
        {
            get
            {
                // Two-call sizing: the null call's return value is taken as the name's length and
                // one is added, so a returned 20 gives a capacity of 21, the text plus a
                // terminating character.
                StringBuilder wFileName = new StringBuilder((int)GetSettingFile(null) + 1);
                // The second call fills the buffer; its return value is not checked.
                GetSettingFile(wFileName);
                return wFileName.ToString();
            }
        }

        public string SettingMasterFile
        {
            get
            {
                // Same sizing as SettingFile: one more than the length returned by the null call.
                StringBuilder wFileName = new StringBuilder((int)GetSettingMasterFile(null) + 1);
                GetSettingMasterFile(wFileName);
                return wFileName.ToString();
            }
        }
 
       /// <summary>
       /// Numeric and bool getters return the library's value unchanged, with no range check or
       /// conversion, and every access makes a new native call.
       /// </summary>
       public uint PelranixMaxCandidates
       {
          get{return SPGetPelranixMaxCandidates();}
       } 
       
       public string LogFile
       {
          // PtrToStringAnsi copies the native text into a new string on each access and returns
          // null when given a null pointer, so any string setting can come back null.
          get{return Marshal.PtrToStringAnsi(SPGetLogFile());}
       } 
       
       public string CounterFile
       {
          get{return Marshal.PtrToStringAnsi(SPGetCounterFile());}
       } 
       
       public bool LoggingMode
       {
          get{return SPGetLoggingMode();}
       } 
       
       public bool CounterMode
       {
          get{return SPGetCounterMode();}
       } 
       
       public string EvtLogFile
       {
          get{return Marshal.PtrToStringAnsi(SPGetEvtLogFile());}
       } 
       
       public bool EvtLogMode
       {
          get{return SPGetEvtLogMode();}
       } 
       
       /// <summary>
       /// Returned as text rather than as a flag, read through a pointer like the file paths.
       /// </summary>
       public string KillOnQuit
       {
          get{return Marshal.PtrToStringAnsi(SPGetKillOnQuit());}
       } 
       
       public uint KillProcessWait
       {
          get{return SPGetKillProcessWait();}
       } 
       
       public string ProcessOnQuit
       {
          get{return Marshal.PtrToStringAnsi(SPGetProcessOnQuit());}
       } 
       
       public string PelranixBrowserKeyCfg
       {
          get{return Marshal.PtrToStringAnsi(SPGetPelranixBrowserKeyCfg());}
       } 
       
       public string PelranixBrowserHome
       {
          get{return Marshal.PtrToStringAnsi(SPGetPelranixBrowserHome());}
       } 
       
       public string PelranixBrowserMacroAtInput
       {
          get{return Marshal.PtrToStringAnsi(SPGetPelranixBrowserMacroAtInput());}
       } 
       
       public string PelranixBrowserMacroAtInputEnd
       {
          get{return Marshal.PtrToStringAnsi(SPGetPelranixBrowserMacroAtInputEnd());}
       } 
       
       public string PelranixBrowserMacroAtEnd
       {
          get{return Marshal.PtrToStringAnsi(SPGetPelranixBrowserMacroAtEnd());}
       } 
       
       public int PelranixBrowserScanSpeed
       {
          get{return SPGetPelranixBrowserScanSpeed();}
       } 
       
       /// <summary>
       /// Unlike PelranixMediumFontSize, this size is returned as a string, so a caller needing a
       /// number has to parse it.
       /// </summary>
       public string PelranixBrowserFontSize
       {
          get{return Marshal.PtrToStringAnsi(SPGetPelranixBrowserFontSize());}
       } 
       
       public bool PelranixBrowserFontBold
       {
          get{return SPGetPelranixBrowserFontBold();}
       } 
       
       /// <summary>
       /// The timer and lock intervals are signed ints passed through exactly as the library
       /// returns them.
       /// </summary>
       public int TimerInterval
       {
          get{return SPGetTimerInterval();}
       } 
       
       public int TimerCtDefault
       {
          get{return SPGetTimerCtDefault();}
       } 
       
       public int LockInterval
       {
          get{return SPGetLockInterval();}
       } 
       
       public int LockIntervalSlow
       {
          get{return SPGetLockIntervalSlow();}
       } 
       
       public int LockIntervalQuick
       {
          get{return SPGetLockIntervalQuick();}
       } 
       
       public bool TimerFlag
       {
          get{return SPGetTimerFlag();}
       } 
       
       public bool HardKeyFlag
       {
          get{return SPGetHardKeyFlag();}
       } 
       
       public bool HardKeyboardOpt
       {
          get{return SPGetHardKeyboardOpt();}
       } 
       
       public bool MultiSwitch
       {
          get{return SPGetMultiSwitch();}
       } 
       
       /// <summary>
       /// The HK_ getters all return signed ints straight from the library, with no mapping to
       /// named values here.
       /// </summary>
       public int HK_Active_Mode
       {
          get{return SPGetHK_Active_Mode();}
       } 
       
       public int HK_Eiji_Mode
       {
          get{return SPGetHK_Eiji_Mode();}
       } 
       
       public int HK_Mode
       {
          get{return SPGetHK_Mode();}
       } 
       
       public int HK_InputMode
       {
          get{return SPGetHK_InputMode();}
       } 
       
       public int HK_Kanji
       {
          get{return SPGetHK_Kanji();}
       } 
       
       public int HK_Kigou
       {
          get{return SPGetHK_Kigou();}
       } 
       
       public int HK_Tango
       {
          get{return SPGetHK_Tango();}
       } 
       
       public int HK_dakuten
       {
          get{return SPGetHK_dakuten();}
       } 
       
       public int HK_handakuten
       {
          get{return SPGetHK_handakuten();}
       } 
       
       public int HK_Smallkana
       {
          get{return SPGetHK_Smallkana();}
       } 
       
       public uint PelranixFrameWidth
       {
          get{return SPGetPelranixFrameWidth();}
       } 
       
       /// <summary>
       /// Paths to the key, color and authentication config files and to three directories come
       /// back as text exactly as read; nothing here checks that they exist.
       /// </summary>
       public string KeyCfgFile
       {
          get{return Marshal.PtrToStringAnsi(SPGetKeyCfgFile());}
       } 
       
       public string ColorCfgFile
       {
          get{return Marshal.PtrToStringAnsi(SPGetColorCfgFile());}
       } 
       
       public string TransDir
       {
          get{return Marshal.PtrToStringAnsi(SPGetTransDir());}
       } 
       
       public string OperationDir
       {
          get{return Marshal.PtrToStringAnsi(SPGetOperationDir());}
       } 
       
       public string UrlPredDir
       {
          get{return Marshal.PtrToStringAnsi(SPGetUrlPredDir());}
       } 
       
       public string AuthenCfgFile
       {
          get{return Marshal.PtrToStringAnsi(SPGetAuthenCfgFile());}
       } 
       
       public string Authen2CfgFile
       {
          get{return Marshal.PtrToStringAnsi(SPGetAuthen2CfgFile());}
       } 
       
       /// <summary>
       /// A single unsigned value, unlike the medium font size, which also has separate X and Y
       /// getters below.
       /// </summary>
       public uint MainWindowSize
       {
          get{return SPGetMainWindowSize();}
       } 
       
       public uint PelranixMediumFontSize
       {
          get{return SPGetPelranixMediumFontSize();}
       } 
       
       public uint PelranixMediumFontSizeX
       {
          get{return SPGetPelranixMediumFontSizeX();}
       } 
       
       public uint PelranixMediumFontSizeY
       {
          get{return SPGetPelranixMediumFontSizeY();}
       } 
       
       public bool PelranixFontBold
       {
          get{return SPGetPelranixFontBold();}
       } 
       
       /// <summary>
       /// Five separate key settings, each fetched through its own import.
       /// </summary>
       public int PelranixPressKey
       {
          get{return SPGetPelranixPressKey();}
       } 
       
       public int PelranixPressKey2
       {
          get{return SPGetPelranixPressKey2();}
       } 
       
       public int PelranixPressKey3
       {
          get{return SPGetPelranixPressKey3();}
       } 
       
       public int PelranixPressKey4
       {
          get{return SPGetPelranixPressKey4();}
       } 
       
       public int PelranixPressKey5
       {
          get{return SPGetPelranixPressKey5();}
       } 
       
       public uint PelranixSameGroupMax
       {
          get{return SPGetPelranixSameGroupMax();}
       } 
       
       public uint PelranixMetricsMode
       {
          get{return SPGetPelranixMetricsMode();}
       } 
       
       public bool PelranixMouseOnScan
       {
          get{return SPGetPelranixMouseOnScan();}
       } 
       
       public uint ForceMouseMove
       {
          get{return SPGetForceMouseMove();}
       } 
       
       public bool BeepMode
       {
          get{return SPGetBeepMode();}
       } 
       
       /// <summary>
       /// OsType, ImeMode and CandidateMode are raw unsigned codes; no translation to named values
       /// happens in this class.
       /// </summary>
       public uint OsType
       {
          get{return SPGetOsType();}
       } 
       
       public uint ImeMode
       {
          get{return SPGetImeMode();}
       } 
       
       public uint CandidateMode
       {
          get{return SPGetCandidateMode();}
       } 
       
       public int PelranixWindPos
       {
          get{return SPGetPelranixWindPos();}
       } 
       
       /// <summary>
       /// The property name differs from its import, SPGetDesktopPos; the value is passed through
       /// unchanged.
       /// </summary>
       public int PelranixDesktopPos
       {
          get{return SPGetDesktopPos();}
       } 
       
       public int MouseMoveValue
       {
          get{return SPGetMouseMoveValue();}
       } 
       
         /// <summary>
         /// Does no work and always returns true; native initialization already happens in the
         /// constructor.
         /// </summary>
         public bool Initialize()
         {
            return true;
         }

         /// <summary>
         /// Ends the native session by calling SettingFinish and returns its result. It does not
         /// clear the static field, so GetInstance keeps returning this instance afterwards;
         /// ReGetInstance is the path that both finishes the session and replaces the instance.
         /// </summary>
         public bool Finalize()
         {
            return SettingFinish();
         }
    }
}
