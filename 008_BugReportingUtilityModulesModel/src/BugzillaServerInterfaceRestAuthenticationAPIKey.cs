namespace BugReportingUtilityModules.Model
{
    public class BugzillaServerInterfaceRestAuthenticationAPIKey : BugzillaServerInterfaceRestAuthentication
    {
        private const string api_key = @"<BUGZILLA_API_KEY>";
        public override string ToString()
        {
            return $"api_key={api_key}";
        }
    }
}
