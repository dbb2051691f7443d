namespace PriraTor.AlignmentObjects.Components.Interfaces;

/// <summary>
/// A detector that runs a Cognex tool, as the tool editor sees it.
/// </summary>
public interface ICognexDetector
{
	string DeserializationError { get; }

	bool IsValid { get; }

	/// <summary>
	/// Called when the tool editor has changed the tool.
	/// </summary>
	void AfterUiEdit();
}

/// <summary>
/// A Cognex detector whose tool keeps its own copy of the pass threshold.
/// </summary>
public interface ICognexPassThresholdSync
{
	void SyncPassThresholdToCognex();
}
