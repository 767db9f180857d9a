/*
 * Provides process-wide static logging over System.Diagnostics.Trace, with a severity threshold
 * read from the current user's registry, plus a check that listed libraries carry valid
 * signatures. Until an Initialize overload runs, the threshold stays at 3 and lines reach only
 * whatever trace listeners already exist. The two-argument Initialize adds a file listener and
 * names a separate immediate-log file, and both overloads read the threshold and hook the app
 * domain's unhandled-exception event once. Each public Log* method tests the threshold and funnels
 * into LogBase, which timestamps and tags a line, writes it to the trace listeners, and swallows
 * any failure.
 */
namespace MineMex.Common
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Security.AccessControl;
    using System.Windows;
    using Microsoft.Win32;

    public static class Log
    {
        // If log level defined in Log.cs doesn't match any options, default to level 3 "IMPORTANT"
        private const uint DefaultLoggingLevel = 3;
        /// <summary>
        /// Subkey under HKEY_CURRENT_USER that GetLoggingLevel opens to read LoggingLevelKey.
        /// </summary>
        private const string XtuRegPath = @"SOFTWARE\Intel\XTU";
        private const string LoggingLevelKey = @"LoggingLevel";

        // Date/time formatting
        private const string DateTimeFormat = @"yyyy/MM/dd-HH:mm:ss.FFFF";

        /// <summary>
        /// Tags that LogBase places between the timestamp and the message, e.g. "...|WARN] text";
        /// they are not padded, so IMP is three characters where the others are four.
        /// </summary>
        private const string ErrorString = @"!ERR";
        private const string CriticalString = @"!CRI";
        private const string WarningString = @"WARN";
        private const string InformationString = @"INFO";
        private const string ImportantString = @"IMP";
        private const string ImmediateString = @"IMMD";

        // thread safety
        private static object initLock = new object();

        /// <summary>
        /// Full path of the immediate-log file; it stays null until the two-argument Initialize
        /// succeeds and is reset to null if that fails, and while null LogImmediate writes only to
        /// the trace listeners.
        /// </summary>
        private static string immediateLogFile = null;

        /// <summary>
        /// Set only by InitializeCommon, so a two-argument Initialize that fails before reaching it
        /// leaves this false and a later Initialize call can try again.
        /// </summary>
        private static bool loggingInitialized = false;
        private static uint loggingLevel = DefaultLoggingLevel;

        /// <summary>
        /// Holds the registry value only after initialization; before that it reports the default
        /// of 3.
        /// </summary>
        public static uint LoggingLevel
        {
            get
            {
                return loggingLevel;
            }
        }

        /// <summary>
        /// Logging levels available
        /// </summary>
        private enum LoggingType
        {
            /// <summary>
            /// Lower values are more severe; each Log* method writes when the current level is at
            /// least its own value, so level 2 allows Critical, Error and Warning but suppresses
            /// Important and Information.
            /// </summary>
            Critical = 0,
            Error = 1,
            Warning = 2,
            Important = 3,
            /// <summary>
            /// Information output needs the level to equal exactly 4; the == check matches because
            /// GetLoggingLevel never yields a value above 4.
            /// </summary>
            Verbose = 4,
        }

        /// <summary>
        /// Reads the level and hooks unhandled exceptions without adding a file listener, so output
        /// goes only to trace listeners configured elsewhere.
        /// </summary>
        public static void Initialize()
        {
            // thread safety
            lock (initLock)
            {
                // Repeat calls return here, which also keeps the unhandled-exception handler from
                // being subscribed twice.
                if (loggingInitialized)
                {
                    return;
                }

                InitializeCommon();
            }
        }

        public static void Initialize(string logName, string logDirectory)
        {
            // thread safety
            lock (initLock)
            {
                if (loggingInitialized)
                {
                    return;
                }

                Trace.AutoFlush = true;

                try
                {
                    // Creates the directory and any missing parents; an existing directory is left
                    // as is.
                    Directory.CreateDirectory(logDirectory);

                    // Note: Don't change this. Log Analyzer depends on these formats
                    string sessionTimestamp = DateTime.Now.ToString("yyyyMMdd-HHmmssFFFF", CultureInfo.InvariantCulture);

                    // Produces names such as "<logName>.<yyyyMMdd-HHmmssFFFF>.log"; FFFF drops
                    // trailing zero digits, so the timestamp part can vary in length. The main and
                    // immediate files share one timestamp, so a session's pair can be matched.
                    string logFile = string.Format("{0}.{1}.log", logName, sessionTimestamp);

                    string logFile_Immd = string.Format("{0}.IMMEDIATE.{1}.log", logName, sessionTimestamp);
                    immediateLogFile = Path.Combine(logDirectory, logFile_Immd);

                    // From here every Trace.WriteLine made through LogBase also lands in this
                    // file, and the AutoFlush set above pushes each line out at once.
                    var traceOut = new TextWriterTraceListener(Path.Combine(logDirectory, logFile));
                    Trace.Listeners.Add(traceOut);

                    // Runs after the listener is added so the start banner below is filtered
                    // against the level just read; at Information level it appears only when the
                    // level is 4.
                    InitializeCommon();

                    LogInformation("*** LOG FILE STARTED ***");
                }
                catch (Exception ex)
                {
                    // The level is still the default 3 if InitializeCommon was not reached, so
                    // these Error lines pass and go to whatever listeners exist.
                    LogError("Exception encountered during logging initialization");
                    LogError(ex.ToString());
                    // Disables the immediate file so later LogImmediate calls do not use a path
                    // from a half-finished setup.
                    immediateLogFile = null;
                }
            }
        }

        /// <summary>
        /// LogImmediate is useful when e.g. Hardware Service is running in a high-induced stress
        /// state when usual log I/O can be negligeble to the system, and
        /// the user doesn't want to terminate it with Task Manager
        /// </summary>
        /// <param name="message"></param>
        /// <param name="arguments"></param>
        public static void LogImmediate(string message, params object[] arguments)
        {
            // Not filtered by the logging level; the message is formatted once here and the result
            // is both traced and appended.
            string timestamp = DateTime.Now.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
            string preParsedMsg = String.Format(message, arguments);
            // The file line omits the type tag, e.g. "timestamp] text", while the trace copy reads
            // "timestamp|IMMD] text".
            string msg = String.Format("{0}] {1}", timestamp, preParsedMsg);

            LogBase(ImmediateString, preParsedMsg);

            if (!String.IsNullOrEmpty(immediateLogFile))
            {
                try
                {
                    // Opens, appends and closes on every call; WriteThrough asks the OS not to
                    // hold the data in its write cache, and FileShare.Read lets others read the
                    // file meanwhile.
                    using (var fs = new FileStream(immediateLogFile, FileMode.Append, FileAccess.Write, FileShare.Read, 4096, FileOptions.WriteThrough))
                    {
                        using (var sw = new StreamWriter(fs))
                        {
                            // Reads the file's current access rules and writes them back onto the
                            // same file before the line is written.
                            File.SetAccessControl(immediateLogFile, new FileSecurity(immediateLogFile, AccessControlSections.Access));
                            sw.WriteLine(msg);
                            sw.Flush();
                        }
                    }
                }
                catch (Exception ex)
                {
                    // These warnings appear only at level 2 or higher; immediateLogFile stays set,
                    // so the next call tries the file again.
                    LogWarning("Exception encountered during LogImmediate call");
                    LogWarning(ex);

                    // Don't turn off immediate logging here or else we won't recover from disk-full conditions
                }
            }
        }

        /// <summary>
        /// Critical output ignores the threshold, so it is written even at level 0.
        /// </summary>
        public static void LogCritical(string message, params object[] arguments)
        {
            LogBase(CriticalString, message, arguments);
        }

        public static void LogCritical(Exception ex)
        {
            LogBase(CriticalString, ex);
        }

        /// <summary>
        /// Writes two lines with the same tag, the message first and then the exception text.
        /// </summary>
        public static void LogCritical(Exception ex, string message)
        {
            LogBase(CriticalString, message);
            LogBase(CriticalString, ex);
        }

        public static void LogError(string message, params object[] arguments)
        {
            if (LoggingLevel >= (uint)LoggingType.Error)
            {
                LogBase(ErrorString, message, arguments);
            }
        }

        public static void LogError(Exception ex)
        {
            if (LoggingLevel >= (uint)LoggingType.Error)
            {
                LogBase(ErrorString, ex);
            }
        }

        public static void LogError(Exception ex, string message)
        {
            if (LoggingLevel >= (uint)LoggingType.Error)
            {
                LogBase(ErrorString, message);
                LogBase(ErrorString, ex);
            }
        }

        public static void LogWarning(string message, params object[] arguments)
        {
            if (LoggingLevel >= (uint)LoggingType.Warning)
            {
                LogBase(WarningString, message, arguments);
            }
        }

        public static void LogWarning(Exception ex)
        {
            if (LoggingLevel >= (uint)LoggingType.Warning)
            {
                LogBase(WarningString, ex);
            }
        }

        public static void LogImportant(string message, params object[] arguments)
        {
            if (LoggingLevel >= (uint)LoggingType.Important)
            {
                LogBase(ImportantString, message, arguments);
            }
        }

        public static void LogImportant(Exception ex)
        {
            if (LoggingLevel >= (uint)LoggingType.Important)
            {
                LogBase(ImportantString, ex);
            }
        }

        public static void LogInformation(string message, params object[] arguments)
        {
            if (LoggingLevel == (uint)LoggingType.Verbose)
            {
                LogBase(InformationString, message, arguments);
            }
        }

        public static void LogInformation(Exception ex)
        {
            if (LoggingLevel == (uint)LoggingType.Verbose)
            {
                LogBase(InformationString, ex);
            }
        }

        /// <summary>
        /// A null exception still produces a line reading "NULL-EXCEPTION".
        /// </summary>
        private static void LogBase(string msgType, Exception ex)
        {
            if (ex != null)
            {
                LogBase(msgType, ex.ToString());
            }
            else
            {
                LogBase(msgType, "NULL-EXCEPTION");
            }
        }
        /// <summary>
        /// File names that VerifyLibrarySignatures checks, compared case-insensitively; DLLs with
        /// other names are skipped.
        /// </summary>
        private static List<string> dllList = new List<string>
        {
            "Common.dll",
            "HardwareAccess.dll",
            "HardwareAccessInterfaces.dll",
            "HardwareServiceInterfaces.dll",
            "HardwareServices.dll",
            "ICCLib_v1.dll",
            "ICCLib_v2.dll",
            "Interop.IccProxy.dll",

            "Microsoft.Practices.ObjectBuilder2.dll",
            "Microsoft.Practices.Unity.dll",

            "PerfTuneAppMutex.dll",
            "PlatformDetection.dll",
            "XtuApplication.dll",
            "XtuApplicationInterfaces.dll",
            "XtuCoreServer.dll",
            "XtuInterface.dll",
            "CustomThemes.dll",

            "IgfxDriverWrapper.dll",
            "Intel.Ias2-4.5.dll",
            "IntelBenchmarkSDK.dll",
            "MineMex.dll",
            "Interop.Signed.TaskScheduler.dll",
            "PerfTuneCommon.dll",

            "ProfileHelperModel.dll",
            "ProfilesApi.dll",
            "SoftwareUpdateLib.dll",
            "SplashDisplay.dll",
            "StandardTheme.dll",
            "System.Data.SqlServerCe.dll",

            "Xtu3ServiceLayer.dll",
            "XtuCoreClient.dll",

            "intel-ias2.dll",
            "WdfCoinstaller01011.dll"
        };
        /// <summary>
        /// Shows an error box and returns false at the first listed DLL whose VerifySignature call
        /// returns false; listed files that are absent cause no failure, so true means only that
        /// every listed file found passed.
        /// </summary>
        public static bool VerifyLibrarySignatures()
        {
            // Verifying .dll folder signature
            string exeDir = String.Empty;

            // Throws FileNotFoundException rather than returning false when the executable's
            // folder or its parent cannot be determined, e.g. for an executable at a drive root.
            exeDir = Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
            if (String.IsNullOrEmpty(exeDir) || Directory.GetParent(exeDir) == null)
            {
                throw new FileNotFoundException("Unable to read the application executable directory path");
            }
            // The search starts one level above the executable's folder and recurses through every
            // subfolder, so sibling folders of the application are included.
            exeDir = Directory.GetParent(exeDir).ToString();
            if (!String.IsNullOrEmpty(exeDir) && Directory.Exists(exeDir))
            {
                SoftwareTrustVerification.SoftwareTrustVerification validateSignature1 = new SoftwareTrustVerification.SoftwareTrustVerification();
                foreach (string dllPath in Directory.GetFiles(exeDir, "*.dll", SearchOption.AllDirectories))
                {
                    // The file name is the text after the last backslash; only names in dllList
                    // get a signature check.
                    if (dllList.Contains(dllPath.Split('\\').LastOrDefault(), StringComparer.OrdinalIgnoreCase) && !validateSignature1.VerifySignature(dllPath))
                    {
                        {
                            System.Windows.MessageBox.Show("XTU signature validation failed. One or more files does not have a valid signature!", "Permission Denied", MessageBoxButton.OK, MessageBoxImage.Error);

                            return false;
                        }
                    }
                }
            }
            // Second pass: each listed name is looked up directly in the 32-bit system folder,
            // without recursion.
            exeDir = Environment.GetFolderPath(Environment.SpecialFolder.SystemX86);
            if (Directory.Exists(exeDir))
            {

                SoftwareTrustVerification.SoftwareTrustVerification validateSignature2 = new SoftwareTrustVerification.SoftwareTrustVerification();
                string filePath = String.Empty;
                foreach (string dllPath in dllList)
                {
                    filePath = Path.Combine(exeDir, dllPath);
                    if (File.Exists(filePath) && !validateSignature2.VerifySignature(filePath))
                    {
                        System.Windows.MessageBox.Show("XTU signature validation failed. One or more files does not have a valid signature!", "Permission Denied", MessageBoxButton.OK, MessageBoxImage.Error);

                        return false;
                    }
                }
            }
                // Reached when neither pass finds a failing file, including when neither folder
                // exists.
                return true;
            }

        /// <summary>
        /// Base logging function encapsulates all possible logging options - all
        /// "external" logging functions funnel through this function
        /// </summary>
        /// <param name="msgType"></param>
        /// <param name="message"></param>
        /// <param name="arguments"></param>
        private static void LogBase(string msgType, string message, params object[] arguments)
        {
            try
            {
                string timestamp = DateTime.Now.ToString(DateTimeFormat, CultureInfo.InvariantCulture);
                // A format error here, such as a placeholder with no matching argument, is caught
                // below and the line is silently dropped.
                string preParsedMsg = String.Format(message, arguments);
                // Yields lines like "yyyy/MM/dd-HH:mm:ss.FFFF|!ERR] text".
                string msg = String.Format("{0}|{1}] {2}", timestamp, msgType, preParsedMsg);

                Trace.WriteLine(msg);

            }
            catch
            {
                // Logging should never interrupt functionality of the application
                // exception encountered during logging operation--
                // there is nothing we can do in any case, so we just swallow it
            }
        }

        private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception; in that case only the generic error line
            // is written.
            Exception ex = e.ExceptionObject as Exception;

            // Written at Error level, while the exception itself is logged at Critical level,
            // which ignores the threshold.
            LogError("Unhandled exception encountered");

            if (ex != null)
            {
                LogCritical(ex);
            }
        }

        private static uint GetLoggingLevel()
        {
            uint level = DefaultLoggingLevel;
            RegistryKey regKey = null;

            // Read logging level from the registry
            try
            {
                // Opens the key with write access; a missing key returns null and the default
                // stays, and a refused open throws and is handled below.
                regKey = Registry.CurrentUser.OpenSubKey(XtuRegPath, true);

                if (regKey != null)
                {
                    // Only a value read back as int, as a REG_DWORD is, is used; a string or other
                    // type falls back to the default. A negative int cast to uint becomes large,
                    // e.g. -1 becomes 4294967295, which the range check below replaces with 3.
                    level = (regKey.GetValue(LoggingLevelKey) is int) ? (uint)((int)regKey.GetValue(LoggingLevelKey)) : DefaultLoggingLevel;

                    // If log level isn't defined in range 0 => 4, set to the default logging level value 
                    if (level > (uint)LoggingType.Verbose)
                    {
                        level = DefaultLoggingLevel;
                    }

                    regKey.Close();
                }
            }
            catch (Exception)
            {
                // Any exception, including one from GetValue, yields the default rather than a
                // partly read value.
                if (regKey != null)
                {
                    // Ensure the key is always closed properly
                    regKey.Close();
                }

                // Continue on to return the default logging level...
                return DefaultLoggingLevel;
            }

            return level;
        }

        private static void InitializeCommon()
        {
            // Set here too because the parameterless Initialize reaches only this path.
            Trace.AutoFlush = true;

            // Read logging level from the registry
            loggingLevel = GetLoggingLevel();

            // Hook up exception handling
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

            loggingInitialized = true;
        }
    }
}
