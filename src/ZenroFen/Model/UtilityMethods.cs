/*
 * Formats a ZeroConf device's identity for display and compares value-type arrays element by
 * element. ConstructDeviceDescriptionWithTitle only puts Definitions.DeviceIDDescription and a
 * space in front of ConstructDeviceDescription's result.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Serialization;
using Zeroconf;
using ZenroFen;
using System.Windows;

namespace ZenroFen.Model
{
    public class UtilityMethods
    {
        public static string ConstructDeviceDescriptionWithTitle(ZeroConfDeviceInfo laserInfo, string containedString = null)
        {
            return Definitions.DeviceIDDescription + " " + ConstructDeviceDescription(laserInfo, containedString);
        }

        public static string ConstructDeviceDescription(ZeroConfDeviceInfo laserInfo, string containedString = null)
        {
            // A null laserInfo or an empty IdDescription gives "(device unknown)". A missing
            // address leaves the brackets empty rather than dropping them.
            string deviceId = !String.IsNullOrEmpty(laserInfo?.IdDescription) ? laserInfo.IdDescription : "(device unknown)";
            string ipAddress = string.IsNullOrEmpty(laserInfo?.IpAddressString) ? string.Empty : laserInfo?.IpAddressString;

            var stringBuilder = new StringBuilder();
            stringBuilder.Append(deviceId).Append(Definitions.Space).Append(Definitions.OpenBracket).Append(ipAddress).Append(Definitions.CloseBracketWithComma);

            // Extra text is appended only when it is non-empty, after the closing bracket and
            // comma.
            if (!String.IsNullOrEmpty(containedString))
            {
                stringBuilder.Append(Definitions.Space).Append(containedString);
            }

            return stringBuilder.ToString();
        }

        public static bool IsArrayEqual<T>(T[] first, T[] second) where T : struct, IComparable<T>
        {
            // Two null arrays count as equal; exactly one null array does not.
            if(first == null && second == null)
                return true;
            if (first == null && second != null)
                return false;
            if (first != null && second == null)
                return false;

            bool result = false;
            // Arrays of different lengths stay unequal. Equal lengths, including two empty arrays,
            // start as equal, and the first element whose CompareTo is not 0 ends the loop with
            // false.
            if (first.Length == second.Length)
            {
                result = true;
                for (int index = 0; index < first.Length; index++)
                {
                    if (first[index].CompareTo(second[index]) != 0)
                    {
                        result = false;
                        break;
                    }
                }
            }
            return result;
        }
    }
}
