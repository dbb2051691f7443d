namespace PriraTor.AlignmentObjects.UIControls
{
    partial class AlignmentObjectEditor
    {
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panel1 = new System.Windows.Forms.Panel();
            this.evrariaGroupBox1 = new PriraTor.EVRARIACommon.UIControls.EVRARIAGroupBox();
            this.resultsGrid = new System.Windows.Forms.DataGridView();
            this.columnX = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnY = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnZ = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnRX = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnRY = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.columnRZ = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.timeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.statusLabel = new System.Windows.Forms.Label();
            this.evrariaGroupBox2 = new PriraTor.EVRARIACommon.UIControls.EVRARIAGroupBox();
            this.metricsGrid = new System.Windows.Forms.DataGridView();
            this.runsColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.rotationColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.displacementColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.detailsColumn = new System.Windows.Forms.DataGridViewImageColumn();
            this.panel3 = new System.Windows.Forms.Panel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.evrariaGroupBox3 = new PriraTor.EVRARIACommon.UIControls.EVRARIAGroupBox();
            this.sensorTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.sensorPanel = new System.Windows.Forms.Panel();
            this.addSensorBtn = new System.Windows.Forms.Button();
            this.collapseSensorGridBtn = new System.Windows.Forms.Button();
            this.sensorsGrid = new System.Windows.Forms.DataGridView();
            this.displayColumn1 = new System.Windows.Forms.DataGridViewImageColumn();
            this.statusColumn1 = new System.Windows.Forms.DataGridViewImageColumn();
            this.nameColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.guidColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.toolColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.timeColumn1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.editColumn1 = new System.Windows.Forms.DataGridViewImageColumn();
            this.copyColumn1 = new System.Windows.Forms.DataGridViewImageColumn();
            this.deleteColumn1 = new System.Windows.Forms.DataGridViewImageColumn();
            this.evrariaGroupBox4 = new PriraTor.EVRARIACommon.UIControls.EVRARIAGroupBox();
            this.operatorTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.operatorPanel = new System.Windows.Forms.Panel();
            this.addOperatorBtn = new System.Windows.Forms.Button();
            this.collapseOperatorGridBtn = new System.Windows.Forms.Button();
            this.operatorsGrid = new System.Windows.Forms.DataGridView();
            this.displayColumn2 = new System.Windows.Forms.DataGridViewImageColumn();
            this.statusColumn2 = new System.Windows.Forms.DataGridViewImageColumn();
            this.nameColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.guidColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.toolColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.inputColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.timeColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.editColumn2 = new System.Windows.Forms.DataGridViewImageColumn();
            this.copyColumn2 = new System.Windows.Forms.DataGridViewImageColumn();
            this.deleteColumn2 = new System.Windows.Forms.DataGridViewImageColumn();
            this.evrariaGroupBox5 = new PriraTor.EVRARIACommon.UIControls.EVRARIAGroupBox();
            this.detectorTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.detectorPanel = new System.Windows.Forms.Panel();
            this.addDetectorBtn = new System.Windows.Forms.Button();
            this.collapseDetectorGridBtn = new System.Windows.Forms.Button();
            this.detectorsGrid = new System.Windows.Forms.DataGridView();
            this.displayColumn3 = new System.Windows.Forms.DataGridViewImageColumn();
            this.statusColumn3 = new System.Windows.Forms.DataGridViewImageColumn();
            this.nameColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.guidColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.toolColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.inputColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.groupColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.resultColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.timeColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.metricColumn3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.editColumn3 = new System.Windows.Forms.DataGridViewImageColumn();
            this.copyColumn3 = new System.Windows.Forms.DataGridViewImageColumn();
            this.deleteColumn3 = new System.Windows.Forms.DataGridViewImageColumn();
            this.evrariaGroupBox8 = new PriraTor.EVRARIACommon.UIControls.EVRARIAGroupBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.lbl_currentDatabase = new System.Windows.Forms.Label();
            this.btnChooseImageDatabase = new System.Windows.Forms.Button();
            this.btn_ImageDatabaseSettings = new System.Windows.Forms.Button();
            this.btn_viewComposite = new System.Windows.Forms.Button();
            this.imageDatabaseStripControl = new PriraTor.AlignmentObjects.UIControls.ImageDatabaseStripControl();
            this.databaseControlsPanel = new System.Windows.Forms.TableLayoutPanel();
            this.rb_Live = new System.Windows.Forms.RadioButton();
            this.rb_DB = new System.Windows.Forms.RadioButton();
            this.btn_previous = new System.Windows.Forms.Button();
            this.btn_play = new System.Windows.Forms.Button();
            this.btn_pause = new System.Windows.Forms.Button();
            this.btn_next = new System.Windows.Forms.Button();
            this.saveMasterBtn = new System.Windows.Forms.Button();
            this.panel2 = new System.Windows.Forms.Panel();
            this.runButton = new System.Windows.Forms.Button();
            this.closeButton = new System.Windows.Forms.Button();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pasteMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.cmsCurrentDB = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyFullDBPath = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.resultsGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.metricsGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.sensorsGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.operatorsGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.detectorsGrid)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.panel1.SuspendLayout();
            this.evrariaGroupBox1.SuspendLayout();
            this.evrariaGroupBox2.SuspendLayout();
            this.panel3.SuspendLayout();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.evrariaGroupBox3.SuspendLayout();
            this.sensorTableLayoutPanel.SuspendLayout();
            this.sensorPanel.SuspendLayout();
            this.evrariaGroupBox4.SuspendLayout();
            this.operatorTableLayoutPanel.SuspendLayout();
            this.operatorPanel.SuspendLayout();
            this.evrariaGroupBox5.SuspendLayout();
            this.detectorTableLayoutPanel.SuspendLayout();
            this.detectorPanel.SuspendLayout();
            this.evrariaGroupBox8.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.databaseControlsPanel.SuspendLayout();
            this.panel2.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.cmsCurrentDB.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.evrariaGroupBox2);
            this.panel1.Controls.Add(this.evrariaGroupBox1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1200, 100);
            // 
            // evrariaGroupBox1
            // 
            this.evrariaGroupBox1.BackColor = System.Drawing.Color.White;
            this.evrariaGroupBox1.BorderWidth = 6;
            this.evrariaGroupBox1.Controls.Add(this.resultsGrid);
            this.evrariaGroupBox1.Controls.Add(this.statusLabel);
            this.evrariaGroupBox1.Dock = System.Windows.Forms.DockStyle.Left;
            this.evrariaGroupBox1.DrawInteriorProp = false;
            this.evrariaGroupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.evrariaGroupBox1.FontColor = System.Drawing.Color.FromArgb(((int)(((byte)(57)))), ((int)(((byte)(66)))), ((int)(((byte)(1)))));
            this.evrariaGroupBox1.GradientBottomColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.evrariaGroupBox1.GradientTopColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.evrariaGroupBox1.InteriorBottomColor = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(220)))), ((int)(((byte)(220)))));
            this.evrariaGroupBox1.InteriorTopColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.evrariaGroupBox1.Name = "evrariaGroupBox1";
            this.evrariaGroupBox1.Padding = new System.Windows.Forms.Padding(2);
            this.evrariaGroupBox1.ShadowColor = System.Drawing.Color.FromArgb(((int)(((byte)(142)))), ((int)(((byte)(143)))), ((int)(((byte)(116)))));
            this.evrariaGroupBox1.Size = new System.Drawing.Size(700, 100);
            this.evrariaGroupBox1.TabStop = false;
            this.evrariaGroupBox1.Text = "Results";
            this.evrariaGroupBox1.TextCenterAlign = true;
            // 
            // resultsGrid
            // 
            this.resultsGrid.AllowUserToAddRows = false;
            this.resultsGrid.AllowUserToDeleteRows = false;
            this.resultsGrid.AllowUserToResizeRows = false;
            this.resultsGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.resultsGrid.BackgroundColor = System.Drawing.Color.White;
            this.resultsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.resultsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
                        this.columnX,
            this.columnY,
            this.columnZ,
            this.columnRX,
            this.columnRY,
            this.columnRZ,
            this.timeColumn});
            this.resultsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.resultsGrid.MultiSelect = false;
            this.resultsGrid.Name = "resultsGrid";
            this.resultsGrid.ReadOnly = true;
            this.resultsGrid.RowHeadersVisible = false;
            this.resultsGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.resultsGrid.ScrollBars = System.Windows.Forms.ScrollBars.None;
            // 
            // columnX
            // 
            this.columnX.HeaderText = "X [mm]";
            this.columnX.Name = "columnX";
            this.columnX.ReadOnly = true;
            this.columnX.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // columnY
            // 
            this.columnY.HeaderText = "Y [mm]";
            this.columnY.Name = "columnY";
            this.columnY.ReadOnly = true;
            this.columnY.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // columnZ
            // 
            this.columnZ.HeaderText = "Z [mm]";
            this.columnZ.Name = "columnZ";
            this.columnZ.ReadOnly = true;
            this.columnZ.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // columnRX
            // 
            this.columnRX.HeaderText = "RX [deg]";
            this.columnRX.Name = "columnRX";
            this.columnRX.ReadOnly = true;
            this.columnRX.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // columnRY
            // 
            this.columnRY.HeaderText = "RY [deg]";
            this.columnRY.Name = "columnRY";
            this.columnRY.ReadOnly = true;
            this.columnRY.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // columnRZ
            // 
            this.columnRZ.HeaderText = "RZ [deg]";
            this.columnRZ.Name = "columnRZ";
            this.columnRZ.ReadOnly = true;
            this.columnRZ.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // timeColumn
            // 
            this.timeColumn.HeaderText = "Time [ms]";
            this.timeColumn.Name = "timeColumn";
            this.timeColumn.ReadOnly = true;
            this.timeColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // statusLabel
            // 
            this.statusLabel.Dock = System.Windows.Forms.DockStyle.Right;
            this.statusLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(150, 70);
            this.statusLabel.Text = "--";
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // evrariaGroupBox2
            // 
            this.evrariaGroupBox2.BackColor = System.Drawing.Color.White;
            this.evrariaGroupBox2.BorderWidth = 6;
            this.evrariaGroupBox2.Controls.Add(this.metricsGrid);
            this.evrariaGroupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.evrariaGroupBox2.DrawInteriorProp = false;
            this.evrariaGroupBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.evrariaGroupBox2.FontColor = System.Drawing.Color.FromArgb(((int)(((byte)(57)))), ((int)(((byte)(66)))), ((int)(((byte)(1)))));
            this.evrariaGroupBox2.GradientBottomColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.evrariaGroupBox2.GradientTopColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.evrariaGroupBox2.InteriorBottomColor = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(220)))), ((int)(((byte)(220)))));
            this.evrariaGroupBox2.InteriorTopColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.evrariaGroupBox2.Name = "evrariaGroupBox2";
            this.evrariaGroupBox2.Padding = new System.Windows.Forms.Padding(2);
            this.evrariaGroupBox2.ShadowColor = System.Drawing.Color.FromArgb(((int)(((byte)(142)))), ((int)(((byte)(143)))), ((int)(((byte)(116)))));
            this.evrariaGroupBox2.Size = new System.Drawing.Size(500, 100);
            this.evrariaGroupBox2.TabStop = false;
            this.evrariaGroupBox2.Text = "Metrics";
            this.evrariaGroupBox2.TextCenterAlign = true;
            // 
            // metricsGrid
            // 
            this.metricsGrid.AllowUserToAddRows = false;
            this.metricsGrid.AllowUserToDeleteRows = false;
            this.metricsGrid.AllowUserToResizeRows = false;
            this.metricsGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.metricsGrid.BackgroundColor = System.Drawing.Color.White;
            this.metricsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.metricsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
                        this.runsColumn,
            this.rotationColumn,
            this.displacementColumn,
            this.detailsColumn});
            this.metricsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.metricsGrid.MultiSelect = false;
            this.metricsGrid.Name = "metricsGrid";
            this.metricsGrid.ReadOnly = true;
            this.metricsGrid.RowHeadersVisible = false;
            this.metricsGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.metricsGrid.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.metricsGrid.CellClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.MetricsGrid_CellClick);
            // 
            // runsColumn
            // 
            this.runsColumn.HeaderText = "Runs";
            this.runsColumn.Name = "runsColumn";
            this.runsColumn.ReadOnly = true;
            this.runsColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // rotationColumn
            // 
            this.rotationColumn.HeaderText = "Rotation";
            this.rotationColumn.Name = "rotationColumn";
            this.rotationColumn.ReadOnly = true;
            this.rotationColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // displacementColumn
            // 
            this.displacementColumn.HeaderText = "Displacement";
            this.displacementColumn.Name = "displacementColumn";
            this.displacementColumn.ReadOnly = true;
            this.displacementColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // detailsColumn
            // 
            this.detailsColumn.HeaderText = "Details";
            this.detailsColumn.CellTemplate = new System.Windows.Forms.DataGridViewImageCell { Value = new System.Drawing.Bitmap(16, 16) };
            this.detailsColumn.Image = new System.Drawing.Bitmap(16, 16);
            this.detailsColumn.Name = "detailsColumn";
            this.detailsColumn.ReadOnly = true;
            this.detailsColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.splitContainer1);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(1200, 506);
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.evrariaGroupBox3);
            this.splitContainer1.Panel2.Controls.Add(this.splitContainer2);
            this.splitContainer1.Size = new System.Drawing.Size(1200, 506);
            this.splitContainer1.SplitterDistance = 166;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer2.Panel1.Controls.Add(this.evrariaGroupBox4);
            this.splitContainer2.Panel2.Controls.Add(this.evrariaGroupBox5);
            this.splitContainer2.Size = new System.Drawing.Size(1200, 336);
            this.splitContainer2.SplitterDistance = 166;
            // 
            // evrariaGroupBox3
            // 
            this.evrariaGroupBox3.BackColor = System.Drawing.Color.White;
            this.evrariaGroupBox3.BorderWidth = 6;
            this.evrariaGroupBox3.Controls.Add(this.sensorTableLayoutPanel);
            this.evrariaGroupBox3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.evrariaGroupBox3.DrawInteriorProp = false;
            this.evrariaGroupBox3.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.evrariaGroupBox3.FontColor = System.Drawing.Color.FromArgb(((int)(((byte)(57)))), ((int)(((byte)(66)))), ((int)(((byte)(1)))));
            this.evrariaGroupBox3.GradientBottomColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.evrariaGroupBox3.GradientTopColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.evrariaGroupBox3.InteriorBottomColor = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(220)))), ((int)(((byte)(220)))));
            this.evrariaGroupBox3.InteriorTopColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.evrariaGroupBox3.Name = "evrariaGroupBox3";
            this.evrariaGroupBox3.Padding = new System.Windows.Forms.Padding(2);
            this.evrariaGroupBox3.ShadowColor = System.Drawing.Color.FromArgb(((int)(((byte)(142)))), ((int)(((byte)(143)))), ((int)(((byte)(116)))));
            this.evrariaGroupBox3.Size = new System.Drawing.Size(1200, 166);
            this.evrariaGroupBox3.TabStop = false;
            this.evrariaGroupBox3.Text = "Sensors";
            this.evrariaGroupBox3.TextCenterAlign = true;
            // 
            // sensorTableLayoutPanel
            // 
            this.sensorTableLayoutPanel.ColumnCount = 1;
            this.sensorTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.sensorTableLayoutPanel.Controls.Add(this.sensorPanel, 0, 0);
            this.sensorTableLayoutPanel.Controls.Add(this.sensorsGrid, 0, 1);
            this.sensorTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sensorTableLayoutPanel.Name = "sensorTableLayoutPanel";
            this.sensorTableLayoutPanel.RowCount = 2;
            this.sensorTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 34F));
            this.sensorTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.sensorTableLayoutPanel.Size = new System.Drawing.Size(1190, 135);
            // 
            // sensorPanel
            // 
            this.sensorPanel.Controls.Add(this.collapseSensorGridBtn);
            this.sensorPanel.Controls.Add(this.addSensorBtn);
            this.sensorPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sensorPanel.Margin = new System.Windows.Forms.Padding(0);
            this.sensorPanel.Name = "sensorPanel";
            this.sensorPanel.Size = new System.Drawing.Size(1190, 34);
            // 
            // addSensorBtn
            // 
            this.addSensorBtn.Dock = System.Windows.Forms.DockStyle.Left;
            this.addSensorBtn.Size = new System.Drawing.Size(120, 34);
            this.addSensorBtn.Name = "addSensorBtn";
            this.addSensorBtn.Text = "Add Sensor";
            this.addSensorBtn.UseVisualStyleBackColor = true;
            this.addSensorBtn.Click += new System.EventHandler(this.addSensorBtn_Click);
            // 
            // collapseSensorGridBtn
            // 
            this.collapseSensorGridBtn.Dock = System.Windows.Forms.DockStyle.Right;
            this.collapseSensorGridBtn.Image = PriraTor.Properties.Resources.chevrons_up;
            this.collapseSensorGridBtn.Size = new System.Drawing.Size(40, 34);
            this.collapseSensorGridBtn.Name = "collapseSensorGridBtn";
            this.collapseSensorGridBtn.Text = "\u21D5";
            this.collapseSensorGridBtn.UseVisualStyleBackColor = true;
            this.collapseSensorGridBtn.Click += new System.EventHandler(this.collapseSensorGridBtn_Click);
            // 
            // sensorsGrid
            // 
            this.sensorsGrid.AllowUserToAddRows = false;
            this.sensorsGrid.AllowUserToDeleteRows = false;
            this.sensorsGrid.AllowUserToResizeRows = false;
            this.sensorsGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.sensorsGrid.BackgroundColor = System.Drawing.Color.White;
            this.sensorsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.sensorsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
                        this.displayColumn1,
            this.statusColumn1,
            this.nameColumn1,
            this.guidColumn1,
            this.toolColumn1,
            this.timeColumn1,
            this.editColumn1,
            this.copyColumn1,
            this.deleteColumn1});
            this.sensorsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sensorsGrid.MultiSelect = false;
            this.sensorsGrid.Name = "sensorsGrid";
            this.sensorsGrid.ReadOnly = true;
            this.sensorsGrid.RowHeadersVisible = false;
            this.sensorsGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.sensorsGrid.AllowDrop = true;
            this.sensorsGrid.DragDrop += new System.Windows.Forms.DragEventHandler(this.sensorsGrid_DragDrop);
            this.sensorsGrid.DragOver += new System.Windows.Forms.DragEventHandler(this.sensorsGrid_DragOver);
            this.sensorsGrid.SelectionChanged += new System.EventHandler(this.SensorsGrid_SelectionChanged);
            this.sensorsGrid.SortCompare += new System.Windows.Forms.DataGridViewSortCompareEventHandler(this.SensorsGrid_SortCompare);
            this.sensorsGrid.MouseDown += new System.Windows.Forms.MouseEventHandler(this.sensorsGrid_MouseDown);
            this.sensorsGrid.MouseMove += new System.Windows.Forms.MouseEventHandler(this.sensorsGrid_MouseMove);
            // 
            // displayColumn1
            // 
            this.displayColumn1.HeaderText = "";
            this.displayColumn1.CellTemplate = new System.Windows.Forms.DataGridViewImageCell { Value = new System.Drawing.Bitmap(16, 16) };
            this.displayColumn1.Image = new System.Drawing.Bitmap(16, 16);
            this.displayColumn1.Name = "displayColumn1";
            this.displayColumn1.ReadOnly = true;
            this.displayColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.displayColumn1.Width = 24;
            this.displayColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // statusColumn1
            // 
            this.statusColumn1.HeaderText = "Status";
            this.statusColumn1.CellTemplate = new System.Windows.Forms.DataGridViewImageCell { Value = new System.Drawing.Bitmap(16, 16) };
            this.statusColumn1.Image = new System.Drawing.Bitmap(16, 16);
            this.statusColumn1.Name = "statusColumn1";
            this.statusColumn1.ReadOnly = true;
            this.statusColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.statusColumn1.Width = 50;
            this.statusColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // nameColumn1
            // 
            this.nameColumn1.HeaderText = "Name";
            this.nameColumn1.Name = "nameColumn1";
            this.nameColumn1.ReadOnly = true;
            // 
            // guidColumn1
            // 
            this.guidColumn1.HeaderText = "Guid";
            this.guidColumn1.Name = "guidColumn1";
            this.guidColumn1.ReadOnly = true;
            this.guidColumn1.Visible = false;
            // 
            // toolColumn1
            // 
            this.toolColumn1.HeaderText = "Tool";
            this.toolColumn1.Name = "toolColumn1";
            this.toolColumn1.ReadOnly = true;
            // 
            // timeColumn1
            // 
            this.timeColumn1.HeaderText = "Time [ms]";
            this.timeColumn1.Name = "timeColumn1";
            this.timeColumn1.ReadOnly = true;
            // 
            // editColumn1
            // 
            this.editColumn1.HeaderText = "Edit";
            this.editColumn1.CellTemplate = new System.Windows.Forms.DataGridViewImageCell { Value = new System.Drawing.Bitmap(16, 16) };
            this.editColumn1.Image = new System.Drawing.Bitmap(16, 16);
            this.editColumn1.Name = "editColumn1";
            this.editColumn1.ReadOnly = true;
            this.editColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.editColumn1.Width = 50;
            this.editColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // copyColumn1
            // 
            this.copyColumn1.HeaderText = "Copy";
            this.copyColumn1.CellTemplate = new System.Windows.Forms.DataGridViewImageCell { Value = new System.Drawing.Bitmap(16, 16) };
            this.copyColumn1.Image = new System.Drawing.Bitmap(16, 16);
            this.copyColumn1.Name = "copyColumn1";
            this.copyColumn1.ReadOnly = true;
            this.copyColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.copyColumn1.Width = 50;
            this.copyColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // deleteColumn1
            // 
            this.deleteColumn1.HeaderText = "Delete";
            this.deleteColumn1.CellTemplate = new System.Windows.Forms.DataGridViewImageCell { Value = new System.Drawing.Bitmap(16, 16) };
            this.deleteColumn1.Image = new System.Drawing.Bitmap(16, 16);
            this.deleteColumn1.Name = "deleteColumn1";
            this.deleteColumn1.ReadOnly = true;
            this.deleteColumn1.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.deleteColumn1.Width = 50;
            this.deleteColumn1.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // evrariaGroupBox4
            // 
            this.evrariaGroupBox4.BackColor = System.Drawing.Color.White;
            this.evrariaGroupBox4.BorderWidth = 6;
            this.evrariaGroupBox4.Controls.Add(this.operatorTableLayoutPanel);
            this.evrariaGroupBox4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.evrariaGroupBox4.DrawInteriorProp = false;
            this.evrariaGroupBox4.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.evrariaGroupBox4.FontColor = System.Drawing.Color.FromArgb(((int)(((byte)(57)))), ((int)(((byte)(66)))), ((int)(((byte)(1)))));
            this.evrariaGroupBox4.GradientBottomColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.evrariaGroupBox4.GradientTopColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.evrariaGroupBox4.InteriorBottomColor = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(220)))), ((int)(((byte)(220)))));
            this.evrariaGroupBox4.InteriorTopColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.evrariaGroupBox4.Name = "evrariaGroupBox4";
            this.evrariaGroupBox4.Padding = new System.Windows.Forms.Padding(2);
            this.evrariaGroupBox4.ShadowColor = System.Drawing.Color.FromArgb(((int)(((byte)(142)))), ((int)(((byte)(143)))), ((int)(((byte)(116)))));
            this.evrariaGroupBox4.Size = new System.Drawing.Size(1200, 166);
            this.evrariaGroupBox4.TabStop = false;
            this.evrariaGroupBox4.Text = "Operators";
            this.evrariaGroupBox4.TextCenterAlign = true;
            // 
            // operatorTableLayoutPanel
            // 
            this.operatorTableLayoutPanel.ColumnCount = 1;
            this.operatorTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.operatorTableLayoutPanel.Controls.Add(this.operatorPanel, 0, 0);
            this.operatorTableLayoutPanel.Controls.Add(this.operatorsGrid, 0, 1);
            this.operatorTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.operatorTableLayoutPanel.Name = "operatorTableLayoutPanel";
            this.operatorTableLayoutPanel.RowCount = 2;
            this.operatorTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 34F));
            this.operatorTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.operatorTableLayoutPanel.Size = new System.Drawing.Size(1190, 135);
            // 
            // operatorPanel
            // 
            this.operatorPanel.Controls.Add(this.collapseOperatorGridBtn);
            this.operatorPanel.Controls.Add(this.addOperatorBtn);
            this.operatorPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.operatorPanel.Margin = new System.Windows.Forms.Padding(0);
            this.operatorPanel.Name = "operatorPanel";
            this.operatorPanel.Size = new System.Drawing.Size(1190, 34);
            // 
            // addOperatorBtn
            // 
            this.addOperatorBtn.Dock = System.Windows.Forms.DockStyle.Left;
            this.addOperatorBtn.Size = new System.Drawing.Size(120, 34);
            this.addOperatorBtn.Name = "addOperatorBtn";
            this.addOperatorBtn.Text = "Add Operator";
            this.addOperatorBtn.UseVisualStyleBackColor = true;
            this.addOperatorBtn.Click += new System.EventHandler(this.addOperatorBtn_Click);
            // 
            // collapseOperatorGridBtn
            // 
            this.collapseOperatorGridBtn.Dock = System.Windows.Forms.DockStyle.Right;
            this.collapseOperatorGridBtn.Image = PriraTor.Properties.Resources.chevrons_down;
            this.collapseOperatorGridBtn.Size = new System.Drawing.Size(40, 34);
            this.collapseOperatorGridBtn.Name = "collapseOperatorGridBtn";
            this.collapseOperatorGridBtn.Text = "\u21D5";
            this.collapseOperatorGridBtn.UseVisualStyleBackColor = true;
            this.collapseOperatorGridBtn.Click += new System.EventHandler(this.collapseOperatorGridBtn_Click);
            // 
            // operatorsGrid
            // 
            this.operatorsGrid.AllowUserToAddRows = false;
            this.operatorsGrid.AllowUserToDeleteRows = false;
            this.operatorsGrid.AllowUserToResizeRows = false;
            this.operatorsGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.operatorsGrid.BackgroundColor = System.Drawing.Color.White;
            this.operatorsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.operatorsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
                        this.displayColumn2,
            this.statusColumn2,
            this.nameColumn2,
            this.guidColumn2,
            this.toolColumn2,
            this.inputColumn2,
            this.timeColumn2,
            this.editColumn2,
            this.copyColumn2,
            this.deleteColumn2});
            this.operatorsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.operatorsGrid.MultiSelect = false;
            this.operatorsGrid.Name = "operatorsGrid";
            this.operatorsGrid.ReadOnly = true;
            this.operatorsGrid.RowHeadersVisible = false;
            this.operatorsGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.operatorsGrid.AllowDrop = true;
            this.operatorsGrid.DragDrop += new System.Windows.Forms.DragEventHandler(this.operatorsGrid_DragDrop);
            this.operatorsGrid.DragOver += new System.Windows.Forms.DragEventHandler(this.operatorsGrid_DragOver);
            this.operatorsGrid.SelectionChanged += new System.EventHandler(this.OperatorsGrid_SelectionChanged);
            this.operatorsGrid.SortCompare += new System.Windows.Forms.DataGridViewSortCompareEventHandler(this.OperatorsGrid_SortCompare);
            this.operatorsGrid.MouseDown += new System.Windows.Forms.MouseEventHandler(this.operatorsGrid_MouseDown);
            this.operatorsGrid.MouseMove += new System.Windows.Forms.MouseEventHandler(this.operatorsGrid_MouseMove);
            // 
            // displayColumn2
            // 
            this.displayColumn2.HeaderText = "";
            this.displayColumn2.CellTemplate = new System.Windows.Forms.DataGridViewImageCell { Value = new System.Drawing.Bitmap(16, 16) };
            this.displayColumn2.Image = new System.Drawing.Bitmap(16, 16);
            this.displayColumn2.Name = "displayColumn2";
            this.displayColumn2.ReadOnly = true;
            this.displayColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.displayColumn2.Width = 24;
            this.displayColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // statusColumn2
            // 
            this.statusColumn2.HeaderText = "Status";
            this.statusColumn2.CellTemplate = new System.Windows.Forms.DataGridViewImageCell { Value = new System.Drawing.Bitmap(16, 16) };
            this.statusColumn2.Image = new System.Drawing.Bitmap(16, 16);
            this.statusColumn2.Name = "statusColumn2";
            this.statusColumn2.ReadOnly = true;
            this.statusColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.statusColumn2.Width = 50;
            this.statusColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // nameColumn2
            // 
            this.nameColumn2.HeaderText = "Name";
            this.nameColumn2.Name = "nameColumn2";
            this.nameColumn2.ReadOnly = true;
            // 
            // guidColumn2
            // 
            this.guidColumn2.HeaderText = "Guid";
            this.guidColumn2.Name = "guidColumn2";
            this.guidColumn2.ReadOnly = true;
            this.guidColumn2.Visible = false;
            // 
            // toolColumn2
            // 
            this.toolColumn2.HeaderText = "Tool";
            this.toolColumn2.Name = "toolColumn2";
            this.toolColumn2.ReadOnly = true;
            // 
            // inputColumn2
            // 
            this.inputColumn2.HeaderText = "Inputs";
            this.inputColumn2.Name = "inputColumn2";
            this.inputColumn2.ReadOnly = true;
            // 
            // timeColumn2
            // 
            this.timeColumn2.HeaderText = "Time [ms]";
            this.timeColumn2.Name = "timeColumn2";
            this.timeColumn2.ReadOnly = true;
            // 
            // editColumn2
            // 
            this.editColumn2.HeaderText = "Edit";
            this.editColumn2.CellTemplate = new System.Windows.Forms.DataGridViewImageCell { Value = new System.Drawing.Bitmap(16, 16) };
            this.editColumn2.Image = new System.Drawing.Bitmap(16, 16);
            this.editColumn2.Name = "editColumn2";
            this.editColumn2.ReadOnly = true;
            this.editColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.editColumn2.Width = 50;
            this.editColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // copyColumn2
            // 
            this.copyColumn2.HeaderText = "Copy";
            this.copyColumn2.CellTemplate = new System.Windows.Forms.DataGridViewImageCell { Value = new System.Drawing.Bitmap(16, 16) };
            this.copyColumn2.Image = new System.Drawing.Bitmap(16, 16);
            this.copyColumn2.Name = "copyColumn2";
            this.copyColumn2.ReadOnly = true;
            this.copyColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.copyColumn2.Width = 50;
            this.copyColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // deleteColumn2
            // 
            this.deleteColumn2.HeaderText = "Delete";
            this.deleteColumn2.CellTemplate = new System.Windows.Forms.DataGridViewImageCell { Value = new System.Drawing.Bitmap(16, 16) };
            this.deleteColumn2.Image = new System.Drawing.Bitmap(16, 16);
            this.deleteColumn2.Name = "deleteColumn2";
            this.deleteColumn2.ReadOnly = true;
            this.deleteColumn2.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.deleteColumn2.Width = 50;
            this.deleteColumn2.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // evrariaGroupBox5
            // 
            this.evrariaGroupBox5.BackColor = System.Drawing.Color.White;
            this.evrariaGroupBox5.BorderWidth = 6;
            this.evrariaGroupBox5.Controls.Add(this.detectorTableLayoutPanel);
            this.evrariaGroupBox5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.evrariaGroupBox5.DrawInteriorProp = false;
            this.evrariaGroupBox5.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.evrariaGroupBox5.FontColor = System.Drawing.Color.FromArgb(((int)(((byte)(57)))), ((int)(((byte)(66)))), ((int)(((byte)(1)))));
            this.evrariaGroupBox5.GradientBottomColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.evrariaGroupBox5.GradientTopColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.evrariaGroupBox5.InteriorBottomColor = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(220)))), ((int)(((byte)(220)))));
            this.evrariaGroupBox5.InteriorTopColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.evrariaGroupBox5.Name = "evrariaGroupBox5";
            this.evrariaGroupBox5.Padding = new System.Windows.Forms.Padding(2);
            this.evrariaGroupBox5.ShadowColor = System.Drawing.Color.FromArgb(((int)(((byte)(142)))), ((int)(((byte)(143)))), ((int)(((byte)(116)))));
            this.evrariaGroupBox5.Size = new System.Drawing.Size(1200, 166);
            this.evrariaGroupBox5.TabStop = false;
            this.evrariaGroupBox5.Text = "Detectors";
            this.evrariaGroupBox5.TextCenterAlign = true;
            // 
            // detectorTableLayoutPanel
            // 
            this.detectorTableLayoutPanel.ColumnCount = 1;
            this.detectorTableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.detectorTableLayoutPanel.Controls.Add(this.detectorPanel, 0, 0);
            this.detectorTableLayoutPanel.Controls.Add(this.detectorsGrid, 0, 1);
            this.detectorTableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.detectorTableLayoutPanel.Name = "detectorTableLayoutPanel";
            this.detectorTableLayoutPanel.RowCount = 2;
            this.detectorTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 34F));
            this.detectorTableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.detectorTableLayoutPanel.Size = new System.Drawing.Size(1190, 135);
            // 
            // detectorPanel
            // 
            this.detectorPanel.Controls.Add(this.collapseDetectorGridBtn);
            this.detectorPanel.Controls.Add(this.addDetectorBtn);
            this.detectorPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.detectorPanel.Margin = new System.Windows.Forms.Padding(0);
            this.detectorPanel.Name = "detectorPanel";
            this.detectorPanel.Size = new System.Drawing.Size(1190, 34);
            // 
            // addDetectorBtn
            // 
            this.addDetectorBtn.Dock = System.Windows.Forms.DockStyle.Left;
            this.addDetectorBtn.Size = new System.Drawing.Size(120, 34);
            this.addDetectorBtn.Name = "addDetectorBtn";
            this.addDetectorBtn.Text = "Add Detector";
            this.addDetectorBtn.UseVisualStyleBackColor = true;
            this.addDetectorBtn.Click += new System.EventHandler(this.addDetectorBtn_Click);
            // 
            // collapseDetectorGridBtn
            // 
            this.collapseDetectorGridBtn.Dock = System.Windows.Forms.DockStyle.Right;
            this.collapseDetectorGridBtn.Image = PriraTor.Properties.Resources.chevrons_up;
            this.collapseDetectorGridBtn.Size = new System.Drawing.Size(40, 34);
            this.collapseDetectorGridBtn.Name = "collapseDetectorGridBtn";
            this.collapseDetectorGridBtn.Text = "\u21D5";
            this.collapseDetectorGridBtn.UseVisualStyleBackColor = true;
            this.collapseDetectorGridBtn.Click += new System.EventHandler(this.collapseDetectorGridBtn_Click);
            // 
            // detectorsGrid
            // 
            this.detectorsGrid.AllowUserToAddRows = false;
            this.detectorsGrid.AllowUserToDeleteRows = false;
            this.detectorsGrid.AllowUserToResizeRows = false;
            this.detectorsGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.detectorsGrid.BackgroundColor = System.Drawing.Color.White;
            this.detectorsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.detectorsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
                        this.displayColumn3,
            this.statusColumn3,
            this.nameColumn3,
            this.guidColumn3,
            this.toolColumn3,
            this.inputColumn3,
            this.groupColumn3,
            this.resultColumn3,
            this.timeColumn3,
            this.metricColumn3,
            this.editColumn3,
            this.copyColumn3,
            this.deleteColumn3});
            this.detectorsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            this.detectorsGrid.MultiSelect = false;
            this.detectorsGrid.Name = "detectorsGrid";
            this.detectorsGrid.ReadOnly = true;
            this.detectorsGrid.RowHeadersVisible = false;
            this.detectorsGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.detectorsGrid.AllowDrop = true;
            this.detectorsGrid.DragDrop += new System.Windows.Forms.DragEventHandler(this.detectorsGrid_DragDrop);
            this.detectorsGrid.DragOver += new System.Windows.Forms.DragEventHandler(this.detectorsGrid_DragOver);
            this.detectorsGrid.SelectionChanged += new System.EventHandler(this.DetectorsGrid_SelectionChanged);
            this.detectorsGrid.SortCompare += new System.Windows.Forms.DataGridViewSortCompareEventHandler(this.DetectorsGrid_SortCompare);
            this.detectorsGrid.MouseDown += new System.Windows.Forms.MouseEventHandler(this.detectorsGrid_MouseDown);
            this.detectorsGrid.MouseMove += new System.Windows.Forms.MouseEventHandler(this.detectorsGrid_MouseMove);
            // 
            // displayColumn3
            // 
            this.displayColumn3.HeaderText = "";
            this.displayColumn3.CellTemplate = new System.Windows.Forms.DataGridViewImageCell { Value = new System.Drawing.Bitmap(16, 16) };
            this.displayColumn3.Image = new System.Drawing.Bitmap(16, 16);
            this.displayColumn3.Name = "displayColumn3";
            this.displayColumn3.ReadOnly = true;
            this.displayColumn3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.displayColumn3.Width = 24;
            this.displayColumn3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // statusColumn3
            // 
            this.statusColumn3.HeaderText = "Status";
            this.statusColumn3.CellTemplate = new System.Windows.Forms.DataGridViewImageCell { Value = new System.Drawing.Bitmap(16, 16) };
            this.statusColumn3.Image = new System.Drawing.Bitmap(16, 16);
            this.statusColumn3.Name = "statusColumn3";
            this.statusColumn3.ReadOnly = true;
            this.statusColumn3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.statusColumn3.Width = 50;
            this.statusColumn3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // nameColumn3
            // 
            this.nameColumn3.HeaderText = "Name";
            this.nameColumn3.Name = "nameColumn3";
            this.nameColumn3.ReadOnly = true;
            // 
            // guidColumn3
            // 
            this.guidColumn3.HeaderText = "Guid";
            this.guidColumn3.Name = "guidColumn3";
            this.guidColumn3.ReadOnly = true;
            this.guidColumn3.Visible = false;
            // 
            // toolColumn3
            // 
            this.toolColumn3.HeaderText = "Tool";
            this.toolColumn3.Name = "toolColumn3";
            this.toolColumn3.ReadOnly = true;
            // 
            // inputColumn3
            // 
            this.inputColumn3.HeaderText = "Inputs";
            this.inputColumn3.Name = "inputColumn3";
            this.inputColumn3.ReadOnly = true;
            // 
            // groupColumn3
            // 
            this.groupColumn3.HeaderText = "Group";
            this.groupColumn3.Name = "groupColumn3";
            this.groupColumn3.ReadOnly = true;
            // 
            // resultColumn3
            // 
            this.resultColumn3.HeaderText = "Result";
            this.resultColumn3.Name = "resultColumn3";
            this.resultColumn3.ReadOnly = true;
            // 
            // timeColumn3
            // 
            this.timeColumn3.HeaderText = "Time [ms]";
            this.timeColumn3.Name = "timeColumn3";
            this.timeColumn3.ReadOnly = true;
            // 
            // metricColumn3
            // 
            this.metricColumn3.HeaderText = "Metric";
            this.metricColumn3.Name = "metricColumn3";
            this.metricColumn3.ReadOnly = true;
            // 
            // editColumn3
            // 
            this.editColumn3.HeaderText = "Edit";
            this.editColumn3.CellTemplate = new System.Windows.Forms.DataGridViewImageCell { Value = new System.Drawing.Bitmap(16, 16) };
            this.editColumn3.Image = new System.Drawing.Bitmap(16, 16);
            this.editColumn3.Name = "editColumn3";
            this.editColumn3.ReadOnly = true;
            this.editColumn3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.editColumn3.Width = 50;
            this.editColumn3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // copyColumn3
            // 
            this.copyColumn3.HeaderText = "Copy";
            this.copyColumn3.CellTemplate = new System.Windows.Forms.DataGridViewImageCell { Value = new System.Drawing.Bitmap(16, 16) };
            this.copyColumn3.Image = new System.Drawing.Bitmap(16, 16);
            this.copyColumn3.Name = "copyColumn3";
            this.copyColumn3.ReadOnly = true;
            this.copyColumn3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.copyColumn3.Width = 50;
            this.copyColumn3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // deleteColumn3
            // 
            this.deleteColumn3.HeaderText = "Delete";
            this.deleteColumn3.CellTemplate = new System.Windows.Forms.DataGridViewImageCell { Value = new System.Drawing.Bitmap(16, 16) };
            this.deleteColumn3.Image = new System.Drawing.Bitmap(16, 16);
            this.deleteColumn3.Name = "deleteColumn3";
            this.deleteColumn3.ReadOnly = true;
            this.deleteColumn3.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.None;
            this.deleteColumn3.Width = 50;
            this.deleteColumn3.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // evrariaGroupBox8
            // 
            this.evrariaGroupBox8.BackColor = System.Drawing.Color.White;
            this.evrariaGroupBox8.BorderWidth = 6;
            this.evrariaGroupBox8.Controls.Add(this.tableLayoutPanel1);
            this.evrariaGroupBox8.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.evrariaGroupBox8.DrawInteriorProp = false;
            this.evrariaGroupBox8.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.evrariaGroupBox8.FontColor = System.Drawing.Color.FromArgb(((int)(((byte)(57)))), ((int)(((byte)(66)))), ((int)(((byte)(1)))));
            this.evrariaGroupBox8.GradientBottomColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(128)))));
            this.evrariaGroupBox8.GradientTopColor = System.Drawing.Color.FromArgb(((int)(((byte)(230)))), ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.evrariaGroupBox8.InteriorBottomColor = System.Drawing.Color.FromArgb(((int)(((byte)(220)))), ((int)(((byte)(220)))), ((int)(((byte)(220)))));
            this.evrariaGroupBox8.InteriorTopColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.evrariaGroupBox8.Name = "evrariaGroupBox8";
            this.evrariaGroupBox8.Padding = new System.Windows.Forms.Padding(2);
            this.evrariaGroupBox8.ShadowColor = System.Drawing.Color.FromArgb(((int)(((byte)(142)))), ((int)(((byte)(143)))), ((int)(((byte)(116)))));
            this.evrariaGroupBox8.Size = new System.Drawing.Size(1200, 210);
            this.evrariaGroupBox8.TabStop = false;
            this.evrariaGroupBox8.Text = "Image Database";
            this.evrariaGroupBox8.TextCenterAlign = true;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.imageDatabaseStripControl, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.databaseControlsPanel, 0, 2);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 34F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 36F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(1190, 179);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 4;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.tableLayoutPanel2.Controls.Add(this.lbl_currentDatabase, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.btnChooseImageDatabase, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.btn_ImageDatabaseSettings, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.btn_viewComposite, 3, 0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(1190, 34);
            // 
            // lbl_currentDatabase
            // 
            this.lbl_currentDatabase.ContextMenuStrip = this.cmsCurrentDB;
            this.lbl_currentDatabase.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lbl_currentDatabase.Name = "lbl_currentDatabase";
            this.lbl_currentDatabase.Text = "Current Database: (none)";
            this.lbl_currentDatabase.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // btnChooseImageDatabase
            // 
            this.btnChooseImageDatabase.AutoSize = true;
            this.btnChooseImageDatabase.Name = "btnChooseImageDatabase";
            this.btnChooseImageDatabase.Text = "Choose Database...";
            this.btnChooseImageDatabase.UseVisualStyleBackColor = true;
            this.btnChooseImageDatabase.Click += new System.EventHandler(this.btnChooseImageDatabase_Click);
            // 
            // btn_ImageDatabaseSettings
            // 
            this.btn_ImageDatabaseSettings.AutoSize = true;
            this.btn_ImageDatabaseSettings.Name = "btn_ImageDatabaseSettings";
            this.btn_ImageDatabaseSettings.Text = "Settings...";
            this.btn_ImageDatabaseSettings.UseVisualStyleBackColor = true;
            this.btn_ImageDatabaseSettings.Click += new System.EventHandler(this.btn_ImageDatabaseSettings_Click);
            // 
            // btn_viewComposite
            // 
            this.btn_viewComposite.AutoSize = true;
            this.btn_viewComposite.Name = "btn_viewComposite";
            this.btn_viewComposite.Text = "View Composite";
            this.btn_viewComposite.UseVisualStyleBackColor = true;
            this.btn_viewComposite.Click += new System.EventHandler(this.btnViewComposite_Click);
            // 
            // imageDatabaseStripControl
            // 
            this.imageDatabaseStripControl.BackColor = System.Drawing.Color.DarkGray;
            this.imageDatabaseStripControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.imageDatabaseStripControl.Name = "imageDatabaseStripControl";
            this.imageDatabaseStripControl.Size = new System.Drawing.Size(1184, 103);
            // 
            // databaseControlsPanel
            // 
            this.databaseControlsPanel.ColumnCount = 8;
            this.databaseControlsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.databaseControlsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.databaseControlsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.databaseControlsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.databaseControlsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.databaseControlsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.databaseControlsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.AutoSize));
            this.databaseControlsPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.databaseControlsPanel.Controls.Add(this.rb_Live, 0, 0);
            this.databaseControlsPanel.Controls.Add(this.rb_DB, 1, 0);
            this.databaseControlsPanel.Controls.Add(this.btn_previous, 2, 0);
            this.databaseControlsPanel.Controls.Add(this.btn_play, 3, 0);
            this.databaseControlsPanel.Controls.Add(this.btn_pause, 4, 0);
            this.databaseControlsPanel.Controls.Add(this.btn_next, 5, 0);
            this.databaseControlsPanel.Controls.Add(this.saveMasterBtn, 6, 0);
            this.databaseControlsPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.databaseControlsPanel.Margin = new System.Windows.Forms.Padding(0);
            this.databaseControlsPanel.Name = "databaseControlsPanel";
            this.databaseControlsPanel.RowCount = 1;
            this.databaseControlsPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.databaseControlsPanel.Size = new System.Drawing.Size(1190, 36);
            // 
            // rb_Live
            // 
            this.rb_Live.AutoSize = true;
            this.rb_Live.Name = "rb_Live";
            this.rb_Live.Text = "Live";
            this.rb_Live.UseVisualStyleBackColor = true;
            this.rb_Live.CheckedChanged += new System.EventHandler(this.rb_Live_CheckedChanged);
            // 
            // rb_DB
            // 
            this.rb_DB.AutoSize = true;
            this.rb_DB.Name = "rb_DB";
            this.rb_DB.Text = "Database";
            this.rb_DB.UseVisualStyleBackColor = true;
            this.rb_DB.CheckedChanged += new System.EventHandler(this.rb_DB_CheckedChanged);
            // 
            // btn_previous
            // 
            this.btn_previous.AutoSize = true;
            this.btn_previous.Name = "btn_previous";
            this.btn_previous.Text = "< Previous";
            this.btn_previous.UseVisualStyleBackColor = true;
            this.btn_previous.Click += new System.EventHandler(this.btn_previous_Click);
            // 
            // btn_play
            // 
            this.btn_play.AutoSize = true;
            this.btn_play.Name = "btn_play";
            this.btn_play.Text = "Play";
            this.btn_play.UseVisualStyleBackColor = true;
            this.btn_play.Click += new System.EventHandler(this.btn_play_Click);
            // 
            // btn_pause
            // 
            this.btn_pause.AutoSize = true;
            this.btn_pause.Enabled = false;
            this.btn_pause.Name = "btn_pause";
            this.btn_pause.Text = "Pause";
            this.btn_pause.UseVisualStyleBackColor = true;
            this.btn_pause.Click += new System.EventHandler(this.btn_pause_Click);
            // 
            // btn_next
            // 
            this.btn_next.AutoSize = true;
            this.btn_next.Name = "btn_next";
            this.btn_next.Text = "Next >";
            this.btn_next.UseVisualStyleBackColor = true;
            this.btn_next.Click += new System.EventHandler(this.btn_next_Click);
            // 
            // saveMasterBtn
            // 
            this.saveMasterBtn.AutoSize = true;
            this.saveMasterBtn.Name = "saveMasterBtn";
            this.saveMasterBtn.Text = "Save Master Images";
            this.saveMasterBtn.UseVisualStyleBackColor = true;
            this.saveMasterBtn.Click += new System.EventHandler(this.saveMasterBtn_Click);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.runButton);
            this.panel2.Controls.Add(this.closeButton);
            this.panel2.Controls.Add(this.comboBox1);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Name = "panel2";
            this.panel2.Padding = new System.Windows.Forms.Padding(5);
            this.panel2.Size = new System.Drawing.Size(1200, 44);
            // 
            // runButton
            // 
            this.runButton.Dock = System.Windows.Forms.DockStyle.Left;
            this.runButton.Size = new System.Drawing.Size(120, 34);
            this.runButton.Name = "runButton";
            this.runButton.Text = "Run";
            this.runButton.UseVisualStyleBackColor = true;
            this.runButton.Click += new System.EventHandler(this.runButton_Click);
            // 
            // closeButton
            // 
            this.closeButton.Dock = System.Windows.Forms.DockStyle.Right;
            this.closeButton.Size = new System.Drawing.Size(120, 34);
            this.closeButton.Name = "closeButton";
            this.closeButton.Text = "Close";
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler(this.closeButton_Click);
            // 
            // comboBox1
            // 
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Visible = false;
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cutMenuItem,
            this.pasteMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            // 
            // cutMenuItem
            // 
            this.cutMenuItem.Name = "cutMenuItem";
            this.cutMenuItem.Text = "Cut";
            this.cutMenuItem.Click += new System.EventHandler(this.cutMenuItem_Click);
            // 
            // pasteMenuItem
            // 
            this.pasteMenuItem.Name = "pasteMenuItem";
            this.pasteMenuItem.Text = "Paste";
            this.pasteMenuItem.Click += new System.EventHandler(this.pasteMenuItem_Click);
            // 
            // cmsCurrentDB
            // 
            this.cmsCurrentDB.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyFullDBPath});
            this.cmsCurrentDB.Name = "cmsCurrentDB";
            // 
            // copyFullDBPath
            // 
            this.copyFullDBPath.Name = "copyFullDBPath";
            this.copyFullDBPath.Text = "Copy Full Path";
            this.copyFullDBPath.Click += new System.EventHandler(this.copyFullPathToolStripMenuItem_Click);
            // 
            // AlignmentObjectEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1200, 860);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.evrariaGroupBox8);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.panel1);
            this.MinimumSize = new System.Drawing.Size(800, 700);
            this.Name = "AlignmentObjectEditor";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Alignment Object Editor";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AlignmentObjectEditor_FormClosing);
            this.Load += new System.EventHandler(this.AlignmentObjectEditor_Load);
            this.Resize += new System.EventHandler(this.AlignmentObjectEditor_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.resultsGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.metricsGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.sensorsGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.operatorsGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.detectorsGrid)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.panel1.ResumeLayout(false);
            this.evrariaGroupBox1.ResumeLayout(false);
            this.evrariaGroupBox2.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            this.splitContainer2.ResumeLayout(false);
            this.evrariaGroupBox3.ResumeLayout(false);
            this.sensorTableLayoutPanel.ResumeLayout(false);
            this.sensorPanel.ResumeLayout(false);
            this.evrariaGroupBox4.ResumeLayout(false);
            this.operatorTableLayoutPanel.ResumeLayout(false);
            this.operatorPanel.ResumeLayout(false);
            this.evrariaGroupBox5.ResumeLayout(false);
            this.detectorTableLayoutPanel.ResumeLayout(false);
            this.detectorPanel.ResumeLayout(false);
            this.evrariaGroupBox8.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.databaseControlsPanel.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.cmsCurrentDB.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
