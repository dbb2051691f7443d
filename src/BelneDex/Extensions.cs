/*
 * Cuts a name off at its first ".local", and returns names without ".local" unchanged.
 */
using System;

namespace BelneDex
{
    public static class Extensions
    {
        public static string RemoveLocal(this string scannerName)
        {
            var retValue = scannerName;
            var dotPos = scannerName.IndexOf(".local");
            if (dotPos >= 0)
            {
                // Everything from the first match on is dropped, so "a.local.b" becomes "a".
                retValue = scannerName.Substring(0, dotPos);
            }
            return retValue;
        }
    }
}
