namespace PriraTor.AlignmentObjects.UIControls
{
    partial class MetricDetailsWindow
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.DataGridView pastRunsTable;
        private System.Windows.Forms.Label label28;
        private System.Windows.Forms.Label label27;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label26;
        private System.Windows.Forms.Label label24;
        private System.Windows.Forms.Label label13;
        private System.Windows.Forms.Label label15;
        private System.Windows.Forms.Label label16;
        private System.Windows.Forms.Label label17;
        private System.Windows.Forms.Label label18;
        private System.Windows.Forms.Label label20;
        private System.Windows.Forms.Label label21;
        private System.Windows.Forms.Label label22;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.DataGridView analysisTable;
        private EVRARIACommon.UIControls.EVRARIAGroupBox groupBox1;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem recordEachRunToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem alwaysToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem keepLogOfLast5RunsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem logNextRunsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem neverToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clearPastRunsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportToCSVToolStripMenuItem;
        private System.Windows.Forms.SplitContainer splitContainer2;
        private System.Windows.Forms.ContextMenuStrip favoritesMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem addToFavoriteToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem removeFavoriteToolStripMenuItem;
        private System.Windows.Forms.DataGridView resultsGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnX;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnY;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnZ;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnRX;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnRY;
        private System.Windows.Forms.DataGridViewTextBoxColumn columnRZ;
        private System.Windows.Forms.DataGridViewTextBoxColumn timeColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn nameColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn minColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn maxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn avgColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn stdDevColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn runColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn xColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn yColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn zColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn rxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn ryColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn rzColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn displacementColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn timeColumn2;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            panel1 = new System.Windows.Forms.Panel();
            splitContainer2 = new System.Windows.Forms.SplitContainer();
            groupBox2 = new System.Windows.Forms.GroupBox();
            analysisTable = new System.Windows.Forms.DataGridView();
            favoritesMenuStrip = new System.Windows.Forms.ContextMenuStrip(components);
            addToFavoriteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            removeFavoriteToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            groupBox3 = new System.Windows.Forms.GroupBox();
            pastRunsTable = new System.Windows.Forms.DataGridView();
            groupBox1 = new EVRARIACommon.UIControls.EVRARIAGroupBox();
            resultsGrid = new System.Windows.Forms.DataGridView();
            columnX = new System.Windows.Forms.DataGridViewTextBoxColumn();
            columnY = new System.Windows.Forms.DataGridViewTextBoxColumn();
            columnZ = new System.Windows.Forms.DataGridViewTextBoxColumn();
            columnRX = new System.Windows.Forms.DataGridViewTextBoxColumn();
            columnRY = new System.Windows.Forms.DataGridViewTextBoxColumn();
            columnRZ = new System.Windows.Forms.DataGridViewTextBoxColumn();
            timeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            menuStrip1 = new System.Windows.Forms.MenuStrip();
            fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            recordEachRunToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            alwaysToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            keepLogOfLast5RunsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            logNextRunsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            neverToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            clearPastRunsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            exportToCSVToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            label28 = new System.Windows.Forms.Label();
            label27 = new System.Windows.Forms.Label();
            label11 = new System.Windows.Forms.Label();
            label26 = new System.Windows.Forms.Label();
            label24 = new System.Windows.Forms.Label();
            label13 = new System.Windows.Forms.Label();
            label15 = new System.Windows.Forms.Label();
            label16 = new System.Windows.Forms.Label();
            label17 = new System.Windows.Forms.Label();
            label18 = new System.Windows.Forms.Label();
            label20 = new System.Windows.Forms.Label();
            label21 = new System.Windows.Forms.Label();
            label22 = new System.Windows.Forms.Label();
            nameColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            minColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            maxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            avgColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            stdDevColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            runColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            xColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            yColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            zColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            rxColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ryColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            rzColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            displacementColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            timeColumn2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)splitContainer2).BeginInit();
            splitContainer2.Panel1.SuspendLayout();
            splitContainer2.Panel2.SuspendLayout();
            splitContainer2.SuspendLayout();
            groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)analysisTable).BeginInit();
            favoritesMenuStrip.SuspendLayout();
            groupBox3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pastRunsTable).BeginInit();
            groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)resultsGrid).BeginInit();
            menuStrip1.SuspendLayout();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.Controls.Add(splitContainer2);
            panel1.Controls.Add(groupBox1);
            panel1.Controls.Add(menuStrip1);
            panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(1592, 606);
            panel1.TabIndex = 0;
            // 
            // splitContainer2
            // 
            splitContainer2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            splitContainer2.Location = new System.Drawing.Point(0, 119);
            splitContainer2.Name = "splitContainer2";
            // 
            // splitContainer2.Panel1
            // 
            splitContainer2.Panel1.Controls.Add(groupBox2);
            // 
            // splitContainer2.Panel2
            // 
            splitContainer2.Panel2.Controls.Add(groupBox3);
            splitContainer2.Size = new System.Drawing.Size(1582, 487);
            splitContainer2.SplitterDistance = 627;
            splitContainer2.TabIndex = 5;
            // 
            // groupBox2
            // 
            groupBox2.AutoSize = true;
            groupBox2.BackColor = System.Drawing.Color.White;
            groupBox2.Controls.Add(analysisTable);
            groupBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            groupBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            groupBox2.ForeColor = System.Drawing.Color.Black;
            groupBox2.Location = new System.Drawing.Point(0, 0);
            groupBox2.Name = "groupBox2";
            groupBox2.Size = new System.Drawing.Size(627, 487);
            groupBox2.TabIndex = 2;
            groupBox2.TabStop = false;
            groupBox2.Text = "Summary Analysis";
            // 
            // analysisTable
            // 
            analysisTable.AllowUserToAddRows = false;
            analysisTable.AllowUserToDeleteRows = false;
            analysisTable.AllowUserToOrderColumns = true;
            analysisTable.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableAlwaysIncludeHeaderText;
            analysisTable.ColumnHeadersHeight = 29;
            analysisTable.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { nameColumn, minColumn, maxColumn, avgColumn, stdDevColumn });
            analysisTable.ContextMenuStrip = favoritesMenuStrip;
            analysisTable.Dock = System.Windows.Forms.DockStyle.Fill;
            analysisTable.Location = new System.Drawing.Point(3, 22);
            analysisTable.Name = "analysisTable";
            analysisTable.ReadOnly = true;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            analysisTable.RowHeadersDefaultCellStyle = dataGridViewCellStyle1;
            analysisTable.RowHeadersVisible = false;
            analysisTable.RowHeadersWidth = 60;
            analysisTable.RowTemplate.Height = 55;
            analysisTable.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            analysisTable.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            analysisTable.Size = new System.Drawing.Size(621, 462);
            analysisTable.TabIndex = 0;
            analysisTable.CellMouseDown += analysisTable_CellMouseDown;
            // 
            // favoritesMenuStrip
            // 
            favoritesMenuStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            favoritesMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { addToFavoriteToolStripMenuItem, removeFavoriteToolStripMenuItem });
            favoritesMenuStrip.Name = "favoritesMenuStrip";
            favoritesMenuStrip.Size = new System.Drawing.Size(189, 52);
            // 
            // addToFavoriteToolStripMenuItem
            // 
            addToFavoriteToolStripMenuItem.Name = "addToFavoriteToolStripMenuItem";
            addToFavoriteToolStripMenuItem.Size = new System.Drawing.Size(188, 24);
            addToFavoriteToolStripMenuItem.Text = "Add To Favorite";
            addToFavoriteToolStripMenuItem.Click += addToFavoriteToolStripMenuItem_Click;
            // 
            // removeFavoriteToolStripMenuItem
            // 
            removeFavoriteToolStripMenuItem.Name = "removeFavoriteToolStripMenuItem";
            removeFavoriteToolStripMenuItem.Size = new System.Drawing.Size(188, 24);
            removeFavoriteToolStripMenuItem.Text = "Remove Favorite";
            removeFavoriteToolStripMenuItem.Click += removeFavoriteToolStripMenuItem_Click;
            // 
            // groupBox3
            // 
            groupBox3.AutoSize = true;
            groupBox3.BackColor = System.Drawing.Color.White;
            groupBox3.Controls.Add(pastRunsTable);
            groupBox3.Dock = System.Windows.Forms.DockStyle.Fill;
            groupBox3.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            groupBox3.ForeColor = System.Drawing.Color.Black;
            groupBox3.Location = new System.Drawing.Point(0, 0);
            groupBox3.Name = "groupBox3";
            groupBox3.Size = new System.Drawing.Size(951, 487);
            groupBox3.TabIndex = 3;
            groupBox3.TabStop = false;
            groupBox3.Text = "Past Runs";
            // 
            // pastRunsTable
            // 
            pastRunsTable.AllowUserToAddRows = false;
            pastRunsTable.AllowUserToDeleteRows = false;
            pastRunsTable.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            pastRunsTable.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.EnableAlwaysIncludeHeaderText;
            pastRunsTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            pastRunsTable.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { runColumn, xColumn, yColumn, zColumn, rxColumn, ryColumn, rzColumn, displacementColumn, timeColumn2 });
            pastRunsTable.Dock = System.Windows.Forms.DockStyle.Fill;
            pastRunsTable.Location = new System.Drawing.Point(3, 22);
            pastRunsTable.Name = "pastRunsTable";
            pastRunsTable.ReadOnly = true;
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            pastRunsTable.RowHeadersDefaultCellStyle = dataGridViewCellStyle2;
            pastRunsTable.RowHeadersVisible = false;
            pastRunsTable.RowHeadersWidth = 51;
            pastRunsTable.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            pastRunsTable.Size = new System.Drawing.Size(945, 462);
            pastRunsTable.SortCompare += PastRunsTable_SortCompare;
            pastRunsTable.TabIndex = 0;
            // 
            // groupBox1
            // 
            groupBox1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            groupBox1.BackColor = System.Drawing.Color.White;
            groupBox1.BorderWidth = 6;
            groupBox1.Controls.Add(resultsGrid);
            groupBox1.DrawInteriorProp = false;
            groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            groupBox1.FontColor = System.Drawing.Color.FromArgb(57, 66, 1);
            groupBox1.ForeColor = System.Drawing.Color.Black;
            groupBox1.GradientBottomColor = System.Drawing.Color.FromArgb(128, 128, 128);
            groupBox1.GradientTopColor = System.Drawing.Color.FromArgb(230, 230, 230);
            groupBox1.InteriorBottomColor = System.Drawing.Color.FromArgb(220, 220, 220);
            groupBox1.InteriorTopColor = System.Drawing.Color.FromArgb(255, 255, 255);
            groupBox1.Location = new System.Drawing.Point(0, 24);
            groupBox1.Name = "groupBox1";
            groupBox1.ShadowColor = System.Drawing.Color.FromArgb(142, 143, 116);
            groupBox1.Size = new System.Drawing.Size(1585, 89);
            groupBox1.TabIndex = 1;
            groupBox1.TabStop = false;
            groupBox1.Text = "Last Result";
            groupBox1.TextCenterAlign = true;
            // 
            // resultsGrid
            // 
            resultsGrid.AllowUserToAddRows = false;
            resultsGrid.AllowUserToDeleteRows = false;
            resultsGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            resultsGrid.BackgroundColor = System.Drawing.Color.White;
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Control;
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
            dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            resultsGrid.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle3;
            resultsGrid.ColumnHeadersHeight = 25;
            resultsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] { columnX, columnY, columnZ, columnRX, columnRY, columnRZ, timeColumn });
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Window;
            dataGridViewCellStyle4.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            dataGridViewCellStyle4.ForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle4.SelectionBackColor = System.Drawing.Color.White;
            dataGridViewCellStyle4.SelectionForeColor = System.Drawing.Color.Black;
            dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            resultsGrid.DefaultCellStyle = dataGridViewCellStyle4;
            resultsGrid.Dock = System.Windows.Forms.DockStyle.Fill;
            resultsGrid.GridColor = System.Drawing.SystemColors.Control;
            resultsGrid.Location = new System.Drawing.Point(3, 22);
            resultsGrid.MultiSelect = false;
            resultsGrid.Name = "resultsGrid";
            resultsGrid.ReadOnly = true;
            resultsGrid.RowHeadersVisible = false;
            resultsGrid.RowHeadersWidth = 51;
            resultsGrid.RowTemplate.Height = 30;
            resultsGrid.ScrollBars = System.Windows.Forms.ScrollBars.None;
            resultsGrid.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            resultsGrid.Size = new System.Drawing.Size(1579, 64);
            resultsGrid.TabIndex = 2;
            // 
            // columnX
            // 
            columnX.FillWeight = 12F;
            columnX.HeaderText = "X [mm]";
            columnX.MinimumWidth = 6;
            columnX.Name = "columnX";
            columnX.ReadOnly = true;
            // 
            // columnY
            // 
            columnY.FillWeight = 12F;
            columnY.HeaderText = "Y [mm]";
            columnY.MinimumWidth = 6;
            columnY.Name = "columnY";
            columnY.ReadOnly = true;
            // 
            // columnZ
            // 
            columnZ.FillWeight = 12F;
            columnZ.HeaderText = "Z [mm]";
            columnZ.MinimumWidth = 6;
            columnZ.Name = "columnZ";
            columnZ.ReadOnly = true;
            // 
            // columnRX
            // 
            columnRX.FillWeight = 12F;
            columnRX.HeaderText = "RX [°]";
            columnRX.MinimumWidth = 6;
            columnRX.Name = "columnRX";
            columnRX.ReadOnly = true;
            columnRX.Visible = false;
            // 
            // columnRY
            // 
            columnRY.FillWeight = 12F;
            columnRY.HeaderText = "RY [°]";
            columnRY.MinimumWidth = 6;
            columnRY.Name = "columnRY";
            columnRY.ReadOnly = true;
            columnRY.Visible = false;
            // 
            // columnRZ
            // 
            columnRZ.FillWeight = 12F;
            columnRZ.HeaderText = "RZ [°]";
            columnRZ.MinimumWidth = 6;
            columnRZ.Name = "columnRZ";
            columnRZ.ReadOnly = true;
            // 
            // timeColumn
            // 
            timeColumn.FillWeight = 12F;
            timeColumn.HeaderText = "Time [ms]";
            timeColumn.MinimumWidth = 6;
            timeColumn.Name = "timeColumn";
            timeColumn.ReadOnly = true;
            // 
            // menuStrip1
            // 
            menuStrip1.ImageScalingSize = new System.Drawing.Size(20, 20);
            menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { fileToolStripMenuItem });
            menuStrip1.Location = new System.Drawing.Point(0, 0);
            menuStrip1.Name = "menuStrip1";
            menuStrip1.Size = new System.Drawing.Size(1592, 30);
            menuStrip1.TabIndex = 4;
            menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { clearPastRunsToolStripMenuItem });
            fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            fileToolStripMenuItem.Size = new System.Drawing.Size(46, 26);
            fileToolStripMenuItem.Text = "File";
            // 
            // recordEachRunToolStripMenuItem
            // 
            recordEachRunToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] { alwaysToolStripMenuItem, keepLogOfLast5RunsToolStripMenuItem, logNextRunsToolStripMenuItem, neverToolStripMenuItem });
            recordEachRunToolStripMenuItem.Name = "recordEachRunToolStripMenuItem";
            recordEachRunToolStripMenuItem.Size = new System.Drawing.Size(203, 26);
            recordEachRunToolStripMenuItem.Text = "Record Each Run";
            // 
            // alwaysToolStripMenuItem
            // 
            alwaysToolStripMenuItem.Name = "alwaysToolStripMenuItem";
            alwaysToolStripMenuItem.Size = new System.Drawing.Size(240, 26);
            alwaysToolStripMenuItem.Text = "Always";
            // 
            // keepLogOfLast5RunsToolStripMenuItem
            // 
            keepLogOfLast5RunsToolStripMenuItem.Name = "keepLogOfLast5RunsToolStripMenuItem";
            keepLogOfLast5RunsToolStripMenuItem.Size = new System.Drawing.Size(240, 26);
            keepLogOfLast5RunsToolStripMenuItem.Text = "Keep log of last 5 runs";
            // 
            // logNextRunsToolStripMenuItem
            // 
            logNextRunsToolStripMenuItem.Name = "logNextRunsToolStripMenuItem";
            logNextRunsToolStripMenuItem.Size = new System.Drawing.Size(240, 26);
            logNextRunsToolStripMenuItem.Text = "Log next 5 runs";
            // 
            // neverToolStripMenuItem
            // 
            neverToolStripMenuItem.Name = "neverToolStripMenuItem";
            neverToolStripMenuItem.Size = new System.Drawing.Size(240, 26);
            neverToolStripMenuItem.Text = "Never";
            // 
            // clearPastRunsToolStripMenuItem
            // 
            clearPastRunsToolStripMenuItem.Name = "clearPastRunsToolStripMenuItem";
            clearPastRunsToolStripMenuItem.Size = new System.Drawing.Size(203, 26);
            clearPastRunsToolStripMenuItem.Text = "Clear Past Runs";
            clearPastRunsToolStripMenuItem.Click += clearPastRunsToolStripMenuItem_Click;
            // 
            // exportToCSVToolStripMenuItem
            // 
            exportToCSVToolStripMenuItem.Name = "exportToCSVToolStripMenuItem";
            exportToCSVToolStripMenuItem.Size = new System.Drawing.Size(203, 26);
            exportToCSVToolStripMenuItem.Text = "Export to CSV";
            exportToCSVToolStripMenuItem.Click += exportToCSVToolStripMenuItem_Click;
            // 
            // label28
            // 
            label28.AutoSize = true;
            label28.Dock = System.Windows.Forms.DockStyle.Fill;
            label28.Location = new System.Drawing.Point(4, 383);
            label28.Name = "label28";
            label28.Size = new System.Drawing.Size(165, 54);
            label28.TabIndex = 26;
            label28.Text = "Result";
            label28.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label27
            // 
            label27.AutoSize = true;
            label27.Dock = System.Windows.Forms.DockStyle.Fill;
            label27.Location = new System.Drawing.Point(4, 51);
            label27.Name = "label27";
            label27.Size = new System.Drawing.Size(165, 31);
            label27.TabIndex = 25;
            label27.Text = "Result";
            label27.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label11
            // 
            label11.AutoSize = true;
            label11.Dock = System.Windows.Forms.DockStyle.Fill;
            label11.Location = new System.Drawing.Point(4, 83);
            label11.Name = "label11";
            label11.Size = new System.Drawing.Size(165, 49);
            label11.TabIndex = 24;
            label11.Text = "Time [ms]";
            label11.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label26
            // 
            label26.AutoSize = true;
            label26.Dock = System.Windows.Forms.DockStyle.Fill;
            label26.Location = new System.Drawing.Point(4, 1);
            label26.Name = "label26";
            label26.Size = new System.Drawing.Size(165, 49);
            label26.TabIndex = 21;
            label26.Text = "Run";
            label26.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label24
            // 
            label24.AutoSize = true;
            label24.Dock = System.Windows.Forms.DockStyle.Fill;
            label24.Location = new System.Drawing.Point(300, 51);
            label24.Name = "label24";
            label24.Size = new System.Drawing.Size(142, 31);
            label24.TabIndex = 19;
            label24.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label13
            // 
            label13.AutoSize = true;
            label13.Dock = System.Windows.Forms.DockStyle.Fill;
            label13.Location = new System.Drawing.Point(4, 133);
            label13.Name = "label13";
            label13.Size = new System.Drawing.Size(165, 49);
            label13.TabIndex = 15;
            label13.Text = "X [mm]";
            label13.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label15
            // 
            label15.AutoSize = true;
            label15.Dock = System.Windows.Forms.DockStyle.Fill;
            label15.Location = new System.Drawing.Point(4, 183);
            label15.Name = "label15";
            label15.Size = new System.Drawing.Size(165, 49);
            label15.TabIndex = 14;
            label15.Text = "Y [mm]";
            label15.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label16
            // 
            label16.AutoSize = true;
            label16.Dock = System.Windows.Forms.DockStyle.Fill;
            label16.Location = new System.Drawing.Point(4, 333);
            label16.Name = "label16";
            label16.Size = new System.Drawing.Size(165, 49);
            label16.TabIndex = 13;
            label16.Text = "RY [°]";
            label16.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label17
            // 
            label17.AutoSize = true;
            label17.Dock = System.Windows.Forms.DockStyle.Fill;
            label17.Location = new System.Drawing.Point(4, 233);
            label17.Name = "label17";
            label17.Size = new System.Drawing.Size(165, 49);
            label17.TabIndex = 12;
            label17.Text = "Z [mm]";
            label17.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label18
            // 
            label18.AutoSize = true;
            label18.Dock = System.Windows.Forms.DockStyle.Fill;
            label18.Location = new System.Drawing.Point(4, 283);
            label18.Name = "label18";
            label18.Size = new System.Drawing.Size(165, 49);
            label18.TabIndex = 11;
            label18.Text = "RX [°]";
            label18.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label20
            // 
            label20.AutoSize = true;
            label20.Dock = System.Windows.Forms.DockStyle.Fill;
            label20.Location = new System.Drawing.Point(449, 1);
            label20.Name = "label20";
            label20.Size = new System.Drawing.Size(143, 49);
            label20.TabIndex = 9;
            label20.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label21
            // 
            label21.AutoSize = true;
            label21.Dock = System.Windows.Forms.DockStyle.Fill;
            label21.Location = new System.Drawing.Point(300, 1);
            label21.Name = "label21";
            label21.Size = new System.Drawing.Size(142, 49);
            label21.TabIndex = 2;
            label21.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label22
            // 
            label22.AutoSize = true;
            label22.Dock = System.Windows.Forms.DockStyle.Fill;
            label22.Location = new System.Drawing.Point(176, 1);
            label22.Name = "label22";
            label22.Size = new System.Drawing.Size(117, 49);
            label22.TabIndex = 8;
            label22.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // nameColumn
            // 
            nameColumn.HeaderText = "";
            nameColumn.MinimumWidth = 6;
            nameColumn.Name = "nameColumn";
            nameColumn.ReadOnly = true;
            nameColumn.Width = 140;
            // 
            // minColumn
            // 
            minColumn.FillWeight = 25F;
            minColumn.HeaderText = "Min";
            minColumn.MinimumWidth = 6;
            minColumn.Name = "minColumn";
            minColumn.ReadOnly = true;
            minColumn.Width = 125;
            // 
            // maxColumn
            // 
            maxColumn.FillWeight = 25F;
            maxColumn.HeaderText = "Max";
            maxColumn.MinimumWidth = 6;
            maxColumn.Name = "maxColumn";
            maxColumn.ReadOnly = true;
            maxColumn.Width = 125;
            // 
            // avgColumn
            // 
            avgColumn.FillWeight = 25F;
            avgColumn.HeaderText = "Avg";
            avgColumn.MinimumWidth = 6;
            avgColumn.Name = "avgColumn";
            avgColumn.ReadOnly = true;
            avgColumn.Width = 125;
            // 
            // stdDevColumn
            // 
            stdDevColumn.FillWeight = 25F;
            stdDevColumn.HeaderText = "StdDev";
            stdDevColumn.MinimumWidth = 6;
            stdDevColumn.Name = "stdDevColumn";
            stdDevColumn.ReadOnly = true;
            stdDevColumn.Width = 125;
            // 
            // runColumn
            // 
            runColumn.FillWeight = 40F;
            runColumn.HeaderText = "Run";
            runColumn.MinimumWidth = 6;
            runColumn.Name = "runColumn";
            runColumn.ReadOnly = true;
            // 
            // xColumn
            // 
            xColumn.FillWeight = 70F;
            xColumn.HeaderText = "X [mm]";
            xColumn.MinimumWidth = 6;
            xColumn.Name = "xColumn";
            xColumn.ReadOnly = true;
            // 
            // yColumn
            // 
            yColumn.FillWeight = 70F;
            yColumn.HeaderText = "Y [mm]";
            yColumn.MinimumWidth = 6;
            yColumn.Name = "yColumn";
            yColumn.ReadOnly = true;
            // 
            // zColumn
            // 
            zColumn.FillWeight = 70F;
            zColumn.HeaderText = "Z [mm]";
            zColumn.MinimumWidth = 6;
            zColumn.Name = "zColumn";
            zColumn.ReadOnly = true;
            // 
            // rxColumn
            // 
            rxColumn.HeaderText = "RX [°]";
            rxColumn.MinimumWidth = 6;
            rxColumn.Name = "rxColumn";
            rxColumn.ReadOnly = true;
            rxColumn.Visible = false;
            // 
            // ryColumn
            // 
            ryColumn.HeaderText = "RY [°]";
            ryColumn.MinimumWidth = 6;
            ryColumn.Name = "ryColumn";
            ryColumn.ReadOnly = true;
            ryColumn.Visible = false;
            // 
            // rzColumn
            // 
            rzColumn.FillWeight = 60F;
            rzColumn.HeaderText = "RZ[°]";
            rzColumn.MinimumWidth = 6;
            rzColumn.Name = "rzColumn";
            rzColumn.ReadOnly = true;
            // 
            // displacementColumn
            // 
            displacementColumn.FillWeight = 120F;
            displacementColumn.HeaderText = "Displacement[mm]";
            displacementColumn.MinimumWidth = 6;
            displacementColumn.Name = "displacementColumn";
            displacementColumn.ReadOnly = true;
            // 
            // timeColumn2
            // 
            timeColumn2.HeaderText = "Time [ms]";
            timeColumn2.MinimumWidth = 6;
            timeColumn2.Name = "timeColumn2";
            timeColumn2.ReadOnly = true;
            // 
            // MetricDetailsWindow
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(1592, 606);
            Controls.Add(panel1);
            MainMenuStrip = menuStrip1;
            Name = "MetricDetailsWindow";
            StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            Text = "MetricDetailsWindow";
            Load += MetricDetailsWindow_Load;
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            splitContainer2.Panel1.ResumeLayout(false);
            splitContainer2.Panel1.PerformLayout();
            splitContainer2.Panel2.ResumeLayout(false);
            splitContainer2.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)splitContainer2).EndInit();
            splitContainer2.ResumeLayout(false);
            groupBox2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)analysisTable).EndInit();
            favoritesMenuStrip.ResumeLayout(false);
            groupBox3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)pastRunsTable).EndInit();
            groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)resultsGrid).EndInit();
            menuStrip1.ResumeLayout(false);
            menuStrip1.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
