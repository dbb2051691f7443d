namespace FirmwareUpdateUtilities
{
    /// <summary>
    /// Display settings for the three logging outputs, each set once by the constructor.
    /// </summary>
    public class LoggingWindowsConfigurationSet
    {
        #region Logging Windows

        /// <summary>
        /// For the firmware status window that displays version information, or last update status, for example.
        /// </summary>
        public LoggingWindowConfiguration ConfigurationFirmwareStatusWindow { get; private set; }

        /// <summary>
        /// For the general log window.
        /// </summary>
        public LoggingWindowConfiguration ConfigurationLoggingWindow { get; private set; }

        /// <summary>
        /// For the error dialog window that should appear when the program actually encounters an error.
        /// </summary>
        public LoggingWindowConfiguration ConfigurationErrorDialog { get; private set; }

        #endregion

        #region public LoggingWindowsConfigurationSet(LoggingWindowConfiguration configuationLoggingWindow, LoggingWindowConfiguration configurationFirmwareStatusWindow,  LoggingWindowConfiguration configurationErrorDialog)

        /// <summary>
        /// Parameters come in the order logging window, firmware status window, error dialog, which
        /// differs from the property order. All three share a type, so swapped arguments still
        /// compile.
        /// </summary>
        public LoggingWindowsConfigurationSet
            (LoggingWindowConfiguration configurationLoggingWindow,
            LoggingWindowConfiguration configurationFirmwareStatusWindow,
            LoggingWindowConfiguration configurationErrorDialog)
        {
            ConfigurationFirmwareStatusWindow = configurationFirmwareStatusWindow;
            ConfigurationLoggingWindow = configurationLoggingWindow;
            ConfigurationErrorDialog = configurationErrorDialog;
        }
        #endregion
    }
}
