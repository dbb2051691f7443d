/*
 * Extension helpers for case-insensitive substring tests. Contains searches one string, and Holds
 * applies that search to each pair's ArchiveFileName, returning true on the first match.
 */
using ZenroFen.Model;
using System;
using System.Collections.Generic;


namespace ZenroFen.Externals
{
    internal static class Externs
    {
        internal static bool Holds(this List<FilePair> filePairs, string fileName)
        {
            foreach (FilePair filePair in filePairs)
            {
                if (Contains(filePair.ArchiveFileName, fileName, StringComparison.OrdinalIgnoreCase))
                    return true;
            }

            return false;
        }

        public static bool Contains(this string source, string toCheck, StringComparison comp = StringComparison.OrdinalIgnoreCase)
        {
            // A null source gives false, because comparing a null int? with 0 yields false.
            return source?.IndexOf(toCheck, comp) >= 0;
        }
    }
}
