/*
 * Edits one alignment object in a form. Three grids list its sensors, operators and detectors, and
 * two smaller tables show the destination transform's pose and statistics over past runs. The
 * constructor requires a non-null object, builds the controls, registers the three grids with the
 * drag auto-scroller and subscribes to database path changes. Load stops live capture if it is
 * running, fills the grids, then the metrics and results tables, subscribes to execution
 * completion, hooks database events and only then marks the UI ready. A click on a component cell
 * selects its row and then acts according to the column's name: edit, copy, delete or an error
 * popup.
 */
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.Components;
using PriraTor.AlignmentObjects.Components.Detectors;
using PriraTor.AlignmentObjects.Components.Operators;
using PriraTor.AlignmentObjects.Components.Sensors;
using PriraTor.AlignmentObjects.HelperClasses;
using PriraTor.EVRARIACommon.Extensions;
using PriraTor.EVRARIACommon.UIControls;
using PriraTor.Properties;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Numerics;
using System.Threading;
using System.Windows.Forms;

namespace PriraTor.AlignmentObjects.UIControls
{
    public partial class AlignmentObjectEditor : Form
    {
        /// <summary>Auto-scrolls the grids while rows are dragged.</summary>
        HelperClasses.GridAutoScroller scrollManager = new HelperClasses.GridAutoScroller();
        /// <summary>
        /// The object being edited. The constructor never stores null here, but the public setter
        /// accepts any value.
        /// </summary>
        private AlignmentObject alignmentObject;

        /// <summary>
        /// Back colour given to the clicked row's selection in UpdateOnCellClick.
        /// </summary>
        Color selectionColor = Color.LightBlue;
        Color inputsColor = Color.DarkGray;
        Color outputsColor = Color.LightGray;
        /// <summary>
        /// The three component grids in sensor, operator, detector order. Assigned in the
        /// constructor after InitializeComponent, so it is null until then.
        /// </summary>
        private DataGridView[] allGrids;
        bool isOperatorMinimized = true;
        int buffer = 30;

        #region DataGridView Names
        /// <summary>
        /// These names must equal the Name of the designer columns, because UpdateOnCellClick picks
        /// its action by comparing column names with them. Suffix 1 belongs to the sensors grid, 2
        /// to the operators grid and 3 to the detectors grid.
        /// </summary>
        const string sensorGuid = "guidColumn1";
        const string sensorName = "nameColumn1";

        const string operatorGuid = "guidColumn2";
        const string operatorName = "nameColumn2";
        const string operatorInput = "inputColumn2";

        const string detectorGuid = "guidColumn3";
        const string detectorName = "nameColumn3";
        const string detectorInput = "inputColumn3";
        const string detectorMetric = "metricColumn3";
        const string detectorResult = "resultColumn3";

        const string sensorTime = "timeColumn1";
        const string operatorTime = "timeColumn2";
        const string detectorTime = "timeColumn3";


        const string sensorEdit = "editColumn1";
        const string operatorEdit = "editColumn2";
        const string detectorEdit = "editColumn3";

        const string sensorStatus = "statusColumn1";
        const string operatorStatus = "statusColumn2";
        const string detectorStatus = "statusColumn3";

        const string sensorDelete = "deleteColumn1";
        const string operatorDelete = "deleteColumn2";
        const string detectorDelete = "deleteColumn3";

        const string sensorCopy = "copyColumn1";
        const string operatorCopy = "copyColumn2";
        const string detectorCopy = "copyColumn3";

        const string detailColumn = "detailsColumn";

        /// <summary>
        /// Appended to the object's name to label the transform group box when no destination
        /// transform is set.
        /// </summary>
        const string transformSuffix = "_Transform";

        /// <summary>
        /// The blank image of the marker column, one for every row: the rows are rebuilt often.
        /// </summary>
        static readonly Bitmap blankMarker = new Bitmap(1, 1);


        #endregion
        bool isSensorMinimized;
        bool isDetectorMinimized;
        /// <summary>
        /// A SemaphoreSlim created with one slot admits only one holder at a time.
        /// </summary>
        bool _autoRunOnSelection = true; System.Threading.SemaphoreSlim _runLock = new System.Threading.SemaphoreSlim(1, 1);
        DateTime _lastKnownNewestTs = DateTime.MinValue;



