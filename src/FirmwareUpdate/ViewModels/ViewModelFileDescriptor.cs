using System;
using System.IO;
using FirmwareUpdate.Resources;
using FirmwareUpdateUtilities;
using FirmwareUpdateUtilities.Exceptions;
using FirmwareUpdateUtilities.Interfaces;
using ThreeDScanning;

namespace FirmwareUpdate.ViewModels
{
    /// <summary>
    /// An upgrade file: an EVRARIA image such as "evraria-4.1.0.0.EVRARIA" (an engineering build
    /// carries a '+' annotation, "evraria-4.1.0.0+eng.EVRARIA") or an RPM package such as
    /// "marking-app-4.1.2-r3.armv7.RPM". The version is read from the name; a name without one is
    /// rejected with an ArgumentException.
    /// </summary>
    public class ViewModelFileDescriptor
    {
        public const string EVRARIAExtension = ".EVRARIA";

        public ViewModelFileDescriptor(ILoggingWindow loggingWindow, string filePath, bool isRPM)
        {
            FilePath = filePath;
            FileName = Path.GetFileName(filePath);
            try
            {
                VersionNumberCanonical = new CanonicalVersionNumber(isRPM, FileName);
            }
            catch (ExceptionInvalidVersionNumber ex)
            {
                loggingWindow?.LogMsg(string.Format(ResourceSharedControls.FormatExceptionCaughtLoadingUpgradeFiles, ex.Message), EventsMsgType.Warning);
                throw new ArgumentException(ex.Message, nameof(filePath), ex);
            }
            IsEVRARIA = !isRPM && string.Equals(Path.GetExtension(FileName), EVRARIAExtension, StringComparison.OrdinalIgnoreCase);
            IsEngineering = IsEVRARIA && VersionNumberCanonical.PlusStrings.Count > 0;
        }

        public string FilePath { get; private set; }
        public string FileName { get; private set; }
        public bool IsEVRARIA { get; private set; }
        public bool IsEngineering { get; private set; }
        public CanonicalVersionNumber VersionNumberCanonical { get; private set; }
    }

    /// <summary>
    /// An RPM installed on a controller, as one line of its rpm.sh page gives it
    /// ("marking-app-4.1.2-r3.armv7").
    /// </summary>
    public class ViewModelFileDescriptorRPM : ViewModelFileDescriptor
    {
        /// <summary>
        /// A line that names no RPM is not logged: the page's other lines are read on.
        /// </summary>
        public ViewModelFileDescriptorRPM(ILoggingWindow loggingWindow, string rpmShLine)
            : base(null, rpmShLine, true)
        {
        }

        /// <summary>
        /// True when both name the same package for the same architecture, whatever the versions.
        /// </summary>
        public bool IsVersionNumberConstructionEqual(ViewModelFileDescriptor other)
        {
            return VersionNumberCanonical.IsConstructionEqual(other.VersionNumberCanonical);
        }
    }
}
