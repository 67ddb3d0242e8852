// Stand-in for UnityEngine.Debug, ILogger, ILogHandler, Logger and LogType (Unity engine), written from this project's callers.
using System;
namespace UnityEngine
{
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public partial interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }

    public partial interface ILogger : ILogHandler
    {
        ILogHandler logHandler { get; set; }
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
        bool IsLogTypeAllowed(LogType logType);
        void Log(LogType logType, object message);
        void Log(LogType logType, object message, Object context);
        void Log(LogType logType, string tag, object message);
        void Log(LogType logType, string tag, object message, Object context);
        void Log(object message);
        void Log(string tag, object message);
        void Log(string tag, object message, Object context);
        void LogWarning(string tag, object message);
        void LogWarning(string tag, object message, Object context);
        void LogError(string tag, object message);
        void LogError(string tag, object message, Object context);
        void LogFormat(LogType logType, string format, params object[] args);
        void LogException(Exception exception);
    }

    /// <summary>Filters by logEnabled and filterLogType, then hands the message to its handler.</summary>
    public partial class Logger : ILogger
    {
        public Logger(ILogHandler logHandler) { this.logHandler = logHandler; }
        public ILogHandler logHandler { get; set; }
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;
        public bool IsLogTypeAllowed(LogType logType) => logEnabled && (logType == LogType.Exception || filterLogType != LogType.Exception && logType <= filterLogType);
        /// <summary>
        /// Messages are turned into text with their own ToString in this stub, which follows the
        /// current culture; Unity's Logger formats IFormattable messages with the invariant
        /// culture, so a float such as 1.5 can print as "1,5" here under a culture that uses a
        /// decimal comma.
        /// </summary>
        static string Text(object message) => message == null ? "Null" : message.ToString();
        public void Log(LogType logType, object message) => Log(logType, null, message, null);
        public void Log(LogType logType, object message, Object context) => Log(logType, null, message, context);
        public void Log(LogType logType, string tag, object message) => Log(logType, tag, message, null);
        public void Log(LogType logType, string tag, object message, Object context)
        {
            if (IsLogTypeAllowed(logType))
                logHandler.LogFormat(logType, context, "{0}", tag == null ? Text(message) : tag + ": " + Text(message));
        }
        public void Log(object message) => Log(LogType.Log, null, message, null);
        public void Log(string tag, object message) => Log(LogType.Log, tag, message, null);
        public void Log(string tag, object message, Object context) => Log(LogType.Log, tag, message, context);
        public void LogWarning(string tag, object message) => Log(LogType.Warning, tag, message, null);
        public void LogWarning(string tag, object message, Object context) => Log(LogType.Warning, tag, message, context);
        public void LogError(string tag, object message) => Log(LogType.Error, tag, message, null);
        public void LogError(string tag, object message, Object context) => Log(LogType.Error, tag, message, context);
        public void LogFormat(LogType logType, string format, params object[] args) => LogFormat(logType, null, format, args);
        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            if (IsLogTypeAllowed(logType))
                logHandler.LogFormat(logType, context, format, args);
        }
        public void LogException(Exception exception) => LogException(exception, null);
        public void LogException(Exception exception, Object context)
        {
            if (logEnabled)
                logHandler.LogException(exception, context);
        }
    }

    /// <summary>The engine's handler: standard output, then Application.logMessageReceived(Threaded).</summary>
    sealed class DebugLogHandler : ILogHandler
    {
        public void LogFormat(LogType logType, Object context, string format, params object[] args)
        {
            // With no args the format string is written unchanged, so Debug.LogFormat("{{x}}")
            // prints the doubled braces here and a lone brace passes through; Unity's handler
            // always runs string.Format, which would print "{x}" and would throw on the lone
            // brace.
            string text = args == null || args.Length == 0 ? format : string.Format(format, args);
            Write(text, logType == LogType.Log ? "" : Environment.StackTrace, logType);
        }

        public void LogException(Exception exception, Object context)
            => Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);

        static void Write(string text, string stackTrace, LogType logType)
        {
            lock (Console.Out)
                Console.Out.WriteLine(logType == LogType.Log ? text : $"[{logType}] {text}");
            Application.RaiseLog(text, stackTrace, logType);
        }
    }

    public static partial class Debug
    {
        public static ILogger unityLogger { get; } = new Logger(new DebugLogHandler());
        public static void Log(object message) => unityLogger.Log(LogType.Log, message);
        public static void Log(object message, Object context) => unityLogger.Log(LogType.Log, message, context);
        public static void LogFormat(string format, params object[] args) => unityLogger.LogFormat(LogType.Log, format, args);
        public static void LogWarning(object message) => unityLogger.Log(LogType.Warning, message);
        public static void LogWarningFormat(string format, params object[] args) => unityLogger.LogFormat(LogType.Warning, format, args);
        public static void LogError(object message) => unityLogger.Log(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => unityLogger.LogFormat(LogType.Error, format, args);
        public static void LogException(Exception exception) => unityLogger.LogException(exception);
        /// <summary>
        /// Always runs in this stub; Unity marks Debug.Assert with Conditional("UNITY_ASSERTIONS"),
        /// so its calls are removed wherever that symbol is not defined.
        /// </summary>
        public static void Assert(bool condition, object message)
        {
            if (!condition)
                unityLogger.Log(LogType.Assert, message);
        }
    }
}