        bool _suppressStripSelection;   // suppress Selected events during rebind
        int _lastKnownDbEntryCount;     // detect new entries without relying on version

        bool _suppressSourceChanged;                         // guard: suppress Stop/Start on programmatic toggle
        ImageDatabase.AODatabase _subscribedDb;          // one instance per editor
        CancellationTokenSource _playCts;       // may be null
        bool _isPlaying;



        CancellationTokenSource _autoRunCts;

        /// <summary>
        /// Load sets this to false on entry and to true as its last step, so any check made while
        /// loading sees false.
        /// </summary>
        bool _isUiReady;       // set true in Load after eCopier redraw so setters run
        bool _isClosing;       // set true when user asks to close
        /// <summary>
        /// Kept in a field so the same delegate instance that was subscribed to DatabasePathChanged
        /// can later be unsubscribed; a new lambda would not match it.
        /// </summary>
        Action<string> _configPathChanged;   // removed at Dispose

        int rowIndexFromMouseDown;
        int rowIndexOfItemUnderMouseToDrop;
        DataGridViewRow draggedRow;
        DataGridViewRow cutRow;
        DataGridView cutSourceGrid;
        /// <summary>
        /// Starts at -1, which is below any valid row index.
        /// </summary>
        int cutRowIndex = -1;

        #region Controls

        private System.ComponentModel.IContainer components;
        private EVRARIAGroupBox evrariaGroupBox1;
        private EVRARIAGroupBox evrariaGroupBox2;
        private DataGridView metricsGrid;
        private DataGridView resultsGrid;
        private ComboBox comboBox1;
        private Label statusLabel;
        private EVRARIAGroupBox evrariaGroupBox4;
        private DataGridView operatorsGrid;
        private Panel panel1;
        private Panel panel2;
        private EVRARIAGroupBox evrariaGroupBox5;
        private DataGridView detectorsGrid;
        private Button closeButton;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem cutMenuItem;
        private ToolStripMenuItem pasteMenuItem;
        private SplitContainer splitContainer1;
        private SplitContainer splitContainer2;
        private Panel panel3;
        private EVRARIAGroupBox evrariaGroupBox3;
        private TableLayoutPanel sensorTableLayoutPanel;
        private DataGridView sensorsGrid;
        private Panel sensorPanel;
        private Button addSensorBtn;
        private TableLayoutPanel operatorTableLayoutPanel;
        private Panel operatorPanel;
        private Button addOperatorBtn;
        private TableLayoutPanel detectorTableLayoutPanel;
        private Panel detectorPanel;
        private Button addDetectorBtn;
        private DataGridViewImageColumn displayColumn3;
        private DataGridViewImageColumn statusColumn3;
        private DataGridViewTextBoxColumn nameColumn3;
        private DataGridViewTextBoxColumn guidColumn3;
        private DataGridViewTextBoxColumn toolColumn3;
        private DataGridViewTextBoxColumn inputColumn3;
        private DataGridViewTextBoxColumn groupColumn3;
        private DataGridViewTextBoxColumn resultColumn3;
        private DataGridViewTextBoxColumn timeColumn3;
        private DataGridViewTextBoxColumn metricColumn3;
        private DataGridViewImageColumn editColumn3;
        private DataGridViewImageColumn copyColumn3;
        private DataGridViewImageColumn deleteColumn3;
        private DataGridViewImageColumn displayColumn1;
        private DataGridViewImageColumn statusColumn1;
        private DataGridViewTextBoxColumn nameColumn1;
        private DataGridViewTextBoxColumn guidColumn1;
        private DataGridViewTextBoxColumn toolColumn1;
        private DataGridViewTextBoxColumn timeColumn1;
        private DataGridViewImageColumn editColumn1;
        private DataGridViewImageColumn copyColumn1;
        private DataGridViewImageColumn deleteColumn1;
        private DataGridViewImageColumn displayColumn2;
        private DataGridViewImageColumn statusColumn2;
        private DataGridViewTextBoxColumn nameColumn2;
        private DataGridViewTextBoxColumn guidColumn2;
        private DataGridViewTextBoxColumn toolColumn2;
        private DataGridViewTextBoxColumn inputColumn2;
        private DataGridViewTextBoxColumn timeColumn2;
        private DataGridViewImageColumn editColumn2;
        private DataGridViewImageColumn copyColumn2;
        private DataGridViewImageColumn deleteColumn2;
        private Button collapseSensorGridBtn;
        private Button collapseOperatorGridBtn;
        private Button collapseDetectorGridBtn;
        private DataGridViewTextBoxColumn columnX;
        private DataGridViewTextBoxColumn columnY;
        private DataGridViewTextBoxColumn columnZ;
        private DataGridViewTextBoxColumn columnRX;
        private DataGridViewTextBoxColumn columnRY;
        private DataGridViewTextBoxColumn columnRZ;
        private DataGridViewTextBoxColumn timeColumn;
        private DataGridViewTextBoxColumn runsColumn;
        private DataGridViewTextBoxColumn rotationColumn;
        private DataGridViewTextBoxColumn displacementColumn;
        private DataGridViewImageColumn detailsColumn;
        private TableLayoutPanel tableLayoutPanel1;
        private ImageDatabaseStripControl imageDatabaseStripControl;
        private Label lbl_currentDatabase;
        private Button btn_ImageDatabaseSettings;
        private Button btnChooseImageDatabase;
        private Button btn_viewComposite;
        private ContextMenuStrip cmsCurrentDB;
        private ToolStripMenuItem copyFullDBPath;
        private EVRARIAGroupBox evrariaGroupBox8;
        private TableLayoutPanel tableLayoutPanel2;
        private Button btn_previous;
        private RadioButton rb_Live;
        private Button runButton;
        private Button btn_next;
        private Button btn_play;
        private Button btn_pause;
        private RadioButton rb_DB;
        private Button saveMasterBtn;
        private TableLayoutPanel databaseControlsPanel;

