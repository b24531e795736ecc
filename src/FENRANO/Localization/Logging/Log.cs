namespace FENRANO.Localization.Logging
{
    /// <summary>
    /// The localization code reports through here; nothing is written until a logger is set.
    /// </summary>
    public static class Log
    {
        public static AbstractLogger LoggerImpl { get; set; }

        public static void WarningFormat(string message, params object[] args)
        {
            if (LoggerImpl != null)
            {
                LoggerImpl.WarningFormat(message, args);
            }
        }
    }
}
