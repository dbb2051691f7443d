using System.IO;

namespace BugReportingUtilityModules.Extensions
{
    public static class Extensions
    {
        public static Stream GenerateStreamFromString(this string s)
        {
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(s);
            writer.Flush();
            stream.Position = 0;
             return stream;
        }
    }
}
