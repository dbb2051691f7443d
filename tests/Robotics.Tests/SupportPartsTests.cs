/*
 * xUnit facts that fix the observable behaviour of shared helper types by building them from
 * literal inputs and checking what comes back. The areas covered are version parsing, ordering and
 * hashing, sorting in a bindable list, a callback-driven HTTP request against a throwaway local
 * server, grey-level tables, running averages, and change notification. Each fact creates its own
 * objects, so no state carries between them. The HTTP fact alone uses a second thread and must
 * tear it down in a fixed order.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using BelneDex;
using BrataLix.CommonTypes;
using FirmwareUpdateUtilities;
using FirmwareUpdateUtilities.Exceptions;
using SCEmuConfig.ViewModels;
using Xunit;
using static ScanPackHelper.ScanPackLib;

namespace Robotics.Tests
{
    public class SupportPartsTests
    {
        [Fact]
        public void VersionTextParsesAndOrdersAsItsCommentsSay()
        {
            // The doubled dot yields no empty entry, and printing pads the two parsed numbers to
            // four parts with zeros.
            var plain = new CanonicalVersionNumber(false, "1..2");
            Assert.Equal(new List<int> { 1, 2 }, plain.VersionNumbers);
            Assert.Equal("1.2.0.0", plain.ToString());

            // Text after each plus sign is kept as a separate string. With the extra argument 1, a
            // single leading number is accepted, whereas "7" without it throws in the next fact.
            var annotated = new CanonicalVersionNumber(false, "2+abc+def", 1);
            Assert.Equal(new List<int> { 2 }, annotated.VersionNumbers);
            Assert.Equal(new List<string> { "abc", "def" }, annotated.PlusStrings);

            // Numbers after "-r" go to the revision list, not the version list.
            var revision = new CanonicalVersionNumber(false, "1.2-r3.4");
            Assert.Equal(new List<int> { 1, 2 }, revision.VersionNumbers);
            Assert.Equal(new List<int> { 3, 4 }, revision.RevisionNumbers);

            // In file-name mode the text before the version becomes the file name, and the part
            // before ".rpm" becomes the architecture.
            var rpm = new CanonicalVersionNumber(true, "tool-1.2.3-r4.x86.rpm");
            Assert.Equal("tool-", rpm.Filename);
            Assert.Equal("x86", rpm.Architecture);
            Assert.Equal(new List<int> { 1, 2, 3 }, rpm.VersionNumbers);
            Assert.Equal(new List<int> { 4 }, rpm.RevisionNumbers);

            // Plus strings rank a version above the same bare numbers.
            Assert.True(new CanonicalVersionNumber(false, "1.2+abc") > new CanonicalVersionNumber(false, "1.2"));
            // Trailing zeros do not change equality.
            Assert.True(new CanonicalVersionNumber(false, "1.2") == new CanonicalVersionNumber(false, "1.2.0.0"));
            Assert.True(new CanonicalVersionNumber(false, "1.2") < new CanonicalVersionNumber(false, "1.2.0.3"));
            // Parts are compared as numbers, so 10 beats 9 even though "10" sorts before "9" as
            // text.
            Assert.True(new CanonicalVersionNumber(false, "3.10") > new CanonicalVersionNumber(false, "3.9"));
            // Truncated drops the revision and pads the version numbers to four.
            Assert.Equal(new List<int> { 1, 2, 0, 0 }, revision.Truncated.VersionNumbers);

            // Equal versions hash alike, trailing zeros or not.
            Assert.Equal(new CanonicalVersionNumber(false, "1.2").GetHashCode(), new CanonicalVersionNumber(false, "1.2").GetHashCode());
            Assert.Equal(new CanonicalVersionNumber(false, "1.2").GetHashCode(), new CanonicalVersionNumber(false, "1.2.0.0.0").GetHashCode());
        }

        [Fact]
        public void VersionTextWithTooFewNumbersThrows()
        {
            Assert.Throws<ExceptionInvalidVersionNumber>(() => new CanonicalVersionNumber(false, "7"));
        }

        [Fact]
        public void ControllerVersionInfoTakesItsFlagsFromTheDescriptionAndOrdersByVersion()
        {
            // The kernel and infrastructure flags come from words in the description. The
            // constructor taking a VersionInformation reads its description, part number and
            // version fields.
            var kernel = new ControllerVersionInfo(new VersionInformation { description = "Linux kernel image", part_number = "p1", version_number = "4.1" });
            var infrastructure = new ControllerVersionInfo("Linux system infrastructure", "p2", "4.1", false);
            var emulator = new ControllerVersionInfo("this is really an emulator", "p3", "4.1", false);
            // The fourth argument is the only difference from the customer entry, and it makes
            // this entry rank higher at an equal version.
            var engineering = new ControllerVersionInfo("control and respond", "p4", "4.1", true);
            var customer = new ControllerVersionInfo("control and respond", "p4", "4.1", false);
            var older = new ControllerVersionInfo("control and respond", "p4", "3.9", true);

            Assert.True(kernel.IsLinuxKernel && !kernel.IsLinuxSystemInfrastructure);
            Assert.True(infrastructure.IsLinuxSystemInfrastructure);
            Assert.True(emulator.IsScannerEmulator);
            Assert.Equal("4.1", kernel.Version);
            Assert.Equal("4.1.0.0", kernel.VersionCanonical);
            Assert.True(engineering > customer);
            Assert.True(emulator > customer);
            Assert.True(older < customer);
            // Same version but a different description, so the two are not equal.
            Assert.False(kernel == infrastructure);
            // The part number takes no part in equality, and "4.1.0" equals "4.1".
            Assert.Equal(customer, new ControllerVersionInfo("control and respond", "other part", "4.1.0", false));
            Assert.Equal(customer.GetHashCode(), new ControllerVersionInfo("control and respond", "other part", "4.1.0.0.0", false).GetHashCode());
            Assert.True(new ControllerVersionInfo().DefaultConstructed);

            var sorted = new List<ControllerVersionInfo> { older, customer, engineering };
            // The descending comparer puts the highest entry first, so the engineering build leads
            // and the older version ends last.
            sorted.Sort(new ControllerVersionInfoComparerDescending());
            Assert.Same(engineering, sorted[0]);
            Assert.Same(older, sorted[2]);
        }

        [Fact]
        public void FolderNameAdapterReadsTheVersionOrThrows()
        {
            // The folder name is parsed as a version and padded to four parts.
            var adapter = new ControllerVersionInfoDirectoryNameAdapter("3.7.2");
            Assert.Equal("3.7.2.0", adapter.Version.VersionCanonical);
            Assert.Equal(ControllerSoftwareComponentTypes.FromDirectoryNameAdapter, adapter.Version.ComponentType);
            // A folder name that is not a version throws rather than yielding an empty version.
            Assert.Throws<ExceptionInvalidVersionNumber>(() => new ControllerVersionInfoDirectoryNameAdapter("Backups"));
        }

        /// <summary>
        /// Plain public properties, so TypeDescriptor can find them by name for sorting.
        /// </summary>
        public class Row
        {
            public string Name { get; set; }
            public int Rank { get; set; }
        }

        [Fact]
        public void SortableBindingListSortsByNamedAndTranslatedProperty()
        {
            var list = new SortableBindingListCollection<Row>
            {
                new Row { Name = "b", Rank = 1 }, new Row { Name = "c", Rank = 3 }, new Row { Name = "a", Rank = 2 }
            };
            var resets = 0;
            // Counts only Reset notifications, which is how the list signals a completed sort.
            list.ListChanged += (s, e) => resets += e.ListChangedType == ListChangedType.Reset ? 1 : 0;
            list.Sort("Name", ListSortDirection.Ascending);
            Assert.Equal("abc", list[0].Name + list[1].Name + list[2].Name);
            Assert.Equal(1, resets);

            // Maps the label "Column" onto the Rank property. The sort that follows names Name
            // directly, so the mapping leaves its result unchanged.
            list.AddTranslatableEntry("Column", TypeDescriptor.GetProperties(typeof(Row)).Find("Rank", false));
            ((IBindingList)list).ApplySort(TypeDescriptor.CreateProperty(typeof(Row), "Name", typeof(string)), ListSortDirection.Descending);
            Assert.Equal("cba", list[0].Name + list[1].Name + list[2].Name);

            // An unknown property name neither throws nor changes the current order.
            list.Sort("NoSuchProperty", ListSortDirection.Ascending);
            Assert.Equal("cba", list[0].Name + list[1].Name + list[2].Name);
        }

        [Fact]
        public void WebClientActionGetsThePageOrGives406()
        {
            // WebClientAction receives only a host and a path, so the fake server binds the
            // default HTTP port on a loopback address of its own.
            var listener = new TcpListener(IPAddress.Parse("127.0.0.21"), 80);
            listener.Start();
            var server = new Thread(() =>
            {
                using (var client = listener.AcceptTcpClient())
                using (var stream = client.GetStream())
                {
                    var buffer = new byte[4096];
                    int read = stream.Read(buffer, 0, buffer.Length);
                    string request = Encoding.ASCII.GetString(buffer, 0, read);
                    // The page body is returned only for the expected request line, so a correct
                    // body also proves the path the action built.
                    string body = request.StartsWith("GET /cgi-bin/rpm.sh ") ? "tool-1.2.3-r4.x86.rpm\n" : "wrong";
                    // Content-Length and Connection: close let the client read the whole reply and
                    // finish, even though the server answers only once.
                    byte[] response = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n" + body);
                    stream.Write(response, 0, response.Length);
                }
            });
            server.Start();
            try
            {
                using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds(5) })
                {
                    var done = new ManualResetEventSlim();
                    // The action starts when it is constructed and reports completion through the
                    // callback, which is why the test waits on the event before reading the
                    // response.
                    var action = new WebClientAction(http, "127.0.0.21", "cgi-bin/rpm.sh", a => done.Set());
                    Assert.True(done.Wait(10000));
                    Assert.Equal(HttpStatusCode.OK, action.HttpResponseMessage.StatusCode);
                    Assert.Equal("tool-1.2.3-r4.x86.rpm\n", action.HttpResponseMessage.Content.ReadAsStringAsync().Result);

                    done.Reset();
                    // Nothing listens on this address, and the failed connection is reported as a
                    // 406 status instead of an exception.
                    var failed = new WebClientAction(http, "127.0.0.22", "cgi-bin/rpm.sh", a => done.Set());
                    Assert.True(done.Wait(10000));
                    Assert.Equal(HttpStatusCode.NotAcceptable, failed.HttpResponseMessage.StatusCode);
                }
            }
            finally
            {
                // Stopping the listener first ends a server thread still blocked in
                // AcceptTcpClient. The bounded Join then keeps a stuck thread from hanging the
                // run.
                listener.Stop();
                server.Join(5000);
            }
        }

        [Fact]
        public void LevelsAndLookUpTable()
        {
            // Given 256 levels, the defaults place input grey at 127 and output white at 255.
            var levels = new LevelValues(256);
            Assert.Equal(127, levels.InputGray);
            Assert.Equal(255, levels.OutputWhite);

            var lut = new LUTContainer(levels);
            Assert.Equal(256, lut.LutSize);
            // Default levels give an identity table, so entry 200 holds 200.
            Assert.Equal(200, lut.LUT[200]);
            Assert.True(lut.LevelValues.LevelsEqual(levels));
            // The container holds a separate LevelValues instance with equal values.
            Assert.NotSame(levels, lut.LevelValues);

            var wide = new LevelValues(10, 300, 400, 0, 500, 256);
            // Values beyond the 256-level range clip to 255, and input grey ends at 254, one below
            // input white.
            wide.ClipToMaxLevels();
            Assert.Equal(254, wide.InputGray);
            Assert.Equal(255, wide.InputWhite);
            Assert.Equal(255, wide.OutputWhite);
            Assert.False(wide.LevelsEqual(null));
        }

        [Fact]
        public void RoundRobinAveragesTheLastValues()
        {
            var average = new DoubleRoundRobin(3);
            average.AddValue(3);
            // The average covers only the values added so far, not three slots.
            Assert.Equal(3.0, average.Average);
            foreach (var v in new double[] { 6, 9, 12 })
            {
                average.AddValue(v);
            }
            // The window keeps the last three values, so 3 drops out and (6 + 9 + 12) / 3 gives 9.
            Assert.Equal(9.0, average.Average);

            var ints = new IntRoundRobin(2, 4);
            ints.AddValue(8);
            // The result 6 equals (4 + 8) / 2, so the second constructor argument counts as a
            // value already in the window.
            Assert.Equal(6, ints.Average);
        }

        [Fact]
        public void RemoveLocalCutsTheLocalSuffix()
        {
            // Everything from ".local" onward is cut, and text without it comes back unchanged.
            Assert.Equal("scan", "scan.local.x".RemoveLocal());
            Assert.Equal("scanner", "scanner".RemoveLocal());
        }

        [Fact]
        public void CollimatorNotifiesOnlyRealChanges()
        {
            var collimator = new Collimator();
            var changed = new List<string>();
            collimator.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            collimator.CollimatorId = 4;
            // Setting the same value again raises no event, so only one name is recorded.
            collimator.CollimatorId = 4;
            Assert.Equal(new[] { "CollimatorId" }, changed);
            // The copy constructor carries the id over.
            Assert.Equal(4, new Collimator(collimator).CollimatorId);
        }
    }
}