        #endregion Controls

        /// <summary>
        /// Throws ArgumentNullException for a null object before InitializeComponent runs, so no
        /// controls are created in that case.
        /// </summary>
        public AlignmentObjectEditor(AlignmentObject ao)
        {
            if (ao != null)
            {
                this.alignmentObject = ao;
                this.InitializeComponent();
                // Runs after InitializeComponent because the split containers it adjusts exist
                // only from then on.
                SetEqualSplitterDistances();
                this.allGrids = new DataGridView[] { this.sensorsGrid, this.operatorsGrid, this.detectorsGrid };
                // Each grid registered here gets auto-scrolling while a row is dragged over it.
                this.scrollManager.RegisterGrid(this.sensorsGrid);
                this.scrollManager.RegisterGrid(this.operatorsGrid);
                this.scrollManager.RegisterGrid(this.detectorsGrid);

                // Important: Stop scrolling if the mouse leaves the control during a drag
                this.sensorsGrid.DragLeave += (s, e) => this.scrollManager.StopScrolling(this.sensorsGrid);
                this.operatorsGrid.DragLeave += (s, e) => this.scrollManager.StopScrolling(this.operatorsGrid);
                this.detectorsGrid.DragLeave += (s, e) => this.scrollManager.StopScrolling(this.detectorsGrid);
                // The path-change event may be raised off the UI thread. Once the handle exists
                // and a cross-thread call is detected, BeginInvoke queues the label update on the
                // UI thread without waiting. Before the handle is created InvokeRequired is false,
                // so the label is set directly.
                this._configPathChanged = (path) =>
                {
                    if (this.IsHandleCreated && this.InvokeRequired)
                        this.BeginInvoke(new Action(() => SetCurrentDbLabel(path)));
                    else
                        SetCurrentDbLabel(path);
                };
                this.alignmentObject.ImageDatabaseConfig.DatabasePathChanged += this._configPathChanged;
            }
            else
            {
                throw new ArgumentNullException();
            }
        }


        /// <summary>
        /// The setter only swaps the reference. Grids and event subscriptions stay tied to whatever
        /// they were built from.
        /// </summary>
        public AlignmentObject AlignmentObject
        {
            get { return this.alignmentObject; }
            set { this.alignmentObject = value; }
        }

