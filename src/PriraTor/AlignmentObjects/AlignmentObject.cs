using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.Components;
using PriraTor.AlignmentObjects.Components.Detectors;
using PriraTor.AlignmentObjects.Components.Operators;
using PriraTor.AlignmentObjects.Components.Sensors;
using PriraTor.AlignmentObjects.HelperClasses;
using PriraTor.AlignmentObjects.ImageDatabase;
using PriraTor.EVRARIACommon.Events;
using PriraTor.EVRARIACommon.Helpers;
using PriraTor.Properties;

namespace PriraTor.AlignmentObjects
{
    /// <summary>
    /// An alignment object: the chain of components that is run to align the scanner. Its
    /// detectors pull their inputs (operators, sensors) when they run; the sensors and operators
    /// that no detector reaches are kept but take no part in a run. A run ends with a status and
    /// the mean of the detectors' poses, which goes into the destination transform. A failed
    /// sensor stops the run (SensorFailed); a failed detector or operator gives DetectorFailed.
    /// </summary>
    [Serializable]
    public partial class AlignmentObject
    {
        /// <summary>
        /// Warnings for the program's log, such as a disk that is almost full.
        /// </summary>
        public static GenericDelegate<string> LogWarningMessageEvent;

        [NonSerialized]
        private AODatabase database;

        public AlignmentObject()
            : this(null)
        {
        }

