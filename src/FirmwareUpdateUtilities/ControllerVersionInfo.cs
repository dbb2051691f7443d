/*
 * Describes one controller software component by description, part number, parsed version and an
 * engineering flag, and orders such components. The base class receives a table of description
 * substrings and component types, and the Is... flags read the ComponentType it exposes. Equality
 * needs equal canonical versions and equal flags; ordering compares the canonical versions, then
 * puts engineering above customer builds and scanner emulators above other components. Two
 * Comparer classes wrap that order, ascending with nulls first and descending with nulls last.
 */
namespace FirmwareUpdateUtilities
{
    #region using Directives / aliases

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using FirmwareUpdateUtilities.Interfaces;
    using Utilities;
    using static ScanPackHelper.ScanPackLib;

    #endregion 

    // ************************************************************************
    /// <summary>
    /// Wraps the version information of one controller software component.
    /// </summary>
    [DebuggerDisplay("{VersionCanonical} {IsEngineering ? \"Engineering\" :\"Customer\"} {Version} Infra: {IsLinuxSystemInfrastructure}")]
    public class ControllerVersionInfo : ControllerSoftwareComponentInformation, IComparable<ControllerVersionInfo>, IEquatable<ControllerVersionInfo>
    {
        #region const strings (categories)

        /// <summary>
        /// Substrings of a component description that identify the component type.
        /// </summary>
        private static string CSCTypesSubstringsScannerEmulator = "is really an emulator";
        /// <summary>
        /// These strings must stay declared above the dictionary that uses them: static fields
        /// initialise in text order, and a key that was still null would make the dictionary throw.
        /// </summary>
        private static string CSCTypesSubstringsLinuxKernel = "kernel";
        /// <summary>
        /// Reassigning any of these strings later does not change the keys the dictionary already
        /// holds.
        /// </summary>
        public static string CSCTypesSubstringsLinuxSystemInfrastructure = "system infrastructure";
        private static string CSCTypesSubstringsFPGAImage = "FPGA for Scan Controller";
        private static string CSCTypesSubstringsMarkingApp = "control and respond";

        /// <summary>
        /// Mapping of the controller software component description substrings to the
        /// component type enum.
        /// </summary>
        static private SortedDictionary<string, ControllerSoftwareComponentTypes> ControllerSoftwareComponentTypesDictionary =
            new SortedDictionary<string, ControllerSoftwareComponentTypes>()
        {
            { CSCTypesSubstringsLinuxKernel, ControllerSoftwareComponentTypes.LinuxKernel },
            { CSCTypesSubstringsLinuxSystemInfrastructure, ControllerSoftwareComponentTypes.LinuxSystemInfrastructure },
            { CSCTypesSubstringsFPGAImage, ControllerSoftwareComponentTypes.FPGAImage },
            { CSCTypesSubstringsMarkingApp, ControllerSoftwareComponentTypes.MarkingApp },
            { CSCTypesSubstringsScannerEmulator, ControllerSoftwareComponentTypes.ScannerEmulator },
            { ControllerVersionInfoDirectoryNameAdapter.FromDirectoryNameAdapter, ControllerSoftwareComponentTypes.FromDirectoryNameAdapter }
        };

        #endregion

        #region Properties

        [Browsable(false)]
        public bool IsLinuxKernel
        {
            get { return ComponentType == ControllerSoftwareComponentTypes.LinuxKernel; }
        }

        [Browsable(false)]
        public bool IsLinuxSystemInfrastructure
        {
            get { return ComponentType == ControllerSoftwareComponentTypes.LinuxSystemInfrastructure; }
        }

        /// <summary>
        /// Set only by the constructor; CompareTo ranks engineering builds above customer builds of
        /// equal version.
        /// </summary>
        [Browsable(false)]
        public bool IsEngineering { get; private set; }

        [Browsable(false)]
        public bool IsScannerEmulator
        {
            get { return ComponentType == ControllerSoftwareComponentTypes.ScannerEmulator; }
        }

        public string Description { get; set; }
        public string PartNumber { get; set; }
        /// <summary>
        /// Settable after construction, but VersionCanonical and the canonical number are not
        /// updated from it.
        /// </summary>
        public string Version { get; set; }