        #region Form Load

        private void AlignmentObjectEditor_Load(object sender, EventArgs e)
        {
            _isClosing = false;
            _isUiReady = false;   // will become true after eCopier redraw is complete

            // The constructor guarantees a non-null object, but the setter may have cleared it; in
            // that case the form stays empty and _isUiReady remains false.
            if (this.AlignmentObject != null)
            {
                EnsureDatabaseForEditor();   // loads saved DB (also sets imageIds from paths)


                // Do NOT change live source here — live may be running and a mode switch
                // before eCopier is ready would break the first run.

                if (DataCaptureController.Instance.IsLive)
                    DataCaptureController.Instance.Stop();

                

                // Rebuilds all grids and the image strip before the status and tables below are
                // filled.
                this.LoadAllGrids();

                // Colour rule, also applied in UpdateResultsTable: green for Pass, red for the
                // three failure states, gray for None or any other value.
                switch (this.alignmentObject.AlignmentStatus)
                {
                    case AlignmentStatus.Pass:
                        {
                            this.statusLabel.ForeColor = Color.Green;
                            break;
                        }
                    case AlignmentStatus.SensorFailed:
                    case AlignmentStatus.DetectorFailed:
                    case AlignmentStatus.OutsideLimits:
                        {
                            this.statusLabel.ForeColor = Color.Red;
                            break;
                        }
                    case AlignmentStatus.None:
                    default:
                        {
                            this.statusLabel.ForeColor = Color.Gray;
                            break;
                        }
                }
                this.Text = this.alignmentObject.Name;
                // Must run before UpdateMetricsTable. It gives FavoriteMetrics at least two
                // default entries, and AddFavoriteMetricColumns iterates that dictionary.
                this.InitializeMetricsTable();
                this.UpdateMetricsTable();
                // With initialLoad set, the time cell shows "0.000" instead of the object's last
                // execution time.
                this.UpdateResultsTable(true);
                this.alignmentObject.ExecutionCompleted += new PriraTor.EVRARIACommon.Events.GenericDelegate<AlignmentObject>(this.AlignmentObject_ExecutionCompleted);
                // Fallback label, for example an object named "Cam" gives "Cam_Transform" when
                // DestinationTransform is negative.
                string transformName = this.alignmentObject.Name + transformSuffix;
                if (this.alignmentObject.DestinationTransform >= 0)
                {
                    transformName = DataInterface.DataInterface.Instance.Configuration.Transforms[this.alignmentObject.DestinationTransform].Name;
                }
                // The name is prepended to whatever text the group box holds at this moment.
                this.evrariaGroupBox1.Text = transformName + " " + this.evrariaGroupBox1.Text;

                // The open database's file path is preferred, then the configured path, then an
                // empty string, so the label never receives null.
                var dbPath = this.alignmentObject?.aODatabase?.DbFilePath
             ?? this.alignmentObject?.ImageDatabasePath
             ?? string.Empty;
                SetCurrentDbLabel(dbPath);

                HookDatabaseEvents();
                
                _isUiReady = true;   // all grids loaded, strip bound, UI stable
            }
        }

        #endregion Form Load

        #region InitializeResultsTable

        /// <summary>
        /// Shared guard for the table methods: false for a null or disposed grid or one without
        /// columns, so no row or cell is touched before the designer columns exist.
        /// </summary>
        private static bool HasUsableColumns(DataGridView grid)
        {
            return grid != null && !grid.IsDisposed && grid.Columns.Count > 0;
        }

