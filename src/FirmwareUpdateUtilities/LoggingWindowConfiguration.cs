/*
 * Holds two display switches for one logging window, time stamp and controller name, both fixed
 * when constructed.
 */
namespace FirmwareUpdateUtilities
{
    public class LoggingWindowConfiguration
    {
        public bool IsDisplayTimeStamp { get; private set; }
        public bool IsDisplayControllerName { get; private set; }

        public LoggingWindowConfiguration(bool isDisplayTimeStamp, bool isDisplayControllerName)
        {
            IsDisplayTimeStamp = isDisplayTimeStamp;
            IsDisplayControllerName = isDisplayControllerName;
        }
    }

}
