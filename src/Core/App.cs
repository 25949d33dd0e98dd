using System;
using System.Collections.Generic;

using System.IO;
using System.Reflection;

using System.Windows.Forms;

namespace CyveTra.Core
{
    /// <summary>
    /// Vendor and Name make up the registry path used by Account. Server is where SendCtrlCommand
    /// posts and ID is sent with every command.
    /// </summary>
    public static class App
    {
        public static string ID = "noapp";
        public static string Vendor = "Vendor";
        public static string Name = "Application";
        public static string Server = "/_app-ctrl";

        /// <summary>
        /// Entries are only ever added, so the log grows for the life of the process.
        /// </summary>
        static List<CLog> Logs = new List<CLog>();

        public static void Log(ErrorCode code, string msg) {
            Log(new CLog(code, msg));
        }
        public static void Log(CLog log)
        {
            Logs.Add(log);
        }

        /// <summary>
        /// Returns the most recent entry, or null when nothing has been logged.
        /// </summary>
        public static CLog LastLog
        {
            get
            {
                if (Logs.Count > 0)
                    return Logs[Logs.Count - 1];
                else
                    return null;
            }
        }

        /// <summary>
        /// Returns the directory of the executing assembly.
        /// </summary>
        public static string AppPath
        {
            // GetEntryAssembly is null when no managed entry point started the process, and these
            // properties then throw.
            get { return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location); }
        }

        /// <summary>
        /// Returns the binary name of the executing assembly.
        /// </summary>
        public static string BinaryName
        {
            get { return Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().Location); }
        }

        /// <summary>
        /// Returns the version number of the executing assembly.
        /// </summary>
        public static string Version
        {
            // Only major and minor are kept. For example, 2.5.1234.0 gives "2.5".
            get { Version v = Assembly.GetEntryAssembly().GetName().Version; return v.Major+"."+v.Minor; }
        }

        /// <summary>
        /// Returns the build number of the executing assembly.
        /// </summary>
        public static int Build
        {
            get { return Assembly.GetEntryAssembly().GetName().Version.Build; }
        }
    }
}