        /// <summary>
        /// Returns before changing the status label when the object is null or the results grid is
        /// unusable.
        /// </summary>
        private void UpdateResultsTable(bool initialLoad = false)
        {
            if (this.alignmentObject == null || !HasUsableColumns(this.resultsGrid))
            {
                return;
            }

            this.statusLabel.Text = alignmentObject.AlignmentStatus.GetLocalizedDescription();
            switch (this.alignmentObject.AlignmentStatus)
            {
                case AlignmentStatus.Pass:
                    {
                        this.statusLabel.ForeColor = Color.Green;
                        break;
                    }
                case AlignmentStatus.SensorFailed:
                case AlignmentStatus.DetectorFailed:
                case AlignmentStatus.OutsideLimits:
                    {
                        this.statusLabel.ForeColor = Color.Red;
                        break;
                    }
                case AlignmentStatus.None:
                default:
                    {
                        this.statusLabel.ForeColor = Color.Gray;
                        break;
                    }
            }

            // The pose is computed from the destination transform's current value. The six
            // components are shown with three decimals. Without a destination transform the grid
            // keeps what it shows.
            if (this.alignmentObject.DestinationTransform < 0)
            {
                return;
            }
            // The pose is derived from the destination transform's current value in the global
            // configuration, indexed by DestinationTransform, which the check above guarantees is
            // not negative.
            HelperClasses.Pose TransformPose = HelperClasses.HelperMethods.CalculatePose(DataInterface.DataInterface.Instance.Configuration.Transforms[this.alignmentObject.DestinationTransform].Value);
            // Cleared first so the grid always holds exactly one row after an update.
            this.resultsGrid.Rows.Clear();
            // F3 rounds to three decimals, for example 12.3456 ms becomes "12.346".
            string aoExeTime = initialLoad ? "0.000" : alignmentObject.ExecutionTimeMs.ToString("F3");

            // Values are added by position, so they land according to the grid's column order: the
            // six pose components first, then the execution time.
            this.resultsGrid.Rows.Add(new object[]
            {
                TransformPose.X.ToString("F3"),
                TransformPose.Y.ToString("F3"),
                TransformPose.Z.ToString("F3"),
                TransformPose.RX.ToString("F3"),
                TransformPose.RY.ToString("F3"),
                TransformPose.RZ.ToString("F3"),
                aoExeTime,
            });
        }

        #endregion InitializeResultsTable

        #region InitializeMetricsTable

        /// <summary>
        /// Makes sure row 0 exists, with "--" in its first cell. A null or empty FavoriteMetrics
        /// dictionary is replaced by a new one holding the two default metric names, each with the
        /// value "--".
        /// </summary>
        private void InitializeMetricsTable()
        {
            if (!HasUsableColumns(this.metricsGrid))
            {
                return;
            }

            if (this.metricsGrid.Rows.Count == 0)
            {
                this.metricsGrid.Rows.Add("--");

            }
            if (this.alignmentObject.FavoriteMetrics == null || this.alignmentObject.FavoriteMetrics.Count == 0)
            {
                this.alignmentObject.FavoriteMetrics = new Dictionary<string, string>();
                this.alignmentObject.FavoriteMetrics.Add(Resources.DefaultFavoriteMetric1, "--");
                this.alignmentObject.FavoriteMetrics.Add(Resources.DefaultFavoriteMetric2, "--");
            }

        }

        /// <summary>
        /// Rebuilds the metric columns and fills row 0. The first cell gets the run count, the
        /// favorite columns sit between the first and last columns, and the computed statistics are
        /// filled in when past runs exist.
        /// </summary>
        private void UpdateMetricsTable()
        {
            if (!HasUsableColumns(this.metricsGrid))
            {
                return;
            }

            // A null result list is replaced by an empty one so the Count reads below cannot
            // throw.
            if (this.alignmentObject.PastRunsResults == null)
            {
                this.alignmentObject.PastRunsResults = new List<int>();
            }

            if (this.metricsGrid.Rows.Count == 0)
            {
                this.metricsGrid.Rows.Add("--");

            }

            // Removes every column between the first and the last, going downward so the remaining
            // indices stay valid. For example, with five columns i runs 3, 2, 1 and leaves columns
            // 0 and 4. With two or fewer columns the loop does not run.
            for (var i = this.metricsGrid.ColumnCount - 2; i >= 1; i--) // we want to keep index 0 and the last one always, we end at 1
            {
                this.metricsGrid.Columns.RemoveAt(i);
            }
            AddFavoriteMetricColumns();

            // Row 0's first cell shows how many past run results are stored.
            this.metricsGrid.Rows[0].Cells[0].Value = this.alignmentObject.PastRunsResults.Count;

            // With no results, every cell except the last is set to "0". This also overwrites the
            // favorite values just written and the count cell.
            if (this.alignmentObject.PastRunsResults.Count == 0)
            {
                foreach (DataGridViewColumn column in this.metricsGrid.Columns)
                {
                    if (column.Index != this.metricsGrid.Columns.Count - 1)
                        this.metricsGrid.Rows[0].Cells[column.Index].Value = "0";
                }
                return;
            }
            PopulateComputedMetrics();
            return;

        }

