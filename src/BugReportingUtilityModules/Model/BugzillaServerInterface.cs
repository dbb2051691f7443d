/*
 * Base class for the Bugzilla clients. Each client must report a version; by default a client does
 * not use that version as its reachability probe and does not count as REST.
 */
using BugReportingUtilityModules.Model.JSONDataContracts.Requests;
using BugReportingUtilityModules.Model.JSONDataContracts.Responses;
using System.Runtime.Serialization.Json;

namespace BugReportingUtilityModules.Model
{
    public abstract class BugzillaServerInterface
    {
        public abstract bool GetVersion(out string version);
        public virtual bool UseVersionInformationToDetermineConnectability
        {
            get
            {
                return false;
            }
        }
        public virtual bool IsRESTInterface
        {
            get
            {
                return false;
            }
        }

    }
}
