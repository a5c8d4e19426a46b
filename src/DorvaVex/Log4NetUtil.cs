using System;
using System.Reflection;
using System.Text;

namespace DorvaVex
{
    /// <summary>
    /// Sets up log4net on the first GetLogger call and helps with encodings. If the repository is
    /// not yet configured, Configure adds an error-only file appender, an all-levels file appender
    /// and a debug-output appender, each attached to the root logger through BasicConfigurator.
    /// Later calls find the repository configured and add nothing.
    /// </summary>
    public static class Log4NetUtil
    {
        public static log4net.ILog GetLogger(Type t)
        {
            Configure();

            return log4net.LogManager.GetLogger(t);
        }

        public static log4net.ILog GetLogger(MethodBase method)
        {
            return GetLogger(method.DeclaringType);
        }

        public static string LogName = "Oracle Calvarix for Outlook";

        static void Configure()
        {
            if (!Repository.Configured)
            {
                AddAppender(CreateFileAppender(log4net.Core.Level.Error, "error"));
                AddAppender(CreateFileAppender(log4net.Core.Level.All, "info"));
                AddAppender(new log4net.Appender.DebugAppender());
            }
        }

        static void CheckRepository()
        {
            if (!Repository.Configured || Repository.GetAppenders().Length < 1)
            {
                throw new Exception("No appenders configured.");
            }
        }

        static log4net.Repository.Hierarchy.Hierarchy Repository
        {
            get
            {
                return (log4net.Repository.Hierarchy.Hierarchy)log4net.LogManager.GetRepository();
            }
        }

        public static log4net.Appender.EventLogAppender CreateEventLogAppender()
        {
            return new log4net.Appender.EventLogAppender { LogName = LogName };
        }

        /// <summary>
        /// The file name is the dated log file with the midfix inserted, for example "...
        /// (05-03-24).error.txt". With MaxSizeRollBackups at 0 no backups are kept, so the file is
        /// truncated when it passes 50MB.
        /// </summary>
        static log4net.Appender.RollingFileAppender CreateFileAppender(log4net.Core.Level lvl, string midfix)
        {
            return new log4net.Appender.RollingFileAppender
            {
                File = CommonGlobals.FileNameFromAcxLogFile(midfix),
                RollingStyle = log4net.Appender.RollingFileAppender.RollingMode.Size,
                MaxSizeRollBackups = 0,
                MaximumFileSize = "50MB",
                Threshold = lvl,
                Layout = new log4net.Layout.PatternLayout("%date %username # %logger.%method %level # %message%newline"),
                Encoding = Encoding
            };
        }

        /// <summary>
        /// This is UTF-16 little-endian, used both for the log files and for decoding child process
        /// output.
        /// </summary>
        public static Encoding Encoding { get { return Encoding.Unicode; } }

        public static void AddAppender(log4net.Appender.AppenderSkeleton a)
        {
            a.Name = a.GetType().Name;
            // Gives appenders created without a layout a simple one before ActivateOptions runs.
            if (a.Layout == null) a.Layout = new log4net.Layout.SimpleLayout();

            a.ActivateOptions();

            log4net.Config.BasicConfigurator.Configure(a);
        }

        public static string Translate(Encoding src, byte[] msg)
        {
            // Re-encodes the bytes from the source encoding to UTF-16, then decodes them to a
            // string.
            var newmsg = Encoding.Convert(src, Encoding, msg);
            return Encoding.GetString(newmsg);
        }
    }
}
