using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using Cognex.VisionPro;
using Cognex.VisionPro.Blob;
using Cognex.VisionPro.Caliper;
using Cognex.VisionPro.Implementation;
using Cognex.VisionPro.PMAlign;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.CognexDrivers.Toolsets;
using PriraTor.AlignmentObjects.Components;
using PriraTor.AlignmentObjects.Components.Detectors;
using PriraTor.AlignmentObjects.Components.Interfaces;
using PriraTor.AlignmentObjects.HelperClasses.CognexHelpers;
using PriraTor.AlignmentObjects.HelperClasses.CognexHelpers.Imaging;
using PriraTor.AlignmentObjects.HelperClasses.CognexHelpers.Ipc;
using PriraTor.AlignmentObjects.HelperClasses.CognexHelpers.Wrappers;
using PriraTor.AlignmentObjects.HelperClasses.CognexHelpers.Infrastructure;
using PriraTor.Properties;

namespace PriraTor.AlignmentObjects.UITypeEditors
{
    /// <summary>
    /// Opens the out-of-process Cognex tool editor for a CognexToolsetWrapper property, then writes
    /// the edited tool back into the toolset.
    /// </summary>
    internal class CognexToolTypeEditor : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        /// <summary>
        /// The property being edited must be a CognexToolsetWrapper, and context.Instance must be a
        /// VariantPropertiesWrapper whose wrapped object is both a DetectorComponent and an
        /// ICognexDetector. Otherwise InvalidCastException is thrown. On a missing license or an
        /// editor error, the value comes back unchanged and the tool is not updated.
        /// </summary>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Generate the correct error message for license issues
            if (false == CognexLicenseHelper.ShowMessageBoxIfNotLicensed())
            {
                return value;
            }

            // Get values as required to call the Cognex Editor Control.
            CogToolBase cogToolBase;
            ICognexDetector cognexDetector;
            // This must run before the editor opens, so the tool holds the current input image and
            // pass thresholds.
            PrepareAndGetTool(value, ((VariantPropertiesWrapper)context.Instance).WrappedObject, out cogToolBase, out cognexDetector);

            //Get the parent IViewController
            Form parentForm = GetParentForm(context);

            // Open the voodoo magic for the various types of complex user editors.
            CogToolBase updatedTool = null;
            string errorString = null;
            bool patternWasEdited = false;
            if (cogToolBase is CogPMAlignTool cogPmAlignTool)
            {

                // The pattern is captured before editing so its train image can later be compared
                // with the edited one.
                CogPMAlignPattern cogOriginalPattern = cogPmAlignTool.Pattern;
                CogPMAlignTool updatedPMAlignTool;
                CognexDesignIpcClient.TryEditPM(cogPmAlignTool, parentForm, out updatedPMAlignTool, out errorString);
                updatedTool = updatedPMAlignTool;

                // If the user cancels then don't update the tool or wait for the data to come back.
                if (string.IsNullOrEmpty(errorString))
                {
                    CogPMAlignPattern cogUpdatedPattern = updatedPMAlignTool.Pattern;
                    // TrainingWasUpdated is set only when the train image itself changed. Edits to
                    // other parameters leave it false.
                    patternWasEdited = !CognexImageHelper.ICogImagesEqual(cogOriginalPattern.TrainImage,
                                                                          cogUpdatedPattern.TrainImage);

                }
            }
            else if (cogToolBase is CogCaliperTool cogCaliperTool)
            {
                CogCaliperTool updatedCaliperTool;
                CognexDesignIpcClient.TryEditCaliper(cogCaliperTool, parentForm, out updatedCaliperTool,
                                                    out errorString);
                updatedTool = updatedCaliperTool;
            }
            else if (cogToolBase is CogBlobTool cogBlobTool)
            {
                CogBlobTool updatedBlobTool;
                CognexDesignIpcClient.TryEditBlob(cogBlobTool, parentForm, out updatedBlobTool, out errorString);
                updatedTool = updatedBlobTool;
            }
            else if (cogToolBase is CogFindLineTool cogFindLineTool)
            {
                CogFindLineTool updatedFindLineTool;
                CognexDesignIpcClient.TryEditFindLine(cogFindLineTool, parentForm, out updatedFindLineTool, out errorString);
                updatedTool = updatedFindLineTool;
            }
            else if (cogToolBase is CogFindCircleTool cogFindCircleTool)
            {
                CogFindCircleTool updatedFindCircleTool;
                CognexDesignIpcClient.TryEditFindCircle(cogFindCircleTool, parentForm, out updatedFindCircleTool, out errorString);
                updatedTool = updatedFindCircleTool;
            }
            else
            {
                // Only the five tool types handled above can be edited here. Any other tool type
                // throws.
                throw new ArgumentException("cogTool of type " + cogToolBase.GetType().Name + " is not supported.");
            }

