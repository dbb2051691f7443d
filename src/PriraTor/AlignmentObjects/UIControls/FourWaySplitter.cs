using System.Windows.Forms;

namespace PriraTor.AlignmentObjects.UIControls
{
    /// <summary>
    /// Four panels in a 2x2 grid; the top-right one holds the visualization and can take the whole
    /// area.
    /// </summary>
    public class FourWaySplitter : TableLayoutPanel
    {
        public Panel TopLeftPanel { get; } = new Panel { Dock = DockStyle.Fill };
        public Panel TopRightPanel { get; } = new Panel { Dock = DockStyle.Fill };
        public Panel BottomLeftPanel { get; } = new Panel { Dock = DockStyle.Fill };
        public Panel BottomRightPanel { get; } = new Panel { Dock = DockStyle.Fill };

        public FourWaySplitter()
        {
            ColumnCount = 2;
            RowCount = 2;
            for (int i = 0; i < 2; i++)
            {
                ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
                RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
            }
            Controls.Add(TopLeftPanel, 0, 0);
            Controls.Add(TopRightPanel, 1, 0);
            Controls.Add(BottomLeftPanel, 0, 1);
            Controls.Add(BottomRightPanel, 1, 1);
        }

        public void MakePanelsEqualSize() => SetShares(50F, 50F);

        public void MakeVisualizationPanelExpand() => SetShares(0F, 100F);

        /// <summary>
        /// The left column and the bottom row take leftShare; the top-right panel's column and row
        /// take rightShare.
        /// </summary>
        private void SetShares(float leftShare, float rightShare)
        {
            SuspendLayout();
            ColumnStyles[0].Width = leftShare;
            ColumnStyles[1].Width = rightShare;
            RowStyles[0].Height = rightShare;
            RowStyles[1].Height = leftShare;
            TopLeftPanel.Visible = BottomLeftPanel.Visible = BottomRightPanel.Visible = leftShare > 0;
            ResumeLayout(true);
        }
    }
}
