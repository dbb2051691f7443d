/*
 * Paints a solid colour swatch for a property grid value that holds a detector result: green for
 * Pass, red for Fail and gray for anything else.
 */
using System.Drawing.Design;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace PriraTor.AlignmentObjects.UITypeEditors
{
    public class HighlightedValueEditor : UITypeEditor
    {
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override void PaintValue(PaintValueEventArgs e)
        {
            Color color;
            // Other DetectorResultEnum values, non-enum values and null all fall back to gray, so
            // a swatch is drawn for every value.
            if (e.Value is DetectorResultEnum detectorResultEnum)
            {
                switch (detectorResultEnum)
                {
                    case DetectorResultEnum.Pass:
                        color = Color.Green;
                        break;
                    case DetectorResultEnum.Fail:
                        color = Color.Red;
                        break;
                    default:
                        color = Color.Gray;
                        break;
                }
            }
            else
            {
                color = Color.Gray;
            }

            // The brush is disposed once the cell bounds are filled.
            using (SolidBrush brush = new SolidBrush(color))
            {
                e.Graphics.FillRectangle(brush, e.Bounds);
            }
        }
    }
}
