using System;
using System.Collections.Generic;
using System.ComponentModel;
using Cognex.VisionPro;
using Cognex.VisionPro.Blob;
using Cognex.VisionPro.Caliper;
using Cognex.VisionPro.PMAlign;
using devDept.Geometry;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.AlignmentObjects.AlignmentComponentResults.ResultWeighting;
using PriraTor.AlignmentObjects.AlignmentComponentResults.ResultsParameters;
using PriraTor.AlignmentObjects.CognexDrivers;
using PriraTor.AlignmentObjects.CognexDrivers.Base;
using PriraTor.AlignmentObjects.CognexDrivers.Factory;
using PriraTor.AlignmentObjects.CognexDrivers.Toolsets;
using PriraTor.AlignmentObjects.HelperClasses;
using ScanPackHelper;

namespace PriraTor.AlignmentObjects.Components.Detectors;

/// <summary>
/// A Cognex detector on one tool: it makes the tool's toolset when it is made (or restored), and
/// its result weighs the x-y position, and the rotation when the tool finds one.
/// </summary>
[Serializable]
public abstract class DetectorCognexTool<TDriver, TCogTool, TCogResult> : DetectorCognex<CognexFixturedToolset<TDriver>, TDriver, TCogTool, TCogResult,
	DetectorCognexComponentResultsParameters<TCogResult>, DetectorCognexComponentResults<TCogResult>>
	where TDriver : CognexVisionProDetectorDriver<TCogResult>
	where TCogTool : CogToolBase
	where TCogResult : CogObjectBase
{
	public DetectorCognexTool()
	{
	}

	public DetectorCognexTool(string name, Guid guid)
		: base(name, guid)
	{
	}

	protected override void Initialize()
	{
		_cogToolset ??= CognexToolsetFactory.Create<CognexFixturedToolset<TDriver>>();
		base.Initialize();
	}

	protected override Point_3d_type GetPositionWeight() => new Point_3d_type { x = 1, y = 1 };

	protected override Point_3d_type GetRotationWeight(TCogResult cogBestResult) => new Point_3d_type { z = RotationAllowed ? 1 : 0 };

	protected override DetectorCognexComponentResultsParameters<TCogResult> CreateResultParameters(AlignmentComponent sourceComponent,
		IReadOnlyList<AlignmentComponentResultsBase> parentResults, Pose resultPose, double passMetricThreshold, double calculatedMetric,
		DetectorResultEnum detectorResults, Transformation detectorOrientation, ResultWeights resultWeight, TCogResult cognexResults,
		ICogImage inputImage, Xform_3d_type pxToMmXform, string errorMessage) =>
		new DetectorCognexComponentResultsParameters<TCogResult>(sourceComponent, parentResults, resultPose, passMetricThreshold, calculatedMetric,
			detectorResults, detectorOrientation, resultWeight, cognexResults, inputImage, pxToMmXform, errorMessage);

	protected override DetectorCognexComponentResults<TCogResult> CreateResultObject(DetectorCognexComponentResultsParameters<TCogResult> resultParams) =>
		new DetectorCognexComponentResults<TCogResult>(resultParams);
}

/// <summary>
/// Finds a trained pattern with its angle (PatMax).
/// </summary>
[Serializable]
public class DetectorCognexPatMax : DetectorCognexTool<CognexPMAlignDriver, CogPMAlignTool, CogPMAlignResult>
{
	public DetectorCognexPatMax()
	{
	}

	public DetectorCognexPatMax(string name, Guid guid)
		: base(name, guid)
	{
	}

	/// <summary>
	/// Set by the tool editor: whether its last edit changed the pattern's train image.
	/// </summary>
	[Browsable(false)]
	public bool TrainingWasUpdated { get; set; }

	protected internal override bool OffsetIsDisplacement => false;

	protected internal override bool RotationAllowed => true;

	protected override void SetToolEnum() => Tool = AlignmentComponentTools.DetectorCognexPatMax;
}

/// <summary>
/// Finds an edge along the caliper's direction; the offset is a displacement along it.
/// </summary>
[Serializable]
public class DetectorCognexCaliper : DetectorCognexTool<CognexCaliperDriver, CogCaliperTool, CogCaliperResult>
{
	public DetectorCognexCaliper()
	{
	}

	public DetectorCognexCaliper(string name, Guid guid)
		: base(name, guid)
	{
	}

	protected internal override bool OffsetIsDisplacement => true;

	protected internal override bool RotationAllowed => false;

	protected override void SetToolEnum() => Tool = AlignmentComponentTools.DetectorCognexCaliper;
}

/// <summary>
/// Finds a blob; the offset is its position, without an angle.
/// </summary>
[Serializable]
public class DetectorCognexBlob : DetectorCognexTool<CognexBlobDriver, CogBlobTool, CogBlobResult>
{
	public DetectorCognexBlob()
	{
	}

	public DetectorCognexBlob(string name, Guid guid)
		: base(name, guid)
	{
	}

	protected internal override bool OffsetIsDisplacement => false;

	protected internal override bool RotationAllowed => false;

	protected override void SetToolEnum() => Tool = AlignmentComponentTools.DetectorCognexBlob;
}

/// <summary>
/// Finds a line: its displacement across the search direction and its angle.
/// </summary>
[Serializable]
public class DetectorCognexFindLine : DetectorCognexTool<CognexFindLineDriver, CogFindLineTool, CogFindLineResult>
{
	public DetectorCognexFindLine()
	{
	}

	public DetectorCognexFindLine(string name, Guid guid)
		: base(name, guid)
	{
	}

	protected internal override bool OffsetIsDisplacement => true;

	protected internal override bool RotationAllowed => true;

	protected override void SetToolEnum() => Tool = AlignmentComponentTools.DetectorCognexFindLine;
}

/// <summary>
/// Finds a circle; the offset is its centre.
/// </summary>
[Serializable]
public class DetectorCognexFindCircle : DetectorCognexTool<CognexFindCircleDriver, CogFindCircleTool, CogFindCircleResult>
{
	public DetectorCognexFindCircle()
	{
	}

	public DetectorCognexFindCircle(string name, Guid guid)
		: base(name, guid)
	{
	}

	protected internal override bool OffsetIsDisplacement => false;

	protected internal override bool RotationAllowed => false;

	protected override void SetToolEnum() => Tool = AlignmentComponentTools.DetectorCognexFindCircle;
}
