/*
 * Data contract value type for one bug entry: its id and whether it is open.
 */
using System.Runtime.Serialization;

namespace BugReportingUtilityModules.Model.JSONDataContracts.Responses
{
    [DataContract]
    public struct BugList
    {
        [DataMember]
        public int id;

        [DataMember]
        public bool is_open;
    }
}
