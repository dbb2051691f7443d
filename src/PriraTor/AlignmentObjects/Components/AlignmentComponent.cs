using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using PriraTor.AlignmentObjects.AlignmentComponentResults;
using PriraTor.EVRARIACommon.Events;
using PriraTor.EVRARIACommon.Helpers;
using PriraTor.Properties;
using Utilities;

namespace PriraTor.AlignmentObjects.Components;

/// <summary>
/// A link of an alignment object's chain: a sensor, operator or detector. Each execution cycle
/// (ended by a reset) runs the component once, after its inputs: the preload step when
/// ShouldRunPreload() asks for it, then the primary step, which sets ComponentResults. Exceptions
/// are kept in CaughtException, and the status tells whether the results are usable.
/// </summary>
[Serializable]
public abstract class AlignmentComponent : DisposeBase, System.Runtime.Serialization.IDeserializationCallback
{
	[NonSerialized] private object executionLock;
	[NonSerialized] private Task primaryExecution;
	[NonSerialized] private bool preloadDone;
	[NonSerialized] private CancellationTokenSource cancellationSource;

	/// <summary>
	/// When the measured execution started (TimeKeeper µs); 0 until the cycle starts. A camera
	/// sensor sets it when it queues its capture.
	/// </summary>
	[NonSerialized] protected long _startTimeUs;

	public AlignmentComponent()
		: this(null, Guid.NewGuid())
	{
	}

	public AlignmentComponent(string name)
		: this(name, Guid.NewGuid())
	{
	}

	public AlignmentComponent(string name, Guid guid)
	{
		Name = name;
		Guid = guid;
		SetToolEnum();
	}

	[DisplayNameLocalizedML(typeof(Resources), "ComponentNameDisplayName")]
	public string Name { get; set; }

	[Browsable(false)]
	public Guid Guid { get; set; }

	[DisplayNameLocalizedML(typeof(Resources), "ComponentToolDisplayName")]
	[TypeConverter(typeof(DataConverters.ToolDataConverter))]
	public AlignmentComponentTools Tool { get; set; }

	[Browsable(false)]
	public AlignmentComponentTypes ComponentType { get; set; }

	[Browsable(false)]
	public SensorCategories SensorCategory { get; set; }

	[Browsable(false)]
	[XmlIgnore]
	public AlignmentObject Parent { get; set; }

	/// <summary>
	/// Whether the job that holds the alignment object may use this component's results.
	/// </summary>
	[Browsable(false)]
	public bool AvailableInJob { get; set; }

	/// <summary>
	/// When set, an execution uses the inputs' present results instead of running them first.
	/// </summary>
	[Browsable(false)]
	[field: NonSerialized]
	public bool ExecuteComponentOnly { get; set; }

	/// <summary>
	/// The components whose results this one takes, in input order.
	/// </summary>
	[Browsable(false)]
	public List<AlignmentComponent> InputComponents { get; set; } = new List<AlignmentComponent>();

	/// <summary>
	/// The components that take this one as an input; the alignment object keeps it.
	/// </summary>
	[Browsable(false)]
	[XmlIgnore]
	public List<AlignmentComponent> OutputUsers { get; set; } = new List<AlignmentComponent>();

	/// <summary>
	/// The inputs' present results, in input order.
	/// </summary>
	[Browsable(false)]
	public List<AlignmentComponentResultsBase> InputResults => InputComponents.Select(c => c?.ComponentResults).ToList();

	[Browsable(false)]
	[XmlIgnore]
	[field: NonSerialized]
	public AlignmentComponentResultsBase ComponentResults { get; set; }

	[Browsable(false)]
	[XmlIgnore]
	[field: NonSerialized]
	public AlignmentComponentResultsBase PreloadResults { get; set; }

	[Browsable(false)]
	[XmlIgnore]
	[field: NonSerialized]
	public AlignmentComponentStatus AlignmentComponentStatus { get; private set; }

	[Browsable(false)]
	[XmlIgnore]
	[field: NonSerialized]
	public Exception CaughtException { get; private set; }

	[Browsable(false)]
	public bool CancellationRequested => cancellationSource?.IsCancellationRequested == true;

	[field: NonSerialized]
	public event GenericDelegate<AlignmentComponent> ComponentStarted;

	[field: NonSerialized]
	public event GenericDelegate<AlignmentComponent> ComponentCompleted;

	/// <summary>
	/// Overlay graphics for the result image: a path, a line width and a colour.
	/// </summary>
	[field: NonSerialized]
	public event Action<GraphicsPath, int, Color> ComponentAddGraphics;

	[field: NonSerialized]
	public event Action ComponentClearGraphics;

	private object ExecutionLock => LazyInitializer.EnsureInitialized(ref executionLock);

	private CancellationTokenSource CancellationSource => LazyInitializer.EnsureInitialized(ref cancellationSource);