        /// <summary>
        /// Needs at least two columns and a row 0. For each favorite, an existing column with that
        /// name is reused; otherwise a read-only column is inserted just before the last one, so
        /// the last column stays last. The favorite's value is then written into row 0.
        /// </summary>
        private void AddFavoriteMetricColumns()
        {
            if (!HasUsableColumns(this.metricsGrid) || this.metricsGrid.Columns.Count < 2 || this.metricsGrid.Rows.Count == 0)
            {
                return;
            }

            foreach (var favorite in this.alignmentObject.FavoriteMetrics)
            {
                var key = favorite.Key;
                if (!this.metricsGrid.Columns.Contains(key))
                {
                    var col = new DataGridViewTextBoxColumn
                    {
                        Name = key,
                        HeaderText = key,
                        ReadOnly = true,
                        AutoSizeMode = DataGridViewAutoSizeColumnMode.NotSet
                    };
                    // Insert just before the last column
                    this.metricsGrid.Columns.Insert(this.metricsGrid.Columns.Count - 1, col);
                }
                this.metricsGrid.Rows[0].Cells[key].Value = favorite.Value;
            }
        }

        /// <summary>
        /// Scans the headers for the pattern Kind(Axis). For example "StdDev(Y)" yields kind StdDev
        /// and axis "Y", and the statistic over the past runs' values for that axis is written to
        /// row 0 of that column. Headers that do not match are left alone.
        /// </summary>
        private void PopulateComputedMetrics()
        {
            if (!HasUsableColumns(this.metricsGrid) || this.metricsGrid.Rows.Count == 0)
            {
                return;
            }

            var axes = MetricAnalysisHelper.GetAxes();   // named delegates

            foreach (DataGridViewColumn col in this.metricsGrid.Columns)
            {
                // Only handle computed columns: "Avg(X)" "StdDev(Y)" etc.
                var match = System.Text.RegularExpressions.Regex.Match(
                    col.HeaderText, @"^(Avg|StdDev|Min|Max)\((.+)\)$");
                if (!match.Success) continue;

                // The regex already limits the kind to the four names; TryParse turns it into the
                // enum and skips the column if that fails.
                if (!Enum.TryParse<MetricType>(match.Groups[1].Value, out var kind)
                    ) continue;

                var axisName = match.Groups[2].Value;

                // Find the matching delegate
                var axis = axes.FirstOrDefault(a => a.Item1 == axisName);
                // When the found entry has no delegate or there are no past runs, the column is
                // skipped and its cell keeps the value already written.
                if (axis.Item2 == null || alignmentObject.PastRuns.Count == 0) continue;

                var values = MetricAnalysisHelper.GetValues(alignmentObject.PastRuns, axis.Item2);

                double value = kind switch
                {
                    MetricType.Avg => MetricAnalysisHelper.Avg(values),
                    MetricType.StdDev => MetricAnalysisHelper.StdDev(values),
                    MetricType.Min => MetricAnalysisHelper.Min(values),
                    MetricType.Max => MetricAnalysisHelper.Max(values),
                    _ => MetricAnalysisHelper.StdDev(values)
                };

                // Formatted with three decimals, for example 0.12345 becomes "0.123".
                metricsGrid.Rows[0].Cells[col.Index].Value = value.ToString("F3");
            }
        }

        #endregion InitializeMetricsTable

        #region LoadGrids

