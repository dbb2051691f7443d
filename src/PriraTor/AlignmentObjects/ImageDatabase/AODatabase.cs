using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.DataInterface;
using PriraTor.AlignmentObjects.HelperClasses;
using PriraTor.Properties;
using PriraTor.EVRARIACommon.Events;
using LiteDB;
using ScanPackHelper;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Encoder = System.Drawing.Imaging.Encoder;
using Point = System.Drawing.Point;

namespace PriraTor.AlignmentObjects.ImageDatabase
{
    public class AODatabase : IDisposable
    {
        private static readonly ConcurrentDictionary<string, SemaphoreSlim> s_pathLocks = new ConcurrentDictionary<string, SemaphoreSlim>(StringComparer.OrdinalIgnoreCase);
        private string _dbFilePath;

        /// <summary>
        /// placeholder for displayning image
        /// </summary>
        public DateTime currDateTime;
        [NonSerialized]
        private bool _hasLoaded = false; // This flag will not be serialized
        [NonSerialized]
        private bool _alreadyWarnedDiskFull;
        private CancellationTokenSource _cts;
        private System.Threading.Tasks.Task _writerTask;

         // Path to LiteDB file on disk
        public string DbFilePath
        {
            get => _dbFilePath;
            private set
            {
                if (_dbFilePath == value) return;
                _dbFilePath = value;
                OnDatabasePathChanged(_dbFilePath);
            }
        }

        /// <summary>
        /// In-memory cache of all entries, keyed by timestamp.
        /// </summary>
        public SortedDictionary<DateTime, List<SensorBitmapInfo>> ImageGroupsByTime { get; private set; }

        // holds one entry per record to save
        private readonly BlockingCollection<ImageGroupEntry> _queue = new BlockingCollection<ImageGroupEntry>(new ConcurrentQueue<ImageGroupEntry>());

        // tuning these
        private readonly TimeSpan _flushInterval = TimeSpan.FromSeconds(0.5);
        private readonly int _batchSize = 16;

        /// <summary>
        /// Constructor with explicit DB file path and optional background writer.
        /// </summary>
        public AODatabase(string dbFilePath, bool startWriter = false)
        {
            if (string.IsNullOrWhiteSpace(dbFilePath))
                throw new ArgumentException(Resources.AODatabase_invalidDatabasePath, nameof(dbFilePath));

            // Determine the directory and filename for the backing LiteDB.
            var folder = Path.GetDirectoryName(dbFilePath);
            if (string.IsNullOrWhiteSpace(folder))
                throw new ArgumentException(Resources.AODatabase_invalidDatabasePath, nameof(dbFilePath));

            // Ensure the folder exists (auto-create if first-time setup).
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            // Assigning through the property raises DatabasePathChanged; subscribers attached
            // after construction never see this first path.
            DbFilePath = dbFilePath;
            ImageGroupsByTime = new SortedDictionary<DateTime, List<SensorBitmapInfo>>();
            if (startWriter) StartBackgroundWriter();
        }

        /// <summary>
        /// Creates a database pointing at the default file in the accessible image database folder.
        /// </summary>
        public AODatabase()
        {
            // Unlike the other constructor, this one neither validates nor creates the folder;
            // Load() creates it if it is missing.
            string folder = HelperMethods.GetAccessibleFolder() + "\\ImageDatabases"; // Default to accessible image database folder
            DbFilePath = folder + "\\" + "default.db";

            ImageGroupsByTime = new SortedDictionary<DateTime, List<SensorBitmapInfo>>();
            // No background writer started by default
        }

        /// <summary>
        /// Loads from LiteDB into ImageGroupsByTime, grouping the stored entries by their group id.
        /// </summary>
        public void Load()
        {
            // If already loaded, we just return (to match old behavior).
            if (_hasLoaded) return;

            // Ensure any background writer is stopped before touching the file.
            StopBackgroundWriter(permanent: false);

            // Clearing happens before the path and file checks, so a Load() that throws leaves the
            // in-memory cache empty and _hasLoaded false.
            ImageGroupsByTime.Clear();

            if (string.IsNullOrWhiteSpace(DbFilePath))
                throw new InvalidOperationException("Cannot load database: DbFilePath is null or empty.");

            string folder = Path.GetDirectoryName(DbFilePath);
            if (string.IsNullOrWhiteSpace(folder))
                throw new InvalidOperationException(
                    $"Invalid database path: '{DbFilePath}' has no directory component.");

            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            if (!File.Exists(DbFilePath))
                throw new FileNotFoundException("Database file not found: " + DbFilePath);

            // If a writer or a previous process just closed the file, give the FS a moment to release.
            WaitForExclusiveAccess(DbFilePath, TimeSpan.FromSeconds(3));
            // Belt & suspenders: verify exclusive access (no other process/handle)
            if (!TryProbeExclusiveAccess(DbFilePath, out _))
                throw new FileLoadException("Database file may be in use: " + DbFilePath);

            // The lease only serializes callers inside this process; the background writer opens
            // the same file without taking it.
            using (AcquirePathLease(DbFilePath)) // serialize all DB I/O to this file
            {
                using (var db = new LiteDatabase(DbFilePath))
                {
                    var col = db.GetCollection<ImageGroupEntry>("entries");
                    col.EnsureIndex(x => x.GroupId, unique: false);

                    // Pull all entries, group them by GroupId
                    var all = col.FindAll();

                    // LiteDB can’t group directly into a SortedDictionary,
                    // so we do this in LINQ to Objects:
                    var groups = all.GroupBy(entry => entry.GroupId);

                    // Groups are read in storage order, not time order; the SortedDictionary
                    // restores time order through its keys.
                    foreach (var group in groups)
                    {
                        // Every entry of a group was written with the same timestamp, so the first
                        // one stands for the whole group.
                        DateTime timestamp = group.First().Timestamp;
                        List<SensorBitmapInfo> list = new List<SensorBitmapInfo>();

                        foreach (var entry in group)
                        {
                            foreach (var record in entry.Bitmaps)
                            {
                                BitmapInfo bi = new BitmapInfo(record.BitmapBytes, record.Width, record.Height, (record.Transform == null) ? new Xform_3d_type() : record.Transform.ToStruct());
                                var sbi = new SensorBitmapInfo(bi, record.SensorGUID);
                                list.Add(sbi);
                            }
                        }

                        // Two groups with the same timestamp overwrite each other here, so only
                        // the last one read survives in memory.
                        ImageGroupsByTime[timestamp] = list;
                    }
                }
            }

            // The writer is restarted before _hasLoaded is set; if StartBackgroundWriter throws,
            // the next Load() runs again from the top.
            this.StartBackgroundWriter();
            // Mark as loaded so we won’t reload next time
            _hasLoaded = true;
        }


