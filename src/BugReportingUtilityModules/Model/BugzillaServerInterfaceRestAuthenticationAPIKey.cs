/*
 * Supplies an api_key query fragment, with the key read once from the BUGZILLA_API_KEY environment
 * variable during type initialization.
 */
namespace BugReportingUtilityModules.Model
{
    public class BugzillaServerInterfaceRestAuthenticationAPIKey : BugzillaServerInterfaceRestAuthentication
    {
        private static readonly string api_key = System.Environment.GetEnvironmentVariable("BUGZILLA_API_KEY");
        public override string ToString()
        {
            return $"api_key={api_key}";
        }
    }
}
