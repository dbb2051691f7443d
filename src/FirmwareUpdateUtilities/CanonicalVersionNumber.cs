/*
 * Parses a version text, optionally an RPM file name, into dotted main numbers, numbers from an
 * 'r' revision token onwards, and annotation strings that follow '+'. The constructor does all
 * parsing and throws when too few main numbers are found, so a constructed instance has passed
 * IsValid. Comparison walks the main numbers, then the annotations, then the revision numbers,
 * with missing trailing entries counting as zero, and Equals, the operators and GetHashCode all
 * build on that order. For RPM names it also keeps the name prefix, architecture and an extra
 * suffix field; IsConstructionEqual compares those, and Dump checks that they rebuild the input.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using FirmwareUpdateUtilities.Exceptions;
using FirmwareUpdateUtilities.Extensions;
using Utilities;

namespace FirmwareUpdateUtilities
{
    /// <summary>
    /// Convert a string representation of a version number to an list of ints for easy comparison.
    /// Also, keep the origininal string and the string after conversion (which is *should* the be
    /// same) to make sure no parsing problems were encountered.
    /// </summary>
    public class CanonicalVersionNumber : ViewModelBase, IComparable<CanonicalVersionNumber>, IEquatable<CanonicalVersionNumber>
    {
        #region Constants

        const int MinimumDisplayVersionLength = 4;
        /// <summary>
        /// Separates annotation strings from the number in the same token, as in "3+beta", and is
        /// written back before each annotation by GenerateDisplayString.
        /// </summary>
        public const char AnnotationCharacter = '+';
        /// <summary>
        /// A token made of this letter and a number, such as "r4", is a revision number; in RPM
        /// names the text after the last dash must start with it to be read as the revision part.
        /// </summary>
        const char RNumberSpecifier = 'r';

        /// <summary>
        /// Per-slot moduli for GenerateHash; each reduced slot is then scaled by 2,500,000, 25,000,
        /// 250 and 1, so a window of zeros hashes to 0.
        /// </summary>
        const int MajorModulo = 100;
        const int MinorModulo = 100;
        const int RevisionModulo = 100;
        const int BuildModulo = 250;
        /// <summary>
        /// Number of slots in one hash window; window 0 uses its last slot for the first revision
        /// number.
        /// </summary>
        const int HashWindowSize = 4;

        #endregion

        #region Fields

        /// <summary>
        /// Numbers before the first revision token; IsValid counts only these against minimumDepth.
        /// </summary>
        List<int>       versionNumbers;
        /// <summary>
        /// Numbers from the first 'r' token on; plain numbers after it land here too, so "1.2-r4.5"
        /// gives [4, 5].
        /// </summary>
        List<int>       revisionNumbers;
        /// <summary>
        /// When a token starts with '+', the empty piece in front of it is stored here as well.
        /// </summary>
        List<string>    plusStrings;  // The strings after a '+' in the version number

        /// <summary>
        /// A minumum of 2 is required after the parse. But that does not mean
        /// that we cannot display more numbers than this. The 0's in that depth still exist.
        /// </summary>
        int minimumDepth;
        /// <summary>
        /// The input exactly as passed, ".rpm" included; the constructor's local copy loses the
        /// extension, this field does not.
        /// </summary>
        string versionOriginal;
        /// <summary>
        /// Stays null when no such field is parsed and becomes empty when the text after the dot is
        /// numeric; ConstructedOriginal appends it only when non-empty.
        /// </summary>
        string evrariaSpecialField;
        /// <summary>
        /// Null unless an RPM name holds a dot, and empty when that dot ends the text.
        /// </summary>
        string architecture;
        /// <summary>
        /// Name prefix up to and including its trailing dash, such as "pkg-"; null for non-RPM
        /// input.
        /// </summary>
        string filename;
        /// <summary>
        /// Cache for ConstructedOriginal, filled on first read.
        /// </summary>
        string constructedOriginal;

        #endregion

        #region Constructors
        
        /// <summary>
        /// minimumDepth sets how many main numbers IsValid demands; below that the constructor
        /// throws ExceptionInvalidVersionNumber.
        /// </summary>
        public CanonicalVersionNumber(bool treatAsRPMString, string versionOriginal, int minimumDepth = 2) 
        {
            versionNumbers = new List<int>();
            revisionNumbers = new List<int>();
            plusStrings = new List<string>();

            this.versionOriginal = versionOriginal;
            this.minimumDepth = minimumDepth;

            // Dashes, dots and spaces split tokens alike; a dash alone does not start the revision
            // part, only a token beginning with 'r' does, so "1.2-3" gives main numbers [1, 2, 3].
            char[] delimiters = new char[] { '-', '.', ' ' };
            bool versionNumberFound = false;
            int  revisionNumber = 0;
            int  numFromChars = 0;
            bool dashFound = false;

            // Starts as the whole input, so non-RPM text is parsed in full; the RPM branch narrows
            // it to the part after the name prefix.
            string versionStringAfterFilename = versionOriginal;
            #region if (treatAsRPMString)
            if (treatAsRPMString)
            {
                // Example: in "pkg-1.2.3-r4.armv7.rpm" the last dot sits exactly four characters
                // from the end, so the extension is checked case-insensitively and cut, leaving
                // "pkg-1.2.3-r4.armv7".
                int dotIndex = versionOriginal.LastIndexOf('.');
                int rpmStringLength = ".rpm".Length;
                int position = versionOriginal.Length - rpmStringLength;
                if (dotIndex == position)
                {
                    string rpmExt = versionOriginal.Substring(position + 1);
                    if (string.Compare(rpmExt, "RPM", StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        // Remove the .rpm extension.
                        versionOriginal = VersionOriginal.Substring(0, position);
                    }
                }

                // The last remaining dot splits off the architecture, giving "armv7" and
                // "pkg-1.2.3-r4" in the example; with no dot fileNameMinusArch stays empty and
                // nothing more is taken from the name.
                dotIndex = versionOriginal.LastIndexOf('.');
                string fileNameMinusArch = string.Empty;
                if (dotIndex > -1)
                {
                    architecture = (dotIndex > -1 && dotIndex + 1 < versionOriginal.Length) ? versionOriginal.Substring(dotIndex + 1) : string.Empty;
                    fileNameMinusArch = dotIndex > 0 ? versionOriginal.Substring(0, dotIndex) : string.Empty;
                }

                int dash = fileNameMinusArch.LastIndexOf('-');
                if (dash > -1)
                {
                    // The last dash is followed by 'r', so it opens the revision and the dash
                    // before it ends the name prefix; in the example filename becomes "pkg-" and
                    // the parsed text "1.2.3-r4".
                    if (dash + 1 < fileNameMinusArch.Length && fileNameMinusArch[dash + 1] == RNumberSpecifier)
                    {
                        string filenameAndVersion = fileNameMinusArch.Substring(0, dash);
                        int filenameDash = filenameAndVersion.LastIndexOf('-');
                        if (filenameDash > -1)
                        {
                            filenameDash++;
                            filename = filenameAndVersion.Substring(0, filenameDash);
                            versionStringAfterFilename = filenameDash < fileNameMinusArch.Length ? fileNameMinusArch.Substring(filenameDash) : string.Empty;
                        }

                        // Text after the last dot of the revision part is kept as
                        // evrariaSpecialField unless IsNumeric accepts it. Example: suffix
                        // "r4.abc" keeps "abc".
                        string suffix = fileNameMinusArch.Substring(dash + 1);
                        int dotAfterDash = suffix.LastIndexOf('.');
                        if (dotAfterDash > -1 && dotAfterDash + 1 < suffix.Length)
                        {
                            evrariaSpecialField = suffix.Substring(dotAfterDash + 1);

                            int specialFieldNumber = 0;
                            if (Extensions.Extensions.IsNumeric(evrariaSpecialField, out specialFieldNumber))
                            {
                                evrariaSpecialField = string.Empty;
                            }
                        }
                    }
                    else
                    {
                        // No revision: the name runs through the last dash, so "pkg-1.2.3" gives
                        // filename "pkg-" and version text "1.2.3".
                        dash++;
                        filename = fileNameMinusArch.Substring(0, dash);
                        versionStringAfterFilename = dash < fileNameMinusArch.Length ? fileNameMinusArch.Substring(dash) : string.Empty;
                    }
                }
            }
            #endregion

            if (!string.IsNullOrEmpty(versionStringAfterFilename))
            {
                // Empty pieces from doubled delimiters are dropped, so "1..2" reads as 1 and 2.
                string[] splitArray = versionStringAfterFilename.Split(delimiters, StringSplitOptions.RemoveEmptyEntries);
                foreach (string str in splitArray)
                {
                    #region if (!dashFound && str.Contains(AnnotationCharacter))
                    // Annotations are only split off before the revision part; once an 'r' token
                    // is seen, a token holding '+' goes to the numeric test below instead.
                    if (!dashFound && str.Contains(AnnotationCharacter.ToString()))
                    {
                        // Example: "3+beta+2" adds 3 to the main numbers and "beta" and "2" to
                        // plusStrings; a first piece that is not numeric is dropped. This path
                        // does not set versionNumberFound.
                        string[] splitAgain = str.Split(new char[] { AnnotationCharacter }, StringSplitOptions.None);
                        bool isFirstNumberParse = true;
                        foreach (string numberCandidate in splitAgain)
                        {
                            if (isFirstNumberParse && !string.IsNullOrEmpty(numberCandidate))
                            {
                                int entry = 0;
                                if (Extensions.Extensions.IsNumeric(numberCandidate, out entry))
                                {
                                    versionNumbers.Add(entry);
                                }
                            }
                            else
                            {
                                plusStrings.Add(numberCandidate);
                            }
                            isFirstNumberParse = false;
                        }
                    }
                    #endregion
                    else
                    {
                        // A token that is neither a number nor an 'r' revision is skipped while no
                        // number has been seen and ends parsing once one has: "v 1.2 build 7"
                        // yields [1, 2].
                        bool isNumericEntry = Extensions.Extensions.IsNumeric(str, out numFromChars);
                        bool isRevisionEntry = str.Length > 0 && str[0] == RNumberSpecifier ? 
                            Extensions.Extensions.IsNumeric(str.Substring(1), out revisionNumber) : false;

                        if (isNumericEntry || isRevisionEntry)
                        {
                            versionNumberFound = true;

                            if (isRevisionEntry)
                            {
                                // From here on plain numbers go to revisionNumbers and '+' tokens
                                // are no longer split.
                                dashFound = true;
                                revisionNumbers.Add(revisionNumber);
                            }
                            else
                            {
                                var numbers = dashFound ? revisionNumbers : versionNumbers;
                                numbers.Add(numFromChars);
                            }
                        }
                        else if (versionNumberFound)
                        {
                            // Previously we had found at least one valid entry and a numeric entry is no longer found. 
                            // Break at this point.
                            break;
                        }
                    }
                }
            }

            // Checked after parsing so that a short result, such as a lone "5" with the default
            // depth of 2, never yields an instance; the message carries the text without its
            // ".rpm" extension.
            if (!IsValid)
            {
                throw new ExceptionInvalidVersionNumber(versionOriginal);
            }
        }

        #endregion

        public void Dump()
        {
            // Writes the round-trip check next to the input, the rebuilt name and the unpadded
            // display form.
            string constructedString = GenerateDisplayString(0, 0, true, true);
            Trace.WriteLine(string.Format("{0}, {1}, {2}, {3}", TestEquality, versionOriginal, ConstructedOriginal, constructedString));
        }

        #region private string GenerateDisplayString(int padToLevel, int maxLevels)

        private string GenerateDisplayString
            (int    padToLevel, 
            int     maxLevels,
            bool    includePlusStrings,
            bool    includeDashString)
        {
            StringBuilder sb = new StringBuilder();
            bool isFirst = true;
            int versionNumberParseCount = 0;

            foreach (int entry in versionNumbers)
            {
                if (!isFirst)
                {
                    sb.Append('.');
                }
                sb.Append(entry);

                isFirst = false;
                versionNumberParseCount++;

                if (maxLevels > 0 && versionNumberParseCount >= maxLevels)
                {
                    break;
                }
            }

            if (padToLevel > 0)
            {
                for (int i = versionNumberParseCount; i < padToLevel; i++)
                {
                    sb.Append('.');
                    sb.Append("0");
                }
            }

            if (includePlusStrings)
            {
                foreach (string appendage in plusStrings)
                {
                    sb.Append(AnnotationCharacter);
                    sb.Append(appendage);
                }
            }

            if (includeDashString && revisionNumbers.Count > 0)
            {
                sb.Append('-');
                sb.Append(RNumberSpecifier);
                isFirst = true;
                foreach (int entry in revisionNumbers)
                {
                    if(!isFirst)
                    {
                       sb.Append('.');
                    }
                    sb.Append(entry);
                    isFirst = false;
                }
            }
            
            return sb.ToString();
        }

        #endregion

        // Only used for display. The version is padded to at least MinimumDisplayVersionLength levels
        // to make the display consistent.
        public string UserDisplayInGridAsCurrentVersion
        {
            get { return GenerateDisplayString(MinimumDisplayVersionLength, 0, false, false); }
        }

        public override string ToString()
        {
            return GenerateDisplayString(MinimumDisplayVersionLength, 0, true, true);
        }

        #region public CanonicalVersionNumber Truncated

        public CanonicalVersionNumber Truncated
        { 
            get 
            { 
                return new CanonicalVersionNumber(
                    false,
                    GenerateDisplayString(MinimumDisplayVersionLength, 0, false, false),
                    2); 
            } 
        }

        #endregion

        #region private string ConstructedOriginal { get; }

        private string ConstructedOriginal
        { 
            get 
            {
                // Built once and cached; the parts follow the order the RPM branch took them apart
                // in, so "pkg-1.2.3-r4.armv7.rpm" rebuilds to "pkg-1.2.3-r4.armv7".
                if (string.IsNullOrEmpty(constructedOriginal))
                {
                    StringBuilder sb = new StringBuilder(filename)
                        .Append(GenerateDisplayString(0, 0, true, true));

                    if (!string.IsNullOrEmpty(evrariaSpecialField))
                    {
                        sb.Append('.').Append(evrariaSpecialField);
                    }

                    if (architecture != null)
                    {
                        sb.Append('.').Append(architecture);
                    }
                    constructedOriginal = sb.ToString();
                }

                return constructedOriginal;
            } 
        }
        #endregion

        #region private bool TestEquality

        /// <summary>
        /// Culture-sensitive comparison of the rebuilt name with the input, whose ".rpm" extension
        /// the rebuilt name lacks.
        /// </summary>
        private bool TestEquality
        {
            get { return string.Compare(ConstructedOriginal, versionOriginal) == 0 || string.Compare(ConstructedOriginal + ".rpm", versionOriginal, StringComparison.InvariantCultureIgnoreCase) == 0; }
        }
        #endregion

        #region public bool IsValid

        public bool IsValid
        {
            // Only main numbers count; annotations and revision entries do not help reach
            // minimumDepth.
            get { return versionNumbers.Count >= minimumDepth; }
        }

        #endregion

        #region public List<int> VersionNumbers

        /// <summary>
        /// These are the main (during a dash-revision, this returns values to the left of the dash.
        /// </summary>
        public List<int> VersionNumbers
        {
            get
            {
                // Returns the live list, so changes made through it also change this instance's
                // comparisons and hash code.
                return versionNumbers;
            }
            private set
            {
                if (versionNumbers != value)
                {
                    versionNumbers = value;

                    OnPropertyChanged("VersionNumbers");
                }
            }
        }

        #endregion

        #region public List<int> RevisionNumbers

        /// <summary>
        /// The numbers following the "-r" revision specifier.
        /// </summary>
        public List<int> RevisionNumbers
        {
            get
            {
                return revisionNumbers;
            }
            private set
            {
                if (revisionNumbers != value)
                {
                    revisionNumbers = value;

                    OnPropertyChanged("RevisionNumbers");
                }
            }
        }

        #endregion

        #region public List<string> PlusStrings

        public List<string> PlusStrings
        {
            get
            {
                return plusStrings;
            }
            private set
            {
                if (plusStrings != value)
                {
                    plusStrings = value;

                    OnPropertyChanged("PlusStrings");
                }
            }
        }

        #endregion

        #region public string Architecture

        public string Architecture
        {
            get
            {
                return architecture;
            }
            private set
            {
                if (architecture != value)
                {
                    architecture = value;

                    OnPropertyChanged("Architecture");
                }
            }
        }

        #endregion

        #region public string Filename

        public string Filename
        {
            get
            {
                return filename;
            }
            private set
            {
                if (filename != value)
                {
                    filename = value;

                    OnPropertyChanged("Filename");
                }
            }
        }

        #endregion

        #region public string VersionOriginal

        public string VersionOriginal
        {
            get { return versionOriginal; }
        }

        #endregion

        #region private int CompareList<T>(IList<T> argUs, IList<T> argThem, Func<T, T, int> comparer, Func<T, int> comparerToZero)

        /// <summary>
        /// A general compare function used in any type of list (list of ints or strings).
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="argUs"></param>
        /// <param name="argThem"></param>
        /// <param name="comparer"></param>
        /// <param name="comparerToZero"></param>
        /// <returns></returns>
        private int CompareList<T>
            (IList<T>    argUs,
            IList<T>     argThem,
            Func<T, T, int>  comparer,
            Func<T, int>     comparerToZero)
        {
            // Walks argUs pairwise against argThem and the first non-zero comparer result wins.
            // Past the end of the shorter list only entries that comparerToZero puts above zero
            // matter, and they make their own list greater. Example: [1,2,0,0] against [1,2] gives
            // 0, [1,2,0,1] against [1,2] gives 1, and [1,2] against [1,2,3] gives -1.
            int result = 0;
            bool fillZerosFirst = false;
            bool fillZeros = false;

            using (IEnumerator<T> themEnum = argThem.GetEnumerator())
            {
                foreach (var us in argUs)
                {
                    if (fillZeros)
                    {
                        if (comparerToZero(us) > 0)
                        {
                            result = 1;
                            break;
                        }
                    }
                    // Assert: list1 is the same depth ar list2 at this point.
                    else if (themEnum.MoveNext())
                    {
                        result = comparer(us, themEnum.Current);
                        if (result != 0) break;
                    }
// ReSharper disable once RedundantIfElseBlock
                    else   // meaning one list is shorter than the other.
                    {
                        // Reached at the first entry of argUs with no partner; setting fillZeros
                        // sends every later entry to the zero test above.
                        fillZerosFirst = !fillZeros && comparerToZero(us) > 0;

                        if (fillZerosFirst)
                        {
                            result = 1;
                            break;
                        }

                        fillZeros = true;
                    }
                }
                if (result == 0)
                {
                    // Runs only when argUs ran out first or both ended together; any leftover
                    // entry of argThem above zero makes this side smaller.
                    while (themEnum.MoveNext())
                    {
                        if (comparerToZero(themEnum.Current) > 0)
                        {
                            result = -1;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        #endregion

        #region Overrides

        #region CompareTo

        public int CompareTo(CanonicalVersionNumber other)
        {
            Func<int, int, int> compareInts = (a, b) => a == b ? 0 : a < b ? -1 : 1;
            // Annotations are compared with the current culture's rules, not ordinally.
            Func<string, string, int> compareStrings = (a, b) => string.Compare(a, b);
            // An empty or null annotation counts as zero and any other text as above zero, so an
            // extra annotation makes its version greater.
            Func<string, int> compareStringToZero = (a) => { return string.IsNullOrEmpty(a) ? 0 : 1; };

            int result = -1; // Me (this) is always greater then a null object.

            if (other == null)
            {
                result = 1;
            }
            else
            {
                // Example: "1.2+a" against "1.2-r5": the main numbers tie and ["a"] beats no
                // annotation, so the result is 1 before revisions are looked at.
                result = CompareList(versionNumbers, other.VersionNumbers, compareInts, (a) => compareInts(a, 0));

                if (result == 0)
                {
                    result = CompareList(PlusStrings, other.PlusStrings, compareStrings, compareStringToZero);
                }

                // The plus strings take priority over the revision numbers.
                if (result == 0)
                {
                    result = CompareList(RevisionNumbers, other.RevisionNumbers, compareInts, (a) => compareInts(a, 0));
                }
            }
            return result;
        }

        #endregion

        #region Equals/GetHashcode/==/!=

        public bool Equals(CanonicalVersionNumber other)
        {
            return ((object) this).Equals(other);
        }

        public override bool Equals(object obj)
        {
            CanonicalVersionNumber other = obj as CanonicalVersionNumber;

            bool equal = other != null;

            if (equal)
            {
                equal = CompareTo(other) == 0;
            }

            return equal;
        }

        #region public override int GetHashCode()

        /// <summary>
        /// Generates the hash of one window of version numbers; the first window also holds the dash number.
        /// </summary>
        private int  GenerateHash
            (List<int>  versionNumbers,
            int         dashNumber,
            int         iteration,
            out bool    finished)
        {
            // Window 0 holds the first three version numbers plus dashNumber in its last slot.
            // Window k holds indices 4k-1 to 4k+2, so windows never overlap. finished turns true
            // at the first index past the list, and unfilled slots stay zero. Example: [1,2,3]
            // with dashNumber 4 gives 2,500,000*1 + 25,000*2 + 250*3 + 4 = 2,550,754. With
            // non-negative entries a window never exceeds 249,999,999.
            finished = false;

            int hash;

            int start = iteration * HashWindowSize - 1;
            if (start < 0)
            {
                start = 0;
            }

            int[] entries = new int[HashWindowSize];
            entries.Initialize();
            int count = iteration == 0 ? HashWindowSize - 1 : HashWindowSize;

            for (int i = 0; i < count; i++)
            {
                int entryAt = start + i;
                finished = versionNumbers.Count <= entryAt;
                if (finished)
                {
                    break;
                }
                entries[i] = versionNumbers[entryAt];
            }

            if (iteration == 0)
            {
                entries[HashWindowSize - 1] = dashNumber;
            }

            // Each slot is reduced before scaling, so entries that differ by a multiple of the
            // slot's modulus, such as 1 and 101 in the first slot, hash alike; equal instances
            // still hash alike because trailing zeros add nothing.
            int a = 2500000 * (entries[0] % MajorModulo);
            int b = 25000 * (entries[1] % MinorModulo);
            int c = BuildModulo * (entries[2] % RevisionModulo);
            int d = entries[3] % BuildModulo;

            hash = a + b + c + d;

            return hash;
        }
 
        /// <summary>
        /// XORs windows until one runs past the list. Only the first revision number takes part.
        /// </summary>
        public override int GetHashCode()
        {
            bool finished = false;
            int hash = 0;
            int iteration = 0;
            // Using only the first revision number keeps "1.2" and "1.2-r0", which compare equal,
            // on the same hash.
            int revisionNumber = RevisionNumbers.Count > 0 ? RevisionNumbers[0] : 0;

            while (!finished)
            {
                // Every window is XORed in, including the last, partly filled one; an all-zero
                // window adds nothing, which stops trailing zeros from changing the hash.
                hash ^= GenerateHash(versionNumbers, revisionNumber, iteration++, out finished);
            }

            return hash;
        }
        #endregion

        #region null equals(false) check
        /// <summary>
        /// Two nulls count as equal and a single null as unequal. &gt; and &lt; negate &lt;= and
        /// &gt;=, and with exactly one null operand they put the null below the other version.
        /// </summary>
        static private bool NullEqualsCheck(
            CanonicalVersionNumber  oper1, 
            CanonicalVersionNumber  oper2,
            Func<CanonicalVersionNumber, CanonicalVersionNumber, bool> funct)
        {
            // Casts to object so the null tests do not call the overloaded == and recurse.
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

        public static bool operator ==(CanonicalVersionNumber oper1, CanonicalVersionNumber oper2)
        {
            return NullEqualsCheck(oper1, oper2, (op1, op2) => { return op1.Equals(op2); });
        }

        public static bool operator !=(CanonicalVersionNumber oper1, CanonicalVersionNumber oper2)
        {
            return !(oper1 == oper2);
        }

        public static bool operator <=(CanonicalVersionNumber oper1, CanonicalVersionNumber oper2)
        {
            return NullEqualsCheck(oper1, oper2, (op1, op2) => { return op1.CompareTo(op2) <= 0; });
        }

        public static bool operator >=(CanonicalVersionNumber oper1, CanonicalVersionNumber oper2)
        {
            return NullEqualsCheck(oper1, oper2, (op1, op2) => { return op1.CompareTo(op2) >= 0; });
        }

        public static bool operator >(CanonicalVersionNumber oper1, CanonicalVersionNumber oper2)
        {
            // Two nulls give false here, since <= reports them as equal.
            return !(oper1 <= oper2) && (object)oper1 != null;
        }

        public static bool operator <(CanonicalVersionNumber oper1, CanonicalVersionNumber oper2)
        {
            return !(oper1 >= oper2) && (object)oper2 != null;
        }

        /// <summary>
        /// Compares the name parts that Equals ignores; &amp; evaluates all three comparisons.
        /// string.Compare counts two nulls as equal but a null and an empty string as different,
        /// and vncInstalled must not be null.
        /// </summary>
        public bool IsConstructionEqual(CanonicalVersionNumber vncInstalled)
        {
            // Ordinal can help with memory locality and is especially important when comparing string constants.
            // (see http://stackoverflow.com/questions/2121578/c-sharp-string-comparison-operator-string-equals-or-stringcomparer-equals?answertab=votes#tab-top).
            return
                true &
                string.Compare(evrariaSpecialField, vncInstalled.evrariaSpecialField, StringComparison.Ordinal) == 0 & 
                string.Compare(architecture, vncInstalled.architecture, StringComparison.Ordinal) == 0 & 
                string.Compare(filename, vncInstalled.filename, StringComparison.Ordinal) == 0;
        }

        #endregion

        #endregion
    }
}
