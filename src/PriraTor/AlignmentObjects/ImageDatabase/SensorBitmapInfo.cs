using System;
using System.Collections.Generic;
using PriraTor.AlignmentObjects.AlignmentComponentResults;

namespace PriraTor.AlignmentObjects.ImageDatabase
{
    /// <summary>
    /// One sensor's image in an image-database entry.
    /// </summary>
    public class SensorBitmapInfo
    {
        public SensorBitmapInfo(BitmapInfo bitmapInfo, Guid sensorGuid)
        {
            BitmapInfo = bitmapInfo;
            SensorGUID = sensorGuid;
        }

        public BitmapInfo BitmapInfo { get; }

        public Guid SensorGUID { get; }
    }
}

namespace PriraTor.AlignmentObjects
{
    /// <summary>
    /// What the editor must do after the database was reinitialized.
    /// </summary>
    public struct DbInitOutcome
    {
        public bool ShouldDeactivateDBOverride;
    }

    /// <summary>
    /// What a newly loaded database holds and where playback starts.
    /// </summary>
    public struct DbLoadOutcome
    {
        public bool Success;
        public string Error;
        public int EntryCount;
        public bool ShouldDeactivateDBOverride;
        public DateTime? InitialEntry;
        public IReadOnlyList<DateTime> EntryTimes;
        public string DbPath;
    }
}