        #region ControllerVersionInfo VersionCanonical

        [Browsable(false)]
        public string VersionCanonical { get; private set; }
        

        #endregion

        /// <summary>
        /// True only for the placeholder made by the parameterless constructor.
        /// </summary>
        [Browsable(false)]
        public bool DefaultConstructed { get; private set; }

        #endregion

        #region Constructors

        /// <summary>
        /// Construct a ControllerVersionInfo from a VersionInformation.
        /// </summary>
        /// <param name="versionInfo"></param>
        public ControllerVersionInfo(VersionInformation versionInfo)
            : this(versionInfo.description, versionInfo.part_number, versionInfo.version_number, false)
        { }

        public ControllerVersionInfo()
            : this(string.Empty, string.Empty, new CanonicalVersionNumber(false, "0.0.0.0"), false)
        { 
            DefaultConstructed = true;
        }

        /// <summary>
        /// The base constructor runs first with the description and type table; Version then keeps
        /// the text as given and VersionCanonical its padded form.
        /// </summary>
        public ControllerVersionInfo(string description, string partNumber, CanonicalVersionNumber versionNumber, bool isEngineering)
            : base(ControllerSoftwareComponentTypesDictionary, description)
        {
            IsEngineering = isEngineering;

            Description    = description;
            PartNumber     = partNumber;
            Version        = versionNumber.VersionOriginal;
            VersionNumberCanonical = versionNumber;
            VersionCanonical = versionNumber.ToString();
        }

        /// <summary>
        /// General constructor that parses the version number from a string.
        /// </summary>
        public ControllerVersionInfo(string description, string partNumber, string versionNumber, bool isEngineering)
            : this(description, partNumber, new CanonicalVersionNumber(false, versionNumber), isEngineering)
        { 
        
        }

        #endregion

        #region Overrides

        #region CompareTo

        public int CompareTo(ControllerVersionInfo other)
        {
            const int lessThen = -1;
            const int equalTo = 0;
            const int greaterThen = 1;
            int result = lessThen;
           
            if (other == null)
            {
                result = greaterThen;
            }
            else if (Equals(other))
            {
                result = equalTo;
            }
            else
            {
                // For a vnc 0.0.0.0, than anything will compare greater or equal to this:
                result = VersionNumberCanonical.CompareTo(other.VersionNumberCanonical);
                
                if (result == equalTo)
                {
                    if (IsEngineering == other.IsEngineering)
                    {
                        result = equalTo;
                    }
                    else if (IsEngineering && !other.IsEngineering)
                    {
                        result = greaterThen;
                    }
                    else
                    {
                        result = lessThen;
                    }

                    if (result == equalTo)
                    {
                        if (IsScannerEmulator == other.IsScannerEmulator)
                        {
                            result = equalTo;
                        }
                        else if (IsScannerEmulator && !other.IsScannerEmulator)
                        {
                            result = greaterThen;
                        }
                        else
                        {
                            result = lessThen;
                        }
                    }
                }
            }

            return result;
        }

        #endregion

        #region Equality

        public bool Equals(ControllerVersionInfo other)
        {
            return ((object) this).Equals(other);
        }

        /// <summary>
        /// Each flag adds a distinct BinaryGenericFlags member, and the sum is XORed into the base
        /// hash.
        /// </summary>
        public override int GetHashCode()
        {
            int flags = 0;

            flags += this.IsEngineering ? (int) BinaryGenericFlags.Bit2 : 0;
            flags += this.IsLinuxKernel? (int) BinaryGenericFlags.Bit1: 0;
            flags += this.IsLinuxSystemInfrastructure ? (int)BinaryGenericFlags.Bit0 : 0;
            flags += this.IsScannerEmulator ? (int)BinaryGenericFlags.Bit3 : 0;

            return base.GetHashCode() ^ flags;
        }

        public override bool Equals(object obj)
        {
            ControllerVersionInfo other = obj as ControllerVersionInfo;

            // Versions go through CanonicalVersionNumber's ==, so trailing zeros and null versions
            // are handled there; description and part number play no part.
            return
                other != null &&
                this.VersionNumberCanonical == other.VersionNumberCanonical &&
                this.IsLinuxKernel == other.IsLinuxKernel &&
                this.IsLinuxSystemInfrastructure == other.IsLinuxSystemInfrastructure &&
                this.IsEngineering == other.IsEngineering &&
                this.IsScannerEmulator == other.IsScannerEmulator;
        }

