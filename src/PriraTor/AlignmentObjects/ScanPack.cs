using PriraTor.AlignmentObjects.HelperClasses.Point;
using ScanPackHelper;
using System;
using System.Threading;

namespace PriraTor.AlignmentObjects
{
    /// <summary>
    /// Thin wrapper over the ScanPackLib calls; every method takes the scan head handle Sdh.
    /// </summary>
    internal class ScanPack
    {
        public enum ProbeTriggerType
        {
            TriggerOnNextObject = 0,
            TriggerOnNextFrame = 1
        }

        /// <summary>
        /// Lazily created under a lock so concurrent first calls share one instance.
        /// </summary>
        public static ScanPack Instance  // Singleton accessor
        {
            get
            {
                lock (scanPackLock)
                {
                    if (instance == null)
                    {
                        instance = new ScanPack();
                    }
                    return instance;
                }
            }
        }

        static ScanPack instance = null;  // Single instance
        static readonly object scanPackLock = new();  // Object for locking, and preventing multiple threads from creating separate instances.

        /// <summary>
        /// Sets the YAG calibration table, then moves to the position and fires the camera strobe.
        /// </summary>
        public void MoveAndStrobeCameraViaScanPack(UInt32 Sdh, Point3d position, float exposureTimeUs, float minPeriod)
        {
            ScanPackLib.SetCalibrationTable(Sdh, ScanPackLib.LASER_SELECT.YAG);
            Point_3d_type point = new()
            {
                x = (float)position.X,
                y = (float)position.Y,
                z = (float)position.Z,
            };

            ScanPackLib.spk_strobe_image(
                sdh: Sdh,
                strength: 1.0f,
                pos: ref point,
                max_acc: 6,
                pulse_width: exposureTimeUs / 1e6f,
                min_period: minPeriod);
        }
        /// <summary>
        /// Sets the Probe trigger type as either trigger next object or trigger on next frame
        /// </summary>
        /// <param name="Sdh"></param>
        /// <param name="triggerType"></param>
        /// <returns> 
        /// true if probe trigger was set successfully <br></br>
        /// false otherwise.
        /// </returns>
        public bool SetProbeTrigger(UInt32 Sdh, ProbeTriggerType triggerType)
        {
            // The enum values 0 and 1 are passed directly as the library's probe mode.
            UInt32 probe_mode = (UInt32)triggerType;
            uint retVal = ScanPackLib.spk_set_trigger(Sdh, probe_mode);
            return retVal == 0u;
        }
        private float parkRate = .5f; // Motion park rate
        /// <summary>
        /// park the scanner at a position
        /// </summary>
        /// <param name="parkAt">The position at which to park the scanner (mm)</param>
        /// <param name="waitForCompletion">Blocks current thread until scanner is parked if true, returns immediately if false</param>
        /// <returns>
        /// True if the move succeeded<br></br>
        /// False otherwise.
        /// </returns>
        internal bool ParkAt(UInt32 Sdh, Point3d parkAt, bool waitForCompletion = true)
        {
            var parkingPoint = new Point_3d_type()
            {
                x = (float)parkAt.X,
                y = (float)parkAt.Y,
                z = (float)parkAt.Z
            };
            // Waits for the FIFO even when the park call returns an error; the result is reported
            // only afterwards.
            var scanResult = ScanPackLib.spk_park(Sdh, parkRate, ref parkingPoint);
            if (waitForCompletion)
            {
                WaitForFIFOToBeEmpty(Sdh);
            }
            return scanResult == 0u;

        }
        /// <summary>
        ///  Wait 'till the command buffer is empty and all previous commands have finished execution.
        /// </summary>
        /// <param name="sleep">Tells the thread if it should sleep for 50ms between polls of the scanner status</param>
        internal void WaitForFIFOToBeEmpty(uint Sdh, bool sleep = true)
        {
            // Polls until no output bytes remain; a failed status read also ends the loop so it
            // cannot spin forever on an error.
            while (true)
            {
                var bridgeStatus = new ScanPackLib.Bridge_status_t();
                var status = GetSyncDomainStatus(Sdh, ref bridgeStatus);
                if (status != SPK_RC.SPK_OK || bridgeStatus.OutByteCount == 0)
                    break;

                if (sleep)
                {
                    Thread.Sleep(50);
                }
            }
        }

        /// <summary>
        /// Returns 0 when the status cannot be read, which callers cannot tell apart from a real
        /// zero status.
        /// </summary>
        internal uint GetWaitStatus(uint Sdh)
        {
            var bridgeStatus = new ScanPackLib.Bridge_status_t();
            var status = GetSyncDomainStatus(Sdh, ref bridgeStatus);
            if (status != SPK_RC.SPK_OK)
                return 0;
            return bridgeStatus.WaitEventStatus;
        }

