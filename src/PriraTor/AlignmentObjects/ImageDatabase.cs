/*
 * Stores run data and image-database settings, and turns UI requests into state changes. RunData
 * holds one run's pose values as doubles, with its times and id as strings. ImageDatabaseConfig
 * keeps the acquisition source, save mode, override flags and playback settings. Its Apply and On
 * methods update those flags and return outcome structs that tell the UI what to show. Callers
 * pass a clearAllDBOverrides callback, which is invoked each time the config drops the database
 * override. AfterRunDatabaseUpdate writes new frames to the database only for live runs that the
 * save mode allows.
 */
using PriraTor.Properties;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace PriraTor.AlignmentObjects
{
    /// <summary>
    /// Pose values are doubles, while ExecutionTime, RunId and Time are kept as strings.
    /// </summary>
    [Serializable]
    public class RunData
    {
        public string ExecutionTime {  get; set; }
        public string RunId { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double RX { get; set; }
        public double RY { get; set; }
        public double RZ { get; set; }
        public double Displacement { get; set; }
        public string Time {  get; set; }
    }
}

namespace PriraTor.AlignmentObjects
{
    /// <summary>
    /// Only fields without NonSerialized are stored: DatabaseSaveMode, PlaybackIntervalSeconds,
    /// ShowTimestamps and ContinuousLoop; a deserialized config has default values for the source
    /// and all override flags.
    /// </summary>
    [Serializable]
    public class ImageDatabaseConfig
    {
        /// <summary>
        /// Returned by ApplySaveMode; both checkbox flags are true exactly when the new mode is
        /// anything other than DoNotSave.
        /// </summary>
        public struct SaveModeUiOutcome
        {
            public ImageDatabaseSaveMode Mode;
            public bool SaveCurrentRunToDatabase;
            public bool UncheckOverrideCheckbox;
            public bool DisableOverrideCheckbox;
        }

        /// <summary>
        /// Not serialized; assign it through Source so that choosing the live camera also clears
        /// the database override.
        /// </summary>
        [NonSerialized]
        private AcquisitionSource _source;

        [field: NonSerialized]
        internal bool SaveCurrentRunToDatabase { get; set; } = false;
        /// <summary>
        /// Read by AfterRunDatabaseUpdate to decide whether a finished run is written to the
        /// database.
        /// </summary>
        internal ImageDatabaseSaveMode DatabaseSaveMode { get; set; } = ImageDatabaseSaveMode.SaveOnFailure;
        [field: NonSerialized]
        public bool OverrideSensorsWithDB { get; set; } = false;
        [field: NonSerialized]
        public bool OverrideSensorsWithMasterImages { get; set; } = false;
        [field: NonSerialized]
        internal bool ShowMasterImages { get; set; } = false;
        /// <summary>
        /// Changed through TrySetPlaybackInterval, which rejects text that does not parse and
        /// negative values.
        /// </summary>
        internal double PlaybackIntervalSeconds { get; set; } = 0.25; // 4 FPS default

        // Raised when a database has been loaded, with its file path
        [field: NonSerialized]
        internal event Action<string> DatabasePathChanged;
        [field: NonSerialized]
        internal bool SuppressSaveModeChanged { get; set; } = false;
        /// <summary>
        /// Set to true when the image database becomes the source, and cleared when ApplySaveMode
        /// turns the database override off.
        /// </summary>
        [field: NonSerialized]
        internal bool SuppressNextCycle { get; set; } = false;
        internal bool ShowTimestamps { get; set; } = false;

        // True = database entries playback in a continuous loop
        // false = Stop playing after all entries have been played
        internal bool ContinuousLoop { get; set; }

        // True if we are currently one of the overrides
        internal bool InDatabaseOverrideMode =>
            Source == AcquisitionSource.ImageDatabase &&
            (OverrideSensorsWithDB || OverrideSensorsWithMasterImages);

        /// <summary>
        /// Only the database override is cleared for the live camera;
        /// OverrideSensorsWithMasterImages is left as it is.
        /// </summary>
        public AcquisitionSource Source
        {
            get => _source;
            set
            {
                _source = value;
                if (_source == AcquisitionSource.LiveCamera)
                {
                    OverrideSensorsWithDB = false;   // can't override live, no cam frame
                }
            }
        }

        /// <summary>
        /// In ApplyAcquisitionSource, SaveModeChanged stays false and NewMode holds the current
        /// DatabaseSaveMode.
        /// </summary>
        public struct SourceUiOutcome
        {
            public bool Success;                             // whether we accepted the requested source
            public string Error;                             // for error UI from UC
            public bool SaveModeChanged;
            public ImageDatabaseSaveMode NewMode;            // Valid only  if SaveModeChanged == true
        }
        /// <summary>
        /// Example: with newMode Always and the DB override on, the override is turned off, the
        /// callback runs and the outcome disables and unchecks the override checkbox; with
        /// DoNotSave, saving turns off and the override is left alone.
        /// </summary>
        internal SaveModeUiOutcome ApplySaveMode(ImageDatabaseSaveMode newMode,
                                             Action clearAllDBOverrides)
        {
            DatabaseSaveMode = newMode;
            SaveCurrentRunToDatabase = newMode != ImageDatabaseSaveMode.DoNotSave;

            // If saving is enabled, exit DB override if active
            if (newMode != ImageDatabaseSaveMode.DoNotSave && OverrideSensorsWithDB == true)
            {
                OverrideSensorsWithDB = false;
                clearAllDBOverrides?.Invoke();
                // Clears the suppression that was set when the database source was chosen, because
                // the override that used it has just ended.
                SuppressNextCycle = false;
            }

            return new SaveModeUiOutcome
            {
                Mode = DatabaseSaveMode,
                SaveCurrentRunToDatabase = SaveCurrentRunToDatabase,
                UncheckOverrideCheckbox = newMode != ImageDatabaseSaveMode.DoNotSave,
                DisableOverrideCheckbox = newMode != ImageDatabaseSaveMode.DoNotSave
            };
        }
        /// <summary>
        /// Chooses between database playback and the live camera. A database source is refused only
        /// when no database is loaded and no master-image flag is set. Any other source request
        /// clears both override flags and falls back to LiveCamera.
        /// </summary>
        public SourceUiOutcome ApplyAcquisitionSource(AcquisitionSource source,
                                                        ImageDatabase.AODatabase db,
                                                        Func<bool> trySetSensorDbOverride,
                                                        Action clearAllDBOverrides)
        {
            var outcome = new SourceUiOutcome
            {
                Success = false,
                Error = null,
                SaveModeChanged = false,
                NewMode = DatabaseSaveMode
            };

            if (source == AcquisitionSource.ImageDatabase)
            {
                // Cannot use DB if no DB is loaded
                if (db == null && !OverrideSensorsWithMasterImages && !ShowMasterImages)
                {
                    // Returns before any flag changes, so a failed request leaves the config as it
                    // was.
                    outcome.Error = Resources.NoImageDatabaseLoaded;
                    return outcome;
                }

                // Configure source first
                Source = AcquisitionSource.ImageDatabase;

                // Apply override only when NOT showing master images
                if (!OverrideSensorsWithMasterImages)
                {
                    // Attempt to set sensors to DB; if any fail, restore the previous override flag
                    bool priorFlag = OverrideSensorsWithDB;
                    // The flag is set to true before the hook runs, so the hook sees override
                    // mode; if the hook fails, the previous flag is restored and all sensor
                    // overrides are cleared.
                    if (trySetSensorDbOverride != null)
                    {
                        OverrideSensorsWithDB = true;
                        if (!trySetSensorDbOverride())
                        {
                            OverrideSensorsWithDB = priorFlag;
                            clearAllDBOverrides?.Invoke();
                        }
                    }
                    else
                    {
                        // If no hook was provided, ensure no override stick
                        OverrideSensorsWithDB = false;
                        clearAllDBOverrides?.Invoke();
                    }
                }

                // Set only on the database path; the live path leaves it unchanged.
                SuppressNextCycle = true;
                outcome.Success = true;
                return outcome;
            }
            else
            {
                // Disable any DB override Changes regardless
                OverrideSensorsWithDB = false;
                // The Source setter does not clear this flag, so it is reset here before the
                // switch to live.
                OverrideSensorsWithMasterImages = false;
                clearAllDBOverrides?.Invoke();

                // Always switch to Live mode
                Source = AcquisitionSource.LiveCamera;
                outcome.Success = true;
                return outcome;
            }
        }

        /// <summary>
        /// The guards run in order: a database source, an active override, a missing database,
        /// DoNotSave, then a save mode that does not match. Example: with SaveOnFailure and
        /// detectorFailed false, nothing is written.
        /// </summary>
        internal void AfterRunDatabaseUpdate(bool detectorFailed,
                                             ImageDatabase.AODatabase db,
                                             IEnumerable<(Guid sensorId, AlignmentComponentResults.BitmapInfo bmp)> bitmapsFromSensors)
        {
            // If we're playing from DB, never write (no new cam frames).
            // If override-from-DB is active, also skip.
            if (Source == AcquisitionSource.ImageDatabase) return;
            if (InDatabaseOverrideMode) return;

            if (db == null) return;
            if (DatabaseSaveMode == ImageDatabaseSaveMode.DoNotSave) return;

            bool save =
                DatabaseSaveMode == ImageDatabaseSaveMode.Always ||
                (DatabaseSaveMode == ImageDatabaseSaveMode.SaveOnFailure && detectorFailed);
            if (!save) return;

            // One timestamp is shared by every bitmap and by the queued entry, so they form a
            // single group.
            var now = DateTime.Now;
            if (bitmapsFromSensors != null)
            {
                foreach (var (sensorId, bmp) in bitmapsFromSensors)
                {
                    // Null bitmaps are skipped, but the entry is still queued even if none were
                    // added.
                    if (bmp != null)
                        db.AddBitmapInfo(now, sensorId, bmp);
                }
            }
            db.AddEntryToQueue(now);
        }

        /// <summary>
        /// Drops an active database override after the database is reinitialized, and reports
        /// whether it did so.
        /// </summary>
        internal DbInitOutcome OnDatabaseReinitialized(ImageDatabase.AODatabase db,
                                                       Action clearAllDBOverrides)
        {
            var outcome = new DbInitOutcome { ShouldDeactivateDBOverride = false };

            if (OverrideSensorsWithDB)
            {
                OverrideSensorsWithDB = false;
                clearAllDBOverrides?.Invoke();
                outcome.ShouldDeactivateDBOverride = true;
            }

            return outcome;
        }
        /// <summary>
        /// Reports how many entries the loaded database has and where playback starts, and turns
        /// off any active database override.
        /// </summary>
        internal DbLoadOutcome OnDatabaseLoaded(ImageDatabase.AODatabase db,
                                                Action clearAllDBOverrides)
        {
            var outcome = new DbLoadOutcome
            {
                Success = false,
                Error = null,
                EntryCount = 0,
                ShouldDeactivateDBOverride = false,
                InitialEntry = null,
                EntryTimes = Array.Empty<DateTime>(),
                DbPath = null
            };

            // Returns before the override is changed or DatabasePathChanged is raised.
            if (db == null)
            {
                outcome.Error = "No database provided.";
                return outcome;
            }

            // Count entries we can play back
            bool hasEntries = db.ImageGroupsByTime != null && db.ImageGroupsByTime.Count > 0;
            outcome.EntryCount = hasEntries ? db.ImageGroupsByTime.Count : 0;

            // If the DB override is active, turn it off
            if (OverrideSensorsWithDB)
            {
                OverrideSensorsWithDB = false;
                clearAllDBOverrides?.Invoke();
                outcome.ShouldDeactivateDBOverride = true;
            }

            // Choose initial playback point
            if (hasEntries)
            {
                // A current time that is not a key in the database is reset to the first entry by
                // index.
                if (!db.ImageGroupsByTime.ContainsKey(db.currDateTime))
                {
                    db.currDateTime = db.GetEntryByIndex(0);
                }

                // EntryTimes are then sorted in ascending order, so the UI can step to the next or
                // previous entry.
                outcome.InitialEntry = db.currDateTime;

                // Precompute the entry timestamps so UI can jump next/prev
                outcome.EntryTimes = db.ImageGroupsByTime.Keys
                    .OrderBy(dt => dt)
                    .ToList();
            }

            outcome.Success = true;
            // DatabasePathChanged is raised even when the database has no entries.
            outcome.DbPath = db.DbFilePath;

            // Notify listeners of the loaded database path
            DatabasePathChanged?.Invoke(outcome.DbPath);

            return outcome;
        }

        /// <summary>
        /// Example: "0.5" parses with the invariant culture; "0,5" fails there and is then parsed
        /// with the current culture, giving 0.5 where the comma is the decimal separator.
        /// </summary>
        internal bool TrySetPlaybackInterval(string text, out double seconds, out string error)
        {
            error = null;
            seconds = 0;

            // Try InvariantCulture first, then current culture as a fallback
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) &&
                !double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out seconds))
            {
                error = Resources.AOImageDatabase_InvalidPlaybackInterval_nan;
                return false;
            }

            if (seconds < 0)
            {
                error = Resources.AOImageDatabase_InvalidPlaybackInterval;
                // A negative value is reported as 0 and is not stored, so PlaybackIntervalSeconds
                // keeps its previous value.
                seconds = 0;
                return false;
            }

            // commit to your config
            PlaybackIntervalSeconds = seconds;
            return true;
        }
    }
}