        #region static bool NullEqualsCheck(ControllerVersionInfo oper1, ControllerVersionInfo oper2, Func<ControllerVersionInfo,  ControllerVersionInfo, bool> funct)

        /// <summary>
        /// Same null rule as in CanonicalVersionNumber: with exactly one null operand, &gt; and
        /// &lt; put the null below the other.
        /// </summary>
        static private bool NullEqualsCheck(
            ControllerVersionInfo  oper1,
            ControllerVersionInfo  oper2,
            Func<ControllerVersionInfo, ControllerVersionInfo, bool> funct)
        {
            // Casts to object so these tests skip the overloaded == defined below.
            bool isOneNull = (object)oper1 == null;
            bool isTwoNull = (object)oper2 == null;

            if (isOneNull || isTwoNull)
            {
                // If both are null return true (they are both null)
                // If one is null and the other is not, return false - they cannot be equal.
                return isOneNull && isTwoNull;
            }
            else
            {
                // Neither are null - call this function an return its result
                return funct(oper1, oper2);
            }
        }
        #endregion
        public static bool operator ==(ControllerVersionInfo oper1, ControllerVersionInfo oper2)
        {
            return NullEqualsCheck(oper1, oper2, (op1, op2) => { return op1.Equals(op2); });
        }

        public static bool operator !=(ControllerVersionInfo oper1, ControllerVersionInfo oper2)
        {
            return !(oper1 == oper2);
        }

        public static bool operator <=(ControllerVersionInfo oper1, ControllerVersionInfo oper2)
        {
            return NullEqualsCheck(oper1, oper2, (op1, op2) => { return op1.CompareTo(op2) <= 0; });
        }

        public static bool operator >=(ControllerVersionInfo oper1, ControllerVersionInfo oper2)
        {
            return NullEqualsCheck(oper1, oper2, (op1, op2) => { return op1.CompareTo(op2) >= 0; });
        }

        public static bool operator >(ControllerVersionInfo oper1, ControllerVersionInfo oper2)
        {
            return !(oper1 <= oper2) && (object)oper1 != null;
        }

        public static bool operator <(ControllerVersionInfo oper1, ControllerVersionInfo oper2)
        {
            return !(oper1 >= oper2) && (object)oper2 != null;
        }

        #endregion

        #endregion
    }

    #region public class ControllerVersionInfoComparer : Comparer<ControllerVersionInfo>

    /// <summary>
    /// Ascending comparer based on ControllerVersionInfo.CompareTo; a null entry compares as less.
    /// </summary>
    public class ControllerVersionInfoComparer : Comparer<ControllerVersionInfo>
    { 
        /// <summary>
        /// A null entry comes first; two nulls compare as equal.
        /// </summary>
        public override int Compare(ControllerVersionInfo x, ControllerVersionInfo y)
        {
            // Example: (null, a) gives -1, (a, null) 1 and (null, null) 0; only two non-null items
            // reach CompareTo.
            int compare = x == null ? (y == null ? 0 : -1) : 1;

            if (x != null && y != null)
            {
                compare = x.CompareTo(y);
            }

            return compare;
        }
    }

    #endregion

    #region public class ControllerVersionInfoComparerDescending : Comparer<ControllerVersionInfo>

    // reverses the Compare() method because Y.CompareTo(X) is used.
    public class ControllerVersionInfoComparerDescending : Comparer<ControllerVersionInfo>
    { 
        /// <summary>
        /// A null entry comes last; two nulls compare as equal.
        /// </summary>
        public override int Compare(ControllerVersionInfo x, ControllerVersionInfo y)
        {
            // Mirrors the ascending rule: (a, null) gives -1 and (null, a) 1, so nulls sort last,
            // while non-null items compare y against x.
            int compare = y == null ? (x == null ? 0 : -1) : 1;

            if(x != null && y != null)
            {
                compare = y.CompareTo(x);
            }

            return compare;
        }
    }

    #endregion
}
