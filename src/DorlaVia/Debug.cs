namespace DorlaVia
{
    /// <summary>
    /// The framework's log: writes through to Unity's log. Code in the DorlaVia namespaces finds
    /// this class before UnityEngine.Debug, so it carries the calls they make.
    /// </summary>
    public static class Debug
    {
        public static void LogError(object message)
        {
            UnityEngine.Debug.LogError(message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            UnityEngine.Debug.LogErrorFormat(format, args);
        }

        public static void LogWarning(object message)
        {
            UnityEngine.Debug.LogWarning(message);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            UnityEngine.Debug.LogWarningFormat(format, args);
        }
    }
}
