/*
 * Holds constants and static paths shared by the logging and settings code. Every path getter
 * builds on AppDataFolderPath, which resolves a folder under the user's roaming application data
 * on first use, creates it and caches it. The trace path getters add a subfolder and create it if
 * missing, and the log file getters add a name plus the date suffix fixed when the class loads.
 * Reading any of these properties can therefore create folders on disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;

namespace DorvaVex
{
    public class CommonGlobals
    {
        public const string CallbackResponseCodeALL_PORTS_IN_USE = "ALL_PORTS_IN_USE";
        public const string CallbackResponseCodeERROR_IN_DO_CALLBACK = "ERROR_IN_DO_CALLBACK";
        public const string CallbackResponseCodeERROR_IN_LISTENER = "ERROR_IN_LISTENER";
        public const string CallbackResponseCodeNO_UNIQUE_USER_FOUND = "NO_UNIQUE_USER_FOUND";
        public const string CallbackResponseCodeNOT_ONE_ACXCALLBACK_PROZESS = "NOT_ONE_ACXCALLBACK_PROZESS";
        public const string CallbackResponseCodePORT_NOT_USABLE = "PORT_NOT_USABLE";
        public const string CallbackResponseCodeSSO_IS_DISABLED = "SSO_IS_DISABLED";

        public const string DefaultConnectingErrorCode = "ERROR_CONNECTING_TO_CALVARIX";

        public static bool DebugMe = false;
        /// <summary>
        /// DebugMessage compares this with the level constants: a custom trace line is written only
        /// when it exceeds debug_warning, a warning only when it exceeds debug_info, and an info
        /// line only when it exceeds debug_error.
        /// </summary>
        public static int DebugLevel = Debug.debug_custom_trace;

        public static string AcxCallbackLogFolderName = "CallbackLogs";

        public static string AppDataFolderPath
        {
            get
            {
                try
                {
                    // The empty string marks "not yet resolved". Once the path is set, later calls
                    // skip the existence check, so a folder deleted afterwards is not recreated
                    // here.
                    if (_appDataFolderPath == string.Empty)
                    {
                        _appDataFolderPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + @"\Aconex";

                        if (!Directory.Exists(_appDataFolderPath))
                        {
                            Directory.CreateDirectory(_appDataFolderPath);
                        }
                    }

                }
                catch (Exception ex)
                {
                    // The caught exception is flattened into the message through its ToString, so
                    // the caller gets a plain Exception with no InnerException.
                    throw new Exception("Error creating AppDataFolderPath: " + ex);
                }
                return _appDataFolderPath;
            }
        }

        private static string _appDataFolderPath = string.Empty;

        /// <summary>
        /// Standard logfile
        /// </summary>
        public static string CurrentAcxLogFile
        {
            get
            {
                // The name is a fixed prefix followed by LogFileDateSuffix: a run started on 5
                // March 2024 writes to the Logs folder with a name ending in " (05-03-24).txt".
                return AcxTracePath + @"\AconexOLLog" + LogFileDateSuffix;
            }
        }

        /// <summary>
        /// This is a day-month-two-digit-year format. DebugBase parses log file names back with the
        /// same format to date them, so changing it changes which existing files can be pruned.
        /// </summary>
        public static string LogFileDateFormat = "dd-MM-yy";
        /// <summary>
        /// Evaluated once, when the class is first used. A process that runs past midnight keeps
        /// writing to the previous day's file name, for example "CalvarixOLLog (05-03-24).txt".
        /// </summary>
        public static string LogFileDateSuffix = @" (" + DateTime.Now.ToString(LogFileDateFormat) + ").txt";

        private static string _acxTracePath = string.Empty;

        public static string AcxTracePath
        {
            get
            {
                // The field passed here is always empty, so each call rebuilds the path from
                // AppDataFolderPath and checks the directory again, creating it if needed.
                return CreateTracePath(_acxTracePath, "Logs");
            }
        }

        private static string _acxCallbackTracePath = string.Empty;

        /// <summary>
        /// Logfile of the callback
        /// </summary>
        public static string CurrentAcxCallbackLogFile
        {
            get
            {
                return AcxCallbackTracePath + @"\AconexCallbackLog" + LogFileDateSuffix;
            }
        }

        public static string AcxCallbackTracePath
        {
            get
            {
                return CreateTracePath(_acxCallbackTracePath, AcxCallbackLogFolderName);
            }
        }

        /// <summary>
        /// Uses the given value when it is non-empty and otherwise AppDataFolderPath plus the
        /// folder name. Either way the directory is created if missing. Assigning to the parameter
        /// changes only the local copy.
        /// </summary>
        private static string CreateTracePath(string variable, string traceFolder)
        {
            if (variable == string.Empty)
            {
                variable = AppDataFolderPath + @"\" + traceFolder;
            }

            if (!Directory.Exists(variable))
            {
                Directory.CreateDirectory(variable);
            }
            return variable;
        }

        /// <summary>
        /// Checks for the callback folder without creating it, unlike AcxCallbackTracePath,
        /// although resolving AppDataFolderPath may still create the parent folder.
        /// </summary>
        public static bool ExistsAcxCallbackTracePath()
        {
            return Directory.Exists(AppDataFolderPath + @"\" + AcxCallbackLogFolderName);
        }

        /// <summary>
        /// Inserts the midfix before the extension, e.g. "...CalvarixOLLog (05-03-24).txt" becomes
        /// "...CalvarixOLLog (05-03-24).error.txt". Replace acts on every ".txt" in the full path,
        /// not only the last one.
        /// </summary>
        public static string FileNameFromAcxLogFile(string midfix)
        {
            var currentAcxLogFile = new FileInfo(CurrentAcxLogFile);
            return currentAcxLogFile.FullName.Replace(currentAcxLogFile.Extension, "." + midfix + currentAcxLogFile.Extension);
        }

        /// <summary>
        /// Get callback-portcode filename
        /// </summary>
        public static string AcxCallbackCodeFile
        {
            get
            {
                return AppDataFolderPath + "\\callbackCode.xml";
            }
        }

        /// <summary>
        /// File containing proxy settings
        /// </summary>
        public static string ProxySettingsFilePath
        {
            get
            {
                return AppDataFolderPath + "\\ProxySettings.xml";
            }
        }

        #region Assembly-Attribute-Accessors
        public static string ProductName
        {
            get
            {
                // First() throws if the assembly carries no AssemblyProductAttribute. The
                // executing assembly is the one that contains this class.
                return ((AssemblyProductAttribute)Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(AssemblyProductAttribute), true).First()).Product;
            }
        }

        public static string ProductVersion
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }


        /// <summary>
        /// The product version without its last two characters.
        /// </summary>
        public static string AssemblyVersion
        {
            get
            {
                return ProductVersion.Remove(ProductVersion.Length - 2);
            }
        }
        #endregion
    }
}
