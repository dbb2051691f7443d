// Stand-in for the capture part of ScanPackHelper, the scanner controller's native library (a device
// that can't be had here), as 009's ScanPack and DataCaptureController call it. Each scanner handle
// gets a simulated scan head: queued commands (strobe, park, wait, delay, port C messages) go into its
// output FIFO and are executed in order, each taking its time; the FIFO empties as they finish, a
// wait shows in WaitEventStatus while it runs, and each executed strobe raises the frame number and,
// unless the stream is disabled (dry run), pulses input "Line2" of the simulated cameras (ArenaNET.cs),
// as the strobe output is wired in the scanner. The head is ideal: its position map is the identity,
// so its Jacobian is the identity and calibration tables change nothing. spk_mult_xform multiplies.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace ScanPackHelper
{
    /// <summary>A point in scanner space (mm).</summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct Point_3d_type
    {
        public float x;
        public float y;
        public float z;
    }

    /// <summary>
    /// A 3-D affine transform. Each output axis is one row: x' = Xx*x + Yx*y + Zx*z + Dx, and so on for
    /// y' (Xy, Yy, Zy, Dy) and z' (Xz, Yz, Zz, Dz).
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Sequential)]
    public struct Xform_3d_type
    {
        public float Xx, Yx, Zx, Dx;
        public float Xy, Yy, Zy, Dy;
        public float Xz, Yz, Zz, Dz;
    }

    public static partial class ScanPackLib
    {
        public enum LASER_SELECT
        {
            YAG,
        }

        /// <summary>Status of a scan head: bytes still in its output FIFO, and non-zero while a wait runs.</summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Bridge_status_t
        {
            public uint OutByteCount;
            public uint WaitEventStatus;
        }

        private const uint OK = (uint)SPK_RC.SPK_OK;

        public static uint SetCalibrationTable(uint sdh, LASER_SELECT laser) => OK;

        public static uint TurnOffLaser(uint sdh) => OK;

        public static uint spk_set_trigger(uint sdh, uint probe_mode) => OK;

        /// <summary>Moves to pos, then fires the camera strobe for pulse_width seconds; the next command waits at least min_period seconds.</summary>
        public static uint spk_strobe_image(uint sdh, float strength, ref Point_3d_type pos, float max_acc, float pulse_width, float min_period)
        {
            SimulatedScanHead head = SimulatedScanHead.Get(sdh);
            head.Enqueue(Math.Max(pulse_width, min_period), false, head.Strobe);
            return OK;
        }

        public static uint spk_park(uint sdh, float rate, ref Point_3d_type pos)
        {
            SimulatedScanHead.Get(sdh).Enqueue(0, false, null);
            return OK;
        }

        public static uint spk_wait(uint sdh, float wait_time)
        {
            SimulatedScanHead.Get(sdh).Enqueue(wait_time, true, null);
            return OK;
        }

        public static uint spk_delay(uint sdh, float delay_time)
        {
            SimulatedScanHead.Get(sdh).Enqueue(delay_time, false, null);
            return OK;
        }

        public static uint spk_get_sync_domain_status(uint sdh, ref Bridge_status_t status)
        {
            SimulatedScanHead.Get(sdh).GetStatus(ref status);
            return OK;
        }

        /// <summary>0 disables the stream (dry run: commands run, but nothing is output), 1 enables it.</summary>
        public static uint spk_stream_enable(uint sdh, uint enable)
        {
            SimulatedScanHead.Get(sdh).StreamEnabled = enable != 0;
            return OK;
        }

        public static uint spk_set_port_c(uint sdh, uint mask)
        {
            SimulatedScanHead.Get(sdh).SetPortC(mask, true);
            return OK;
        }

        public static uint spk_clear_port_c(uint sdh, uint mask)
        {
            SimulatedScanHead.Get(sdh).SetPortC(mask, false);
            return OK;
        }

        public static uint spk_set_port_c_msg(uint sdh, uint mask)
        {
            SimulatedScanHead head = SimulatedScanHead.Get(sdh);
            head.Enqueue(0, false, () => head.SetPortC(mask, true));
            return OK;
        }

        public static uint spk_clear_port_c_msg(uint sdh, uint mask)
        {
            SimulatedScanHead head = SimulatedScanHead.Get(sdh);
            head.Enqueue(0, false, () => head.SetPortC(mask, false));
            return OK;
        }

        public static uint spk_get_xy_3db_bandwidth(uint sdh, ref float bandwidth)
        {
            bandwidth = SimulatedScanHead.XyBandwidthHz;
            return OK;
        }

        /// <summary>The Jacobian of the head's position map at point: the identity for the ideal head.</summary>
        public static uint spk_get_jacobian_xform(uint sdh, ref Point_3d_type point, ref Xform_3d_type jacobian)
        {
            jacobian = new Xform_3d_type { Xx = 1, Yy = 1, Zz = 1 };
            return OK;
        }

        public static uint spk_get_frame_number(uint sdh, ref uint frame)
        {
            frame = SimulatedScanHead.Get(sdh).FrameNumber;
            return OK;
        }

        /// <summary>result = first * second: second is applied first, then first.</summary>
        public static uint spk_mult_xform(ref Xform_3d_type first, ref Xform_3d_type second, ref Xform_3d_type result)
        {
            Xform_3d_type a = first;
            Xform_3d_type b = second;
            result = new Xform_3d_type
            {
                Xx = a.Xx * b.Xx + a.Yx * b.Xy + a.Zx * b.Xz,
                Yx = a.Xx * b.Yx + a.Yx * b.Yy + a.Zx * b.Yz,
                Zx = a.Xx * b.Zx + a.Yx * b.Zy + a.Zx * b.Zz,
                Dx = a.Xx * b.Dx + a.Yx * b.Dy + a.Zx * b.Dz + a.Dx,
                Xy = a.Xy * b.Xx + a.Yy * b.Xy + a.Zy * b.Xz,
                Yy = a.Xy * b.Yx + a.Yy * b.Yy + a.Zy * b.Yz,
                Zy = a.Xy * b.Zx + a.Yy * b.Zy + a.Zy * b.Zz,
                Dy = a.Xy * b.Dx + a.Yy * b.Dy + a.Zy * b.Dz + a.Dy,
                Xz = a.Xz * b.Xx + a.Yz * b.Xy + a.Zz * b.Xz,
                Yz = a.Xz * b.Yx + a.Yz * b.Yy + a.Zz * b.Yz,
                Zz = a.Xz * b.Zx + a.Yz * b.Zy + a.Zz * b.Zz,
                Dz = a.Xz * b.Dx + a.Yz * b.Dy + a.Zz * b.Dz + a.Dz,
            };
            return OK;
        }
    }

    /// <summary>One simulated scan head, with a worker thread that executes its FIFO.</summary>
    internal sealed class SimulatedScanHead
    {
        internal const float XyBandwidthHz = 1000f;
        private const uint CommandBytes = 32;
        private static readonly Dictionary<uint, SimulatedScanHead> Heads = new Dictionary<uint, SimulatedScanHead>();

        private readonly object gate = new object();
        private readonly Queue<Command> fifo = new Queue<Command>();
        private bool waiting;
        private uint frameNumber;
        private uint portC;

        private SimulatedScanHead()
        {
            new Thread(Execute) { IsBackground = true, Name = "Simulated scan head" }.Start();
        }

        internal bool StreamEnabled { get; set; } = true;

        internal uint FrameNumber
        {
            get
            {
                lock (gate)
                {
                    return frameNumber;
                }
            }
        }

        internal static SimulatedScanHead Get(uint sdh)
        {
            lock (Heads)
            {
                if (!Heads.TryGetValue(sdh, out SimulatedScanHead head))
                {
                    head = new SimulatedScanHead();
                    Heads.Add(sdh, head);
                }
                return head;
            }
        }

        internal void Enqueue(float seconds, bool isWait, Action execute)
        {
            lock (gate)
            {
                fifo.Enqueue(new Command { Seconds = Math.Max(0, seconds), IsWait = isWait, Execute = execute });
                Monitor.PulseAll(gate);
            }
        }

        internal void GetStatus(ref ScanPackLib.Bridge_status_t status)
        {
            lock (gate)
            {
                status.OutByteCount = (uint)fifo.Count * CommandBytes;
                status.WaitEventStatus = waiting ? 1u : 0u;
            }
        }

        internal void SetPortC(uint mask, bool set)
        {
            lock (gate)
            {
                portC = set ? portC | mask : portC & ~mask;
            }
        }

        internal void Strobe()
        {
            lock (gate)
            {
                frameNumber++;
            }
            if (StreamEnabled)
            {
                ArenaNET.SimulatedDevice.PulseLine("Line2");
            }
        }

        /// <summary>A command acts when it starts, then holds the head for its time before it leaves the FIFO.</summary>
        private void Execute()
        {
            while (true)
            {
                Command command;
                lock (gate)
                {
                    while (fifo.Count == 0)
                    {
                        Monitor.Wait(gate);
                    }
                    command = fifo.Peek();
                    waiting = command.IsWait;
                }
                command.Execute?.Invoke();
                Thread.Sleep(TimeSpan.FromSeconds(command.Seconds));
                lock (gate)
                {
                    fifo.Dequeue();
                    waiting = false;
                }
            }
        }

        private sealed class Command
        {
            public float Seconds;
            public bool IsWait;
            public Action Execute;
        }
    }
}
