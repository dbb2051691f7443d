/*
 * Edits one alignment component: three property grids show its setup, its variant settings and its
 * last results, and a tab control shows image views of its inputs, its training pattern and its
 * result. The constructor builds the tabs and loads any images already produced. Load binds the
 * grids, subscribes to the component's events and starts a first run. Grid edits and region drags
 * start further runs through RunComponentOnChange, and each completion is marshalled to the UI
 * thread to reload the images and the results grid. Changing the tool or operator category
 * replaces the component in its parent and rebinds everything, and unbindAoi holds the undo for
 * the region's two-way binding.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.Components;
using PriraTor.AlignmentObjects.Components.Detectors;
using PriraTor.AlignmentObjects.Components.Interfaces;
using PriraTor.AlignmentObjects.Components.Operators;
using PriraTor.AlignmentObjects.Components.Sensors;
using PriraTor.AlignmentObjects.HelperClasses;
using PriraTor.AlignmentObjects.HelperClasses.CognexHelpers.Infrastructure;
using PriraTor.AlignmentObjects.UIControls;
using PriraTor.AlignmentObjects.UIControls.Visualizations;
using PriraTor.EVRARIACommon.Events;
using PriraTor.EVRARIACommon.Factories;
using PriraTor.Properties;
using System.Threading.Tasks;
using Factory = PriraTor.EVRARIACommon.Factories.Factory;

namespace PriraTor.AlignmentObjects.UIControls
{
    public class AlignmentComponentEditorForm
        : Form
    {
        /// <summary>
        /// The setter only stores the component and updates the caption. It binds no grids and
        /// subscribes to no events; BindAlignmentComponent does that, reading the field directly.
        /// </summary>
        public AlignmentComponent AlignmentComponent {
            get => alignmentComponent;
            set {
                alignmentComponent = value;
                Text = alignmentComponent.Name;
            }
        }

        #region Private Members
        private const string OverrideFileNamesFieldName = "OverrideFileNames";

        [NonSerialized]
        private AlignmentObjectEditor _parentEditor;
        /// <summary>
        /// Hidden from property grids; buttonOK_Click sets it to null before closing the form.
        /// </summary>
        [Browsable(false)]
        internal AlignmentObjectEditor ParentEditor {
            get => _parentEditor;
            set => _parentEditor = value;
        }

        /// <summary>
        /// The instance that every handler, grid and view works on. ReplaceAlignmentComponent swaps
        /// it, so event subscriptions must be detached from the old instance before the swap and
        /// attached to the new one after it.
        /// </summary>
        private AlignmentComponent alignmentComponent;
        /// <summary>
        /// Set when ComponentStarted arrives before the window handle exists. Whichever of
        /// OnHandleCreatedForVisualization or Load sees it first clears it, so the deferred
        /// initialization runs once.
        /// </summary>
        private bool pendingVisualizationInitialization;
        /// <summary>
        /// Keeps OnHandleCreatedForVisualization from being attached to HandleCreated more than
        /// once when several starts arrive before the handle exists.
        /// </summary>
        private bool handleCreatedSubscribed;
        /// <summary>
        /// Exists only for IPatternMatcher components, created by AddTrainingTab. LoadTrainingImage
        /// uses it, so the tabs must be built first.
        /// </summary>
        private TabPage trainingTab;
        private ImageVisualizationsControl trainingImageVisualizationControl;
        /// <summary>
        /// True from just before a change-triggered run is awaited until it finishes. The
        /// image-view PropertyChanged handler reads it to avoid starting an overlapping run.
        /// </summary>
        private bool executing;
        /// <summary>
        /// Set by the secondary grid when an input row changed. It makes the next
        /// RunComponentOnChange reset and run upstream components too, not only this one.
        /// </summary>
        private bool inputChanged;
        /// <summary>
        /// Tool and operator category as they were when the grids were bound. The setup grid
        /// handler compares new values against these, not against the grid's reported old value.
        /// </summary>
        private AlignmentComponentTools shownTool;
        private OperatorCategories shownOperatorCategory;
        /// <summary>
        /// Detaches the handlers of the last region binding; null until BindToAoiComponent first
        /// binds a view.
        /// </summary>
        private Action unbindAoi;
        #endregion
        /// <summary>
        /// Tabs are built before any image is loaded because LoadInputImages indexes the tab pages
        /// and LoadTrainingImage uses trainingTab. A non-sensor component with no inputs shows
        /// nothing here. Grids and component events are wired later, in Load.
        /// </summary>
        public AlignmentComponentEditorForm(AlignmentComponent component, AlignmentObject alignmentObject, AlignmentObjectEditor parentEditor)
        {
            InitializeComponent();

            AlignmentComponent = component;
            ParentEditor = parentEditor;
            // The handle does not exist yet, so this call only builds the tab set; the
            // bitmap-clearing step is skipped.
            InitializeVisualization();
            // A sensor with no inputs loads only its result view. The branch also keeps the
            // InputIsNull message in LoadResultImage from showing while the form is being built.
            if (alignmentComponent.InputComponents.Count > 0) {
                LoadInputImages();
                LoadTrainingImage();
                LoadResultImage(true);
            } else {
                if (alignmentComponent is SensorComponent) {
                    LoadResultImage(true);
                }
            }
        }
        /// <summary>
        /// The Result tab's view. It stays on resultsTabPage for the life of the form, and the
        /// graphics events and the Escape key act only on it.
        /// </summary>
        private ImageVisualizationsControl imageVisualizationsControl =
            new ImageVisualizationsControl();
        /// <summary>
        /// Reassigned for every input loaded, so after LoadInputImages it refers to the view of the
        /// last input drawn.
        /// </summary>
        private ImageVisualizationsControl inputImageVisualizationsControl =
            new ImageVisualizationsControl();
        /// <summary>
        /// Raised when a run starts, possibly on a worker thread. Without a handle, Invoke cannot
        /// be used, so initialization is deferred to HandleCreated. With a handle, Invoke blocks
        /// the caller until the views are cleared, so old images are gone before the run produces
        /// new ones.
        /// </summary>
        private void AlignmentComponent_ComponentStarted(AlignmentComponent component)
        {
            if (IsHandleCreated == false) {
                if (handleCreatedSubscribed == false) {
                    HandleCreated += OnHandleCreatedForVisualization;
                    handleCreatedSubscribed = true;
                    pendingVisualizationInitialization = true;
                }
            } else {
                if (InvokeRequired) {
                    Invoke((MethodInvoker)(() => {
                        InitializeVisualization();
                    }));
                } else {
                    InitializeVisualization();
                }
            }
        }

        /// <summary>
        /// HandleCreated is raised before Load, so this normally consumes the pending flag. It
        /// removes itself and resets the guard, so a later start on a new handle can defer again.
        /// </summary>
        private void OnHandleCreatedForVisualization(object sender, EventArgs e)
        {
            if (pendingVisualizationInitialization) {
                pendingVisualizationInitialization = false;
                InitializeVisualization();
                HandleCreated -= OnHandleCreatedForVisualization;
                handleCreatedSubscribed = false;
            }
        }
        private void AlignmentComponent_ComponentCompleted(AlignmentComponent component)
        {
            // Completion comes on the component's worker thread; the views are made on the UI
            // thread, as for ComponentStarted.
            if (InvokeRequired) {
                // BeginInvoke queues the reload and returns, so the worker does not wait for the
                // views, unlike the blocking Invoke used on start.
                BeginInvoke((MethodInvoker)OnComponentCompleted);
            } else {
                OnComponentCompleted();
            }
        }

        /// <summary>
        /// Graphics drawn during a run go only to the Result tab's view, never to the input or
        /// training views.
        /// </summary>
        private void AlignmentComponent_ComponentAddGraphics(GraphicsPath path, int width, Color color)
        {
            if (imageVisualizationsControl != null) {
                GraphicsCollectionItem item = GraphicsCollectionItem.Create(path, width, color);
                imageVisualizationsControl.AddGraphics(item);
            }
        }
        private void AlignmentComponent_ComponentClearGraphics()
        {
            if (imageVisualizationsControl != null)
                imageVisualizationsControl.ClearGraphics();
        }
        /// <summary>
        /// Called from Load and, after the old handlers are removed, from
        /// ReplaceAlignmentComponent. Calling it twice for one component without detaching first
        /// would run every handler twice per event.
        /// </summary>
        private void BindAlignmentComponent()
        {
            // Setup and secondary rows go through wrappers; setup edits reach the component
            // through the wrapper's WrappedObject.
            propertyGridSetup.SelectedObject =
                new BasePropertiesWrapper(alignmentComponent);
            propertyGridSecondary.SelectedObject =
                new VariantPropertiesWrapper(alignmentComponent);
            propertyGridResults.SelectedObject =
                alignmentComponent.ComponentResults; //Don't wrap this one.
            propertyGridSetup.ExpandAllGridItems();
            propertyGridSecondary.ExpandAllGridItems();
            propertyGridResults.ExpandAllGridItems();
            // Mono's grid reports a changed value as its old value too; the setup handler compares
            // with the values shown since the grid was bound.
            shownTool = alignmentComponent.Tool;
            // Components that are not operators record the enum's zero value here.
            shownOperatorCategory = (alignmentComponent as OperatorComponent)?.OperatorCategory ?? default;
            Text = alignmentComponent.Name;
            // Subscribed here rather than in the constructor, so events raised before Load reach
            // no handler of this form.
            alignmentComponent.ComponentCompleted +=
                AlignmentComponent_ComponentCompleted;
            alignmentComponent.ComponentStarted +=
                AlignmentComponent_ComponentStarted;
            alignmentComponent.ComponentAddGraphics +=
                AlignmentComponent_ComponentAddGraphics;
            alignmentComponent.ComponentClearGraphics +=
                AlignmentComponent_ComponentClearGraphics;

            // Subscribe to TrainingImageUpdated event
            if (alignmentComponent is IPatternMatcher patternMatcher) {
                patternMatcher.TrainingImageUpdated +=
                    PatternMatcher_TrainingImageUpdated;
            }
        }

        private void PatternMatcher_TrainingImageUpdated()
        {
            LoadTrainingImage();
        }

        /// <summary>
        /// First clears every image on the existing tabs, then recreates any null view, then builds
        /// tabs only if none exist. Repeated calls, such as one per run start, just clear images.
        /// ReplaceAlignmentComponent empties the tabs first so that the new tool's tab set gets
        /// built.
        /// </summary>
        private void InitializeVisualization()
        {
            // Check if tabControlVisualization has been created before accessing it
            if (tabControlVisualization.IsHandleCreated) {
                // Invoke from the UI thread runs the delegate inline; from another thread it waits
                // for the UI thread.
                tabControlVisualization.Invoke((Action)(() => {
                    // Clear all bitmaps from all tab pages
                    foreach (TabPage tabPage in tabControlVisualization.TabPages) {
                        ClearAllBitmaps(tabPage);
                    }
                }));
            }

            // Ensure imageVisualizationsControl is recreated if it was disposed
            if (imageVisualizationsControl == null) {
                imageVisualizationsControl =
                    new ImageVisualizationsControl();
            }

            if (inputImageVisualizationsControl == null) {
                inputImageVisualizationsControl =
                    new ImageVisualizationsControl();
            }

            // Tab order is inputs, then training, then Result, so Result is always the last page.
            // Load and the execute button select it by index Count - 1. An OperatorAdd gets two
            // input tabs, the Result tab and no training tab unless it is also a pattern matcher.
            if (tabControlVisualization.TabPages.Count == 0) {
                if (AlignmentComponent is OperatorComponent) {
                    // Add and Subtract take two inputs, named as Resources.Input followed by 1 and
                    // 2. Every other operator gets a single tab named Resources.Input.
                    var numberOfInputs = (AlignmentComponent is OperatorAdd ||
                                          AlignmentComponent is OperatorSubtract)
                        ? 2
                        : 1;
                    for (int i = 0; i < numberOfInputs; i++) {
                        var newInputTab = new TabPage {
                            Text = (numberOfInputs == 2)
                                ? Resources.Input + (i + 1).ToString()
                                : Resources.Input
                        };
                        tabControlVisualization.TabPages.Add(newInputTab);
                    }
                }

                // resultsTabPage comes from InitializeComponent but is only attached to the tab
                // control here, after the other tabs.
                AddTrainingTab();
                tabControlVisualization.TabPages.Add(resultsTabPage);
            }
            panelVisualization.Invalidate();
        }

        /// <summary>
        /// Each call creates a new page, while trainingImageVisualizationControl is kept.
        /// LoadTrainingImage moves that view onto whichever page is current.
        /// </summary>
        private void AddTrainingTab()
        {
            if (alignmentComponent is IPatternMatcher) {
                trainingTab = new TabPage("Training Pattern");
                tabControlVisualization.TabPages.Add(trainingTab);
            }
        }

        /// <summary>
        /// Removing pages does not dispose them. resultsTabPage keeps its view as a child and gets
        /// it back when InitializeVisualization re-adds the page.
        /// </summary>
        private void ClearTabs()
        {
            tabControlVisualization.TabPages.Clear();
            imageVisualizationsControl?.ClearImage();
            trainingImageVisualizationControl?.ClearImage();
        }

        /// <summary>
        /// Only direct children of the page are searched; views nested deeper keep their images.
        /// </summary>
        private void ClearAllBitmaps(TabPage tabPage)
        {
            foreach (Control control in tabPage.Controls) {
                if (control is ImageVisualizationsControl imageControl) {
                    imageControl.ClearImage();
                }
            }
        }

        /// <summary>
        /// ExecuteComponentOnly is cleared before LoadResultImage checks it. So a non-sensor with
        /// no inputs gets the InputIsNull message after every completed run.
        /// </summary>
        private void OnComponentCompleted()
        {
            alignmentComponent.ExecuteComponentOnly = false;
            // Image-type and uncategorised components reload all three kinds of view. LDDHeight
            // and ZSensor components reload no images; only the results grid below is updated.
            switch (alignmentComponent.SensorCategory) {
                case SensorCategories.None:
                case SensorCategories.Image:
                    LoadInputImages();
                    LoadTrainingImage();
                    LoadResultImage();
                    break;
                case SensorCategories.LDDHeight:
                    break;
                case SensorCategories.ZSensor:
                    break;
            }
            //Don't wrap here.
            propertyGridResults.SelectedObject =
                alignmentComponent.ComponentResults;

            propertyGridResults.ExpandAllGridItems();
        }

        /// <summary>
        /// For operators, input i is drawn into tab i. This requires that there are no more inputs
        /// than input tabs. Each load creates a new control for each tab and replaces (and disposes)
        /// the control the tab held before. Inputs with no valid 2D processing bitmap leave their tab as it was.
        /// </summary>
        private void LoadInputImages()
        {
            // Input i of an operator goes to tab i. An OperatorSubtract with two inputs draws them
            // into the two input tabs made by InitializeVisualization.
            if (AlignmentComponent is OperatorComponent) {
                //Load inputs for the component operator.
                for (int i = 0; i < AlignmentComponent.InputComponents.Count; i++) {
                    AlignmentComponent inputComponent =
                        AlignmentComponent.InputComponents[i];
                    // Indexing past the last page throws, which is why the input count must not
                    // exceed the number of input tabs.
                    TabPage tabPage = tabControlVisualization.TabPages[i];
                    if (inputComponent.ComponentResults is
                            AlignmentComponentResults.ProcessingComponentResults2D
                            processingComponentResult) {
                        AlignmentComponentResults.BitmapInfo bmp =
                            processingComponentResult.BitmapInfo;
                        if (bmp != null && bmp.IsValid) {
                            inputImageVisualizationsControl =
                                new ImageVisualizationsControl {
                                    Dock = DockStyle.Fill
                                };
                            inputImageVisualizationsControl.ExpandVisualization +=
                                ImageVisualizationsControl_ExpandVisualization;
                            inputImageVisualizationsControl.PropertyChanged +=
                                ImageVisualizationsControl_PropertyChanged;

                            var loadAoi = false;
                            var isDetector = false;
                            var rotationAllowed = false;
                            HelperClasses.SpatialRegion.SpatialRegion2d region = null;

                            // A component with a region draws it over the input image. Detectors
                            // and rotation are passed on so the view can decide how to draw and
                            // edit it.
                            if (AlignmentComponent is IAoiComponent aoiComponent) {
                                loadAoi = true;
                                isDetector =
                                    AlignmentComponent is DetectorComponent;
                                rotationAllowed =
                                    aoiComponent.Aoi.RotationAllowed;
                                region = aoiComponent.Aoi;
                            }

                            // The second input of a correlation detector is shown without the
                            // region overlay.
                            if (AlignmentComponent is DetectorCorrelation &&
                                i == 1) {
                                loadAoi = false;
                            }

                            // The view receives the transformed grayscale copy together with
                            // bmp.Transform, which it also keeps for later mapping.
                            System.Drawing.Bitmap workBmp =
                                bmp.GetTransformedGrayscaleBitmap();
                            inputImageVisualizationsControl.LoadImage(
                                workBmp,
                                bmp.Transform, loadAoi, isDetector,
                                rotationAllowed, region);
                            //Capture the input image transform for later usage.
                            inputImageVisualizationsControl.Transform =
                                bmp.Transform;
                            (tabPage.Tag as Control)?.Dispose();
                            // Controls.Clear removes children without disposing them, so the view
                            // stored in Tag is disposed explicitly first.
                            tabPage.Controls.Clear();
                            tabPage.Controls.Add(
                                inputImageVisualizationsControl);
                            tabPage.Tag =
                                inputImageVisualizationsControl; // Store the control in the tag property for later retrieval
                        }
                    }
                }
            }

            // The region of interest is bound only through the control on the region's tab (tab 0,
            // a detector's Result tab), even when more inputs exist.
            if (AlignmentComponent is IAoiComponent iaoiComponent) {
                BindToAoiComponent(iaoiComponent);
            }
        }

        /// <summary>
        /// Any image control can raise this handler. The run is triggered only in execute-only
        /// mode, or when the control on the region's tab reports a region-of-interest update. The executing
        /// flag stops property changes made during a run from starting a second, overlapping run.
        /// </summary>
        private void ImageVisualizationsControl_PropertyChanged(
            object sender,
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Refreshes the secondary grid so region values written by dragging in a view appear
            // at once.
            propertyGridSecondary.Refresh();

            // For a component that is neither an operator nor a detector, tab 0 is the Training
            // Pattern tab for a pattern matcher and the Result tab otherwise. Only the view on
            // that tab is checked for UpdateAOI.
            var visualControl =
                AoiTabPage().Controls
                    .OfType<ImageVisualizationsControl>()
                    .FirstOrDefault();

            // event has been triggered, call executeComponent
            if (alignmentComponent.ExecuteComponentOnly ||
                (visualControl != null && visualControl.UpdateAOI)) {
                // executing is set synchronously inside RunComponentOnChange before its first
                // await. A property change raised during the run therefore sees true here and is
                // dropped.
                if (executing == false) {
                    RunComponentOnChange();
                }
            }
        }

        /// <summary>
        /// The tab whose image carries the region: a detector's Result tab, else tab 0.
        /// </summary>
        private TabPage AoiTabPage() =>
            AlignmentComponent is DetectorComponent ? resultsTabPage : tabControlVisualization.TabPages[0];

        /// <summary>
        /// Two-way binding between the control on the region's tab and the component's region. Dragging in the
        /// view writes pixel values back through the control's transforms. Changing the region from
        /// the grid moves and resizes the view. The two false arguments to SetAOICenter are passed
        /// so the view does not echo the change back. Each run binds again, so the last binding is
        /// undone first; closing the window or replacing the component undoes it too.
        /// </summary>
        private void BindToAoiComponent(IAoiComponent aoiComponent)
        {
            // Runs before anything else, so even when no new view is found, the old view and
            // region are no longer linked.
            unbindAoi?.Invoke();
            // With no inputs nothing is rebound, and unbindAoi keeps the already-used undo action.
            if (AlignmentComponent.InputComponents.Count > 0) {
                var tabPage = AoiTabPage();
                var visualControl = tabPage.Controls
                    .OfType<ImageVisualizationsControl>().FirstOrDefault();
                if (visualControl != null) {
                    // The region object is captured now, so the unbind detaches from this object
                    // even if aoiComponent.Aoi later refers to another.
                    var region = aoiComponent.Aoi;
                    // The rotation handlers start as null because they are assigned only when
                    // rotation is allowed. The unbind lambda reads every local, so each must be
                    // definitely assigned, and subtracting a null handler leaves a delegate list
                    // unchanged.
                    EventHandler viewCenter, viewSize, viewRotation = null, regionCenter, regionWidth, regionHeight, regionRotation = null;
                    // The view reports its centre in pixels. SetXY receives the offsets and the
                    // pixel-to-work transform so the conversion happens in the point type.
                    visualControl.CenterChanged += viewCenter = (_, __) => {
                        aoiComponent.Aoi.CenterLocation.Point.SetXY(
                            visualControl.AOICenter.X,
                            visualControl.AOICenter.Y,
                            visualControl.OffsetX,
                            visualControl.OffsetY,
                            visualControl.Pix2WorkXform);
                    };
                    // The view's width and height are passed with its Work2PixXform; any
                    // conversion is done inside SetSize.
                    visualControl.SizeChanged += viewSize = (_, __) => {
                        aoiComponent.Aoi.Size.SetSize(
                            visualControl.AOIWidth,
                            visualControl.AOIHeight,
                            visualControl.Work2PixXform);
                    };

                    if (aoiComponent.Aoi.RotationAllowed) {
                        visualControl.RotationChanged += viewRotation = (_, __) => {
                            aoiComponent.Aoi.AngleRz =
                                visualControl.AOIRotation;
                        };
                    }

                    // The false arguments keep the view from raising CenterChanged, which would
                    // otherwise write the same centre back into the region.
                    aoiComponent.Aoi.CenterLocation.Point.PointLocationChanged +=
                        regionCenter = (_, __) => {
                            visualControl.SetAOICenter(
                                new PointF(
                                    (float)aoiComponent.Aoi.CenterLocation.Point
                                        .X,
                                    (float)aoiComponent.Aoi.CenterLocation.Point
                                        .Y), false, false);
                        };
                    // Width and height changes both pass the full size, so either one resizes the
                    // view to the region's current width and height.
                    aoiComponent.Aoi.Size.WidthChanged += regionWidth = (_, __) => {
                        visualControl.SetSize(
                            (float)aoiComponent.Aoi.Size.Width,
                            (float)aoiComponent.Aoi.Size.Height);
                    };
                    aoiComponent.Aoi.Size.HeightChanged += regionHeight = (_, __) => {
                        visualControl.SetSize(
                            (float)aoiComponent.Aoi.Size.Width,
                            (float)aoiComponent.Aoi.Size.Height);
                    };

                    if (aoiComponent.Aoi.RotationAllowed) {
                        aoiComponent.Aoi.RotationChanged += regionRotation = (_, __) => {
                            visualControl
                                .AOIRotation =
                                (float)aoiComponent.Aoi
                                    .AngleRz;
                        };
                    }

                    // The closure captures this view and region, so after LoadInputImages replaces
                    // and disposes the view, the next unbind still detaches from the old pair.
                    unbindAoi = () => {
                        visualControl.CenterChanged -= viewCenter;
                        visualControl.SizeChanged -= viewSize;
                        visualControl.RotationChanged -= viewRotation;
                        region.CenterLocation.Point.PointLocationChanged -= regionCenter;
                        region.Size.WidthChanged -= regionWidth;
                        region.Size.HeightChanged -= regionHeight;
                        region.RotationChanged -= regionRotation;
                    };
                }
            }
        }

        /// <summary>
        /// Shows what the last run produced. The control is added to the result page, with its two
        /// event handlers, only when the page is empty.
        /// </summary>
        private void LoadResultImage(
            bool fromInitialization = false)
        {
            // Recreate the control if it was disposed
            if (imageVisualizationsControl == null) {
                // When the component has no results, the existing view's image is cleared.
                // Otherwise the old image stays until a branch below replaces it.
                imageVisualizationsControl =
                    new ImageVisualizationsControl();
            } else {
                if (alignmentComponent.ComponentResults == null) {
                    imageVisualizationsControl.ClearImage();
                }
            }

            imageVisualizationsControl.Dock =
                DockStyle.Fill;

            // Handlers are attached only when the view is first placed on the page. The view stays
            // there across ClearTabs, so later calls do not attach them again.
            if (resultsTabPage.Controls.Count == 0) {
                resultsTabPage.Controls.Add(imageVisualizationsControl);
                imageVisualizationsControl.ExpandVisualization +=
                    ImageVisualizationsControl_ExpandVisualization;
                imageVisualizationsControl.PropertyChanged +=
                    ImageVisualizationsControl_PropertyChanged;
            }

            // Reached by a non-sensor component with no inputs outside execute-only mode. The user
            // is warned and the view keeps whatever it showed.
            if (alignmentComponent is not SensorComponent &&
                alignmentComponent.InputComponents.Count == 0 &&
                alignmentComponent.ExecuteComponentOnly == false) {
                MessageBox.Show(Resources.InputIsNull);
                return;
            }

            // Three result shapes are handled: plain processing output, detector results drawn
            // onto a bitmap, and detector results from IDetectorCognexComponentResults. Any other
            // shape, or one without a usable bitmap, leaves the view unchanged.
            if (alignmentComponent.ComponentResults is
                ProcessingComponentResults2D processingComponentResult) {
                //If an image has processed during execution, display to user.
                AlignmentComponentResults.BitmapInfo bmp =
                    processingComponentResult.BitmapInfo;
                if (bmp != null && bmp.IsValid) {
                    System.Drawing.Bitmap workBmp =
                        bmp.GetTransformedGrayscaleBitmap();
                    imageVisualizationsControl.LoadImage(workBmp,
                        bmp.Transform);
                    imageVisualizationsControl.Invalidate();
                    return;
                }
            } else if (alignmentComponent.ComponentResults is
                           DetectorComponentResults2D detectorComponentResults) {
                // Drawing results, their bitmap object and its validity are all required before
                // anything is drawn.
                if (detectorComponentResults.DrawingResults != null &&
                    detectorComponentResults.DrawingResults.BitmapObject !=
                    null &&
                    detectorComponentResults.DrawingResults.BitmapObject
                        .IsValid) {
                    // workBmp starts null and is filled by ImageHelper.DrawDetectorResults through
                    // ref. The view then gets it with the region settings and the pass flag.
                    System.Drawing.Bitmap workBmp = null;

                    var loadAoi = false;
                    var isDetector = false;
                    var rotationAllowed = false;
                    HelperClasses.SpatialRegion.SpatialRegion2d region = null;

                    if (AlignmentComponent is IAoiComponent aoiComponent) {
                        loadAoi = true;
                        isDetector = AlignmentComponent is DetectorComponent;
                        rotationAllowed = aoiComponent.Aoi.RotationAllowed;
                        region = aoiComponent.Aoi;
                    }

                    ImageHelper.DrawDetectorResults(detectorComponentResults
                        .DrawingResults, ref workBmp);
                    imageVisualizationsControl
                        .LoadImage(workBmp,
                            detectorComponentResults.DrawingResults.BitmapObject
                                .Transform, loadAoi, isDetector,
                            rotationAllowed, region,
                            detectorComponentResults.DrawingResults.Pass);
                    //Capture the input image transform for later usage.
                    imageVisualizationsControl.Transform =
                        detectorComponentResults.DrawingResults.BitmapObject
                            .Transform;
                    return;
                }
            } else if (alignmentComponent.ComponentResults is
                           IDetectorCognexComponentResults
                           detectorCognexComponentResults) {
                // A passing detector shows its own results bitmap with the pixel-to-millimetre
                // transform; a null bitmap leaves the view as it was.
                if (detectorCognexComponentResults.DetectorResults ==
                    DetectorResultEnum.Pass) {
                    //Associated input image is not displayed if the component did not fail.
                    //Users will see this result in the result tabpage.
                    var resImage =
                        detectorCognexComponentResults.GetResultsBitmap(this);
                    if (resImage != null) {
                        imageVisualizationsControl.LoadImage(resImage,
                            detectorCognexComponentResults.PxToMmXform);
                    }
                } else {
                    //Load the result image if the component failed to pass.
                    foreach (var parentResult in
                             detectorCognexComponentResults.ParentResults) {
                        // A failing detector shows the first parent result that is not itself
                        // failing and has a valid 2D bitmap, untransformed and in grayscale. With
                        // parents [failed A, good B], B is shown; if none qualifies, the view is
                        // unchanged.
                        if (parentResult.IsInFailureCondition == false) {
                            if (parentResult is ProcessingComponentResults2D
                                    parentProcessingComponentResult) {
                                AlignmentComponentResults.BitmapInfo bmp =
                                    parentProcessingComponentResult
                                        .BitmapInfo;
                                if (bmp != null && bmp.IsValid) {
                                    System.Drawing.Bitmap resImage =
                                        bmp.GetGrayscaleBitmap();
                                    imageVisualizationsControl.LoadImage(
                                        resImage,
                                        bmp.Transform);
                                    imageVisualizationsControl.Transform =
                                        bmp.Transform;
                                    return;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The training view is created once and kept. If it is not on the current training page,
        /// as happens after a tool change makes a new page, it is added and its handlers are
        /// attached. A null training image clears the view.
        /// </summary>
        private void LoadTrainingImage()
        {
            if (alignmentComponent is IPatternMatcher matcher) {
                if (trainingImageVisualizationControl == null) {
                    trainingImageVisualizationControl =
                        new ImageVisualizationsControl {
                            Dock = DockStyle.Fill
                        };
                }

                // Contains checks only the current page; the view leaves its previous page when
                // added to this one.
                if (trainingTab.Controls.Contains(
                        trainingImageVisualizationControl) == false) {
                    trainingTab.Controls.Add(trainingImageVisualizationControl);
                    trainingImageVisualizationControl.ExpandVisualization +=
                        ImageVisualizationsControl_ExpandVisualization;
                    trainingImageVisualizationControl.PropertyChanged +=
                        ImageVisualizationsControl_PropertyChanged;
                }

                var clearImage = true;

                // GetTrainingImage may return null, for instance before any pattern is trained;
                // the view is then cleared below.
                var trainingImage = matcher.GetTrainingImage();
                if (trainingImage != null) {
                    trainingImageVisualizationControl.LoadImage(
                        trainingImage.Bitmap,
                        trainingImage.Transform);
                    clearImage = false;
                }

                if (clearImage) {
                    trainingImageVisualizationControl.ClearImage();
                }
            }
        }

        /// <summary>
        /// Runs only while the form is visible: detaches every component handler and the region
        /// binding, then clears and disposes the Result view. A form closed while hidden keeps its
        /// subscriptions to the component.
        /// </summary>
        private void AlignmentComponentEditorForm_FormClosing(
            object sender,
            FormClosingEventArgs e)
        {
            if (Visible) {
                alignmentComponent.ComponentCompleted -=
                    AlignmentComponent_ComponentCompleted;
                alignmentComponent.ComponentStarted -=
                    AlignmentComponent_ComponentStarted;
                alignmentComponent.ComponentAddGraphics -=
                    AlignmentComponent_ComponentAddGraphics;
                alignmentComponent.ComponentClearGraphics -=
                    AlignmentComponent_ComponentClearGraphics;
                if (alignmentComponent is IPatternMatcher patternMatcher) {
                    patternMatcher.TrainingImageUpdated -=
                        PatternMatcher_TrainingImageUpdated;
                }
                // Without this, the region would keep calling into a view of a closed form.
                unbindAoi?.Invoke();

                imageVisualizationsControl?.ClearImage();
                imageVisualizationsControl?.Dispose();
            }
        }

        /// <summary>
        /// Raised by any image view. Collapsing sets the four panels back to equal size, and
        /// expanding gives the visualization panel the space.
        /// </summary>
        private void
            ImageVisualizationsControl_ExpandVisualization(bool expand)
        {
            if (expand == false) {
                fourWaySplitter1.MakePanelsEqualSize();
                return;
            }

            fourWaySplitter1.MakeVisualizationPanelExpand();
        }

        /// <summary>
        /// Grids and events are bound first, so the results of the first run reach the handlers.
        /// Add and Subtract run only with both inputs present. Other components run when they are
        /// sensors or have inputs, except a camera that is not initialized. Finally, the Result tab
        /// is selected.
        /// </summary>
        private void AlignmentComponentEditorForm_Load(
            object sender,
            EventArgs e)
        {
            BindAlignmentComponent();

            // Add this block to ensure visualization is initialized
            if (pendingVisualizationInitialization) {
                // Only reached when HandleCreated did not already consume the flag.
                InitializeVisualization();
                pendingVisualizationInitialization = false;
            }

            // An OperatorSubtract with one input shows its tabs but starts no run.
            if (AlignmentComponent is OperatorAdd ||
                AlignmentComponent is OperatorSubtract) {
                if (AlignmentComponent.InputComponents.Count == 2) {
                    RunComponentOnChange();
                }
            } else if (AlignmentComponent is SensorComponent ||
                       AlignmentComponent.InputComponents.Count > 0) {
                // A camera runs only when the capture controller reports it initialized; every
                // other sensor runs unconditionally.
                var isCamera = AlignmentComponent is
                    SensorCamera;
                var isInitialized = Singleton<DataCaptureController>.Instance
                    .CameraInitialized;
                if (isCamera == false ||
                    (isCamera && isInitialized)) {
                    RunComponentOnChange();
                }
            }

            // RunComponentOnChange returns at its first await, so this selection happens while the
            // first run may still be going.
            tabControlVisualization.SelectedIndex = tabControlVisualization.TabPages.Count - 1;
        }

        /// <summary>
        /// The button stays disabled for the whole run so it cannot start a second one. The camera
        /// check and the live-view stop come before any reset.
        /// </summary>
        private async void
            buttonExecuteCompleteProcess_Click(
                object sender, EventArgs e)
        {
            // Re-enabled on the camera-failure path and after the run completes.
            buttonExecuteCompleteProcess.Enabled = false;

            if (AlignmentComponent is SensorCamera &&
                Singleton<DataCaptureController>.Instance.IsCameraConnected() ==
                false) {
                MessageBox.Show(Resources.CameraIsNotInitialized);
                buttonExecuteCompleteProcess.Enabled = true;
                return;
            }

            // A live view on the camera would compete with this run, so it is stopped first.
            if (Singleton<DataCaptureController>.Instance.IsLive) {
                //There may be a live image viewer active for the current camera, in which case, stop it and continue execution.
                Singleton<DataCaptureController>.Instance.Stop();
            }

            // The recursive reset lets upstream components run again, unlike the component-only
            // reset used for execute-only changes.
            alignmentComponent.RecursiveResetComponentPrimaryExecution();
            await Task.WhenAll(alignmentComponent.ComponentExecutePrimary());
            // The Result tab is the last page, as InitializeVisualization adds it last.
            tabControlVisualization.SelectedIndex = tabControlVisualization.TabPages.Count - 1;
            buttonExecuteCompleteProcess.Enabled = true;
        }

        /// <summary>
        /// Only plain processing results with a valid bitmap are saved, as an untransformed
        /// grayscale image; detector results are not saved here.
        /// </summary>
        private void buttonSaveVisualization_Click(object sender, EventArgs e)
        {
            if (alignmentComponent.ComponentResults is
                AlignmentComponentResults.ProcessingComponentResults2D
                processingComponentResult) {
                AlignmentComponentResults.BitmapInfo bmp =
                    processingComponentResult.BitmapInfo;
                if (bmp != null && bmp.IsValid) {
                    ImageHelper.SaveImage(bmp.GetGrayscaleBitmap());
                }
            }
        }

        #region Property Grid Events

        /// <summary>
        /// Rows are matched by their display label from Resources. A tool change is compared with
        /// shownTool. When the new tool needs a license the helper reports missing, the helper
        /// shows its message and the wrapped component's Tool is set back. Otherwise the component
        /// is replaced, and the rebind records the new tool.
        /// </summary>
        private void propertyGridSetup_PropertyValueChanged(object sender,
            PropertyValueChangedEventArgs e)
        {
            if (e.ChangedItem.Label ==
                Resources.ComponentToolDisplayName) {
                // The grid hands back the new value as object; it is unboxed to the tool enum.
                var newToolType = (AlignmentComponentTools)e.ChangedItem.Value;
                var oldToolType = shownTool;
                if (newToolType != oldToolType) {
                    // IsCognexTool selects the tools gated by the license check; for others, the
                    // check is skipped.
                    if (AlignmentComponentToolsHelper.IsCognexTool(newToolType)
                        && CognexLicenseHelper
                            .ShowMessageBoxIfNotLicensed() == false) {
                        // The revert goes through the wrapper's component, which is the object the
                        // grid edited.
                        var basePropertiesWrapper = (BasePropertiesWrapper)propertyGridSetup.SelectedObject;
                        var alignmentComponentFromProperties = (AlignmentComponent)basePropertiesWrapper.WrappedObject;
                        alignmentComponentFromProperties.Tool = oldToolType;
                        return;
                    }

                    ReplaceAlignmentComponent(newToolType);
                }
            } else if (e.ChangedItem.Label ==
                       Resources
                           .ComponentOperatorCategoryDisplayName) {
                // A new operator category is mapped to its tool list, and the first entry becomes
                // the new tool.
                var newOperatorCategory =
                    (OperatorCategories)e.ChangedItem.Value;

                var oldOperatorCategory = shownOperatorCategory;

                if (newOperatorCategory != oldOperatorCategory) {
                    //Basic choice for those properties with multiple tool options.
                    AlignmentComponentTools newToolType =
                        HelperMethods
                            .GetSimilarComponentToolsForOperatorCategory(
                                newOperatorCategory)[0];
                    // As with a tool change, the component is replaced and all tabs are rebuilt.
                    ReplaceAlignmentComponent(newToolType);
                }
            } else if (e.ChangedItem.Label ==
                       Resources
                           .ComponentNameDisplayName) {
                Text = alignmentComponent.Name;
            }
        }

        /// <summary>
        /// Every secondary change starts a run. Editing Input1 sets inputChanged, so the run resets
        /// recursively and recomputes the new input too. Editing any other row sets it false, so
        /// only this component runs.
        /// </summary>
        private void PropertyGridSecondary_PropertyValueChanged(object sender,
            PropertyValueChangedEventArgs e)
        {
            // The three input labels are the ones used by single-input and two-input components.
            if (e.ChangedItem.Label == Resources.Input ||
                e.ChangedItem.Label == Resources.Input1 ||
                e.ChangedItem.Label == Resources.Input2) {
                inputChanged = true;
            } else {
                inputChanged = false;
            }

            RunComponentOnChange();
            propertyGridSecondary.Refresh();
        }

        /// <summary>
        /// Only the image-view handler checks executing first; Load and the secondary grid call
        /// this directly. After the first await the method returns to its caller, and the rest runs
        /// when the tasks finish.
        /// </summary>
        private async void RunComponentOnChange()
        {
            if (AlignmentComponent is SensorCamera &&
                Singleton<DataCaptureController>.Instance.IsCameraConnected() ==
                false) {
                MessageBox.Show(Resources.CameraIsNotInitialized);
                return;
            }

            // Execute-only is chosen unless an input changed or the parent overrides with master
            // images. With inputChanged false and no override it is true; with either one set it
            // is false.
            alignmentComponent.ExecuteComponentOnly =
                (inputChanged || alignmentComponent.Parent
                    .OverrideWithMasterImages)
                    ? false
                    : true;
            // Set before the await so PropertyChanged events raised during the run are ignored.
            executing = true;
            buttonExecuteCompleteProcess.Enabled = false;

            // Execute-only resets this component alone; otherwise the reset walks the components
            // it depends on.
            if (alignmentComponent.ExecuteComponentOnly) {
                alignmentComponent.ResetComponentPrimaryExecution();
            }
            else {
                alignmentComponent.RecursiveResetComponentPrimaryExecution();
            }

            // After completion, the flag and the button are restored; OnComponentCompleted may
            // already have cleared ExecuteComponentOnly.
            await Task.WhenAll(alignmentComponent.ComponentExecutePrimary());
            executing = false;
            alignmentComponent.ExecuteComponentOnly = false;
            buttonExecuteCompleteProcess.Enabled = true;
        }

        /// <summary>
        /// Handlers and the region binding are detached from the old component before it is deleted
        /// and disposed. The new component, built with the old name, takes over its parent, slot
        /// and job availability. The tabs are then emptied and rebuilt, and the views stay empty
        /// until the next run.
        /// </summary>
        private void ReplaceAlignmentComponent(
            AlignmentComponentTools newToolType)
        {
            // Detached while alignmentComponent still holds the old instance; after the swap these
            // removals would hit the new one.
            alignmentComponent.ComponentCompleted -=
                AlignmentComponent_ComponentCompleted;
            alignmentComponent.ComponentStarted -=
                AlignmentComponent_ComponentStarted;
            alignmentComponent.ComponentAddGraphics -=
                AlignmentComponent_ComponentAddGraphics;
            alignmentComponent.ComponentClearGraphics -=
                AlignmentComponent_ComponentClearGraphics;

            // Unsubscribe from TrainingImageUpdated event if it's a pattern matcher
            if (alignmentComponent is IPatternMatcher patternMatcher) {
                patternMatcher.TrainingImageUpdated -= PatternMatcher_TrainingImageUpdated;
            }
            // The region binding points at the old component's region, so it is undone before that
            // component goes.
            unbindAoi?.Invoke();
            
            //Replace with an equivalent component
            AlignmentComponent oldComponent = alignmentComponent;
            // The parent and availability are read before the swap because alignmentComponent is
            // reassigned below.
            AlignmentObject oldParent = alignmentComponent.Parent;
            var oldComponentAvailableInJob = oldComponent.AvailableInJob;
            // A component registered for the job is removed under the old instance and registered
            // again for the new one after the swap.
            if (oldComponentAvailableInJob) {
                AvailableToJobCollection.RemoveComponent(
                    oldParent.ParentJobGuid, oldComponent);
            }
            // The factory builds the type for the tool and passes the old name as the only
            // constructor argument.
            alignmentComponent = (AlignmentComponent)Factory.Construct(
                newToolType, new object[] { oldComponent.Name });
            alignmentComponent.Parent = oldParent;
            alignmentComponent.AvailableInJob =
                oldComponentAvailableInJob;
            
            // The parent swaps its entries before the old component is deleted, so it does not
            // drop a component it still lists.
            oldParent.ReplaceComponent(oldComponent, alignmentComponent);
            if (oldComponentAvailableInJob) {
                oldParent.UpdateComponentAvailableToJob(alignmentComponent);
            }
            // Deleted and disposed only after the parent and job collection refer to the new
            // component.
            oldComponent.DeleteComponent();
            oldComponent.Dispose();

            // Clear existing visualizations
            ClearTabs();

            // Binding comes before InitializeVisualization, so the grids show the new component
            // while its tab set is built. The caption is updated inside BindAlignmentComponent.
            BindAlignmentComponent();
            InitializeVisualization();
        }

        #endregion

        #region Button Events

        /// <summary>
        /// The button's DialogResult is OK, and Close raises FormClosing, which detaches the
        /// handlers.
        /// </summary>
        private void buttonOK_Click(object sender, EventArgs e)
        {
            ParentEditor = null;
            Close();
        }

        #endregion

        /// <summary>
        /// Escape collapses only the Result view. The key is still passed on so that default
        /// handling continues.
        /// </summary>
        protected override bool ProcessCmdKey(
            ref Message
                msg, Keys keyData)
        {
            if (keyData == Keys.Escape) {
                imageVisualizationsControl?.SetExpanded(false);
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        #region Component Designer generated code

        /// <summary>
        /// Designer disposal of the components container, followed by the base form's disposal of
        /// its child controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private FourWaySplitter fourWaySplitter1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button buttonSaveVisualization;
        private System.Windows.Forms.Button buttonExecuteCompleteProcess;
        private System.Windows.Forms.PropertyGrid propertyGridSecondary;
        private EVRARIACommon.UIControls.EVRARIAGroupBox evrariaGroupBoxSecondarySetup;
        private EVRARIACommon.UIControls.EVRARIAGroupBox evrariaGroupBoxResults;
        private System.Windows.Forms.Panel panelResults;
        private EVRARIACommon.UIControls.EVRARIAGroupBox evrariaGroupBoxSetup;
        private System.Windows.Forms.PropertyGrid propertyGridSetup;
        private EVRARIACommon.UIControls.EVRARIAGroupBox evrariaGroupBoxVisualization;
        private System.Windows.Forms.Panel panelVisualization;
        private System.Windows.Forms.PropertyGrid propertyGridResults;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel4;
        private System.Windows.Forms.Button buttonOK;
        private System.Windows.Forms.TabControl tabControlVisualization;
        private System.Windows.Forms.TabPage resultsTabPage;

        /// <summary>
        /// Lays out an outer table with a four-way splitter above a 34-pixel button row. The
        /// splitter holds setup properties top-left, visualization tabs top-right, secondary setup
        /// bottom-left, and execute and save buttons over the results grid bottom-right.
        /// resultsTabPage is created but not added to the tab control; InitializeVisualization adds
        /// it last.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel4 =
                new System.Windows.Forms.TableLayoutPanel();
            this.buttonOK = new System.Windows.Forms.Button();
            this.resultsTabPage = new System.Windows.Forms.TabPage();
            this.fourWaySplitter1 = new FourWaySplitter();
            this.evrariaGroupBoxSecondarySetup =
                new EVRARIACommon.UIControls.EVRARIAGroupBox();
            this.propertyGridSecondary =
                new System.Windows.Forms.PropertyGrid();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.evrariaGroupBoxResults = new EVRARIACommon.UIControls.EVRARIAGroupBox();
            this.panelResults = new System.Windows.Forms.Panel();
            this.propertyGridResults = new System.Windows.Forms.PropertyGrid();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.buttonExecuteCompleteProcess =
                new System.Windows.Forms.Button();
            this.buttonSaveVisualization =
                new System.Windows.Forms.Button();
            this.evrariaGroupBoxSetup = new EVRARIACommon.UIControls.EVRARIAGroupBox();
            this.propertyGridSetup = new System.Windows.Forms.PropertyGrid();
            this.evrariaGroupBoxVisualization = new EVRARIACommon.UIControls.EVRARIAGroupBox();
            this.panelVisualization = new System.Windows.Forms.Panel();
            this.tabControlVisualization = new System.Windows.Forms.TabControl();
            this.tableLayoutPanel3.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.fourWaySplitter1.BottomLeftPanel.SuspendLayout();
            this.fourWaySplitter1.BottomRightPanel.SuspendLayout();
            this.fourWaySplitter1.TopLeftPanel.SuspendLayout();
            this.fourWaySplitter1.TopRightPanel.SuspendLayout();
            this.fourWaySplitter1.SuspendLayout();
            this.evrariaGroupBoxSecondarySetup.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.evrariaGroupBoxResults.SuspendLayout();
            this.panelResults.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.evrariaGroupBoxSetup.SuspendLayout();
            this.evrariaGroupBoxVisualization.SuspendLayout();
            this.panelVisualization.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel3
            // 
            this.tableLayoutPanel3.ColumnCount = 1;
            this.tableLayoutPanel3.ColumnStyles.Add(
                new System.Windows.Forms.ColumnStyle(
                    System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.Controls.Add(this.tableLayoutPanel4, 0, 1);
            this.tableLayoutPanel3.Controls.Add(this.fourWaySplitter1, 0, 0);
            this.tableLayoutPanel3.Dock =
                System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel3.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel3.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            this.tableLayoutPanel3.RowCount = 2;
            this.tableLayoutPanel3.RowStyles.Add(
                new System.Windows.Forms.RowStyle(
                    System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel3.RowStyles.Add(
                new System.Windows.Forms.RowStyle(
                    System.Windows.Forms.SizeType.Absolute, 34F));
            this.tableLayoutPanel3.Size = new System.Drawing.Size(683, 583);
            this.tableLayoutPanel3.TabIndex = 1;
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.ColumnCount = 2;
            this.tableLayoutPanel4.ColumnStyles.Add(
                new System.Windows.Forms.ColumnStyle(
                    System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel4.ColumnStyles.Add(
                new System.Windows.Forms.ColumnStyle(
                    System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel4.Controls.Add(this.buttonOK, 1, 0);
            this.tableLayoutPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel4.Location = new System.Drawing.Point(2, 551);
            this.tableLayoutPanel4.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 1;
            this.tableLayoutPanel4.RowStyles.Add(
                new System.Windows.Forms.RowStyle(
                    System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel4.Size = new System.Drawing.Size(679, 30);
            this.tableLayoutPanel4.TabIndex = 0;
            // 
            // buttonOK
            // 
            this.buttonOK.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.buttonOK.BackColor = System.Drawing.Color.Gold;
            this.buttonOK.Cursor = System.Windows.Forms.Cursors.Arrow;
            this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOK.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.buttonOK.Location = new System.Drawing.Point(436, 2);
            this.buttonOK.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new System.Drawing.Size(145, 26);
            this.buttonOK.TabIndex = 0;
            this.buttonOK.Text = "Close";
            this.buttonOK.UseVisualStyleBackColor = false;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // resultsTabPage
            // 
            this.resultsTabPage.Location = new System.Drawing.Point(4, 25);
            this.resultsTabPage.Name = "resultsTabPage";
            this.resultsTabPage.Padding = new System.Windows.Forms.Padding(3);
            this.resultsTabPage.Size = new System.Drawing.Size(423, 274);
            this.resultsTabPage.TabIndex = 0;
            this.resultsTabPage.Text = "Result";
            this.resultsTabPage.UseVisualStyleBackColor = true;
            // 
            // fourWaySplitter1
            // 
            this.fourWaySplitter1.BottomLeftPanel.BackColor =
                System.Drawing.Color.White;
            this.fourWaySplitter1.BottomLeftPanel.Controls.Add(
                this.evrariaGroupBoxSecondarySetup);
            this.fourWaySplitter1.BottomLeftPanel.Location =
                new System.Drawing.Point(0, 274);
            this.fourWaySplitter1.BottomLeftPanel.Margin =
                new System.Windows.Forms.Padding(2);
            this.fourWaySplitter1.BottomLeftPanel.Name = "BottomLeftPanel";
            this.fourWaySplitter1.BottomLeftPanel.Padding =
                new System.Windows.Forms.Padding(2);
            this.fourWaySplitter1.BottomLeftPanel.Size =
                new System.Drawing.Size(338, 271);
            this.fourWaySplitter1.BottomLeftPanel.TabIndex = 2;
            this.fourWaySplitter1.BottomRightPanel.BackColor =
                System.Drawing.Color.White;
            this.fourWaySplitter1.BottomRightPanel.Controls.Add(
                this.tableLayoutPanel1);
            this.fourWaySplitter1.BottomRightPanel.Location =
                new System.Drawing.Point(341, 274);
            this.fourWaySplitter1.BottomRightPanel.Margin =
                new System.Windows.Forms.Padding(2);
            this.fourWaySplitter1.BottomRightPanel.Name = "BottomRightPanel";
            this.fourWaySplitter1.BottomRightPanel.Padding =
                new System.Windows.Forms.Padding(2);
            this.fourWaySplitter1.BottomRightPanel.Size =
                new System.Drawing.Size(338, 271);
            this.fourWaySplitter1.BottomRightPanel.TabIndex = 3;
            this.fourWaySplitter1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.fourWaySplitter1.Location = new System.Drawing.Point(2, 2);
            this.fourWaySplitter1.Margin = new System.Windows.Forms.Padding(2);
            this.fourWaySplitter1.Name = "fourWaySplitter1";
            this.fourWaySplitter1.Size =
                new System.Drawing.Size(679, 545);
            this.fourWaySplitter1.TabIndex = 0;
            this.fourWaySplitter1.TopLeftPanel.BackColor =
                System.Drawing.Color.White;
            this.fourWaySplitter1.TopLeftPanel.Controls.Add(
                this.evrariaGroupBoxSetup);
            this.fourWaySplitter1.TopLeftPanel.Location =
                new System.Drawing.Point(0, 0);
            this.fourWaySplitter1.TopLeftPanel.Margin =
                new System.Windows.Forms.Padding(2);
            this.fourWaySplitter1.TopLeftPanel.Name = "TopLeftPanel";
            this.fourWaySplitter1.TopLeftPanel.Padding =
                new System.Windows.Forms.Padding(2);
            this.fourWaySplitter1.TopLeftPanel.Size =
                new System.Drawing.Size(254, 220);
            this.fourWaySplitter1.TopLeftPanel.TabIndex = 0;
            this.fourWaySplitter1.TopRightPanel.BackColor =
                System.Drawing.Color.White;
            this.fourWaySplitter1.TopRightPanel.Controls.Add(
                this.evrariaGroupBoxVisualization);
            this.fourWaySplitter1.TopRightPanel.Location =
                new System.Drawing.Point(256, 0);
            this.fourWaySplitter1.TopRightPanel.Margin =
                new System.Windows.Forms.Padding(2);
            this.fourWaySplitter1.TopRightPanel.Name = "TopRightPanel";
            this.fourWaySplitter1.TopRightPanel.Padding =
                new System.Windows.Forms.Padding(2);
            this.fourWaySplitter1.TopRightPanel.Size =
                new System.Drawing.Size(254, 220);
            this.fourWaySplitter1.TopRightPanel.TabIndex = 1;
            // 
            // evrariaGroupBoxSecondarySetup
            // 
            this.evrariaGroupBoxSecondarySetup.BorderWidth = 6;
            this.evrariaGroupBoxSecondarySetup.Controls.Add(
                this.propertyGridSecondary);
            this.evrariaGroupBoxSecondarySetup.Dock =
                System.Windows.Forms.DockStyle.Fill;
            this.evrariaGroupBoxSecondarySetup.DrawInteriorProp = false;
            this.evrariaGroupBoxSecondarySetup.FontColor =
                System.Drawing.Color.Blue;
            this.evrariaGroupBoxSecondarySetup.ForeColor =
                System.Drawing.SystemColors.ControlText;
            this.evrariaGroupBoxSecondarySetup.GradientBottomColor =
                System.Drawing.Color.FromArgb(((int)(((byte)(230)))),
                    ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.evrariaGroupBoxSecondarySetup.GradientTopColor =
                System.Drawing.Color.FromArgb(((int)(((byte)(230)))),
                    ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.evrariaGroupBoxSecondarySetup.InteriorBottomColor =
                System.Drawing.Color.FromArgb(((int)(((byte)(220)))),
                    ((int)(((byte)(220)))), ((int)(((byte)(220)))));
            this.evrariaGroupBoxSecondarySetup.InteriorTopColor =
                System.Drawing.Color.FromArgb(((int)(((byte)(255)))),
                    ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.evrariaGroupBoxSecondarySetup.Location =
                new System.Drawing.Point(2, 2);
            this.evrariaGroupBoxSecondarySetup.Margin =
                new System.Windows.Forms.Padding(2);
            this.evrariaGroupBoxSecondarySetup.Name =
                "evrariaGroupBoxSecondarySetup";
            this.evrariaGroupBoxSecondarySetup.Padding =
                new System.Windows.Forms.Padding(5);
            this.evrariaGroupBoxSecondarySetup.ShadowColor =
                System.Drawing.Color.FromArgb(((int)(((byte)(142)))),
                    ((int)(((byte)(143)))), ((int)(((byte)(116)))));
            this.evrariaGroupBoxSecondarySetup.Size =
                new System.Drawing.Size(250, 216);
            this.evrariaGroupBoxSecondarySetup.TabIndex = 1;
            this.evrariaGroupBoxSecondarySetup.TabStop = false;
            this.evrariaGroupBoxSecondarySetup.Text = "Secondary Setup";
            this.evrariaGroupBoxSecondarySetup.TextCenterAlign = true;
            // 
            // propertyGridSecondary
            // 
            this.propertyGridSecondary.Dock =
                System.Windows.Forms.DockStyle.Fill;
            this.propertyGridSecondary.HelpVisible = false;
            this.propertyGridSecondary.Location =
                new System.Drawing.Point(5, 18);
            this.propertyGridSecondary.Margin =
                new System.Windows.Forms.Padding(2);
            this.propertyGridSecondary.Name = "propertyGridSecondary";
            this.propertyGridSecondary.Size =
                new System.Drawing.Size(240, 193);
            this.propertyGridSecondary.TabIndex = 1;
            this.propertyGridSecondary.ToolbarVisible = false;
            this.propertyGridSecondary.PropertyValueChanged +=
                new System.Windows.Forms.PropertyValueChangedEventHandler(
                    this.PropertyGridSecondary_PropertyValueChanged);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(
                new System.Windows.Forms.ColumnStyle(
                    System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.ColumnStyles.Add(
                new System.Windows.Forms.ColumnStyle(
                    System.Windows.Forms.SizeType.Absolute, 14F));
            this.tableLayoutPanel1.Controls.Add(this.evrariaGroupBoxResults, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(2, 2);
            this.tableLayoutPanel1.Margin = new System.Windows.Forms.Padding(2);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(
                new System.Windows.Forms.RowStyle(
                    System.Windows.Forms.SizeType.Absolute, 41F));
            this.tableLayoutPanel1.RowStyles.Add(
                new System.Windows.Forms.RowStyle(
                    System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(334, 267);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // evrariaGroupBoxResults
            // 
            this.evrariaGroupBoxResults.BorderWidth = 6;
            this.evrariaGroupBoxResults.Controls.Add(this.panelResults);
            this.evrariaGroupBoxResults.Dock = System.Windows.Forms.DockStyle.Fill;
            this.evrariaGroupBoxResults.DrawInteriorProp = false;
            this.evrariaGroupBoxResults.FontColor = System.Drawing.Color.Blue;
            this.evrariaGroupBoxResults.ForeColor =
                System.Drawing.SystemColors.ControlText;
            this.evrariaGroupBoxResults.GradientBottomColor =
                System.Drawing.Color.FromArgb(((int)(((byte)(230)))),
                    ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.evrariaGroupBoxResults.GradientTopColor =
                System.Drawing.Color.FromArgb(((int)(((byte)(230)))),
                    ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.evrariaGroupBoxResults.InteriorBottomColor =
                System.Drawing.Color.FromArgb(((int)(((byte)(220)))),
                    ((int)(((byte)(220)))), ((int)(((byte)(220)))));
            this.evrariaGroupBoxResults.InteriorTopColor =
                System.Drawing.Color.FromArgb(((int)(((byte)(255)))),
                    ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.evrariaGroupBoxResults.Location = new System.Drawing.Point(2, 43);
            this.evrariaGroupBoxResults.Margin =
                new System.Windows.Forms.Padding(2);
            this.evrariaGroupBoxResults.Name = "evrariaGroupBoxResults";
            this.evrariaGroupBoxResults.Padding = new System.Windows.Forms.Padding(5);
            this.evrariaGroupBoxResults.ShadowColor =
                System.Drawing.Color.FromArgb(((int)(((byte)(142)))),
                    ((int)(((byte)(143)))), ((int)(((byte)(116)))));
            this.evrariaGroupBoxResults.Size = new System.Drawing.Size(330, 222);
            this.evrariaGroupBoxResults.TabIndex = 2;
            this.evrariaGroupBoxResults.TabStop = false;
            this.evrariaGroupBoxResults.Text = "Results";
            this.evrariaGroupBoxResults.TextCenterAlign = true;
            // 
            // panelResults
            // 
            this.panelResults.Controls.Add(this.propertyGridResults);
            this.panelResults.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelResults.Location = new System.Drawing.Point(5, 18);
            this.panelResults.Margin = new System.Windows.Forms.Padding(2);
            this.panelResults.Name = "panelResults";
            this.panelResults.Size = new System.Drawing.Size(320, 199);
            this.panelResults.TabIndex = 1;
            // 
            // propertyGridResults
            // 
            this.propertyGridResults.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGridResults.HelpVisible = false;
            this.propertyGridResults.Location = new System.Drawing.Point(0, 0);
            this.propertyGridResults.Margin = new System.Windows.Forms.Padding(2);
            this.propertyGridResults.Name = "propertyGridResults";
            this.propertyGridResults.Size = new System.Drawing.Size(320, 199);
            this.propertyGridResults.TabIndex = 2;
            this.propertyGridResults.ToolbarVisible = false;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(
                new System.Windows.Forms.ColumnStyle(
                    System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.ColumnStyles.Add(
                new System.Windows.Forms.ColumnStyle(
                    System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.Controls.Add(
                this.buttonExecuteCompleteProcess, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.buttonSaveVisualization, 1,
                0);
            this.tableLayoutPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel2.Location = new System.Drawing.Point(2, 2);
            this.tableLayoutPanel2.Margin = new System.Windows.Forms.Padding(2);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(
                new System.Windows.Forms.RowStyle(
                    System.Windows.Forms.SizeType.Percent, 50F));
            this.tableLayoutPanel2.Size = new System.Drawing.Size(330, 37);
            this.tableLayoutPanel2.TabIndex = 1;
            // 
            // buttonExecuteCompleteProcess
            // 
            this.buttonExecuteCompleteProcess.BackColor =
                System.Drawing.Color.Gold;
            this.buttonExecuteCompleteProcess.Dock =
                System.Windows.Forms.DockStyle.Fill;
            this.buttonExecuteCompleteProcess.FlatStyle =
                System.Windows.Forms.FlatStyle.Flat;
            this.buttonExecuteCompleteProcess.Location =
                new System.Drawing.Point(2, 2);
            this.buttonExecuteCompleteProcess.Margin =
                new System.Windows.Forms.Padding(2);
            this.buttonExecuteCompleteProcess.Name =
                "buttonExecuteCompleteProcess";
            this.buttonExecuteCompleteProcess.Size =
                new System.Drawing.Size(161, 33);
            this.buttonExecuteCompleteProcess.TabIndex = 0;
            this.buttonExecuteCompleteProcess.Text =
                "Execute Complete Process";
            this.buttonExecuteCompleteProcess.UseVisualStyleBackColor = false;
            this.buttonExecuteCompleteProcess.Click +=
                new System.EventHandler(
                    this.buttonExecuteCompleteProcess_Click);
            // 
            // buttonSaveVisualization
            // 
            this.buttonSaveVisualization.BackColor = System.Drawing.Color.Gold;
            this.buttonSaveVisualization.Dock =
                System.Windows.Forms.DockStyle.Fill;
            this.buttonSaveVisualization.FlatStyle =
                System.Windows.Forms.FlatStyle.Flat;
            this.buttonSaveVisualization.Location =
                new System.Drawing.Point(167, 2);
            this.buttonSaveVisualization.Margin =
                new System.Windows.Forms.Padding(2);
            this.buttonSaveVisualization.Name =
                "buttonSaveVisualization";
            this.buttonSaveVisualization.Size =
                new System.Drawing.Size(161, 33);
            this.buttonSaveVisualization.TabIndex = 1;
            this.buttonSaveVisualization.Text = "Save Image";
            this.buttonSaveVisualization.UseVisualStyleBackColor = false;
            this.buttonSaveVisualization.Click +=
                new System.EventHandler(this.buttonSaveVisualization_Click);
            // 
            // evrariaGroupBoxSetup
            // 
            this.evrariaGroupBoxSetup.BorderWidth = 6;
            this.evrariaGroupBoxSetup.Controls.Add(this.propertyGridSetup);
            this.evrariaGroupBoxSetup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.evrariaGroupBoxSetup.DrawInteriorProp = false;
            this.evrariaGroupBoxSetup.FontColor = System.Drawing.Color.Blue;
            this.evrariaGroupBoxSetup.ForeColor =
                System.Drawing.SystemColors.ControlText;
            this.evrariaGroupBoxSetup.GradientBottomColor =
                System.Drawing.Color.FromArgb(((int)(((byte)(230)))),
                    ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.evrariaGroupBoxSetup.GradientTopColor =
                System.Drawing.Color.FromArgb(((int)(((byte)(230)))),
                    ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.evrariaGroupBoxSetup.InteriorBottomColor =
                System.Drawing.Color.FromArgb(((int)(((byte)(220)))),
                    ((int)(((byte)(220)))), ((int)(((byte)(220)))));
            this.evrariaGroupBoxSetup.InteriorTopColor =
                System.Drawing.Color.FromArgb(((int)(((byte)(255)))),
                    ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.evrariaGroupBoxSetup.Location = new System.Drawing.Point(2, 2);
            this.evrariaGroupBoxSetup.Margin =
                new System.Windows.Forms.Padding(2);
            this.evrariaGroupBoxSetup.Name = "evrariaGroupBoxSetup";
            this.evrariaGroupBoxSetup.Padding = new System.Windows.Forms.Padding(5);
            this.evrariaGroupBoxSetup.ShadowColor =
                System.Drawing.Color.FromArgb(((int)(((byte)(142)))),
                    ((int)(((byte)(143)))), ((int)(((byte)(116)))));
            this.evrariaGroupBoxSetup.Size = new System.Drawing.Size(250, 216);
            this.evrariaGroupBoxSetup.TabIndex = 0;
            this.evrariaGroupBoxSetup.TabStop = false;
            this.evrariaGroupBoxSetup.Text = "Component Properties";
            this.evrariaGroupBoxSetup.TextCenterAlign = true;
            // 
            // propertyGridSetup
            // 
            this.propertyGridSetup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGridSetup.HelpVisible = false;
            this.propertyGridSetup.Location = new System.Drawing.Point(5, 18);
            this.propertyGridSetup.Margin = new System.Windows.Forms.Padding(2);
            this.propertyGridSetup.Name = "propertyGridSetup";
            this.propertyGridSetup.Size = new System.Drawing.Size(240, 193);
            this.propertyGridSetup.TabIndex = 2;
            this.propertyGridSetup.ToolbarVisible = false;
            this.propertyGridSetup.PropertyValueChanged +=
                new System.Windows.Forms.PropertyValueChangedEventHandler(
                    this.propertyGridSetup_PropertyValueChanged);
            // 
            // evrariaGroupBoxVisualization
            // 
            this.evrariaGroupBoxVisualization.BorderWidth = 6;
            this.evrariaGroupBoxVisualization.Controls.Add(
                this.panelVisualization);
            this.evrariaGroupBoxVisualization.Dock =
                System.Windows.Forms.DockStyle.Fill;
            this.evrariaGroupBoxVisualization.DrawInteriorProp = false;
            this.evrariaGroupBoxVisualization.FontColor = System.Drawing.Color.Blue;
            this.evrariaGroupBoxVisualization.ForeColor =
                System.Drawing.SystemColors.ControlText;
            this.evrariaGroupBoxVisualization.GradientBottomColor =
                System.Drawing.Color.FromArgb(((int)(((byte)(230)))),
                    ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.evrariaGroupBoxVisualization.GradientTopColor =
                System.Drawing.Color.FromArgb(((int)(((byte)(230)))),
                    ((int)(((byte)(230)))), ((int)(((byte)(230)))));
            this.evrariaGroupBoxVisualization.InteriorBottomColor =
                System.Drawing.Color.FromArgb(((int)(((byte)(220)))),
                    ((int)(((byte)(220)))), ((int)(((byte)(220)))));
            this.evrariaGroupBoxVisualization.InteriorTopColor =
                System.Drawing.Color.FromArgb(((int)(((byte)(255)))),
                    ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.evrariaGroupBoxVisualization.Location = new System.Drawing.Point(2, 2);
            this.evrariaGroupBoxVisualization.Margin =
                new System.Windows.Forms.Padding(2);
            this.evrariaGroupBoxVisualization.Name =
                "evrariaGroupBoxVisualization";
            this.evrariaGroupBoxVisualization.Padding = new System.Windows.Forms.Padding(5);
            this.evrariaGroupBoxVisualization.ShadowColor =
                System.Drawing.Color.FromArgb(((int)(((byte)(142)))),
                    ((int)(((byte)(143)))), ((int)(((byte)(116)))));
            this.evrariaGroupBoxVisualization.Size = new System.Drawing.Size(250, 216);
            this.evrariaGroupBoxVisualization.TabIndex = 1;
            this.evrariaGroupBoxVisualization.TabStop = false;
            this.evrariaGroupBoxVisualization.Text = "Visualization";
            this.evrariaGroupBoxVisualization.TextCenterAlign = true;
            // 
            // panelVisualization
            // 
            this.panelVisualization.Controls.Add(this.tabControlVisualization);
            this.panelVisualization.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelVisualization.Location = new System.Drawing.Point(5, 18);
            this.panelVisualization.Margin = new System.Windows.Forms.Padding(2);
            this.panelVisualization.Name = "panelVisualization";
            this.panelVisualization.Size = new System.Drawing.Size(240, 193);
            this.panelVisualization.TabIndex = 0;
            // 
            // tabControlVisualization
            // 
            this.tabControlVisualization.Appearance =
                System.Windows.Forms.TabAppearance.FlatButtons;
            this.tabControlVisualization.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControlVisualization.HotTrack = true;
            this.tabControlVisualization.Location = new System.Drawing.Point(0, 0);
            this.tabControlVisualization.Margin =
                new System.Windows.Forms.Padding(2);
            this.tabControlVisualization.Name = "tabControlVisualization";
            this.tabControlVisualization.SelectedIndex = 0;
            this.tabControlVisualization.Size =
                new System.Drawing.Size(240, 193);
            this.tabControlVisualization.TabIndex = 0;
            // 
            // AlignmentComponentEditorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(683, 583);
            this.Controls.Add(this.tableLayoutPanel3);
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.MinimizeBox = false;
            this.Name = "AlignmentComponentEditorForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Component Editor";
            this.FormClosing +=
                new System.Windows.Forms.FormClosingEventHandler(
                    this.AlignmentComponentEditorForm_FormClosing);
            this.Load += new System.EventHandler(
                this.AlignmentComponentEditorForm_Load);
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.fourWaySplitter1.BottomLeftPanel.ResumeLayout(false);
            this.fourWaySplitter1.BottomRightPanel.ResumeLayout(false);
            this.fourWaySplitter1.TopLeftPanel.ResumeLayout(false);
            this.fourWaySplitter1.TopRightPanel.ResumeLayout(false);
            this.fourWaySplitter1.ResumeLayout(false);
            this.evrariaGroupBoxSecondarySetup.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.evrariaGroupBoxResults.ResumeLayout(false);
            this.panelResults.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.evrariaGroupBoxSetup.ResumeLayout(false);
            this.evrariaGroupBoxVisualization.ResumeLayout(false);
            this.panelVisualization.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
