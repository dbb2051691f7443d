namespace FirmwareUpdate.Properties
{
    /// <summary>
    /// The part's application settings; none is read yet.
    /// </summary>
    internal sealed partial class Settings
    {
    }
}