            // Check for an error string that did not cancel but that was reported from the cognex tool editor
            if (!string.IsNullOrEmpty(errorString))
            {
                MessageBox.Show(errorString, Resources.Error, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return value;
            }

            // Update and Restore
            UpdateCogTool(value, updatedTool);
            RestoreFixture(value);            

            //If the associated detector is of type DetectorCognexPmAlign then update ConfirmTrainingWasUpdated flag
            if (cognexDetector is DetectorCognexPatMax detectorCognexPatMax)
            {
                // Every confirmed edit overwrites the flag, so an edit that did not change the
                // train image resets it to false.
                detectorCognexPatMax.TrainingWasUpdated = patternWasEdited; 
            }
            try
            {
                // Only ArgumentNullException and LibraryException are caught and shown. Any other
                // exception from AfterUiEdit propagates to the property grid.
                cognexDetector.AfterUiEdit();
            }
            catch (Exception e) when (e is ArgumentNullException || e is LibraryException)
            {
                // Futile (but futile intended) attempt to handle error just thrown on bad serialization.
                // Sometimes the "real" cognex serialization error is an inner exception; drill down to get it.
                Exception ex = e;
                if (e.InnerException != null)
                {
                    ex = e.InnerException;
                }

                MessageBox.Show(ex.Message, @"Serialization Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            // return value can be set as the tools should be bound by reference, but modal returns False at different points on cancel vs Ok 
            // engendering false saves and opens to gamble on behavior consistency with cognex.
            return value;
        }

        /// <summary>
        /// Returns null when there is no provider, no editor service, or when the service is not a
        /// Control.
        /// </summary>
        private Form GetParentForm(IServiceProvider provider)
        {
            if (provider != null)
            {
                var editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if (editorService != null)
                {
                    if (editorService is Control editorControl)
                    {
                        return editorControl.FindForm();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Both out values are set to null first, so they are always assigned even when a cast
        /// check throws.
        /// </summary>
        private static void PrepareAndGetTool(object value, object instance, out CogToolBase cogToolBase, out ICognexDetector cognexDetector)
        {
            // Initialize out obvious out variables.
            cogToolBase = null;
            cognexDetector = null;            
            if (!(value is CognexToolsetWrapper toolsetWrapper)) throw new InvalidCastException("Expected CognexToolsetWrapper");
            
            CognexFixturedToolset fixturedToolset = toolsetWrapper.CognexToolset;
            if (fixturedToolset == null) throw new InvalidCastException("Expected CognexFixturedToolset");

            // Create fixture image, HW fixture, and camera id; and ensure the Cognex tool's image is updated
            if (!(instance is DetectorComponent detectorComponent)) throw new InvalidCastException("Expected instance of type DetectorComponent");
            if (instance is ICognexDetector detector)
            {
                cognexDetector = detector;
            }
            else
            {
                throw new InvalidCastException("Expected instance of type ICognexDetector");
            }


            BitmapInfo bitmapInfo = detectorComponent.GetInputBitmapInfo(0);
            // With no input bitmap on input 0, PrepareForEditing is skipped and the tool is edited
            // with whatever image it already holds.
            if(null != bitmapInfo)
            {
                fixturedToolset.PrepareForEditing(bitmapInfo);
            }
            cogToolBase = fixturedToolset.CognexDriver.CogTool;

            // Ensure the up-to-date pass/fail thresholds are in the Cognex tool
            if (detectorComponent is ICognexPassThresholdSync syncHelper)
            {
                syncHelper.SyncPassThresholdToCognex();
            }
        }

        public static void UpdateCogTool(object value, CogToolBase updatedTool)
        {
            if (!(value is CognexToolsetWrapper toolsetWrapper)) throw new InvalidCastException("Expected CognexToolsetWrapper");

            CognexFixturedToolset     fixturedToolset = toolsetWrapper.CognexToolset;
            if (fixturedToolset == null) throw new InvalidCastException("Expected CognexFixturedToolset");
            
            fixturedToolset.UpdateCogTool(updatedTool);
        }

        public static void RestoreFixture(object value)
        {
            // Restore the fixture if one was used to train the Cognex tool
            CognexFixturedToolset cognexFixturedToolset = (value as CognexToolsetWrapper)?.CognexToolset;
            // Does nothing when value is not a CognexToolsetWrapper holding a toolset.
            cognexFixturedToolset?.RestoreFixtureFromEditing();
        }
    }
}
