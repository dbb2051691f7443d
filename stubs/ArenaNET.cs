// Stand-in for ArenaNET, the GigE camera SDK that LucidVisionCamera drives (a device that can't be
// had here). It holds only the members that the program's code calls, and simulates the cameras:
// each node holds its value (numbers within their min and max), a frame start (the software trigger,
// or a pulse on the trigger input line) yields a Width x Height frame in the chosen pixel format with
// a pattern computed from the frame number, and GetBuffer throws TimeoutException when no frame is
// ready in time.
// Which cameras exist: the environment variable ARENA_SIM_CAMERAS, a list of "model@ip" entries
// separated by ';' (for example "TRX051S-M@127.0.0.1"); unset, there are none. The scanner
// controller's stand-in (ScanPackHelper.Capture.cs) pulses input line "Line2" of every simulated
// camera on each strobe it executes, as the strobe output is wired in the scanner.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace ArenaNET
{
    public static class Arena
    {
        public static ISystem OpenSystem() => new SimulatedSystem();

        public static void CloseSystem(ISystem system) => ((SimulatedSystem)system).Close();
    }

    public interface ISystem
    {
        /// <summary>Looks again for the cameras that are there.</summary>
        void UpdateDevices(ulong timeoutMs);

        /// <summary>The cameras found by the last UpdateDevices.</summary>
        List<IDeviceInfo> Devices { get; }

        IDevice CreateDevice(IDeviceInfo deviceInfo);

        void DestroyDevice(IDevice device);
    }

    public interface IDeviceInfo
    {
        string ModelName { get; }
        string IpAddressStr { get; }
    }

    public interface IDevice
    {
        INodeMap NodeMap { get; }
        INodeMap TLStreamNodeMap { get; }
        bool IsConnected { get; }
        void StartStream(long numBuffers);
        void StopStream();
        IBuffer GetBuffer(long timeoutMs);
        void RequeueBuffer(IBuffer buffer);
    }

    public interface IBuffer
    {
        bool IsIncomplete { get; }
        byte[] DataArray { get; }
    }

    public interface INodeMap
    {
        /// <summary>The node of that name, or null when the camera has none.</summary>
        INode GetNode(string name);
    }

    public interface INode
    {
    }

    public interface IBase : INode
    {
        bool IsReadable { get; }
    }

    public interface IBoolean : IBase
    {
        bool Value { get; set; }
    }

    public interface ICommand : IBase
    {
        void Execute();
    }

    public interface IString : IBase
    {
        string Value { get; set; }
    }

    public interface IInteger : IBase
    {
        long Value { get; set; }
        long Min { get; }
        long Max { get; }
    }

    public interface IFloat : IBase
    {
        double Value { get; set; }
        double Min { get; }
        double Max { get; }
    }

    public interface IEnumeration : IBase
    {
        /// <summary>The current entry by name; setting a name the node does not list throws InvalidArgumentException.</summary>
        string Symbolic { get; set; }
    }

    /// <summary>A camera or stream did not answer in time.</summary>
    public class TimeoutException : Exception
    {
        public TimeoutException(string message) : base(message) { }
    }

    /// <summary>A value or handle the SDK cannot use, such as a destroyed device.</summary>
    public class InvalidArgumentException : Exception
    {
        public InvalidArgumentException(string message) : base(message) { }
    }

    /// <summary>A node cannot be accessed that way, such as writing a read-only node.</summary>
    public class AccessException : Exception
    {
        public AccessException(string message) : base(message) { }
    }

    internal sealed class SimulatedSystem : ISystem
    {
        private readonly List<SimulatedDevice> created = new List<SimulatedDevice>();

        public List<IDeviceInfo> Devices { get; private set; } = new List<IDeviceInfo>();

        public void UpdateDevices(ulong timeoutMs)
        {
            string list = Environment.GetEnvironmentVariable("ARENA_SIM_CAMERAS") ?? string.Empty;
            Devices = list.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(entry => entry.Split('@'))
                .Where(parts => parts.Length == 2)
                .Select(parts => (IDeviceInfo)new SimulatedDeviceInfo(parts[0].Trim(), parts[1].Trim()))
                .ToList();
        }

        public IDevice CreateDevice(IDeviceInfo deviceInfo)
        {
            var device = new SimulatedDevice();
            lock (created)
            {
                created.Add(device);
            }
            return device;
        }

        public void DestroyDevice(IDevice device)
        {
            lock (created)
            {
                created.Remove((SimulatedDevice)device);
            }
            ((SimulatedDevice)device).Destroy();
        }

        internal void Close()
        {
            List<SimulatedDevice> devices;
            lock (created)
            {
                devices = created.ToList();
            }
            devices.ForEach(DestroyDevice);
        }
    }

    internal sealed class SimulatedDeviceInfo : IDeviceInfo
    {
        public SimulatedDeviceInfo(string modelName, string ipAddress)
        {
            ModelName = modelName;
            IpAddressStr = ipAddress;
        }

        public string ModelName { get; }
        public string IpAddressStr { get; }
    }

    internal sealed class SimulatedBuffer : IBuffer
    {
        public SimulatedBuffer(byte[] data, int stream, long readyAtTicks)
        {
            DataArray = data;
            Stream = stream;
            ReadyAtTicks = readyAtTicks;
        }

        public bool IsIncomplete => false;
        public byte[] DataArray { get; }
        internal int Stream { get; }
        internal long ReadyAtTicks { get; }
    }

    /// <summary>
    /// One simulated camera. Its sensor is 2448 x 2048 pixels; binning divides it, and the region
    /// (Width, Height, OffsetX, OffsetY) must fit inside what is left.
    /// </summary>
    internal sealed class SimulatedDevice : IDevice
    {
        private const long SensorWidth = 2448;
        private const long SensorHeight = 2048;
        private static readonly List<SimulatedDevice> Alive = new List<SimulatedDevice>();

        private readonly object gate = new object();
        private readonly SimulatedNodeMap nodes = new SimulatedNodeMap();
        private readonly SimulatedNodeMap streamNodes = new SimulatedNodeMap();
        private readonly List<SimulatedBuffer> filled = new List<SimulatedBuffer>();
        private bool destroyed;
        private bool streaming;
        private int stream;
        private long freeBuffers;
        private long frameNumber;

        internal SimulatedDevice()
        {
            nodes.Add("DeviceFirmwareVersion", new StringNode(this, "1.200.0.0"));
            nodes.Add("TriggerArmed", new BooleanNode(this, () => streaming));
            nodes.Add("TriggerSoftware", new CommandNode(this, () => FrameStart("Software")));
            nodes.Add("UserSetSave", new CommandNode(this, () => { }));
            foreach (string name in new[] { "LineInverter", "ReverseX", "ReverseY", "AcquisitionFrameRateEnable" })
            {
                nodes.Add(name, new BooleanNode(this, false));
            }
            nodes.Add("BinningHorizontal", new IntegerNode(this, 1, () => 1, () => 4) { Changed = FitRegion });
            nodes.Add("BinningVertical", new IntegerNode(this, 1, () => 1, () => 4) { Changed = FitRegion });
            nodes.Add("OffsetX", new IntegerNode(this, 0, () => 0, () => SensorWidth / Int("BinningHorizontal") - Int("Width")));
            nodes.Add("OffsetY", new IntegerNode(this, 0, () => 0, () => SensorHeight / Int("BinningVertical") - Int("Height")));
            nodes.Add("Width", new IntegerNode(this, SensorWidth, () => 1, () => SensorWidth / Int("BinningHorizontal") - Int("OffsetX")));
            nodes.Add("Height", new IntegerNode(this, SensorHeight, () => 1, () => SensorHeight / Int("BinningVertical") - Int("OffsetY")));
            nodes.Add("DeviceLinkThroughputLimit", new IntegerNode(this, 1250000000, () => 31250000, () => 1250000000));
            nodes.Add("ExposureTime", new FloatNode(this, 20000, 20, 30000000));
            nodes.Add("Gain", new FloatNode(this, 0, 0, 30));
            // Each enumeration: its name, then its entries, the first being the starting one.
            foreach (string enumeration in new[]
            {
                "PixelFormat Mono8 Mono16",
                "AcquisitionMode Continuous SingleFrame",
                "TriggerSelector FrameStart",
                "TriggerMode Off On",
                "TriggerSource Software Line2",
                "TriggerActivation RisingEdge FallingEdge",
                "TriggerOverlap Off PreviousFrame",
                "TransferControlMode Automatic UserControlled",
                "ExposureAuto Continuous Off",
                "GainAuto Continuous Off",
                "BinningSelector Digital",
                "BinningVerticalMode Sum Average",
                "BinningHorizontalMode Sum Average",
                "ISPClockSpeed Slow Fast",
                "DeviceLinkThroughputLimitMode Off On",
                "LineSelector Line1 Line2",
                "LineMode Input Output",
                "LineSource ExposureActive",
                "UserSetSelector Default UserSet1",
                "UserSetDefault Default UserSet1",
            })
            {
                string[] words = enumeration.Split(' ');
                nodes.Add(words[0], new EnumerationNode(this, words.Skip(1).ToArray()));
            }

            streamNodes.Add("StreamAutoNegotiatePacketSize", new BooleanNode(this, false));
            streamNodes.Add("StreamPacketResendEnable", new BooleanNode(this, false));
            streamNodes.Add("StreamBufferHandlingMode", new EnumerationNode(this, new[] { "OldestFirst", "NewestOnly" }));

            lock (Alive)
            {
                Alive.Add(this);
            }
        }

        public INodeMap NodeMap
        {
            get
            {
                ThrowIfDestroyed();
                return nodes;
            }
        }

        public INodeMap TLStreamNodeMap
        {
            get
            {
                ThrowIfDestroyed();
                return streamNodes;
            }
        }

        public bool IsConnected => !destroyed;

        public void StartStream(long numBuffers)
        {
            lock (gate)
            {
                ThrowIfDestroyed();
                streaming = true;
                stream++;
                freeBuffers = numBuffers;
                filled.Clear();
            }
        }

        public void StopStream()
        {
            lock (gate)
            {
                ThrowIfDestroyed();
                streaming = false;
                freeBuffers = 0;
                filled.Clear();
                Monitor.PulseAll(gate);
            }
        }

        public IBuffer GetBuffer(long timeoutMs)
        {
            long deadline = Stopwatch.GetTimestamp() + timeoutMs * Stopwatch.Frequency / 1000;
            lock (gate)
            {
                while (true)
                {
                    ThrowIfDestroyed();
                    long now = Stopwatch.GetTimestamp();
                    // A frame is handed out once its exposure has ended.
                    if (filled.Count > 0 && filled[0].ReadyAtTicks <= now)
                    {
                        SimulatedBuffer buffer = filled[0];
                        filled.RemoveAt(0);
                        return buffer;
                    }
                    long until = filled.Count > 0 ? Math.Min(deadline, filled[0].ReadyAtTicks) : deadline;
                    if (now >= deadline)
                    {
                        throw new TimeoutException("No frame arrived within " + timeoutMs + " ms.");
                    }
                    Monitor.Wait(gate, TimeSpan.FromSeconds((double)(until - now) / Stopwatch.Frequency));
                }
            }
        }

        public void RequeueBuffer(IBuffer buffer)
        {
            lock (gate)
            {
                // A buffer of a stream that has since stopped is not part of the running stream.
                if (streaming && ((SimulatedBuffer)buffer).Stream == stream)
                {
                    freeBuffers++;
                }
            }
        }

        /// <summary>A pulse on an input line of every simulated camera.</summary>
        internal static void PulseLine(string line)
        {
            List<SimulatedDevice> devices;
            lock (Alive)
            {
                devices = Alive.ToList();
            }
            foreach (SimulatedDevice device in devices)
            {
                device.FrameStart(line);
            }
        }

        internal void Destroy()
        {
            lock (Alive)
            {
                Alive.Remove(this);
            }
            lock (gate)
            {
                destroyed = true;
                streaming = false;
                filled.Clear();
                Monitor.PulseAll(gate);
            }
        }

        internal void ThrowIfDestroyed()
        {
            if (destroyed)
            {
                throw new InvalidArgumentException("The device has been destroyed.");
            }
        }

        /// <summary>
        /// A frame starts when the trigger comes from the selected source while the trigger mode is
        /// on and the stream runs with a free buffer; otherwise the trigger is lost.
        /// </summary>
        private void FrameStart(string source)
        {
            lock (gate)
            {
                if (destroyed || !streaming || freeBuffers == 0 || Entry("TriggerMode") != "On" || Entry("TriggerSource") != source)
                {
                    return;
                }
                if (((IEnumeration)streamNodes.GetNode("StreamBufferHandlingMode")).Symbolic == "NewestOnly")
                {
                    // Only the newest frame is kept; the older ones go back to the stream.
                    freeBuffers += filled.Count;
                    filled.Clear();
                }
                freeBuffers--;
                frameNumber++;
                double exposureUs = ((IFloat)nodes.GetNode("ExposureTime")).Value;
                long readyAt = Stopwatch.GetTimestamp() + (long)(exposureUs * Stopwatch.Frequency / 1e6);
                filled.Add(new SimulatedBuffer(Render(), stream, readyAt));
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>
        /// Upright stripes, each a ramp from black to white with a sharp edge where it falls back
        /// to black, that move by 8 pixels with each frame.
        /// </summary>
        private byte[] Render()
        {
            int width = (int)Int("Width");
            int height = (int)Int("Height");
            int offsetX = (int)Int("OffsetX");
            int bytesPerPixel = Entry("PixelFormat") == "Mono16" ? 2 : 1;
            var data = new byte[width * height * bytesPerPixel];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    byte value = (byte)(x + offsetX + 8 * frameNumber);
                    // Mono16 is little-endian, with the pattern in the high byte.
                    data[(y * width + x) * bytesPerPixel + bytesPerPixel - 1] = value;
                }
            }
            return data;
        }

        private long Int(string name) => ((IntegerNode)nodes.GetNode(name)).Value;

        /// <summary>After a binning change the region is shrunk to fit the smaller image.</summary>
        private void FitRegion()
        {
            foreach (string name in new[] { "Width", "Height", "OffsetX", "OffsetY" })
            {
                ((IntegerNode)nodes.GetNode(name)).Fit();
            }
        }

        private string Entry(string name) => ((IEnumeration)nodes.GetNode(name)).Symbolic;
    }

    internal sealed class SimulatedNodeMap : INodeMap
    {
        private readonly Dictionary<string, INode> nodes = new Dictionary<string, INode>();

        internal void Add(string name, INode node) => nodes.Add(name, node);

        public INode GetNode(string name) => nodes.TryGetValue(name, out INode node) ? node : null;
    }

    /// <summary>A node's value is reached only while its device exists.</summary>
    internal abstract class SimulatedNode<T> : IBase
    {
        private readonly SimulatedDevice device;
        private readonly Func<T> read;
        private readonly bool writable;
        protected T value;

        protected SimulatedNode(SimulatedDevice device, T value, bool writable = true)
        {
            this.device = device;
            this.value = value;
            this.writable = writable;
        }

        protected SimulatedNode(SimulatedDevice device, Func<T> read)
        {
            this.device = device;
            this.read = read;
        }

        public bool IsReadable => true;

        public T Value
        {
            get
            {
                device.ThrowIfDestroyed();
                return read != null ? read() : value;
            }
            set
            {
                device.ThrowIfDestroyed();
                if (read != null || !writable)
                {
                    throw new AccessException("The node is read-only.");
                }
                Check(value);
                this.value = value;
                Changed?.Invoke();
            }
        }

        internal Action Changed { get; set; }

        protected virtual void Check(T newValue) { }
    }

    internal sealed class BooleanNode : SimulatedNode<bool>, IBoolean
    {
        public BooleanNode(SimulatedDevice device, bool value) : base(device, value) { }
        public BooleanNode(SimulatedDevice device, Func<bool> read) : base(device, read) { }
    }

    internal sealed class StringNode : SimulatedNode<string>, IString
    {
        public StringNode(SimulatedDevice device, string value) : base(device, value, writable: false) { }
    }

    internal sealed class CommandNode : IBase, ICommand
    {
        private readonly SimulatedDevice device;
        private readonly Action action;

        public CommandNode(SimulatedDevice device, Action action)
        {
            this.device = device;
            this.action = action;
        }

        public bool IsReadable => true;

        public void Execute()
        {
            device.ThrowIfDestroyed();
            action();
        }
    }

    /// <summary>An integer within a range that may depend on other nodes.</summary>
    internal sealed class IntegerNode : SimulatedNode<long>, IInteger
    {
        private readonly Func<long> min;
        private readonly Func<long> max;

        public IntegerNode(SimulatedDevice device, long value, Func<long> min, Func<long> max) : base(device, value)
        {
            this.min = min;
            this.max = max;
        }

        public long Min => min();
        public long Max => max();

        internal void Fit() => value = Math.Max(Min, Math.Min(Max, value));

        protected override void Check(long newValue)
        {
            if (newValue < Min || newValue > Max)
            {
                throw new InvalidArgumentException(newValue + " is outside " + Min + ".." + Max + ".");
            }
        }
    }

    internal sealed class FloatNode : SimulatedNode<double>, IFloat
    {
        public FloatNode(SimulatedDevice device, double value, double min, double max) : base(device, value)
        {
            Min = min;
            Max = max;
        }

        public double Min { get; }
        public double Max { get; }

        protected override void Check(double newValue)
        {
            if (newValue < Min || newValue > Max)
            {
                throw new InvalidArgumentException(newValue + " is outside " + Min + ".." + Max + ".");
            }
        }
    }

    internal sealed class EnumerationNode : SimulatedNode<string>, IEnumeration
    {
        private readonly string[] entries;

        public EnumerationNode(SimulatedDevice device, string[] entries) : base(device, entries[0])
        {
            this.entries = entries;
        }

        public string Symbolic
        {
            get => Value;
            set => Value = value;
        }

        protected override void Check(string newValue)
        {
            if (Array.IndexOf(entries, newValue) < 0)
            {
                throw new InvalidArgumentException("'" + newValue + "' is not an entry of this enumeration.");
            }
        }
    }
}
