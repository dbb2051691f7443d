/*
 * Turns a directory name into a ControllerVersionInfo by parsing the whole name as a plain
 * version, with an empty part number and a fixed description the type table maps to
 * FromDirectoryNameAdapter; names with fewer than two numbers throw.
 */
using System;

namespace FirmwareUpdateUtilities
{
    public class ControllerVersionInfoDirectoryNameAdapter
    {
        public const string FromDirectoryNameAdapter = "From Directory Name Adapter";

        public ControllerVersionInfo Version { get; private set; }

        public ControllerVersionInfoDirectoryNameAdapter(string directoryName)
        {
            // Doesn't matter for now.
            bool isEngineering = false;

            string desc = FromDirectoryNameAdapter;
            string partNumber = string.Empty;
            CanonicalVersionNumber versionNumber = new CanonicalVersionNumber(false, directoryName);

            Version = new ControllerVersionInfo(desc, partNumber, versionNumber, isEngineering);
        }
    }
}
