/*
 * Turns a string into a readable in-memory stream of its encoded bytes, flushed and rewound so
 * that reading starts at the first byte.
 */
using System.IO;

namespace BugReportingUtilityModules.Extensions
{
    public static class Extensions
    {
        public static Stream GenerateStreamFromString(this string text)
        {
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(text);
            writer.Flush();
            stream.Position = 0;
             return stream;
        }
    }
}
