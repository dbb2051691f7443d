/*
 * Base for REST credential formats, which subclasses supply through ToString.
 */
namespace BugReportingUtilityModules.Model
{
    public abstract class BugzillaServerInterfaceRestAuthentication
    {
    }
}
