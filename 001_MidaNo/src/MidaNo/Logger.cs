/*
 * Wraps log4net behind static methods used throughout the library. SetLogger attaches a file
 * appender to the root of this assembly's repository and repoints the shared logger there.
 * SetLoggingLevel then changes that root's threshold, and Close shuts log4net down.
 */
using System;
using System.IO;
using System.Reflection;
using log4net;
using log4net.Appender;
using log4net.Core;
using log4net.Layout;
using log4net.Repository.Hierarchy;

namespace MidaNo
{
    /// <summary>
    /// Logging for every part. Until SetLogger is called, messages go to the repository that the
    /// host has configured for log4net.
    /// </summary>
    public static class Logger
    {
        public enum LogLevel
        {
            DEBUG,
            INFO,
            WARN,
            ERROR
        }

        /// <summary>
        /// SetLogger replaces this field, and every logging method goes through it.
        /// </summary>
        private static ILog _log = LogManager.GetLogger(typeof(Logger));
        private static FileAppender _appender;

        public static string LogFileName { get; private set; }

        /// <summary>
        /// Starts a file log named fileName in CommonApplicationData\AldaNex\Logs.
        /// </summary>
        public static void SetLogger(string fileName)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), AldaNexFolder.Data, AldaNexFolder.Logs);
            // Creates the whole folder chain and does nothing if it already exists.
            Directory.CreateDirectory(folder);
            LogFileName = Path.Combine(folder, fileName);

            var hierarchy = (Hierarchy)LogManager.GetRepository(Assembly.GetExecutingAssembly());
            var layout = new PatternLayout("%date [%thread] %-5level - %message%newline");
            layout.ActivateOptions();
            // On a second call the previous appender is detached and closed, so messages are not
            // written to two files.
            if (_appender != null)
            {
                hierarchy.Root.RemoveAppender(_appender);
                _appender.Close();
            }
            _appender = new FileAppender
            {
                File = LogFileName,
                AppendToFile = true,
                Layout = layout,
                LockingModel = new FileAppender.MinimalLock()
            };
            _appender.ActivateOptions();
            hierarchy.Root.AddAppender(_appender);
            // New file logs start at Info, so Debug messages are dropped until SetLoggingLevel
            // lowers the level.
            hierarchy.Root.Level = Level.Info;
            hierarchy.Configured = true;
            _log = LogManager.GetLogger(Assembly.GetExecutingAssembly(), typeof(Logger));
        }

        public static void SetLoggingLevel(LogLevel level)
        {
            var hierarchy = (Hierarchy)LogManager.GetRepository(Assembly.GetExecutingAssembly());
            // The enum names match log4net's level names in LevelMap; for example, LogLevel.WARN
            // finds the Warn level.
            hierarchy.Root.Level = hierarchy.LevelMap[level.ToString()];
            hierarchy.RaiseConfigurationChanged(EventArgs.Empty);
        }

        public static void Close()
        {
            // Shuts down all repositories and closes their appenders, including this file
            // appender.
            LogManager.Shutdown();
        }

        public static void Debug(string message) { _log.Debug(message); }

        public static void Info(string message) { _log.Info(message); }

        public static void Warning(string message) { _log.Warn(message); }

        public static void Error(string message) { _log.Error(message); }

        public static void DebugFormat(string format, params object[] args) { _log.DebugFormat(format, args); }

        public static void InfoFormat(string format, params object[] args) { _log.InfoFormat(format, args); }

        public static void ErrorFormat(string format, params object[] args) { _log.ErrorFormat(format, args); }
    }
}
