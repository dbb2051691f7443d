using System;
using System.Collections.Generic;

namespace FirmwareUpdateUtilities
{
    /// <summary>
    /// The kinds of software component that a controller reports.
    /// </summary>
    public enum ControllerSoftwareComponentTypes
    {
        Unknown,
        LinuxKernel,
        LinuxSystemInfrastructure,
        FPGAImage,
        MarkingApp,
        ScannerEmulator,
        FromDirectoryNameAdapter
    }

    /// <summary>
    /// Single-bit values for building flag sets.
    /// </summary>
    [Flags]
    public enum BinaryGenericFlags
    {
        Bit0 = 1 << 0,
        Bit1 = 1 << 1,
        Bit2 = 1 << 2,
        Bit3 = 1 << 3
    }

    /// <summary>
    /// One controller software component: its type, found from the first key of the dictionary
    /// that the description contains, and its version.
    /// </summary>
    public class ControllerSoftwareComponentInformation
    {
        public ControllerSoftwareComponentTypes ComponentType { get; private set; }

        public CanonicalVersionNumber VersionNumberCanonical { get; protected set; }

        public ControllerSoftwareComponentInformation(SortedDictionary<string, ControllerSoftwareComponentTypes> componentTypes, string description)
        {
            ComponentType = ControllerSoftwareComponentTypes.Unknown;
            foreach (KeyValuePair<string, ControllerSoftwareComponentTypes> pair in componentTypes)
            {
                if (description != null && description.IndexOf(pair.Key, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    ComponentType = pair.Value;
                    break;
                }
            }
        }

        public override int GetHashCode()
        {
            return ((int)ComponentType << 24) ^ (VersionNumberCanonical == null ? 0 : VersionNumberCanonical.GetHashCode());
        }
    }
}
