using System;

namespace PriraTor.AlignmentObjects.Components.Operators;

/// <summary>
/// A component that turns its input image(s) into a new image.
/// </summary>
[Serializable]
public abstract class OperatorComponent : AlignmentComponent
{
	public OperatorComponent()
	{
		ComponentType = AlignmentComponentTypes.Operator;
	}

	public OperatorComponent(string name)
		: base(name)
	{
		ComponentType = AlignmentComponentTypes.Operator;
	}

	public OperatorComponent(string name, Guid guid)
		: base(name, guid)
	{
		ComponentType = AlignmentComponentTypes.Operator;
	}
}
