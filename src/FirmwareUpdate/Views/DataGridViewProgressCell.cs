using FirmwareUpdate.ViewModels;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace FirmwareUpdate.Views

{
    /// <summary>
    /// This class implements the required functionalities
    /// taken to provide a re-usable progress bar control 
    /// </summary>
    public class DataGridViewProgressCell : DataGridViewImageCell
    {
        // Used to make custom cell consistent with a DataGridViewImageCell
        static Image emptyImage;
        /// <summary>
        /// A single 1x1 image shared by every progress cell.
        /// </summary>
        static DataGridViewProgressCell()
        {
            emptyImage = new System.Drawing.Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
        }


 

        public DataGridViewProgressCell() : base()
        {
            this.ValueType = typeof(ViewModelProgressCell);
        }

        // Method required to make the Progress Cell consistent with the default Image Cell. 
        // The default Image Cell assumes an Image as a value, although the value of the Progress Cell is a ViewModelProgressCell.
        protected override object GetFormattedValue(object value,
                    int rowIndex, ref DataGridViewCellStyle cellStyle,
                    TypeConverter valueTypeConverter,
                    TypeConverter formattedValueTypeConverter,
                    DataGridViewDataErrorContexts context)
        {
            // The image cell expects an Image, so the placeholder is always returned and the real
            // bar is drawn in Paint.
            return emptyImage;
        }

        /// <summary>
        /// Clamps item to the range [lowerLimit, upperLimit].
        /// </summary>
        float limitCheck(float lowerLimit, float item, float upperLimit)
        {
            if (item < lowerLimit)
                item = lowerLimit;
            else if (item > upperLimit)
                item = upperLimit;
            return item;
        }


        protected override void Paint(Graphics g, Rectangle clipBounds, Rectangle cellBounds, int rowIndex, DataGridViewElementStates cellState, object value, object formattedValue, string errorText, DataGridViewCellStyle cellStyle, DataGridViewAdvancedBorderStyle advancedBorderStyle, DataGridViewPaintParts paintParts)
        {
            try
            {
                // Pass the modified paintParts to the base class, excluding the content foreground
                base.Paint(g, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts & ~DataGridViewPaintParts.ContentForeground);




                ViewModelProgressCell progressCell = value as ViewModelProgressCell;
                
                if(progressCell != null)
                {

                    

                    // The label shows StartingPercentage, not EndingPercentage.
                    int progress = progressCell.StartingPercentage;


                    // Outside marquee mode the bar always starts at 0. In marquee mode, Start 30
                    // and End 60 give 0.3 to 0.6, a segment covering 30% of the width.
                    float startPercentage = progressCell.IsMarqueeMode? progressCell.StartingPercentage/100f : 0;
                    float endPercentage   = progressCell.EndingPercentage / 100f;


                    if (startPercentage > endPercentage)
                    {  // if StartingPercentage > EndPercentage, this means that we want to go from high to low percentage
                        // want to swap the two, since we assume that EndPercentage >= StartPercentage
                        float temp = startPercentage;
                        startPercentage = endPercentage;
                        endPercentage = temp;
                    }


                    endPercentage = limitCheck(0, endPercentage, 100F);
                    startPercentage = limitCheck(0, startPercentage, 100F);


                    // A non-empty FailedText turns the text red and replaces the percentage label
                    // when no bar is drawn.
                    bool isFailedText = !string.IsNullOrEmpty(progressCell.FailedText);
                    // our text brushes
                    SolidBrush brushWithForeColor = !isFailedText? new SolidBrush(cellStyle.ForeColor) : new SolidBrush(Color.Red);
                    SolidBrush brushWithSelectedForeColor = new SolidBrush(cellStyle.SelectionForeColor);

                    // which text brush we select based on if the cell being painted is selected
                    var textBrush = Selected == true ? brushWithSelectedForeColor : brushWithForeColor;

                    // Only draw the progress bar when percentage is greater than 0.

                    

                    if (endPercentage > 0)
                    {
                        int x = cellBounds.X;
                        int w = cellBounds.Width;
                        // With w = 200, start 0 and end 0.45, the bar is 90 px wide from the left
                        // edge.
                        float localProgress = (endPercentage - startPercentage) * w;


                        var bar = new SolidBrush(progressCell.Color);
                        // Adding 0.5 rounds the width. Height - 1 leaves the bottom grid line
                        // visible.
                        g.FillRectangle(bar, Convert.ToInt32(startPercentage * w + x), cellBounds.Y, Convert.ToInt32(0.5 + localProgress), cellBounds.Height - 1);
                        bar.Dispose();
                        if (progressCell.IsDrawText == true && progressCell.IsMarqueeMode == false)
                        {
                            // Centre minus 5 px roughly centres short labels such as "45%".
                            g.DrawString(progress.ToString() + "%", cellStyle.Font,
                            textBrush,
                            cellBounds.X + cellBounds.Width / 2 - 5, cellBounds.Y + 2);
                        }

                    }
                    else
                    {
                        // With no bar, the failure text or the percentage is drawn at a 6 px left
                        // inset.
                        if(isFailedText || (progressCell.IsDrawText == true && progressCell.IsMarqueeMode == false) )
                        {
                            var textToDraw = isFailedText ? progressCell.FailedText : progress.ToString() + "%";
                            // Only draw the text when there is no progress bar
                            g.DrawString(textToDraw, cellStyle.Font,
                            textBrush,
                            cellBounds.X + 6, cellBounds.Y + 2);
                        }
                    }
                    brushWithForeColor.Dispose();
                    brushWithSelectedForeColor.Dispose();
                }



            }
            catch (Exception)
            {
                ;
            }
        }
    }
}