        /// <summary>
        /// If numberOfEntries > 0 and ImageGroupsByTime.Count > numberOfEntries,
        /// remove the earliest timestamp group. Mirrors old JSON method name.
        /// </summary>
        public void DeleteOldestIfFull(int numberOfEntries)
        {
            // Zero or a negative limit means no limit.
            if (numberOfEntries <= 0) return;
            if (ImageGroupsByTime.Count <= numberOfEntries) return;

            // Remove earliest key
            DateTime first = ImageGroupsByTime.Keys.First();
            // Only one group is removed per call, and only from memory; stored records stay in the
            // file and come back on the next Load().
            ImageGroupsByTime.Remove(first);
        }

        /// <summary>
        /// Returns the timestamp at index ind of ImageGroupsByTime.Keys.
        /// Throws ArgumentOutOfRangeException if ind < 0 or >= ImageGroupsByTime.Count.
        /// </summary>
        public DateTime GetEntryByIndex(int ind)
        {
            if (ind < 0 || ind >= ImageGroupsByTime.Count)
                throw new ArgumentOutOfRangeException(nameof(ind), ind,
                    $"Index {ind} is out of range. Valid range is 0..{ImageGroupsByTime.Count - 1}.");

            // ElementAt walks the sorted keys, so each call costs O(n) in the number of groups.
            return ImageGroupsByTime.Keys.ElementAt(ind);
        }

        /// <summary>
        /// Returns the timestamp immediately after currentEntry in sorted order. 
        /// If currentEntry is the last timestamp, wraps around to the first.
        /// </summary>
        public DateTime NextEntry(DateTime currentEntry)
        {
            var keys = ImageGroupsByTime?.Keys?.ToList();
            if (keys == null || keys.Count == 0)
                return currentEntry;

            // IndexOf needs an exact DateTime match, ticks included, so a time that was rounded
            // for display is not found and wraps to the first entry.
            int idx = keys.IndexOf(currentEntry);
            // idx could be -1 if currentEntry not found → wrap to first
            currDateTime = (idx == -1 || idx + 1 >= keys.Count) ? keys[0] : keys[idx + 1];
            return currDateTime;
        }

        /// <summary>
        /// Returns the timestamp immediately before currentEntry in sorted order.
        /// If currentEntry is the first timestamp, wraps around to the last.
        /// </summary>
        public DateTime PreviousEntry(DateTime currentEntry)
        {
            var keys = ImageGroupsByTime?.Keys?.ToList();
            if (keys == null || keys.Count == 0)
                return currentEntry;

            int idx = keys.IndexOf(currentEntry);
            // Both a missing time (-1) and the first time (0) wrap to the last entry.
            currDateTime = (idx <= 0) ? keys[keys.Count - 1]: keys[idx - 1];
            return currDateTime;
        }

        /// <summary>
        /// Add a BitmapInfo + sensor GUID under the given timestamp (in memory only).
        /// Call AddEntryToQueue(…) to persist.
        /// </summary>
        public void AddBitmapInfo(DateTime timestamp, Guid sensorGuid, BitmapInfo bitmapInfo)
        {
            // A full disk means we must not add anything.
            DiskSpaceGuard.DiskStatus diskStatus = DiskSpaceGuard.CanWrite(this.DbFilePath);
            // Only Full blocks the add; Warning is ignored here and reported by the writer
            // instead.
            if (diskStatus == DiskSpaceGuard.DiskStatus.Full )
            {
                if (!_alreadyWarnedDiskFull)
                {
                    // WarnUser always returns true, so the full-disk warning is raised once per
                    // instance and never re-armed, even after space is freed.
                    _alreadyWarnedDiskFull = WarnUser(diskStatus, this.DbFilePath);
                }
                return;
            }

            var sbi = new SensorBitmapInfo(bitmapInfo, sensorGuid);
            // Adding again under the same timestamp appends, so the same sensor can appear twice;
            // GetSensorGuidsAt removes duplicate GUIDs, GetImagesAt does not.
            if (ImageGroupsByTime.ContainsKey(timestamp))
            {
                ImageGroupsByTime[timestamp].Add(sbi);
            }
            else
            {
                ImageGroupsByTime[timestamp] = new List<SensorBitmapInfo> { sbi };
            }
        }

        /// <summary>
        /// Returns all BitmapInfo objects at the exact timestamp; empty list if none.
        /// </summary>
        public List<SensorBitmapInfo> GetImagesAt(DateTime timestamp)
        {
            if (ImageGroupsByTime == null || ImageGroupsByTime.Count == 0)
                return new List<SensorBitmapInfo>();

            // A copy of the list is returned so callers cannot change the cached group, although
            // the SensorBitmapInfo items inside are shared.
            if (ImageGroupsByTime.TryGetValue(timestamp, out var list) && list != null)
                return new List<SensorBitmapInfo>(list);

            return new List<SensorBitmapInfo>();
        }

        /// <summary>
        /// Returns unique sensor GUIDs recorded at that exact timestamp.
        /// </summary>
        public List<Guid> GetSensorGuidsAt(DateTime timestamp)
        {
            if (ImageGroupsByTime == null || ImageGroupsByTime.Count == 0)
                return new List<Guid>();

            if (!ImageGroupsByTime.TryGetValue(timestamp, out var list) || list == null)
                return new List<Guid>();

            return list.Select(s => s.SensorGUID).Distinct().ToList();
        }

        /// <summary>
        /// Exposes the timestamp keys for the panel to read.
        /// </summary>
        public IEnumerable<DateTime> GetTimestamps()
        {
            if (ImageGroupsByTime == null || ImageGroupsByTime.Count == 0)
                return Enumerable.Empty<DateTime>();

            // This is the live key collection; adding or removing a group while a caller
            // enumerates it throws InvalidOperationException.
            return ImageGroupsByTime.Keys;
        }