	/// <summary>
	/// Runs this component's execution for the present cycle and returns its task; a second call
	/// in the same cycle returns the same task. Unless ExecuteComponentOnly is set, the inputs run
	/// first. The task does not fault: a failure is in CaughtException and the status.
	/// </summary>
	public Task ComponentExecutePrimary()
	{
		lock (ExecutionLock)
		{
			return primaryExecution ??= ExecutePrimaryAfterInputsAsync();
		}
	}

	private async Task ExecutePrimaryAfterInputsAsync()
	{
		if (!ExecuteComponentOnly)
		{
			await Task.WhenAll(InputComponents.Where(c => c != null).Select(c => c.ComponentExecutePrimary())).ConfigureAwait(false);
		}
		await Task.Run(ExecutePrimary).ConfigureAwait(false);
	}

	private void ExecutePrimary()
	{
		if (_startTimeUs == 0)
		{
			_startTimeUs = TimeKeeper.GetMicroseconds();
		}
		ComponentStarted?.Invoke(this);
		var cancellationToken = CancellationSource.Token;
		try
		{
			cancellationToken.ThrowIfCancellationRequested();
			ComponentExecutePreload();
			if (CaughtException == null)
			{
				PrimaryExecutionVarientSpecific(InputResults, cancellationToken);
			}
		}
		catch (Exception ex)
		{
			CaughtException = ex;
		}

		if (ComponentResults != null)
		{
			ComponentResults.ComponentExecutionTimeMs = (TimeKeeper.GetMicroseconds() - _startTimeUs) / 1000.0;
		}
		AlignmentComponentStatus = CaughtException == null && ComponentResults?.IsInFailureCondition == false
			? AlignmentComponentStatus.Pass
			: AlignmentComponentStatus.Fail;
		ComponentCompleted?.Invoke(this);
	}

	/// <summary>
	/// Runs the preload step once a cycle when the component asks for it. The alignment object
	/// may call this for all components before it queues the sensors' captures.
	/// </summary>
	public void ComponentExecutePreload()
	{
		if (preloadDone || !ShouldRunPreload())
		{
			return;
		}
		preloadDone = true;
		try
		{
			PreloadExecutionVarientSpecific(InputResults, CancellationSource.Token);
		}
		catch (Exception ex)
		{
			CaughtException = ex;
		}
	}

	/// <summary>
	/// Cancels the present execution; the component ends it with an OperationCanceledException in
	/// CaughtException.
	/// </summary>
	public void CancelExecution() => CancellationSource.Cancel();

	/// <summary>
	/// Starts a new cycle: results, status, time and cancellation are cleared, and the next
	/// ComponentExecutePrimary runs again.
	/// </summary>
	public virtual void ResetComponentPrimaryExecution(bool fromUi = false)
	{
		lock (ExecutionLock)
		{
			primaryExecution = null;
		}
		preloadDone = false;
		_startTimeUs = 0;
		ComponentResults = null;
		PreloadResults = null;
		CaughtException = null;
		AlignmentComponentStatus = AlignmentComponentStatus.None;
		if (cancellationSource?.IsCancellationRequested == true)
		{
			cancellationSource = new CancellationTokenSource();
		}
	}

	/// <summary>
	/// Resets this component and, recursively, its inputs.
	/// </summary>
	public void RecursiveResetComponentPrimaryExecution()
	{
		ResetComponentPrimaryExecution();
		foreach (var input in InputComponents.Where(c => c != null))
		{
			input.RecursiveResetComponentPrimaryExecution();
		}
	}

	/// <summary>
	/// Releases what this component holds when it leaves its alignment object.
	/// </summary>
	public virtual void DeleteComponent()
	{
		InputComponents.Clear();
		OutputUsers.Clear();
		ComponentResults = null;
		PreloadResults = null;
	}

	protected void OnComponentAddGraphics(GraphicsPath path, int width, Color color) => ComponentAddGraphics?.Invoke(path, width, color);

	protected void OnComponentClearGraphics() => ComponentClearGraphics?.Invoke();

	/// <summary>
	/// Produces ComponentResults from the inputs' results.
	/// </summary>
	protected abstract void PrimaryExecutionVarientSpecific(IReadOnlyList<AlignmentComponentResultsBase> inputResults, CancellationToken cancellationToken);

	protected virtual void PreloadExecutionVarientSpecific(IReadOnlyList<AlignmentComponentResultsBase> inputResults, CancellationToken cancellationToken)
	{
	}

	protected virtual bool ShouldRunPreload() => false;

	/// <summary>
	/// Sets Tool to this class's tool.
	/// </summary>
	protected abstract void SetToolEnum();

	/// <summary>
	/// Prepares a component for a run without saved state; returns true when it changed something.
	/// </summary>
	internal virtual bool PrepareColdStart() => false;

	public virtual void OnDeserialization(object sender)
	{
		SetToolEnum();
		InputComponents ??= new List<AlignmentComponent>();
		OutputUsers ??= new List<AlignmentComponent>();
	}
}
