using System;

namespace BrataRen.Framework.Logger
{
    /// <summary>
    /// Hands out log writers tagged with their owner's name (a type or a string).
    /// </summary>
    public static class GGLogger
    {
        public const string DEFAULT_MOCK_LOG_COLOR = "#9E9E9E";

        public static LogWriter GetLogWriter(object i_owner, bool i_debugEnabled = true)
        {
            Type type = i_owner as Type;
            return new LogWriter(type != null ? type.Name : Convert.ToString(i_owner), i_debugEnabled);
        }

        public static LogWriter GetLogWriter<T>(bool i_debugEnabled = true)
        {
            return GetLogWriter(typeof(T), i_debugEnabled);
        }
    }
}