        public AlignmentObject(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        public Guid Guid { get; set; } = Guid.NewGuid();

        /// <summary>
        /// The job that holds this alignment object; its components available to the job are
        /// registered under it.
        /// </summary>
        public Guid ParentJobGuid { get; set; }

        /// <summary>
        /// Index of the configuration transform that a run sets; below 0: none.
        /// </summary>
        public int DestinationTransform { get; set; } = -1;

        [field: NonSerialized]
        public AlignmentStatus AlignmentStatus { get; private set; }

        [field: NonSerialized]
        public double ExecutionTimeMs { get; private set; }

        [field: NonSerialized]
        public event GenericDelegate<AlignmentObject> ExecutionCompleted;

        public List<SensorComponent> aOSensors { get; set; } = new List<SensorComponent>();

        public List<OperatorComponent> aOOperators { get; set; } = new List<OperatorComponent>();

        public List<DetectorComponent> Detectors { get; set; } = new List<DetectorComponent>();

        /// <summary>
        /// The sensors that a detector reaches through its inputs (UpdateAllComponentsUsedInAO).
        /// </summary>
        public List<SensorComponent> Sensors { get; private set; } = new List<SensorComponent>();

        /// <summary>
        /// The operators that a detector reaches through its inputs (UpdateAllComponentsUsedInAO).
        /// </summary>
        public List<OperatorComponent> Operators { get; private set; } = new List<OperatorComponent>();

        /// <summary>
        /// Where the sensors take their images from, and what is saved to the image database.
        /// </summary>
        public ImageDatabaseConfig ImageDatabaseConfig { get; set; } = new ImageDatabaseConfig();

        public string ImageDatabasePath { get; set; }

        /// <summary>
        /// The open image database; a new one replacing it tells the configuration when it moves
        /// on to a new file.
        /// </summary>
        public AODatabase aODatabase
        {
            get => database;
            set
            {
                if (database != null) database.DatabasePathChanged -= OnDatabasePathChanged;
                database = value;
                if (database != null) database.DatabasePathChanged += OnDatabasePathChanged;
            }
        }

        public DateTime? LastSelectedDbTimestamp { get; set; }

        public bool OverrideWithMasterImages { get; set; }

        public BitmapInfo[] MasterImages { get; set; } = new BitmapInfo[0];

        /// <summary>
        /// Metric name (such as "Avg(X [mm])") to its text when it was chosen.
        /// </summary>
        public Dictionary<string, string> FavoriteMetrics { get; set; } = new Dictionary<string, string>();

        public List<RunData> PastRuns { get; set; } = new List<RunData>();

        /// <summary>
        /// 1 for a passed run, 0 otherwise, in step with PastRuns.
        /// </summary>
        public List<int> PastRunsResults { get; set; } = new List<int>();

        private IEnumerable<AlignmentComponent> AllComponents => aOSensors.Cast<AlignmentComponent>().Concat(aOOperators).Concat(Detectors);

        private IList ListOf(AlignmentComponent component) => component switch
        {
            SensorComponent => aOSensors,
            OperatorComponent => aOOperators,
            _ => Detectors,
        };

        #region Components

        public void AddComponent(AlignmentComponent component)
        {
            component.Parent = this;
            ListOf(component).Add(component);
            UpdateAllComponentsUsedInAO(false);
        }

        /// <summary>
        /// Puts the component at the index of its list; a component already there moves.
        /// </summary>
        public void InsertComponent(int index, AlignmentComponent component)
        {
            var list = ListOf(component);
            list.Remove(component);
            component.Parent = this;
            list.Insert(Math.Min(index, list.Count), component);
            UpdateAllComponentsUsedInAO(false);
        }

        /// <summary>
        /// Adds a copy of the component with the same inputs, a new Guid and name, and no results.
        /// </summary>
        public AlignmentComponent DuplicateComponent(AlignmentComponent component)
        {
            var (parent, inputs, users) = (component.Parent, component.InputComponents, component.OutputUsers);
            AlignmentComponent duplicate;
            try
            {
                // The links to the chain are left out of the copy.
                component.Parent = null;
                component.InputComponents = new List<AlignmentComponent>();
                component.OutputUsers = new List<AlignmentComponent>();
                using var stream = new MemoryStream();
                var formatter = new BinaryFormatter();
                formatter.Serialize(stream, component);
                stream.Position = 0;
                duplicate = (AlignmentComponent)formatter.Deserialize(stream);
            }
            finally
            {
                (component.Parent, component.InputComponents, component.OutputUsers) = (parent, inputs, users);
            }
            duplicate.Guid = Guid.NewGuid();
            duplicate.InputComponents = new List<AlignmentComponent>(inputs);
            duplicate.Name = GetNameForComponent(duplicate);
            AddComponent(duplicate);
            return duplicate;
        }

        /// <summary>
        /// Removes the component; the components that took it as an input keep an empty (null)
        /// input in its place. A component that is not in this alignment object is left alone.
        /// </summary>
        public void DeleteComponent(AlignmentComponent component)
        {
            var list = ListOf(component);
            if (!list.Contains(component)) return;
            list.Remove(component);
            ReplaceInputs(component, null);
            if (component.AvailableInJob) AvailableToJobCollection.RemoveComponent(ParentJobGuid, component);
            component.DeleteComponent();
            UpdateAllComponentsUsedInAO(false);
        }

        /// <summary>
        /// Puts the new component in the old one's place: at its position when both are of one
        /// kind, with its inputs, and as the input of its users.
        /// </summary>
        public void ReplaceComponent(AlignmentComponent oldComponent, AlignmentComponent newComponent)
        {
            var oldList = ListOf(oldComponent);
            int index = oldList.IndexOf(oldComponent);
            if (index < 0) return;
            oldList.RemoveAt(index);
            var newList = ListOf(newComponent);
            newList.Insert(newList == oldList ? index : newList.Count, newComponent);
            newComponent.Parent = this;
            newComponent.InputComponents = new List<AlignmentComponent>(oldComponent.InputComponents);
            ReplaceInputs(oldComponent, newComponent);
            UpdateAllComponentsUsedInAO(false);
        }

        private void ReplaceInputs(AlignmentComponent oldInput, AlignmentComponent newInput)
        {
            foreach (var component in AllComponents)
            {
                for (int i = 0; i < component.InputComponents.Count; i++)
                {
                    if (component.InputComponents[i] == oldInput) component.InputComponents[i] = newInput;
                }
            }
        }

        /// <summary>
        /// The component's kind followed by the lowest number that no other component's name
        /// holds, such as "Sensor2".
        /// </summary>
        public string GetNameForComponent(AlignmentComponent component)
        {
            var taken = new HashSet<string>(AllComponents.Where(c => c != component).Select(c => c.Name));
            int number = 1;
            while (taken.Contains(component.ComponentType.ToString() + number)) number++;
            return component.ComponentType.ToString() + number;
        }

        /// <summary>
        /// Finds the sensors and operators that the detectors reach through their inputs and sets
        /// every component's users; with resetExecution, every component starts a new cycle.
        /// </summary>
        public void UpdateAllComponentsUsedInAO(bool resetExecution)
        {
            foreach (var component in AllComponents)
            {
                component.OutputUsers = new List<AlignmentComponent>();
                if (resetExecution) component.ResetComponentPrimaryExecution();
            }
            foreach (var component in AllComponents)
            {
                foreach (var input in component.InputComponents.Where(c => c != null))
                {
                    input.OutputUsers.Add(component);
                }
            }
            var used = new HashSet<AlignmentComponent>();
            var pending = new Stack<AlignmentComponent>(Detectors);
            while (pending.Count > 0)
            {
                foreach (var input in pending.Pop().InputComponents.Where(c => c != null && used.Add(c)))
                {
                    pending.Push(input);
                }
            }
            Sensors = aOSensors.Where(used.Contains).ToList();
            Operators = aOOperators.Where(used.Contains).ToList();
        }

        /// <summary>
        /// Tells the job which of the components it may use (AvailableInJob).
        /// </summary>
        public void UpdateComponentAvailableToJob()
        {
            foreach (var component in AllComponents)
            {
                UpdateComponentAvailableToJob(component);
            }
        }

        public void UpdateComponentAvailableToJob(AlignmentComponent component)
        {
            if (component.AvailableInJob)
            {
                AvailableToJobCollection.AddComponent(ParentJobGuid, component);
            }
            else
            {
                AvailableToJobCollection.RemoveComponent(ParentJobGuid, component);
            }
        }

        #endregion

        #region Running

        public bool HasAnySensorCamera() => Sensors.Any(s => s is SensorCamera);

        /// <summary>
        /// Starts a new cycle: every component and the destination transform wait for the next run.
        /// </summary>
        public void ResetPrimaryExecution()
        {
            UpdateAllComponentsUsedInAO(true);
            foreach (var sensor in aOSensors)
            {
                sensor.ResetSensorCommandsQueued();
            }
            AlignmentStatus = AlignmentStatus.None;
            if (DestinationTransform >= 0)
            {
                DataInterface.DataInterface.Instance.Configuration.Transforms[DestinationTransform].SetState(TransformStates.NotValid);
            }
        }

        /// <summary>
        /// Prepares the sensors that take new images (no database override) and queues their
        /// captures, so that the scanner moves before the chain runs.
        /// </summary>
        public void QueueAllSensorScanControllerCommands()
        {
            foreach (var sensor in Sensors.Where(s => !s.DatabaseOverrideEnabled))
            {
                sensor.ComponentExecutePreload();
                sensor.QueueSensorScannerCommands();
            }
        }

        /// <summary>
        /// Runs the sensors, then, when all have an image, the detectors with the operators between
        /// them. Then sets the status, the time and the destination transform, lets the image
        /// database keep the sensors' images, and raises ExecutionCompleted. A failure or a
        /// cancellation ends in the status, not in an exception. This object holds no decision
        /// algorithm of its own, so runDecisionAlgorithms (false from the editor) changes nothing.
        /// </summary>
        public async Task ExecutePrimaryAsync(bool runDecisionAlgorithms)
        {
            long startUs = TimeKeeper.GetMicroseconds();
            await Task.WhenAll(Sensors.Select(s => s.ComponentExecutePrimary())).ConfigureAwait(false);
            bool sensorsPassed = Sensors.All(s => s.AlignmentComponentStatus == AlignmentComponentStatus.Pass);
            if (sensorsPassed)
            {
                await Task.WhenAll(Detectors.Select(d => d.ComponentExecutePrimary())).ConfigureAwait(false);
            }
            ExecutionTimeMs = (TimeKeeper.GetMicroseconds() - startUs) / 1000.0;

            var poses = Detectors.Select(d => d.ComponentResults?.ResultPose).Where(p => p != null).ToList();
            AlignmentStatus = !sensorsPassed ? AlignmentStatus.SensorFailed
                : Detectors.Count == 0 ? AlignmentStatus.None
                : Detectors.Concat<AlignmentComponent>(Operators).All(c => c.AlignmentComponentStatus == AlignmentComponentStatus.Pass) ? AlignmentStatus.Pass
                : AlignmentStatus.DetectorFailed;

            if (DestinationTransform >= 0)
            {
                var pose = poses.Count == 0 ? new Pose() : new Pose(poses.Average(p => p.X), poses.Average(p => p.Y), poses.Average(p => p.Z),
                    poses.Average(p => p.RX), poses.Average(p => p.RY), poses.Average(p => p.RZ));
                var transform = DataInterface.DataInterface.Instance.Configuration.Transforms[DestinationTransform];
                transform.Parent = this;
                transform.SetParentExecutionTime(ExecutionTimeMs);
                transform.SetValueAndState(HelperMethods.CalculateTransform(pose),
                    AlignmentStatus == AlignmentStatus.Pass ? TransformStates.Valid : TransformStates.Invalid);
            }

            ImageDatabaseConfig.AfterRunDatabaseUpdate(AlignmentStatus == AlignmentStatus.DetectorFailed, aODatabase,
                Sensors.Select(s => (s.Guid, (s.ComponentResults as ProcessingComponentResults2D)?.BitmapInfo)));
            ExecutionCompleted?.Invoke(this);
        }

        public void CancelExecution()
        {
            foreach (var component in AllComponents)
            {
                component.CancelExecution();
            }
        }

        #endregion

        #region Image database

        /// <summary>
        /// Opens the image database at ImageDatabasePath (the default one when it is empty) and
        /// loads the file when it exists. A path that can't be opened is reported through
        /// LogWarningMessageEvent and leaves no database open.
        /// </summary>
        public void EnsureDatabase()
        {
            if (aODatabase != null) return;
            try
            {
                var db = string.IsNullOrWhiteSpace(ImageDatabasePath) ? new AODatabase() : new AODatabase(ImageDatabasePath);
                if (File.Exists(db.DbFilePath)) db.Load();
                ImageDatabasePath = db.DbFilePath;
                aODatabase = db;
            }
            catch (Exception ex)
            {
                EventHelper.AsyncFire(LogWarningMessageEvent, Resources.FailedToLoadDatabase + " " + ex.Message);
            }
        }

        private void OnDatabasePathChanged(string path)
        {
            ImageDatabasePath = path;
            ImageDatabaseConfig.OnDatabaseReinitialized(aODatabase, ClearAllDBOverrides);
        }

        /// <summary>
        /// Sets the sensors' overrides as the configuration asks: none with live images, the master
        /// images, or the database's current entry. False when the sensors can't be overridden.
        /// </summary>
        public bool SetSensorDBOverride()
        {
            var config = ImageDatabaseConfig;
            if (config.Source == AcquisitionSource.ImageDatabase && (OverrideWithMasterImages || config.OverrideSensorsWithMasterImages))
            {
                return SetSensorDBOverride(DateTime.MinValue);
            }
            if (config.Source != AcquisitionSource.ImageDatabase || !config.OverrideSensorsWithDB)
            {
                ClearAllDBOverrides();
                return true;
            }
            var db = aODatabase;
            if (db == null || db.ImageGroupsByTime.Count == 0) return false;
            return SetSensorDBOverride(db.ImageGroupsByTime.ContainsKey(db.currDateTime) ? db.currDateTime : db.GetEntryByIndex(0));
        }

        /// <summary>
        /// Makes the next run of each sensor give its image of the database entry at the time, and
        /// moves the database's cursor there; DateTime.MinValue stands for the master images.
        /// False, and no change, when a sensor has no image there.
        /// </summary>
        public bool SetSensorDBOverride(DateTime timestamp)
        {
            bool master = timestamp == DateTime.MinValue;
            var images = master ? null : aODatabase?.GetImagesAt(timestamp);
            var overrides = Sensors.Select(s => (sensor: s, image: master ? s.MasterImage
                : images?.FirstOrDefault(i => i.SensorGUID == s.Guid)?.BitmapInfo)).ToList();
            if (overrides.Count == 0 || overrides.Any(o => o.image == null)) return false;

            foreach (var (sensor, image) in overrides)
            {
                sensor.DatabaseOverrideEnabled = true;
                sensor.SetNextBitmapInfoOverride(image);
            }
            if (!master) aODatabase.currDateTime = timestamp;
            return true;
        }

        public void ClearAllDBOverrides()
        {
            foreach (var sensor in aOSensors)
            {
                sensor.DatabaseOverrideEnabled = false;
                sensor.SetNextBitmapInfoOverride(null);
            }
        }

        #endregion
    }
}