        /// <summary>
        /// Full rebuild used on Load: clears all grid rows, refreshes which components the object
        /// uses, fills the three grids, resets styles and selection, sizes the splitters, binds the
        /// source toggle and builds the image strip.
        /// </summary>
        private void LoadAllGrids()
        {
            foreach (var grid in this.allGrids)
            {
                grid.Rows.Clear();
            }
            // Runs before the grids are filled, because LoadSensorsGrid and LoadOperatorsGrid
            // compare aOSensors and aOOperators with Sensors and Operators to decide which rows to
            // grey out.
            this.AlignmentObject.UpdateAllComponentsUsedInAO(false);
            this.LoadSensorsGrid();
            this.LoadOperatorsGrid();
            this.LoadDetectorsGrid();
            this.SetDefaultStyle();
            this.ClearSelection();
            this.UpdateSplitterDistance();
            this.InitSourceToggleFromConfig();   // only place that calls SetSource on first bind
            this.InitializeImageStrip();
        }
        /// <summary>
        /// Lighter refresh than LoadAllGrids. It leaves styles, selection, splitters and the source
        /// toggle as they are, and only pushes the current master images into the strip and rebinds
        /// it. Each Load*Grid still clears its own rows.
        /// </summary>
        private void ReloadAllGrids()
        {
            this.AlignmentObject.UpdateAllComponentsUsedInAO(false);
            this.LoadSensorsGrid();
            this.LoadOperatorsGrid();
            this.LoadDetectorsGrid();
            imageDatabaseStripControl.MasterImages = this.AlignmentObject.MasterImages;
            imageDatabaseStripControl.Rebind();
        }

        private void LoadSensorsGrid()
        {
            this.sensorsGrid.Rows.Clear();
            foreach (var sensor in this.AlignmentObject.aOSensors)
            {
                // Cells are filled by position: marker, status icon, name, Guid, localized tool,
                // execution time. The time is null when the sensor has no results.
                var rowIndex = this.sensorsGrid.Rows.Add(new object[] {blankMarker, GetComponentStatusIcon(sensor.AlignmentComponentStatus), sensor.Name, sensor.Guid, sensor.Tool.GetLocalizedDescription() , sensor.ComponentResults?.ComponentExecutionTimeMs });
                // A sensor that is listed but not in the object's Sensors is drawn grey. Its
                // selection colours equal its normal colours, so selecting it does not change how
                // it looks.
                if (!this.AlignmentObject.Sensors.Contains(sensor))
                {
                    var row = this.sensorsGrid.Rows[rowIndex];
                    row.DefaultCellStyle.BackColor = Color.LightGray;
                    row.DefaultCellStyle.ForeColor = Color.DarkGray;
                    row.DefaultCellStyle.SelectionBackColor = Color.LightGray;
                    row.DefaultCellStyle.SelectionForeColor = Color.DarkGray;
                }
            }

        }

        private void LoadOperatorsGrid()
        {
            this.operatorsGrid.Rows.Clear();
            foreach (var op in this.AlignmentObject.aOOperators)
            {
                // The input cell joins the names of the non-null inputs with commas, for example
                // inputs A, null, B give "A,B".
                var rowIndex = this.operatorsGrid.Rows.Add(new object[] { blankMarker, GetComponentStatusIcon(op.AlignmentComponentStatus), op.Name, op.Guid, op.Tool.GetLocalizedDescription(), string.Join(",", op.InputComponents.Where(ip => ip != null).Select(ip => ip.Name).ToList()), op.ComponentResults?.ComponentExecutionTimeMs });
                // Same greying rule as for sensors: an operator listed but not in Operators is
                // drawn grey, and selecting it does not change its look.
                if (!this.AlignmentObject.Operators.Contains(op))
                {
                    var row = this.operatorsGrid.Rows[rowIndex];
                    row.DefaultCellStyle.BackColor = Color.LightGray;
                    row.DefaultCellStyle.ForeColor = Color.DarkGray;
                    row.DefaultCellStyle.SelectionBackColor = Color.LightGray;
                    row.DefaultCellStyle.SelectionForeColor = Color.DarkGray;
                }
            }
        }