        /// <summary>
        /// Flush everything synchronously and shut down the writer.
        /// </summary>
        public void Dispose()
        {
            // 1) Mark queue complete so consumer knows no more appends coming.
            // 2) Cancel the consumer if it’s waiting, then join it.
            // 3) Dispose CTS.
            FlushAndStopBackgroundWriter();
            // After FlushAndStopBackgroundWriter has cleared _writerTask, this call returns at
            // once; it only acts when no writer was running, which leaves it with nothing to stop.
            StopBackgroundWriter(permanent: true);
        }

        // ------------------------------------------------------------------
        // called on your UI thread as soon as a timestamp is ready
        // Adding is completed only on Dispose().
        // If some enqueue threads are still running when you Dispose, they may call Add() after adding completes and get an exception

        // Producer side stays open even if the database is full. Disk status warnings are only issued if a writer has been created
        public void AddEntryToQueue(DateTime timestamp)
        {
            if (!ImageGroupsByTime.TryGetValue(timestamp, out var sensorImages))
                return;
            if (sensorImages == null || sensorImages.Count == 0)
                return;

            // This holds only after a permanent stop or Dispose; once adding is completed the
            // queue cannot be reopened.
            if (_writerTask == null && _cts == null && _queue.IsAddingCompleted)
                return; // nothing open to enqueue to

            StartBackgroundWriter(); // start the background writer if it is not started

            var groupId = Guid.NewGuid();
            // Records are split into chunks of at most ten images, all sharing one GroupId, so
            // Load() can join them back; e.g. 24 images give Ceiling(2.4) = 3 chunks of 10, 10 and
            // 4.
            int chunkCount = (int)Math.Ceiling(sensorImages.Count / 10.0); // 24 / 10 -> 3, (10,10,4)

            for (int chunk = 0; chunk < chunkCount; chunk++)
            {
                if (_queue.IsAddingCompleted) break; // consumer told us to stop

                // Skip/Take walks the list from the start on each pass; this is fine for the small
                // counts per timestamp.
                var slice = sensorImages.Skip(chunk * 10).Take(10).ToList();              // take 10 per group
                var records = new List<BitmapRecord>(slice.Count);
                foreach (var sbi in slice)                                     // copy into serializable record objects
                {
                    var bi = sbi.BitmapInfo;
                    records.Add(new BitmapRecord
                    {
                        BitmapBytes = bi.BitmapByteArray,
                        Width = bi.Width,
                        Height = bi.Height,
                        Transform = new Xform3dSerializable(bi.Transform),
                        SensorGUID = sbi.SensorGUID,
                    });
                }

                var entry = new ImageGroupEntry                  // main ImageGroupEntry record container for stacking in DB collection
                {
                    Timestamp = timestamp,
                    GroupId = groupId,
                    Bitmaps = records
                };

                try
                {
                    _queue.Add(entry);
                }
                catch (InvalidOperationException)
                {
                    // A race with CompleteAdding on another thread ends the loop quietly; chunks
                    // already queued for this group stay in the queue.
                    break; // some other thread called CompleteAdding
                }
            }
        }