        /// <summary>
        /// Enables or disables DryRun in scanner, making the board ready to execute, but not drawing a lines.
        /// </summary>
        /// <param name="enable"></param>
        public void Dryrun(uint Sdh, bool enable)
        {
            // The stream is disabled (0) when dry run is enabled, and enabled (1) when it is
            // disabled.
            ScanPackLib.spk_stream_enable(Sdh, enable ? 0u : 1u);
        }

        internal SPK_RC GetSyncDomainStatus(uint Sdh, ref ScanPackLib.Bridge_status_t bridgeStatus)
        {
            return (SPK_RC)ScanPackLib.spk_get_sync_domain_status(Sdh, ref bridgeStatus);
        }

        /// <summary>
        /// Writes the value provided by mask to port C
        /// </summary>
        /// <param name="mask"></param>
        /// <returns>The status of the call</returns>
        public SPK_RC SetPortC(uint Sdh, uint mask)
        {
            return (SPK_RC)ScanPackLib.spk_set_port_c(Sdh, mask);
        }

        /// <summary>
        /// Enqueue a set port C command into the message queue.
        /// </summary>
        /// <param name="mask"></param>
        /// <returns>The status of the call</returns>
        internal SPK_RC SetPortCMessage(uint Sdh, uint mask)
        {
            return (SPK_RC)ScanPackLib.spk_set_port_c_msg(Sdh, mask);
        }

        internal SPK_RC ClearPortCMessage(uint Sdh, uint mask)
        {
            return (SPK_RC)ScanPackLib.spk_clear_port_c_msg(Sdh, mask);
        }

        public float XY3dbBW(uint Sdh)
        {
            float bw = 0.0f;
            ScanPackLib.spk_get_xy_3db_bandwidth(Sdh, ref bw);
            return bw;
        }

        /// <summary>
        /// Unlike other scanpack commands, the command does not get executed until this command is copied to the output command buffer.
        /// </summary>
        /// <param name="wait_time">Time to hold with the mirrors</param>
        /// <returns></returns>
        public SPK_RC Wait(uint Sdh, float wait_time)
        {
            return (SPK_RC)ScanPackLib.spk_wait(Sdh, wait_time);
        }

        /// <summary>
        /// Unlike other scanpack commands, the command does not get executed until this command is copied to the output command buffer.
        /// </summary>
        /// <param name="delay_time"></param>
        /// <returns></returns>
        public SPK_RC Delay(uint Sdh, float delay_time)
        {
            return (SPK_RC)ScanPackLib.spk_delay(Sdh, delay_time);
        }

        public SPK_RC ClearPortC(uint Sdh, uint mask)
        {
            return (SPK_RC)ScanPackLib.spk_clear_port_c(Sdh, mask);
        }

        /// <summary>
        /// Copies the 3x3 Jacobian into the transformation's rotation block with zero translation.
        /// The fourth row is left untouched, and on a non-zero return code the matrix is left as it
        /// was.
        /// </summary>
        public SPK_RC GetJacobianXform(UInt32 Sdh, ref Point3d location, ref devDept.Geometry.Transformation jacobian)
        {
            var xform = new Xform_3d_type();
            var point = new Point_3d_type()
            {
                x = (float)location.X,
                y = (float)location.Y,
                z = (float)location.Z
            };

            var retval = ScanPackLib.spk_get_jacobian_xform(Sdh, ref point, ref xform);

            if (retval == 0u)
            {
                // Each matrix row takes the X, Y and Z components for one output axis, so row 0
                // holds Xx, Yx, Zx.
                jacobian.Matrix[0, 0] = xform.Xx;
                jacobian.Matrix[0, 1] = xform.Yx;
                jacobian.Matrix[0, 2] = xform.Zx;
                jacobian.Matrix[0, 3] = 0;

                jacobian.Matrix[1, 0] = xform.Xy;
                jacobian.Matrix[1, 1] = xform.Yy;
                jacobian.Matrix[1, 2] = xform.Zy;
                jacobian.Matrix[1, 3] = 0;

                jacobian.Matrix[2, 0] = xform.Xz;
                jacobian.Matrix[2, 1] = xform.Yz;
                jacobian.Matrix[2, 2] = xform.Zz;
                jacobian.Matrix[2, 3] = 0;
            }
            return (SPK_RC)retval;
        }

        internal uint GetFrameNumber(uint Sdh)
        {
            // 0xffffffff remains if the library does not write a frame number.
            uint frame = 0xffffffff;
            ScanPackLib.spk_get_frame_number(Sdh, ref frame);
            return frame;
        }
    }
}