        private void LoadDetectorsGrid()
        {
            this.detectorsGrid.Rows.Clear();
            // Iterates Detectors directly, so no detector row is greyed out.
            foreach (var det in this.alignmentObject.Detectors)
            {
                // Cells by position: marker, status, name, Guid, tool, inputs, the literal "A",
                // result pose, time and metric. Pose and metric are null unless the results are
                // DetectorComponentResults. The metric uses "0.###", for example 2.34567 gives
                // "2.346" and 1.5 gives "1.5".
                this.detectorsGrid.Rows.Add(new object[] { blankMarker, GetComponentStatusIcon(det.AlignmentComponentStatus), det.Name, det.Guid, det.Tool.GetLocalizedDescription(), string.Join(",", det.InputComponents.Where(ip => ip != null).Select(ip => ip.Name).ToList()), "A", (det.ComponentResults as DetectorComponentResults)?.ResultPoseToString(), det.ComponentResults?.ComponentExecutionTimeMs, (det.ComponentResults as DetectorComponentResults)?.CalculatedMetric.ToString("0.###") });
            }
        }


        /// <summary>
        /// Pass maps to the plain circle, Fail to the red one, and None or any other value to the
        /// grey one.
        /// </summary>
        Image GetComponentStatusIcon(AlignmentComponentStatus status)
        {
            switch(status)
            {
                case AlignmentComponentStatus.Pass:
                    return Resources.circle_icon;
                case AlignmentComponentStatus.Fail:
                    return Resources.circle_red;
                case AlignmentComponentStatus.None:
                default:
                    return Resources.circle_grey;
            }
        }


        #endregion LoadGrids

        #region Cell Click

        /// <summary>
        /// The component is supplied by the caller, not read from the clicked row. A hit on a
        /// header or an empty area gives a negative index and is ignored.
        /// </summary>
        private void UpdateOnCellClick(object sender, MouseEventArgs e, Components.AlignmentComponent component)
        {
            var dataGridView = sender as DataGridView;
            var hit = dataGridView.HitTest(e.X, e.Y);
            var rowIndex = hit.RowIndex;
            var colIndex = hit.ColumnIndex;

            if (rowIndex >= 0 && colIndex >= 0)
            {
                // Earlier selection colours are cleared first so only the clicked row and its
                // dependents stay highlighted.
                this.ClearSelection();
                dataGridView.Rows[rowIndex].DefaultCellStyle.SelectionBackColor = this.selectionColor;
                this.HighlightDependentRows(component);

                // Actions are chosen by column name, so the same handler serves all three grids. A
                // click on any other column only selects and highlights.
                if (dataGridView.Columns[colIndex].Name == sensorEdit || dataGridView.Columns[colIndex].Name == operatorEdit || dataGridView.Columns[colIndex].Name == detectorEdit)
                {
                    this.UpdateComponent(dataGridView, component, rowIndex);
                }
                else if (dataGridView.Columns[colIndex].Name == sensorCopy || dataGridView.Columns[colIndex].Name == operatorCopy || dataGridView.Columns[colIndex].Name == detectorCopy)
                {
                    this.CopyComponent(dataGridView, component, rowIndex);
                }
                else if (dataGridView.Columns[colIndex].Name == sensorDelete || dataGridView.Columns[colIndex].Name == operatorDelete || dataGridView.Columns[colIndex].Name == detectorDelete)
                {
                    this.DeleteComponent(dataGridView, rowIndex, component, true);
                }
                else if (dataGridView.Columns[colIndex].Name == sensorStatus || dataGridView.Columns[colIndex].Name == operatorStatus || dataGridView.Columns[colIndex].Name == detectorStatus)
                {
                    this.ShowStatusPopup(component);
                }
            }
        }

        /// <summary>
        /// Shows the result's error message if there is one. Otherwise it shows the caught
        /// exception's message. With neither, or with a null component, nothing is shown.
        /// </summary>
        private void ShowStatusPopup(Components.AlignmentComponent component)
        {
            if (component != null)
            {
                if (component.ComponentResults?.ErrorMessage != null)
                {
                    System.Windows.Forms.MessageBox.Show(component.ComponentResults.ErrorMessage, Resources.ComponentErrorMessageCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }

            if (component?.CaughtException != null)
            {
                System.Windows.Forms.MessageBox.Show(component.CaughtException.Message, Resources.ComponentErrorMessageCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
        }
        #endregion UpdateOnCellClick


    }
}
