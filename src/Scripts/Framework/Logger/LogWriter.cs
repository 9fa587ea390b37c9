namespace BrataRen.Framework.Logger
{
    /// <summary>
    /// Writes one owner's log lines, tagged with the owner's name, to the engine's log.
    /// Debug lines are written only when the writer was made with debug enabled.
    /// </summary>
    public class LogWriter
    {
        private readonly string tag;
        private readonly bool debugEnabled;

        public LogWriter(string i_tag, bool i_debugEnabled)
        {
            tag = i_tag;
            debugEnabled = i_debugEnabled;
        }

        public void Debug(string i_message)
        {
            if (debugEnabled)
            {
                Log(LogLevel.Debug, i_message);
            }
        }

        public void Info(string i_message)
        {
            Log(LogLevel.Info, i_message);
        }

        public void Warning(string i_message)
        {
            Log(LogLevel.Warning, i_message);
        }

        public void Error(string i_message)
        {
            Log(LogLevel.Error, i_message);
        }

        public void Critical(string i_message)
        {
            Log(LogLevel.Critical, i_message);
        }

        public void Log(LogLevel i_level, string i_message, string i_color = null)
        {
            string line = "[" + tag + "] " + i_message;
            if (i_color != null)
            {
                line = "<color=" + i_color + ">" + line + "</color>";
            }
            switch (i_level)
            {
                case LogLevel.Warning:
                    UnityEngine.Debug.LogWarning(line);
                    break;
                case LogLevel.Error:
                case LogLevel.Critical:
                    UnityEngine.Debug.LogError(line);
                    break;
                default:
                    UnityEngine.Debug.Log(line);
                    break;
            }
        }
    }
}
