using System.Collections.Generic;
using System.Linq;
using FirmwareUpdateUtilities;
using FirmwareUpdateUtilities.Interfaces;

namespace FirmwareUpdate.ViewModels
{
    /// <summary>
    /// The upgrade files of one version folder. They install in two steps: the EVRARIA image
    /// (the engineering one when that is selected and present), unless the controller already
    /// runs its version, then the RPMs. The logging window is not needed by the file set itself.
    /// </summary>
    public class ViewModelFilesToProcess
    {
        private List<ViewModelFileDescriptor> files = new List<ViewModelFileDescriptor>();
        private bool isEVRARIASquelched;

        public ViewModelFilesToProcess(ILoggingWindow loggingWindow, string directory, bool isEngineeringSelected)
        {
            Directory = directory;
            IsEngineeringSelected = isEngineeringSelected;
        }

        public string Directory { get; private set; }

        public bool IsEngineeringSelected { get; set; }

        public int Count => files.Count;

        public bool IsEngineeringPresent => files.Any(x => x.IsEngineering);

        public void AddFilePath(ViewModelFileDescriptor fileDescriptor)
        {
            files.Add(fileDescriptor);
        }

        private ViewModelFileDescriptor EVRARIAFile =>
            files.FirstOrDefault(x => x.IsEVRARIA && x.IsEngineering == (IsEngineeringSelected && IsEngineeringPresent));

        public CanonicalVersionNumber EVRARIACanonicalVersionNumberTruncated => EVRARIAFile?.VersionNumberCanonical.Truncated;

        /// <summary>
        /// The files to install, one subset after the other.
        /// </summary>
        public IEnumerable<IEnumerable<ViewModelFileDescriptor>> IPGsRPMs
        {
            get
            {
                var subsets = new List<IEnumerable<ViewModelFileDescriptor>>();
                if (EVRARIAFile != null && !isEVRARIASquelched)
                {
                    subsets.Add(new[] { EVRARIAFile });
                }
                if (GetRPMFiles().Count > 0)
                {
                    subsets.Add(GetRPMFiles());
                }
                return subsets;
            }
        }

        public IList<ViewModelFileDescriptor> GetRPMFiles()
        {
            return files.Where(x => !x.IsEVRARIA).ToList();
        }

        /// <summary>
        /// True when each RPM of this folder is installed, at its version or above.
        /// </summary>
        public bool ContainsRPMs(List<ViewModelFileDescriptorRPM> installedRPMs)
        {
            return GetRPMFiles().All(rpm => installedRPMs.Any(x => x.IsVersionNumberConstructionEqual(rpm) && x.VersionNumberCanonical >= rpm.VersionNumberCanonical));
        }

        /// <summary>
        /// Leaves the EVRARIA image out when the controller already runs its version.
        /// </summary>
        public void DetermineSquelchEVRARIAFiles(CanonicalVersionNumber scannerReportedVersionNumberCanonical)
        {
            isEVRARIASquelched = scannerReportedVersionNumberCanonical != null && EVRARIACanonicalVersionNumberTruncated == scannerReportedVersionNumberCanonical;
        }

        public ViewModelFilesToProcess Clone()
        {
            var clone = new ViewModelFilesToProcess(null, Directory, IsEngineeringSelected) { isEVRARIASquelched = isEVRARIASquelched };
            clone.files.AddRange(files);
            return clone;
        }

        public override string ToString()
        {
            return string.Join(", ", IPGsRPMs.SelectMany(x => x).Select(x => x.FileName));
        }
    }
}
