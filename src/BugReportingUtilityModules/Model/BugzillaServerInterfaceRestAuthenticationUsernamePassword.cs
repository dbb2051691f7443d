/*
 * Supplies login and password query parameters joined by &: a fixed login name, and a password
 * read once from the BUGZILLA_PASSWORD environment variable.
 */
namespace BugReportingUtilityModules.Model
{
    public class BugzillaServerInterfaceRestAuthenticationUsernamePassword : BugzillaServerInterfaceRestAuthentication
    {
        private const string userName = @"bugzilla.user@tracker.example";
        private static readonly string password = System.Environment.GetEnvironmentVariable("BUGZILLA_PASSWORD");
        public override string ToString()
        {
            return $"login={userName}&password={password}";
        }
    }
}