        private void WriterLoop(CancellationToken ct)
        {
            var batch = new List<ImageGroupEntry>(_batchSize);

            while (true)
            {
                // The outer loop opens a new connection on each pass; it ends only when the queue
                // is drained and no entries are left in the batch.
                if (ct.IsCancellationRequested && _queue.IsCompleted && batch.Count == 0)
                    break;

                // The connection is reopened after a rotation, so DbFilePath is read again and the
                // new file is used.
                using (var db = new LiteDatabase(DbFilePath))
                {
                    var col = db.GetCollection<ImageGroupEntry>("entries");
                    col.EnsureIndex(x => x.GroupId, unique: false);

                    var lastWrite = DateTime.UtcNow + _flushInterval;
                    bool rotateNow = false;
                    bool stopRequested = false;
                    // These flags are reset each time a connection opens, so a rotation or restart
                    // can warn again.
                    bool alreadyWarnedDiskWarning = false;           // local so if Dispose blocks in WriterLoop, the next loop instance will have a fresh flag
                    bool alreadyWarnedDiskFull = false;              // local so if Dispose blocks in WriterLoop   "  "  "  "  "  
                    DiskSpaceGuard.DiskStatus diskStatus = DiskSpaceGuard.DiskStatus.None;

                    while (!_queue.IsCompleted || batch.Count > 0)
                    {
                        try
                        {
                            if (_queue.TryTake(out var entry, millisecondsTimeout: 250, cancellationToken: ct))
                            {
                                // Disk space is checked for every entry taken; on Full the entry
                                // is dropped, not kept for a retry.
                                diskStatus = DiskSpaceGuard.CanWrite(this.DbFilePath);

                                if (diskStatus != DiskSpaceGuard.DiskStatus.Full)
                                {
                                    batch.Add(entry);
                                    // A full batch of 16 is written at once, without waiting for
                                    // the half-second timer.
                                    if (batch.Count >= _batchSize)
                                    {
                                        Flush(col, batch);
                                        // Rotation changes DbFilePath and resets the in-memory
                                        // cache from this background thread, while the UI thread
                                        // may be reading that cache.
                                        if (CheckSizeLimitAndRotateIfNeeded())
                                        {
                                            rotateNow = true;
                                            break; // close this connection and outer loop will reopen
                                        }
                                    }
                                }
                                if (diskStatus == DiskSpaceGuard.DiskStatus.Warning && !alreadyWarnedDiskWarning)
                                {
                                    alreadyWarnedDiskWarning = WarnUser(diskStatus, this.DbFilePath, alreadyWarnedDiskWarning, alreadyWarnedDiskFull);
                                }
                                else if (diskStatus == DiskSpaceGuard.DiskStatus.Full && !alreadyWarnedDiskFull)
                                {
                                    alreadyWarnedDiskFull = WarnUser(diskStatus, this.DbFilePath, alreadyWarnedDiskWarning, alreadyWarnedDiskFull);
                                }
                            }

                            // The timer flush also runs after a 250 ms TryTake timeout, so a part
                            // batch is written within about 0.5 s.
                            if (DateTime.UtcNow >= lastWrite && batch.Count > 0)
                            {
                                // Checked again on each pass: the last entry taken may have found
                                // the disk full while the entries before it wait in the batch.
                                diskStatus = DiskSpaceGuard.CanWrite(this.DbFilePath);
                                // On Full the batch is kept and this branch retries on every pass,
                                // so the warning repeats only through the flag. Once the queue is
                                // completed nothing more comes, so the batch is dropped, as an
                                // entry taken on a full disk is.
                                if (diskStatus != DiskSpaceGuard.DiskStatus.Full)
                                {
                                    Flush(col, batch);
                                    lastWrite = DateTime.UtcNow + _flushInterval;

                                    if (CheckSizeLimitAndRotateIfNeeded())
                                    {
                                        rotateNow = true;
                                        break; // close this connection and outer loop will reopen
                                    }
                                }
                                else if (_queue.IsCompleted)
                                    batch.Clear();
                                if (diskStatus == DiskSpaceGuard.DiskStatus.Warning && !alreadyWarnedDiskWarning)
                                {
                                    alreadyWarnedDiskWarning = WarnUser(diskStatus, this.DbFilePath, alreadyWarnedDiskWarning, alreadyWarnedDiskFull);
                                }
                                else if (diskStatus == DiskSpaceGuard.DiskStatus.Full && !alreadyWarnedDiskFull)
                                {
                                    alreadyWarnedDiskFull = WarnUser(diskStatus, this.DbFilePath, alreadyWarnedDiskWarning, alreadyWarnedDiskFull);
                                }
                            }
                        }
                        catch (OperationCanceledException)
                        {
                            // Cancellation ends the inner loop only; leftover entries still get
                            // the final flush below.
                            stopRequested = true; // user asked to stop; finish the loop promptly
                            break;
                        }
                    }

                    // ====== FINAL FLUSH — ensures leftovers (< batch size) get saved
                    if (!rotateNow && batch.Count > 0)
                    {
                        diskStatus = DiskSpaceGuard.CanWrite(this.DbFilePath);

                        if (diskStatus != DiskSpaceGuard.DiskStatus.Full)
                        {
                            Flush(col, batch);
                            if (CheckSizeLimitAndRotateIfNeeded()) rotateNow = true;
                        }
                        else
                            batch.Clear(); // only a stop gets here: on a full disk the leftovers are dropped
                        if (diskStatus == DiskSpaceGuard.DiskStatus.Warning && !alreadyWarnedDiskWarning)
                        {
                            alreadyWarnedDiskWarning = WarnUser(diskStatus, this.DbFilePath, alreadyWarnedDiskWarning, alreadyWarnedDiskFull);
                        }
                        else if (diskStatus == DiskSpaceGuard.DiskStatus.Full && !alreadyWarnedDiskFull)
                        {
                            alreadyWarnedDiskFull = WarnUser(diskStatus, this.DbFilePath, alreadyWarnedDiskWarning, alreadyWarnedDiskFull);
                        }
                    }
                    // Without this check a completed queue with an empty batch would reopen the
                    // database forever.
                    if (!rotateNow && _queue.IsCompleted && batch.Count == 0)
                        break;

                    // A non-permanent stop leaves the queue open, so the loop ends here instead of
                    // waiting for IsCompleted.
                    if (stopRequested && batch.Count == 0)
                        break;
                } // using disposes connection
            }
        }
        // — call this right after you create your AODatabase on app/EVRARIAFile load:
        public void StartBackgroundWriter()
        {
            // A writer that has ended, e.g. faulted by a failed insert, is replaced by a new one.
            if (_writerTask != null && !_writerTask.IsCompleted) return; // <- guarantees single consumer

            _cts = new CancellationTokenSource();
            _writerTask = Task.Run(() => WriterLoop(_cts.Token));
        }
        public void StopBackgroundWriter(bool permanent = false)
        {
            if (_writerTask == null) return; // nothing running

            if (permanent)
                _queue.CompleteAdding();     // release the "while (!_queue.IsCompleted...)" exit path

            _cts?.Cancel();
            try
            {
                // The writer ends after writing what it holds, so no second writer can start beside
                // it on the same queue and file.
                _writerTask.Wait();
            }
            catch { /* tolerate */ }
            finally
            {
                _writerTask = null;  // allow a later restart via Load()
                 _cts?.Dispose();
               _cts = null;
            }
        }
        public void FlushAndStopBackgroundWriter()
        {
            if (_writerTask == null)
                return;

            // Unlike a stop, this waits with no time limit until every queued entry is written, or
            // dropped on a full disk.
            _queue.CompleteAdding();
            try
            {
                _writerTask.Wait();
            }
            catch
            {
            }
            _writerTask = null;
            _cts?.Dispose();
            _cts = null;
        }

        // opens the database, retrying briefly on contention
        private static LiteDatabase OpenWithRetry(string path, int maxAttempts = 4, int initialDelayMs = 50)
        {
            int delay = initialDelayMs;
            // only IO/LiteException are retried; no broad catch
            for (int attempt = 1; attempt <= maxAttempts; attempt++)
            {
                try
                {
                    // Open (or create) the LiteDB file at “path.” 
                    return new LiteDatabase(path);
                }
                catch (IOException) when (attempt < maxAttempts)
                {
                    Thread.Sleep(delay);
                    // The wait doubles each time: 50, 100 and 200 ms over the four tries by
                    // default.
                    delay *= 2;
                }
                catch (LiteDB.LiteException) when (attempt < maxAttempts)
                {
                    Thread.Sleep(delay);
                    delay *= 2;
                }
            }

            // final attempt (let the exception propagate if it fails)
            return new LiteDatabase(path);
        }
        
        /// <summary>
        /// Entries are inserted one by one; if an insert throws, the entries before it are kept and
        /// the batch is not cleared.
        /// </summary>
        private static void Flush(ILiteCollection<ImageGroupEntry> col, List<ImageGroupEntry> batch)
        {
            // simple loop insert
            foreach(var entry in batch)
                col.Insert(entry);
            batch.Clear();
        }


