/*
 * Sends Log calls to Unity's console. Because of RuntimeInitializeOnLoadMethod, Register runs
 * automatically when the game loads and installs a new instance as Log.LoggerImpl. Each level maps
 * to the matching Debug method.
 */
using UnityEngine;

namespace FENRANO.Localization.Logging
{
    public class UnityLogger : AbstractLogger
    {
        [RuntimeInitializeOnLoadMethod]
        public static void Register()
        {
            Log.LoggerImpl = new UnityLogger();
        }        
        
        #region Info

        public override void Info(string message)
        {
            Debug.Log(message);
        }

        public override void InfoFormat(string message, params object[] args)
        {
            // The message is a format string whose placeholders are filled from args, so "{0}
            // tiles" with 3 prints "3 tiles".
            Debug.LogFormat(message, args);
        }
        
        #endregion
        
        #region Error

        public override void Error(string message)
        {
            Debug.LogError(message);
        }

        public override void ErrorFormat(string message, params object[] args)
        {
            // Same formatting as InfoFormat, but written to the console as an error.
            Debug.LogErrorFormat(message, args);
        }
        
        #endregion
        
        #region Warning

        public override void Warning(string message)
        {
            Debug.LogWarning(message);
        }

        public override void WarningFormat(string message, params object[] args)
        {
            Debug.LogWarningFormat(message, args);
        }
        
        #endregion
        
        #region Assert

        public override void Assert(bool condition, string message)
        {
        }

        public override void AssertFormat(bool condition, string message, params object[] args)
        {
        }
        
        #endregion        
    }
}
