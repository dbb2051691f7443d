using Cognex.VisionPro;
using Cognex.VisionPro.Exceptions;
using Cognex.VisionPro.Implementation;
using devDept.Geometry;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.AlignmentComponentResults.ResultWeighting;
using PriraTor.AlignmentObjects.AlignmentComponentResults.ResultsParameters;
using PriraTor.AlignmentObjects.Components.Interfaces;
using PriraTor.AlignmentObjects.Components.Sensors;
using PriraTor.AlignmentObjects.CognexDrivers.Base;
using PriraTor.AlignmentObjects.CognexDrivers.Factory;
using PriraTor.AlignmentObjects.CognexDrivers.Interfaces;
using PriraTor.AlignmentObjects.CognexDrivers.Toolsets;
using PriraTor.AlignmentObjects.DataConverters;
using PriraTor.AlignmentObjects.DataInterface;
using PriraTor.AlignmentObjects.HelperClasses;
using PriraTor.AlignmentObjects.HelperClasses.CognexHelpers.Infrastructure;
using PriraTor.AlignmentObjects.HelperClasses.CognexHelpers.Math;
using PriraTor.AlignmentObjects.HelperClasses.CognexHelpers.Wrappers;
using PriraTor.AlignmentObjects.HelperClasses.Point;
using PriraTor.AlignmentObjects.HelperClasses.ReferenceOffset;
using PriraTor.AlignmentObjects.TypeEditors;
using PriraTor.AlignmentObjects.UITypeEditors;
using PriraTor.Properties;
using ScanPackHelper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading;
using System.Windows.Forms;

