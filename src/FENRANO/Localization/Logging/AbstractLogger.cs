namespace FENRANO.Localization.Logging
{
    /// <summary>
    /// Where Log sends its messages.
    /// </summary>
    public abstract class AbstractLogger
    {
        public abstract void Info(string message);
        public abstract void InfoFormat(string message, params object[] args);
        public abstract void Error(string message);
        public abstract void ErrorFormat(string message, params object[] args);
        public abstract void Warning(string message);
        public abstract void WarningFormat(string message, params object[] args);
        public abstract void Assert(bool condition, string message);
        public abstract void AssertFormat(bool condition, string message, params object[] args);
    }
}
