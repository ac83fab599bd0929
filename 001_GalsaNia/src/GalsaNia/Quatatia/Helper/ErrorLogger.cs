using UnityEngine;

namespace GalsaNia.Quatatia.Helper
{
    /// <summary>
    /// Writes errors the game meets to the log, with the stack trace where one is given.
    /// </summary>
    public class ErrorLogger
    {
        public void LogError(LogType type, string message, string stackTrace)
        {
            string text = string.IsNullOrEmpty(stackTrace) ? message : message + "\n" + stackTrace;
            switch (type)
            {
                case LogType.Log:
                    Debug.Log(text);
                    break;
                case LogType.Warning:
                    Debug.LogWarning(text);
                    break;
                default:
                    Debug.LogError(type + ": " + text);
                    break;
            }
        }
    }
}
