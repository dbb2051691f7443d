namespace FirmwareUpdateUtilities.Interfaces
{
    /// <summary>
    /// A host that tells how its logging windows display entries.
    /// </summary>
    public interface ILoggingWindowsConfigurationSet
    {
        LoggingWindowsConfigurationSet LoggingWindowsConfigurationSet { get; }
    }
}
