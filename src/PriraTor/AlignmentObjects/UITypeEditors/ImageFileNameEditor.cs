/*
 * Lets a property grid string be set through a modal open-file dialog that lists common image file
 * extensions, and returns the chosen path.
 */
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System;
using PriraTor.Properties;

namespace PriraTor.AlignmentObjects.UITypeEditors
{
    class ImageFileNameEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // If there is no provider or no editor service, no dialog opens and the current value
            // is returned unchanged.
            if (provider != null)
            {
                var service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if (service != null)
                {                  
                    using (OpenFileDialog dlg = new OpenFileDialog())
                    {
                        // The filter has the form "label|patterns", with all five extensions
                        // separated by semicolons in one entry.
                        dlg.Filter = Resources.ImageFiles + "|*.jpg;*.jpeg;*.png;*.bmp;*.gif";                       
                        dlg.Title = Resources.SelectAnImageFile;
                        // On Cancel, control falls through to return the old value, so the
                        // property keeps its previous path.
                        if (dlg.ShowDialog() == DialogResult.OK)
                        {
                            return dlg.FileName;
                        }
                    }
                }
            }
            return value;
        }

    }
}