        // Path helpers
        private static string NormalizePath(string path)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(path)) return path;
                // Trimming the trailing separator and case-insensitive keys make different
                // spellings of one file share a lock.
                return Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            }
            catch { return path; }
        }
        // Low-level probe: can we grab exclusive, read/write access to the file?
        // Returns true if open succeeded; false if someone else has it (IOException, UnauthorizedAccess, etc.).
        private static bool TryProbeExclusiveAccess(string path, out Exception error)
        {
            error = null;
            try
            {
                // FileShare.None fails while any handle, even one in this process, holds the file
                // open.
                using (var fs = new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    // If we get here, we have exclusive access right now.
                    return true;
                }
            }
            catch (Exception ex)
            {
                error = ex;
                return false;
            }
        }
        // Wait until we can gain exclusive access (used right after clicking time box,
        // while the background writer may still be flushing our last batch).
        private static void WaitForExclusiveAccess(string path, TimeSpan timeout)
        {
            var sw = Stopwatch.StartNew();
            // This ends after the timeout with no error; the open that follows may then fail or
            // share the file.
            while (sw.Elapsed < timeout)
            {
                if (TryProbeExclusiveAccess(path, out _)) return;
                Thread.Sleep(50);
            }
            // Non-fatal if we timed out; the normal open path may still work.
        }
        // Single-process lease (prevents overlapping open/delete/swap on the SAME .db)
        private static IDisposable AcquirePathLease(string path)
        {
            string key = NormalizePath(path);
            // Semaphores are never removed, so one stays alive for every distinct path used in the
            // process.
            var sem = s_pathLocks.GetOrAdd(key, _ => new SemaphoreSlim(1, 1));
            sem.Wait();
            return new PathLease(sem);
        }
        private sealed class PathLease : IDisposable
        {
            private readonly SemaphoreSlim _sem;
            public PathLease(SemaphoreSlim sem) { _sem = sem; }
            public void Dispose() { _sem.Release(); }
        }
        
        // Renders all sensor images of one timestamp into a single composite fitted to the final canvas
        public Bitmap CreateCompositeView(DateTime timestamp)
        {
            // ---- Tunables ----
            const int FinalWidth = 1440;
            const int FinalHeight = 1080;
            // Fitting uses 95% of the canvas to leave a margin; e.g. a 2000x1000 bounding box
            // gives min(0.72, 1.08) * 0.95 = 0.684.
            const float FitPad = 0.95f;

            var final = new Bitmap(FinalWidth, FinalHeight, PixelFormat.Format24bppRgb);

            using (var g = Graphics.FromImage(final))
            {
                g.Clear(Color.White);
                g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                g.SmoothingMode = SmoothingMode.None;
                g.PixelOffsetMode = PixelOffsetMode.HighQuality;
                g.CompositingQuality = CompositingQuality.HighQuality;


                // ---------- 1) Gather & decode ----------
                if (!ImageGroupsByTime.TryGetValue(timestamp, out var sensorsAtTime) || sensorsAtTime == null || sensorsAtTime.Count == 0)
                {
                    // An unknown or empty timestamp still gives a white 1440x1080 image, never
                    // null; the caller owns and must dispose the bitmap.
                    return final;
                }

                var items = new List<DecodedItem>();
                for (int i = 0; i < sensorsAtTime.Count; i++)
                {
                    var sbi = sensorsAtTime[i];
                    var bi = sbi.BitmapInfo;
                    if (bi == null || bi.BitmapByteArray == null || bi.BitmapByteArray.Length == 0)
                        continue;

                    var bmp = bi.GetGrayscaleBitmap();
                    if (bmp == null) continue;


                    // Index and Sbi are stored but not read when drawing.
                    items.Add(new DecodedItem { Index = i, Sbi = sbi, Bmp = bmp, Tf = bi.Transform});
                }
                if (items.Count == 0)
                {
                    return final;
                }

                // ---------- 2) World AABB of all transformed rects ----------
                float minX = float.PositiveInfinity, minY = float.PositiveInfinity;
                float maxX = float.NegativeInfinity, maxY = float.NegativeInfinity;

                foreach (var it in items)
                {
                    var tf = it.Tf;
                    int w = it.Bmp.Width, h = it.Bmp.Height;
                    var corners = new[]
                    {
                        new PointF(0,0),
                        new PointF(w,0),
                        new PointF(0,h),
                        new PointF(w,h)
                    };

                    // Only the 2-D part of the 3-D transform is used; the Z terms do not affect
                    // the composite.
                    using (var m = new Matrix(tf.Xx, tf.Xy, tf.Yx, tf.Yy, tf.Dx, tf.Dy))
                        m.TransformPoints(corners);

                    float cMinX = corners.Min(p => p.X);
                    float cMaxX = corners.Max(p => p.X);
                    float cMinY = corners.Min(p => p.Y);
                    float cMaxY = corners.Max(p => p.Y);

                    if (cMinX < minX) minX = cMinX;
                    if (cMinY < minY) minY = cMinY;
                    if (cMaxX > maxX) maxX = cMaxX;
                    if (cMaxY > maxY) maxY = cMaxY;
                }

                // Small safety for degenerate bounds
                float bboxW = Math.Max(0.001f, maxX - minX);
                float bboxH = Math.Max(0.001f, maxY - minY);

                // ---------- 3) Fit-to-final transform: world(bbox) → final ----------
                float scaleX = FinalWidth / bboxW;
                float scaleY = FinalHeight / bboxH;
                float fitScale = FitPad * Math.Min(scaleX, scaleY);
                float drawW = fitScale * bboxW;
                float drawH = fitScale * bboxH;
                // The leftover space is split evenly so the fitted box sits in the middle of the
                // canvas.
                float offsetX = (FinalWidth - drawW) * 0.5f;
                float offsetY = (FinalHeight - drawH) * 0.5f;

                var worldToFinalPx = new Matrix();
                // Append order applies the steps in the order written: shift the box to the
                // origin, then scale, then center.
                worldToFinalPx.Translate(-minX, -minY, MatrixOrder.Append);       // world → 0,0
                worldToFinalPx.Scale(fitScale, fitScale, MatrixOrder.Append);     // scale to fit
                worldToFinalPx.Translate(offsetX, offsetY, MatrixOrder.Append);   // center

                // ---------- 4) Draw each item into the final canvas ----------
                try
                {
                    foreach (var it in items)
                    {
                        var tf = it.Tf;
                        var bmp = it.Bmp;

                        using (var m = new Matrix(tf.Xx, tf.Xy, tf.Yx, tf.Yy, tf.Dx, tf.Dy))
                        {
                            // The result is sensor→world first, then world→canvas, so the image
                            // pixels end on the canvas.
                            m.Multiply(worldToFinalPx, MatrixOrder.Append);

                            var save = g.Save();
                            try
                            {
                                // Save/Restore around Prepend keeps each image's transform from
                                // piling up on the next one.
                                g.MultiplyTransform(m, MatrixOrder.Prepend);
                                g.DrawImage(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height), new Rectangle(0, 0, bmp.Width, bmp.Height), GraphicsUnit.Pixel);
                            }
                            finally
                            {
                                g.Restore(save);
                            }
                        }
                    }
                }
                finally
                {
                    // The decoded bitmaps are disposed even if drawing throws; the canvas itself
                    // goes back to the caller.
                    foreach (var it in items) it.Bmp?.Dispose();
                    worldToFinalPx.Dispose();
                }
            }

            return final;
        }

        /// <summary>
        /// Exports all stored image groups to disk as image files, organized per group.
        /// Directory structure:
        ///   <path>/<name>/<timestamp>/sensor1<.bmp|.png|.jpg>
        /// </summary>
        /// <param name="path">Base folder where the <name> folder /  director will be created/used.</param>
        /// <param name="name">Subfolder name to hold exported groups.</param>
        /// <param name="filetype">Output extension/format: "bmp" | "png" | "jpg" | "jpeg".</param>
        public void ExportToImage(string path, string name, string filetype)
        {
            // ---------- Validate inputs ----------
            if (string.IsNullOrWhiteSpace(path))
                throw new ArgumentException(Resources.AODatabase_invalidDatabasePath, nameof(path));
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException(Resources.AODatabase_invalidName, nameof(name));
            if (string.IsNullOrWhiteSpace(filetype))
                throw new ArgumentException(Resources.AODatabase_invalidImageExtension, nameof(filetype));

            ImageFormat format;
            string ext; // normalized, without dot

            switch (filetype.Trim().ToLowerInvariant())
            {
                case "bmp": format = ImageFormat.Bmp; ext = "bmp"; break;
                case "png": format = ImageFormat.Png; ext = "png"; break;
                case "jpg":
                // Both jpg and jpeg are written with the .jpg extension.
                case "jpeg": format = ImageFormat.Jpeg; ext = "jpg"; break; // store as .jpg
                default:
                    throw new ArgumentOutOfRangeException(nameof(filetype), Resources.AODatabase_invalidImageExtension);
            }

            // ---------- Create root export folder ----------
            string rootDir = Path.Combine(path, SanitizeFileName(name));
            Directory.CreateDirectory(rootDir);

            // ---------- Snapshot timestamps (no lock needed if your design is single-threaded) ----------
            var dateTimes = new List<DateTime>(GetTimestamps());
            if (dateTimes.Count == 0) return;

            // ---------- Export each group ----------
            foreach (DateTime currentDateTime in dateTimes)
            {
                // Create subdirectory named by timestamp
                string subDir = Path.Combine(rootDir, currentDateTime.ToString(Resources.AODatabase_dateTime_y_f));
                Directory.CreateDirectory(subDir);

                List<SensorBitmapInfo> allSensorBmps;
                try
                {
                    // GetImagesAt returns a copy and does not throw on a missing key, so this
                    // catch covers only other failures.
                    allSensorBmps = GetImagesAt(currentDateTime);
                }
                catch (Exception)
                {
                    MessageBox.Show(Resources.AODatabase_exportFailedFor + currentDateTime.ToString(),
                                    Resources.AODatabase_dbExportTitle,
                                    MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    continue;
                }

                if (allSensorBmps == null || allSensorBmps.Count == 0) continue;

                for (int j = 0; j < allSensorBmps.Count; j++)
                {
                    var bi = allSensorBmps[j]?.BitmapInfo;
                    if (bi == null || bi.BitmapByteArray == null || bi.BitmapByteArray.Length == 0)
                        continue;

                    // Files are numbered by position in the group starting at 1, not by sensor
                    // GUID; skipped images leave gaps.
                    string fileName = Path.Combine(subDir, Resources.AODatabase_exportFileNameSensor + $"{j + 1}.{ext}");

                    try
                    {
                        using (var bmp = DecodeBitmapSmart(bi.BitmapByteArray, bi.Width, bi.Height))
                        {
                            // A continue inside the using still disposes the bitmap.
                            if (bmp == null) continue;

                            // JPEG ignores alpha; make sure we don't throw on ARGB
                            if (format.Guid == ImageFormat.Jpeg.Guid &&
                                (bmp.PixelFormat == PixelFormat.Format8bppIndexed ||
                                 bmp.PixelFormat == PixelFormat.Format32bppArgb ||
                                 bmp.PixelFormat == PixelFormat.Format32bppPArgb))
                            {
                                using (var rgb = new Bitmap(bmp.Width, bmp.Height, PixelFormat.Format24bppRgb))
                                {
                                    using (var g = Graphics.FromImage(rgb))
                                    {
                                        g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                                        g.DrawImage(bmp, new Rectangle(0, 0, rgb.Width, rgb.Height));
                                    }
                                    rgb.Save(fileName, format);
                                }
                            }
                            else
                            {
                                // Save as-is (grayscale 8bpp or 32bpp with transparency for PNG/BMP)
                                bmp.Save(fileName, format);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        MessageBox.Show(Resources.AODatabase_exportFailedFor + currentDateTime.ToString() + ", " + Resources.AODatabase_image + (j + 1).ToString(),
                                        Resources.AODatabase_dbExportTitle,
                                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
            }
        }


        // ---------- Helpers ----------
        private static string SanitizeFileName(string name)
        {
            // Only file-name characters are replaced, so a name of only invalid characters becomes
            // underscores, and spaces are trimmed.
            foreach (char c in System.IO.Path.GetInvalidFileNameChars())
                name = name.Replace(c, '_');
            return name.Trim();
        }
        /// <summary>
        /// Decodes image bytes into a Bitmap. Handles grayscale (8bpp), Gray16 scaled to 8bpp,
        /// raw 24/32bpp, and compressed images; if a 24-byte header is present, it'll be stripped.
        /// </summary>
        private static System.Drawing.Bitmap DecodeBitmapSmart(byte[] bytes, int width, int height)
        {
            byte[] StripHeader(byte[] src, int headerBytes)
            {
                if (headerBytes <= 0) return src;
                if (src == null) return null;
                if (src.Length <= headerBytes) return null;
                var payload = new byte[src.Length - headerBytes];
                Buffer.BlockCopy(src, headerBytes, payload, 0, payload.Length);
                return payload;
            }

            try
            {
                if (bytes == null || bytes.Length == 0) return null;
                if (width <= 0 || height <= 0) return null;

                int total = bytes.Length;
                // width*height can overflow int for very large sizes; the exception is caught
                // below and the method returns null.
                int pixels = width * height;

                // --- Legacy raw grayscale (1 byte/pixel)
                if (total == pixels)
                {
                    // An 8bpp indexed bitmap needs a gray palette set by hand, or the values show
                    // as a color palette.
                    var g8 = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
                    var pal = g8.Palette;
                    for (int i = 0; i < 256; i++) pal.Entries[i] = System.Drawing.Color.FromArgb(i, i, i);
                    g8.Palette = pal;
                    CopyRawToBitmap(bytes, g8, bytesPerPixel: 1);
                    return g8;
                }

                // --- Raw grayscale with 24-byte header
                if (total == pixels + 24)
                {
                    var payload = StripHeader(bytes, 24);
                    if (payload == null || payload.Length != pixels) return null;

                    var g8 = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
                    var pal = g8.Palette;
                    for (int i = 0; i < 256; i++) pal.Entries[i] = System.Drawing.Color.FromArgb(i, i, i);
                    g8.Palette = pal;
                    CopyRawToBitmap(payload, g8, bytesPerPixel: 1);
                    return g8;
                }

                // --- Gray16 scaled to 8bpp (little-endian)
                if (total == pixels * 2)
                {
                    var scaled = new byte[pixels];
                    for (int i = 0; i < pixels; i++)
                    {
                        byte lo = bytes[2 * i + 0];
                        byte hi = bytes[2 * i + 1];
                        int val = lo | (hi << 8);    // little-endian
                        // Only the high byte is kept; e.g. 0x12AB becomes 0x12, so 16-bit values
                        // are cut, not rounded.
                        scaled[i] = (byte)(val >> 8);       // keep high byte
                    }

                    var bmp = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
                    var pal = bmp.Palette;
                    for (int i = 0; i < 256; i++) pal.Entries[i] = System.Drawing.Color.FromArgb(i, i, i);
                    bmp.Palette = pal;
                    CopyRawToBitmap(scaled, bmp, bytesPerPixel: 1);
                    return bmp;
                }

                // --- Gray16 scaled with 24-byte header
                if (total == pixels * 2 + 24)
                {
                    var payload = StripHeader(bytes, 24);
                    if (payload == null || payload.Length != pixels * 2) return null;

                    var scaled = new byte[pixels];
                    for (int i = 0; i < pixels; i++)
                    {
                        byte lo = payload[2 * i + 0];
                        byte hi = payload[2 * i + 1];
                        int val = lo | (hi << 8);
                        scaled[i] = (byte)(val >> 8);
                    }

                    var bmp = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
                    var pal = bmp.Palette;
                    for (int i = 0; i < 256; i++) pal.Entries[i] = System.Drawing.Color.FromArgb(i, i, i);
                    bmp.Palette = pal;
                    CopyRawToBitmap(scaled, bmp, bytesPerPixel: 1);
                    return bmp;
                }

                // --- Raw 24bpp (BGR)
                if (total == pixels * 3)
                {
                    var rgb = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    CopyRawToBitmap(bytes, rgb, bytesPerPixel: 3);
                    return rgb;
                }

                // --- Raw 24bpp with 24-byte header
                if (total == pixels * 3 + 24)
                {
                    var payload = StripHeader(bytes, 24);
                    if (payload == null || payload.Length != pixels * 3) return null;
                    var rgb = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                    CopyRawToBitmap(payload, rgb, bytesPerPixel: 3);
                    return rgb;
                }

                // --- Raw 32bpp (BGRA)
                if (total == pixels * 4)
                {
                    var rgba = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    CopyRawToBitmap(bytes, rgba, bytesPerPixel: 4);
                    return rgba;
                }

                // --- Raw 32bpp with 24-byte header
                if (total == pixels * 4 + 24)
                {
                    var payload = StripHeader(bytes, 24);
                    if (payload == null || payload.Length != pixels * 4) return null;
                    var rgba = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    CopyRawToBitmap(payload, rgba, bytesPerPixel: 4);
                    return rgba;
                }

                // --- Compressed (PNG/JPEG/TIFF/etc.) — clone from a temporary decode
                using (var ms = new System.IO.MemoryStream(bytes, writable: false))
                using (var temp = (Bitmap)System.Drawing.Image.FromStream(ms, useEmbeddedColorManagement: true, validateImageData: true))
                {
                    // Image.FromStream needs its stream while the image lives; copying allows both
                    // to be disposed here.
                    return new Bitmap(temp); // return a deep-ish copy so the stream can be freed
                }
            }
            catch
            {
                // Every decode failure returns null, and callers skip that image.
                return null;
            }
        }

        /// <summary>
        /// Copies src bytes into dst with correct stride, writing scanline by scanline.
        /// Assumes src is tightly-packed and top-down.
        /// </summary>
        private static void CopyRawToBitmap(byte[] src, Bitmap dst, int bytesPerPixel)
        {
            var rect = new System.Drawing.Rectangle(0, 0, dst.Width, dst.Height);
            var data = dst.LockBits(rect, System.Drawing.Imaging.ImageLockMode.WriteOnly, dst.PixelFormat);
            try
            {
                // Source rows are packed with no padding while GDI+ rows are padded to 4 bytes, so
                // each row is copied on its own.
                int srcStride = dst.Width * bytesPerPixel;
                int dstStride = data.Stride;
                IntPtr scan0 = data.Scan0;

                // Copy row by row, from top row (0) to bottom (height-1).
                for (int y = 0; y < dst.Height; y++)
                {
                    IntPtr dRow = IntPtr.Add(scan0, y * dstStride);
                    int srcRow = y * srcStride;
                    // Width*bytesPerPixel bytes per row; e.g. width 101 at 3 bytes copies 303
                    // bytes into a 304-byte row.
                    System.Runtime.InteropServices.Marshal.Copy(src, srcRow, dRow, srcStride);
                }
            }
            finally
            {
                dst.UnlockBits(data);
            }
        }

        private class ImageGroupEntry
        {
            public ObjectId Id { get; set; }          // LiteDB _id
            public DateTime Timestamp { get; set; }
            public Guid GroupId { get; set; }
            public List<BitmapRecord> Bitmaps { get; set; }

            public ImageGroupEntry()
            {
                // Setting Id here gives each entry its own LiteDB key before insert.
                Id = ObjectId.NewObjectId();
                Bitmaps = new List<BitmapRecord>();
            }
        }

        /// <summary>
        /// Raised whenever DbFilePath changes.
        /// </summary>
        public event Action<string> DatabasePathChanged;

        private void OnDatabasePathChanged(string newPath)
        {
            try
            {
                // Invoked on whatever thread changes the path, including the background writer
                // after a rotation.
                DatabasePathChanged?.Invoke(newPath);
            }
            catch
            {
                // don't crash UI/DB flows because a subscriber misbehaved
            }
        }

        private static long GetGlobalMaxDbBytes()
        {
            try
            {
                CameraProperties cam = Singleton<DataInterface.DataInterface>.Instance?.Configuration?.CameraProperties;
                if (cam == null) return 0;

                double gb = cam.MaxDBSizeGB;
                // Zero or less turns off size rotation.
                if (gb <= 0) return 0; // disabled or unset

                const double GB = 1024.0 * 1024.0 * 1024.0;
                // e.g. 1.5 gives 1610612736 bytes.
                return (long)(gb * GB);
            }
            catch
            {
                return 0;
            }
        }

        private class BitmapRecord
        {
            public byte[] BitmapBytes { get; set; }
            public int Width { get; set; }
            public int Height { get; set; }
            public Xform3dSerializable Transform { get; set; }
            public Guid SensorGUID { get; set; }
        }

        public class Xform3dSerializable
        {
            public float Xx { get; set; }
            public float Yx { get; set; }
            public float Zx { get; set; }
            public float Dx { get; set; }

            public float Xy { get; set; }
            public float Yy { get; set; }
            public float Zy { get; set; }
            public float Dy { get; set; }

            public float Xz { get; set; }
            public float Yz { get; set; }
            public float Zz { get; set; }
            public float Dz { get; set; }

            // parameterless ctor for LiteDB
            public Xform3dSerializable() { }

            /// <summary>
            /// All twelve fields are copied, so the stored record keeps the full 3-D transform even
            /// though the composite uses only the 2-D terms.
            /// </summary>
            public Xform3dSerializable(Xform_3d_type xf)
            {
                Xx = xf.Xx; Yx = xf.Yx; Zx = xf.Zx; Dx = xf.Dx;
                Xy = xf.Xy; Yy = xf.Yy; Zy = xf.Zy; Dy = xf.Dy;
                Xz = xf.Xz; Yz = xf.Yz; Zz = xf.Zz; Dz = xf.Dz;
            }

            public Xform_3d_type ToStruct()
            {
                return new Xform_3d_type
                {
                    Xx = this.Xx,
                    Yx = this.Yx,
                    Zx = this.Zx,
                    Dx = this.Dx,

                    Xy = this.Xy,
                    Yy = this.Yy,
                    Zy = this.Zy,
                    Dy = this.Dy,

                    Xz = this.Xz,
                    Yz = this.Yz,
                    Zz = this.Zz,
                    Dz = this.Dz,
                };
            }
        }
        private sealed class DecodedItem
        {
            public int Index;
            public SensorBitmapInfo Sbi;
            public Bitmap Bmp;
            public Xform_3d_type Tf;
        }
        #region [ CHANGE DB FILE ]

        // Increment the number at the end of the file name to distinguish new file from prev file
        public static string GetNextDatabasePath(string currentPath)
        {
            if (string.IsNullOrWhiteSpace(currentPath))
                throw new ArgumentException("currentPath is null or empty.", nameof(currentPath));

            string dir = Path.GetDirectoryName(currentPath) ?? string.Empty;
            string baseName = Path.GetFileNameWithoutExtension(currentPath) ?? string.Empty; // e.g., "test-06"
            string ext = Path.GetExtension(currentPath);
            if (string.IsNullOrEmpty(ext)) ext = ".db";

            int lastDash = baseName.LastIndexOf('-');
            int number;

            string prefix;
            // Only a number after the last dash counts; e.g. "test-06.db" becomes "test-07.db" and
            // "test.db" becomes "test-01.db".
            if (lastDash >= 0 && lastDash + 1 < baseName.Length &&
                int.TryParse(baseName.Substring(lastDash + 1), out number))
            {
                prefix = baseName.Substring(0, lastDash);
                // No check is made that the new file already exists, so an existing file with that
                // name is reused and added to.
                number += 1; // bump
            }
            else
            {
                // No numeric suffix; start at 01 using the whole base.
                prefix = baseName;
                number = 1;
            }

            // The number has at least two digits; past 99 it grows, e.g. "-100".
            string nextName = $"{prefix}-{number:00}{ext}";
            return Path.Combine(dir, nextName);
        }

        private bool CheckSizeLimitAndRotateIfNeeded()
        {
            // Global knob: CameraProperties.MaxDBSizeGB. If <= 0 → feature off.
            long globalMaxBytes = GetGlobalMaxDbBytes();
            if (globalMaxBytes <= 0) return false;

            try
            {
                var fi = new FileInfo(DbFilePath);
                if (!fi.Exists) return false;

                // The size is checked only after a flush, so the file can pass the limit by up to
                // one batch.
                if (fi.Length < globalMaxBytes)
                    return false;

                // Reset in-memory state BEFORE switching
                ImageGroupsByTime = new SortedDictionary<DateTime, List<SensorBitmapInfo>>();
                this.currDateTime = default;
                // The next Load() reads the new file, which may hold entries already.
                _hasLoaded = false;

                // Compute next file: same directory; increment -NN... by default
                DbFilePath = GetNextDatabasePath(DbFilePath);   // LiteDB opens or creates this file on first use

                return true;
            }
            catch
            {
                // Best-effort: if anything goes wrong, do not rotate
                return false;
            }
        }
        private bool WarnUser(DiskSpaceGuard.DiskStatus diskStatus, string dbFilePath, bool alreadyWarnedDiskWarning = false, bool alreadyWarnedDiskFull = false)
        {
            // The path passed in is used, not the DbFilePath property.
            String dbFileName = Path.GetFileNameWithoutExtension(dbFilePath);
            switch (diskStatus)
            {
                case DiskSpaceGuard.DiskStatus.Warning:
                    if (alreadyWarnedDiskWarning == false)
                    {
                        EventHelper.AsyncFire(AlignmentObject.LogWarningMessageEvent,
                            string.Format(Resources.DiskSpaceWarningMessage, dbFileName));
                    }
                    break;

                case DiskSpaceGuard.DiskStatus.Full:
                    if (alreadyWarnedDiskFull == false)
                    {
                        EventHelper.AsyncFire(AlignmentObject.LogWarningMessageEvent,
                            string.Format(Resources.DiskSpaceFullMessage, dbFileName));
                    }
                    break;
            }

            // We attempted a write; mark as 'already warned' so re-opens don't immediately re-check
            return true; // already warned = true
        }
        #endregion
    }
}