namespace PriraTor.AlignmentObjects.Components.Detectors
{
    /// <summary>
    /// A detector for detecting patterns in an image.  This abstract class works for either the 
    /// PatMax detector or the blob detector, but other component classes must be derived since
    /// these classes are middle levels that generalize to the 2 Cognex tools, but at a pattern detector
    /// level.  Some differences between those tools are implemented in the derived classes - for instance,
    /// the PatMax detector allows for rotation on the found pattern, whereas the blob detector allows for
    /// offset along its unit vector.
    /// 
    /// This abstract class has a bunch of novel functions that are all implemented around its deserialization
    /// follies (which are documented as deserializeIssues.docx).  Each of the serializable members is backed
    /// by a varibale that cannot be read from or written to, but rather must go through the corresponding
    /// property to access it.  That property may contain protected code that corrects and deserialization issues
    /// after 'onDeserialization' is called by the deserilizer.  With regards to those serialization issues,
    /// there were 2 overall techniques used for the remediation documented in the graphics version of MLoop
    /// that have been cut and pasted into this code base.  Those issue are:
    /// 
    /// Cached Items: the first serialization issue is in the cognexToolset.  It requires deserialization after
    /// the driver has been fully reconstructed.  This abstract component wraps the cognexToolset in a way that
    /// forwards the calls to 'run' to the toolset within, but only after deserialization has been verified
    /// to be completed.  This behavior can be seen in the property 'cognexToolset'
    /// 
    /// Self Copying:  The second serialization issue involves the reference transform.  This was serialized using
    /// the class TransformIri, which can't be serialized, but rather needs to be skipped during deserialization
    /// which forces it to default.  The workaround matches the workaround given to a similar issue as docucmented
    /// in deserializeIssues.docx.  In this case, we cache the code for the reference transform in a class-level backing
    /// variable that can be read back after deserialization, but the pos we use is not this variable but rather
    /// the property 'referenceOffsetWrapper', which returns the variable too when accessed, but after 
    /// onDeserialize has been called, reconstruction of the variable occurs and is stored in a location that
    /// works for the rest of the class (and this is not the backing variable).  Hence, we call the backing variable
    /// a corpse and the replacement an aspect:  Self copying.
    /// 
    /// Related Functions:  Beyond the functions employed within the abstractPatternDetector itself, it also
    /// has somehat novel pattern finding functions that are unique amongst the detectors in that they both 
    /// work for this tool version as well as the 2 others, which are not derived from the same class.  The 
    /// calls in this class that facilitate triple work are based on a PMAlign tool, which has an add-in class
    /// to wrap a Blob tool, which is also indirectly based on a CogTool like CogPMAlignTool.  The binding
    /// of PMAlign to this functionality occurs in the abstractCognexPatternToolset which defines the 
    /// add-in driver class and a toolset custom instance that discerns the particular detector when it is instantiated
    /// through the AbstaractCognexToolset factory class.  The pattern detection functions involved with this class
    /// are 'runFunction' implemented in the 'CognexVisionProPatAlignDriver' driver class and 'getBestResultOffset'.
    /// The driver handles the bulk of it, but there are some items within the class that are complicated and general
    /// to all 3 tools.  Also, the locations are read from the tool and sliced according to the scenario
    /// found in the blob driver.
    /// </summary>
    [Serializable]
    public abstract class DetectorCognex<TToolset, TDriver, TCogTool, TCogResult, TResultParams, TResultObject> :
    DetectorComponent, IDeserializationCallback, ICognexDetector
    where TToolset : CognexFixturedToolset<TDriver>, ICognexSerializable
    where TDriver : CognexVisionProDriver, ICognexDetectorDriver<TCogResult>, ICognexSerializable
    where TCogTool : CogToolBase
    where TCogResult : CogObjectBase
    where TResultParams : DetectorCognexComponentResultsParameters<TCogResult>
    where TResultObject : DetectorCognexComponentResults<TCogResult>
    {
        #region Properties
        #region Inherited Properties
        /// <summary>
        /// Reads, or writes the current detectorsincriticality wrapper
        /// </summary>
        [VariantProperty]
        public override double MetricPassThreshold
        {
            get { return base.MetricPassThreshold; }
            set
            {
                base.MetricPassThreshold = value;
                // The Cognex tool is resynced whenever the threshold changes, so tool scoring and
                // pass/fail use the same value.
                SyncPassThresholdToCognex();
            }
        }
        #endregion


        #region Serializable Properties
        /// <summary>
        /// Reads or writes the current reference offset transform
        /// </summary>
        [TypeConverter(typeof(TransformsConverter)), VariantProperty]
        [DisplayNameLocalizedML(typeof(Resources), "ReferenceOffsetDisplayName")]
        [DescriptionLocalizedML(typeof(Resources), "ReferenceOffsetDescription")]
        public ReferenceOffsetWrapper ReferenceOffsetWrapper
        {
            get
            {
                ThrowIfDisposed();
                return _referenceOffsetWrapper;
            }
            set
            {
                ThrowIfDisposed();
                _referenceOffsetWrapper = value;
            }
        }
        #endregion

        #region Non-Serializable Properties
        /// <summary>
        /// Gets or sets the Cognex toolset.  Thie may seem a generic property, but in fact, this
        /// is an internal property that probably shouldn't be seen by the outside world.  This
        /// class and all derived classes should be viewed as singeton objects that exist within
        /// the manager class.  This means that a call to see the cognexToolset (which may be 
        /// generic in this context and hence not very clear, but instead it would be a pattern
        /// detectors toolset) reveals the object that will be shared amongst all detectors
        /// viewed in a given scene tree.  This helps to prevent unwanted proliferation of
        /// cognexToolset objects which are very large in memory and processing demands.
        /// </summary>
        internal TToolset CognexToolset
        {
            get
            {
                ThrowIfDisposed();
                return _cogToolset;
            }
            set
            {
                ThrowIfDisposed();
                _cogToolset = value;
            }
        }


        /// <summary>
        /// gets or sets the toolset assigned to this pattern detector
        /// </summary>
        [VariantProperty]
        [Editor(typeof(CognexToolTypeEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(CognexTypeConverter))]
        [DisplayNameLocalizedML(typeof(Resources), "CognexToolsetDisplayName")]
        [DescriptionLocalizedML(typeof(Resources), "CognexToolsetDescription")]
        [CategoryLocalizedML(typeof(Resources), "CategoryPatternConfiguration")]
        public CognexToolsetWrapper CognexToolsetWrapper
        {
            get
            {
                ThrowIfDisposed();
                // Each read returns a new wrapper that shares the same toolset instance, so
                // changes made through it affect this detector.
                return new CognexToolsetWrapper()
                {
                    CognexToolset = _cogToolset,
                };
            }
            set
            {
                ThrowIfDisposed();
                // The double cast lets a toolset of the wrong concrete type fail with
                // InvalidCastException instead of a compile error. A null wrapper or toolset sets
                // the field to null.
                _cogToolset = (TToolset)(object)value?.CognexToolset;
            }
        }
        #endregion
        #endregion


        #region Member Variables
        protected ReferenceOffsetWrapper _referenceOffsetWrapper; // wrapper for reference offset transform
        [NonSerialized]
        protected TToolset _cogToolset; // toolset utilized by the detector (this will be a pointer to the singleton within the manager)
        private bool _scoringCalibratedFromMasterImage;
        protected byte[] _cognexDriverSerialization;
        protected Xform_3d_type _cognexExpectedLocationSerialized;
        #endregion


        #region Abstract Methods / Properties
        /// <summary>
        /// indicates if this detector provides an offset or a displacement
        /// e.g. PatMax reports Offset in units of degrees, while Blob reports in mm
        /// </summary>
        protected internal abstract bool OffsetIsDisplacement { get; }

        /// <summary>
        /// Indicates if this detector has an angular offset
        /// e.g. PatMax would indicate true, while Blob indicates false
        /// </summary>
        protected internal abstract bool RotationAllowed { get; }

        /// <summary>
        /// Indicates the angular weight based on the referenced detector result in question
        /// </summary>
        /// <param name="cogBestResult">The detector result to get the referenced angle</param>
        /// <returns></returns>
        protected abstract Point_3d_type GetRotationWeight(TCogResult cogBestResult);

        /// <summary>
        /// Reads the detectors current weighting value for position
        /// </summary>
        /// <returns></returns>
        protected abstract Point_3d_type GetPositionWeight();

        /// <summary>
        /// Pipeline-facing result creation hook. Derived detector types implement this to build the concrete parameter object used to construct their typed final result.
        /// </summary>
        /// <param name="sourceComponent">The component creating the parameter bundle.</param>
        /// <param name="parentResults">Parent results feeding the downstream adapter or literal.</param>
        /// <param name="resultPose">Resolved pose controlled into the result.</param>
        /// <param name="passMetricThreshold">Pass threshold used by the component.</param>
        /// <param name="calculatedMetric">Calculated metric controlled into the result.</param>
        /// <param name="detectorResults">Detection result label controlled into the result.</param>
        /// <param name="detectorOrientation">Detector orientation controlled into the result.</param>
        /// <param name="resultWeight">Position and rotation weighting controlled into the result.</param>
        /// <param name="cognexResults">Concrete Cognex result from the encapsulating result object.</param>
        /// <param name="inputImage">Input image associated with the Cognex result.</param>
        /// <param name="pxToMmXform">Pixel to millimeter transform controlled into the result.</param>
        /// <param name="errorMessage">Error message controlled into the result.</param>
        protected abstract TResultParams CreateResultParameters(
    AlignmentComponent sourceComponent,
    IReadOnlyList<AlignmentComponentResultsBase> parentResults,
    Pose resultPose,
    double passMetricThreshold,
    double calculatedMetric,
    DetectorResultEnum detectorResults,
    Transformation detectorOrientation,
    ResultWeights resultWeight,
    TCogResult cognexResults,
    ICogImage inputImage,
    Xform_3d_type pxToMmXform,
    string errorMessage);

        /// <summary>
        /// Pipeline-facing result object hook. Derived detector types implement this to construct their typed result object from the fully populated parameter bundle.
        /// </summary>
        /// <param name="resultParams">Populated result parameter bundle to convert into the typed result object.</param>
        protected abstract TResultObject CreateResultObject(TResultParams resultParams);
        #endregion

        #region Interface Methods
        #region ICognexDetector
        /// <summary>
        /// Gets the last deserialization error reported by the underlying Cognex toolset, if any.
        /// </summary>
        public string DeserializationError
        {
            get
            {
                ThrowIfDisposed();
                // When the toolset is null, this returns an empty string rather than null.
                return _cogToolset?.DeserializationError ?? string.Empty;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the underlying Cognex toolset is valid.
        /// </summary>
        public bool IsValid
        {
            get
            {
                ThrowIfDisposed();
                return _cogToolset?.IsValid ?? false;
            }
        }
        #endregion

        #endregion

        #region Constructors


        /// <summary>
        /// default constructor - the cognexToolset hasn't been initialized - the driver
        /// class is null.  This means that it may only display inforamtion that does not
        /// require the driver object pointer (e.g. masterImage, cachedDelta, DOF must be zero)
        /// This will then need to be populated with call to the specific wrapper (somehow to be
        /// designed)
        /// </summary>
        public DetectorCognex()
        {
            Initialize();
        }


        /// <summary>
        /// constructor that applies a name to the object
        /// </summary>
        /// <param name="name">Name assigned to a given object</param>
        public DetectorCognex(string name) : base(name)
        {
            Initialize();
        }

        /// <summary>
        /// allows construction with a predetermined Guid for the object,
        /// probably more important for things to be loaded in the future.  
        /// In derived types, this helps to ensure that duplication can occur
        /// to a specific (or non coincident) Guid type, so 2 items can share
        /// parentage.
        /// </summary>
        /// <param name="name">Nmae of the new item to be constructed</param>
        /// <param name="guid">Guid assigned to the object</param>
        public DetectorCognex(string name, Guid guid) : base(name, guid)
        {
            Initialize();
        }

        protected virtual void Initialize()
        {
            // The wrapper is created only when it is missing, so a deserialized wrapper survives
            // the Initialize call in OnDeserialization.
            if (_referenceOffsetWrapper == null)
            {
                _referenceOffsetWrapper = new ReferenceOffsetWrapper();
            }
            SensorCategory = SensorCategories.Image;
            // This virtual call runs from the constructors before derived constructors have run,
            // so derived sync code sees fields that are not yet initialized.
            SyncPassThresholdToCognex();
        }
        #endregion
        #region N.F.M
        #region External Callers
        /// <summary>
        /// this call is performed after an editor completes and the component is 
        /// utilized through the UI.
        /// If the tool selection is PatMax the expectedLocation contains a dummy transform
        /// whereas if the tool selection is blob, this expected location must be
        /// the expected center of the search region which will only occur if some
        /// regions have been defined.  This is normally the case because a camera
        /// or lineScanner SensorComponent was attached before using the editor
        /// to modify the detector.
        /// </summary>
        public virtual void AfterUiEdit()
        {
            // Sets the expected location from the underlying sensor image or search region center
            // Updates the serialization variables supporting this component
            UpdateToolFromMasterImage();
            // Serialization must follow the master-image update because it captures the driver
            // state, including the expected location that was just set.
            UpdateToolSerialization();
        }

        private void UpdateToolFromMasterImage()
        {
            if (Tool == AlignmentComponentTools.DetectorCognexPatMax)
            {
                // A PatMax detector keeps no expected location.  This should be
                // normalized to some value before deserialization - in this case, we set it to the dummy
                // that gets read when the location is unset
                _cogToolset.CogDriver.SetExpectedLocation(null, false);
                // The expected location is re-serialized after every SetExpectedLocation so that
                // the cached copy matches the driver. OnDeserialization restores the location from
                // that cached copy.
                UpdateExpectedLocationSerialization();
                return;
            }
            // If InputComponents is null, the null-conditional makes Count compare as not equal to
            // 0, so the pattern test runs and fails on a null list element access. Only an empty
            // list takes the first branch cleanly.
            if (InputComponents?.Count == 0 || !(InputComponents[0] is SensorComponent inputSensor))
            {
                _cogToolset.CogDriver.SetExpectedLocation(null, true);
                UpdateExpectedLocationSerialization();
                return;
            }
            if (inputSensor.MasterImage == null)
            {
                MessageBox.Show(Resources.MissingMasterImage,
                    Resources.MissingMasterImageTitle,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                // With no master image there is no result to take a location from. The search
                // region center is used instead, relative to the camera's effective point when the
                // sensor is a camera, or to the origin otherwise.
                var effectivePoint = new Point3d();
                if (inputSensor is SensorCamera cameraSensor)
                {
                    effectivePoint = cameraSensor.Location3d.EffectivePoint;
                }
                // PatternDetectorCognexAbstract handled the running of the search region, but it
                // doesn't know about the sensor (no nice place to inject the master image), so
                // we run it from our own component
                var searchCenter = _cogToolset.CogDriver.GetSearchRegionCenter(effectivePoint);
                _cogToolset.CogDriver.SetExpectedLocation(searchCenter, true);
                UpdateExpectedLocationSerialization();
            }
            else
            {
                TCogResult masterResult = default(TCogResult);
                bool found = false;
                // The master image is run at most twice: once to find the pattern, and once more
                // after scoring has been calibrated from that first result. Blob tools, a null
                // result, or a miss after calibration already happened stop after the first pass.
                for (int attempt = 0; attempt < 2; attempt++)
                {
                    masterResult = RunToolWithMasterImage(inputSensor);
                    // Found means a result exists and its score reaches the pass threshold. For
                    // example, with a threshold of 0.7, a score of 0.65 is not found, and the
                    // expected location is set to null below.
                    found = masterResult != null && _cogToolset.CogDriver.GetScore(masterResult) >= MetricPassThreshold;
                    if (Tool == AlignmentComponentTools.DetectorCognexBlob || masterResult == null ||
                        (_scoringCalibratedFromMasterImage && !found))
                    {
                        break;
                    }
                    // Only a CognexVisionProDetectorDriver can recalibrate its scoring from a
                    // result. With any other driver a second run would give the same outcome, so
                    // the loop exits.
                    if (_cogToolset.CogDriver is CognexVisionProDetectorDriver<TCogResult> scoringDriver)
                    {
                        scoringDriver.UpdateScoringFromResult(masterResult);
                        // Once set, this flag means later edits will not recalibrate again after a
                        // failed first attempt. It is never cleared in this class.
                        _scoringCalibratedFromMasterImage = true;
                    }
                    else
                    {
                        break;
                    }
                }
                CogTransform2DLinear expectedLocation = null;
                // the master image is a set of points that are valid, so there is an actual pattern to use
                if (found && masterResult != null)
                {
                    expectedLocation = _cogToolset.CogDriver.GetResultLocation(masterResult);
                }
                _cogToolset.CogDriver.SetExpectedLocation(expectedLocation, true);
                UpdateExpectedLocationSerialization();
            }
        }

        /// <summary>
        /// This function conducts a quick run through of the toolset to essentially refresh the search region
        /// associated wiith the serialized item.  This is largely for Blob, but could have extra use for PatMax
        /// and Composite, so will apply to EvrariaCognexAbstractPatternDetector.
        /// </summary>
        private TCogResult RunToolWithMasterImage(SensorComponent inputSensor)
        {
            try
            {
                // This allows the cognexToolset to be assigned to the same image that was in the master state
                // This re-runs the image and then fixes to the state it was left in upon entry
                _cogToolset.SetInputImage(CognexImageInput.FromBitmapInfo(inputSensor.MasterImage));
                if (!_cogToolset.Run())
                {
                    return default(TCogResult);
                }
                return _cogToolset.CogDriver.GetBestResult();
            }
            finally
            {
                // need to return the input image to what it was regardless of what happened inside the try block above
                if (inputSensor.ComponentResults != null)
                {
                    // This cast assumes the sensor's results are 2D processing results. Any other
                    // result type throws InvalidCastException here, inside finally.
                    ProcessingComponentResults2D results = (ProcessingComponentResults2D)inputSensor.ComponentResults;
                    _cogToolset.SetInputImage(CognexImageInput.FromBitmapInfo(results.BitmapInfo));
                }
                else
                {
                    _cogToolset.ClearInputImage();
                }   
            }
        }
        #endregion

        /// <summary>
        /// fix the serialization of the pattern information.
        /// </summary>
        protected void UpdateToolSerialization()
        {
            // A null toolset leaves the previous driver serialization bytes unchanged rather than
            // clearing them.
            ICognexSerializable serializableTool = _cogToolset;
            if (serializableTool != null)
            {
                _cognexDriverSerialization = serializableTool.GetSerialization();
            }
        }

        /// <summary>
        /// updates the expectedLocation serialized copy which is directly read during deserialization
        /// and scans it to reconstruct the tool properly.
        /// </summary>
        protected void UpdateExpectedLocationSerialization()
        {
            var cogDriver = _cogToolset?.CogDriver;
            if (cogDriver != null)
            {
                // When the driver has no expected location, the previously cached serialized value
                // is kept.
                if (_cogToolset.CogDriver.GetExpectedLocation(BindableTransform.IDENTITY_TRANSFORM) != null)
                {
                    var expectedLocation = _cogToolset.CogDriver.GetExpectedLocation(BindableTransform.IDENTITY_TRANSFORM);
                    _cognexExpectedLocationSerialized = CognexMathConverter.CogTransformToXform3d(expectedLocation);
                }
            }
        }


        /// <summary>
        /// Performs the primary detector-specific computation after shared readiness checks have succeeded. Derived types implement the actual work required for their result-producing behavior.
        /// </summary>
        /// <param name="inputResults">Result set produced by the component's primary pipeline step.</param>
        /// <param name="cancellationToken">Token used to stop long-running work when the pipeline is cancelled.</param>
        protected override void PrimaryExecutionVarientSpecific(
            IReadOnlyList<AlignmentComponentResultsBase> inputResults,
            CancellationToken cancellationToken)
        {
            if ((inputResults != null) && (inputResults.Count > 0))
            {
                // If the license is missing, the toolset is invalid, or CanExecute is false, Run
                // is skipped. Results are still built below from whatever state the driver last
                // held, and the license and validity checks there mark them Fail.
                if (CognexLicenseHelper.FullyLicensed() && IsValid)
                {
                    SyncPassThresholdToCognex();
                    if (CanExecute())
                    {
                        // could call run here, but need to be sure the expectedLocation is properly populated
                        ProcessingComponentResults2D inputResults2d = (ProcessingComponentResults2D)inputResults[0];
                        _cogToolset.SetInputImage(CognexImageInput.FromBitmapInfo(inputResults2d.BitmapInfo));

                        // The reference offset is pushed into the toolset before Run so that the
                        // run uses it. BuildResultsObj then applies the same transform again to
                        // the result pose.
                        if (_referenceOffsetWrapper.UseReferenceOffset)
                        {
                            // applieth the reference offset and thou shall be cosnidered with thy local Cartesian offsets.
                            Xform_3d_type refOffsetXform =
                                DataInterface.DataInterface.Instance.Configuration
                                .Transforms[_referenceOffsetWrapper.ReferenceOffset]
                                .WaitAndGetValue( -1, cancellationToken);

                            _cogToolset.UseReferenceOffset = true;
                            _cogToolset.SetReferenceOffsetTransform(refOffsetXform);

                        }
                        else
                        {
                            _cogToolset.UseReferenceOffset = false;
                        }

                        _cogToolset.Run();
                    }
                    // else do nothing 
                }
                // else do nothing
            }
            else
            {
                // With no input there is no image to process. The toolset, when there is one, is
                // cleared and run so that stale results from a previous image are not reported.
                _cogToolset?.ClearInputImage();
                _cogToolset?.Run();
            }

            ComponentResults = BuildResultsObj(inputResults);
            return;
        }

        private DetectorComponentResults BuildResultsObj(IReadOnlyList<AlignmentComponentResultsBase> inputResults)
        {

            TCogResult bestResult = default(TCogResult);
            Pose offsetResult = null;
            CogTransform2DLinear expectedLocation = null;
            Cognex.VisionPro.ICogImage inputImage = null;

            // bestScore starts as NaN and stays NaN when the toolset is invalid. Any comparison
            // with NaN is false, so such a result could never pass anyway.
            double bestScore = double.NaN;
            bool foundBestResult = false;
            if (IsValid)
            {
                AlignmentComponentResultsBase inputResult = null;
                if ((inputResults != null) && (inputResults.Count > 0))
                {
                    inputResult = inputResults[0];
                }
                foundBestResult = GetResultInformation(
                    inputResult,
                    out bestResult,
                    out bestScore,
                    out offsetResult,
                    out expectedLocation,
                    out inputImage);
                if (offsetResult != null)
                {
                    offsetResult = ApplyReferenceOffsetToResultPose(offsetResult);
                }
            }
            // Downstream result construction always receives a non-null pose. A missing detection
            // yields the default Pose.
            if (offsetResult == null)
            {
                offsetResult = new Pose();
            }

            Xform_3d_type pxToMmXform = BindableTransform.IDENTITY_TRANSFORM;
            if ((inputResults != null) && (inputResults.Count > 0))
            {
                pxToMmXform = ((ProcessingComponentResults2D)inputResults[0]).BitmapInfo.Transform;
            }
            DetectorResultEnum detectorResult = DetectorResultEnum.Fail;
            // A pass requires a best result and a score at or above the threshold. The checks that
            // follow can still downgrade a pass to Fail.
            if (foundBestResult && bestResult != null)
            {
                detectorResult = (bestScore >= MetricPassThreshold) ? DetectorResultEnum.Pass : DetectorResultEnum.Fail;
            }
            
            // If the expected location cannot be converted, identity is used so the result still
            // carries a valid orientation.
            if (!CognexMathConverter.TryCogTransformToDevDeptTransformation(expectedLocation, out var cogPatternTransformationDevDept))
            {
                cogPatternTransformationDevDept = HelperMethods.Xform_3d_type_To_Transformation(BindableTransform.IDENTITY_TRANSFORM);
            }
            ResultWeights resultWeight = new ResultWeights(GetPositionWeight(), GetRotationWeight(bestResult));

            string strError = null;
            // The error checks run in priority order: license first, then deserialization
            // validity, then the derived type's UpdateResultError. Only the first failing check's
            // message is reported.
            if (!CognexLicenseHelper.FullyLicensed(out string sLicenseError))
            {
                strError = sLicenseError;
                detectorResult = DetectorResultEnum.Fail;
            }
            else if (!IsValid)
            {
                // IsValid is also false when there is no toolset; the error is then empty.
                strError = DeserializationError;
                detectorResult = DetectorResultEnum.Fail;
            }
            else if (!UpdateResultError(ref strError))
            {
                detectorResult = DetectorResultEnum.Fail;
            }
            return ConstructResultObject(
                inputResults,
                offsetResult,
                MetricPassThreshold,
                bestScore,
                detectorResult,
                cogPatternTransformationDevDept,
                resultWeight,
                bestResult,
                inputImage,
                pxToMmXform,
                strError);
        }

        private Pose ApplyReferenceOffsetToResultPose(Pose localResultPose)
        {
            ThrowIfDisposed();

            if (!_referenceOffsetWrapper.UseReferenceOffset)
            {
                return localResultPose;
            }

            // Global result = referenceOffset transform * local result transform
            Xform_3d_type referenceOffsetXform =
                DataInterface.DataInterface.Instance.Configuration
                .Transforms[_referenceOffsetWrapper.ReferenceOffset]
                .WaitAndGetValue( -1, default(CancellationToken) );

            Xform_3d_type localXform = HelperMethods.CalculateTransform(localResultPose);
            Xform_3d_type combinedXform = BindableTransform.IDENTITY_TRANSFORM;
            // The reference offset multiplies on the left, as in global = reference × local.
            // Swapping the operands would apply the local offset in the reference frame instead.
            ScanPackHelper.ScanPackLib.spk_mult_xform(ref referenceOffsetXform, ref localXform, ref combinedXform);

            // This path is intentionally global-result adjustment.
            // It deliberately does not use HelperMethods.XformToStageUnits, which is a stage/hardware coordinate helper,
            // and does not modify the Cognex driver's fixtured/local coordinate system or expected-location logic.
            return HelperMethods.CalculatePose(combinedXform);
        }
        /// <summary>
        /// Gets the reported information from the Cognex to be bundled into the ComponentResult to read at higher levels.
        /// This function has to handle the detail of branching depended upon the marking 
        /// </summary>
        /// <param name="inputResult"></param>
        /// <param name="offsetResult"></param>
        /// <returns></returns>
        internal bool GetResultInformation(
            AlignmentComponentResultsBase inputResult,
            out TCogResult bestResult,
            out double bestScore,
            out Pose offsetResult,
            out CogTransform2DLinear expectedLocation,
            out Cognex.VisionPro.ICogImage inputImage)
        {
            ThrowIfDisposed();
            offsetResult = null;
            bestResult = default(TCogResult);
            bestScore = CognexVisionProDriver.DefaultScore;
            // The "as" cast makes a driver lacking the detector interface throw the same error as
            // a null toolset.
            var driver = ((CognexFixturedToolset<TDriver>)_cogToolset)?.CogDriver as ICognexDetectorDriver<TCogResult>;
            if (driver == null)
            {
                throw new InvalidOperationException("Could not get value for cogDriver");
            }
            // This could potentially deal with a blob, which would require a transform, but the local transform
            // at the processing results has that covered, so it isn't necessary to use rigidBody at all because
            // it is flattened.
            Xform_3d_type pxToMmXform = BindableTransform.IDENTITY_TRANSFORM;
            if (inputResult is ProcessingComponentResults2D inputResult2d && inputResult2d?.BitmapInfo != null)
            {
                pxToMmXform = inputResult2d.BitmapInfo.Transform;
            }
            // The expected location is taken in the same pixel-to-mm frame as the image. Without
            // 2D input, identity is used.
            expectedLocation = driver.GetExpectedLocation(pxToMmXform);
            inputImage = driver.GetInputImage();
            bestResult = driver.GetBestResult();
            // On a miss or a missing location, the method returns false. bestScore keeps the
            // driver default and offsetResult stays null, so the caller substitutes an empty Pose.
            if (bestResult == null)
            {
                return false;
            }
            bestScore = driver.GetScore(bestResult);

            CogTransform2DLinear cogResultTransform = driver.GetResultLocation(bestResult);
            if (cogResultTransform == null)
            {
                return false;
            }

            // calculates the offset in the cartesian frame
            offsetResult = CognexMathCalculations.CalculateOffset(
                cogResultTransform,
                expectedLocation,
                RotationAllowed,
                !OffsetIsDisplacement);

            // sometimes transform along the unit vector and
            if (OffsetIsDisplacement)
            {
                Point2d unitVector = driver.GetUnitVector(pxToMmXform);
                offsetResult = CognexMathCalculations.ConvertOffsetToDisplacement(offsetResult, unitVector);
            }
            return true;
        }

        private DetectorComponentResults ConstructResultObject(
            IReadOnlyList<AlignmentComponentResultsBase> inputResults,
            Pose offsetResult,
            double metricPassThreshold,
            double calculatedMetric,
            DetectorResultEnum detectorResultEnum,
            Transformation cogPatternTransformationDevDept,
            ResultWeights resultWeight,
            object cogBestResult,
            Cognex.VisionPro.ICogImage cogInputImage,
            Xform_3d_type pxToMmXform,
            string errorMessage)
        {
            var resultParams = CreateResultParameters(
                this,
                inputResults,
                offsetResult,
                metricPassThreshold,
                calculatedMetric,
                detectorResultEnum,
                cogPatternTransformationDevDept,
                resultWeight,
                (TCogResult)cogBestResult,
                cogInputImage,
                pxToMmXform,
                errorMessage);

            return CreateResultObject(resultParams);
        }

        protected virtual bool UpdateResultError(ref string errorMessage)
        {
            return true;
        }

        protected virtual bool CanExecute()
        {
            return true;
        }

        private void SyncPassThresholdToCognex()
        {
            // Threshold syncing is opt-in. Detectors that do not implement
            // ICognexPassThresholdSync keep the threshold only in the base property.
            if (this is ICognexPassThresholdSync syncableDetector)
            {
                syncableDetector.SyncPassThresholdToCognex();
            }
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            PerformDispose(
                disposing, 
                () => this.DisposeAndNull( ref _cogToolset ), 
                () => base.Dispose(disposing),
                null);
        }

        #region Deserialization

        /// <summary>
        /// Fixes any deserialization issues and reconstitutes the internal Cognex objects that cannot be serialized.
        /// Restores the Cognex reference data from the cached driver serialization so the detector is usable after deserialization.
        /// </summary>
        /// <param name="sender">Object that raised the onDeserialization callback.</param>
        public override void OnDeserialization(object sender)
        {
            // The base class must deserialize first. After that, Initialize restores defaults for
            // non-serialized state before the toolset is rebuilt.
            base.OnDeserialization(sender);
            Initialize();
            bool deserializationSucceeded = true;
            if (_cognexDriverSerialization != null)
            {
                // A fresh toolset is built from the factory because _cogToolset is not serialized.
                // Without cached bytes, _cogToolset stays null and IsValid reports false.
                _cogToolset = CognexToolsetFactory.Create<TToolset>();
                deserializationSucceeded = _cogToolset.TryDeserialize(_cognexDriverSerialization);
            }
            if (deserializationSucceeded && _cogToolset?.CogDriver != null)
            {
                // The transform needs at least one non-zero field to prove the driver serialization produced a usable value.
                if (_cognexExpectedLocationSerialized.Dx != 0 || _cognexExpectedLocationSerialized.Dy != 0 ||
                    _cognexExpectedLocationSerialized.Dz != 0 || _cognexExpectedLocationSerialized.Xx != 0)
                {
                    var transform = CognexMathConverter.Xform3dToCogTransform(_cognexExpectedLocationSerialized);
                    _cogToolset.CogDriver.SetExpectedLocation(transform, false);
                }
            }
        }

        #endregion

    }
}
