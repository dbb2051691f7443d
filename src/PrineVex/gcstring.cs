/*
 * Defines a fixed-size value type with no declared fields whose copy and destroy operations both
 * pass their pointers straight to Module1.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace PrineVex
{
	/// <summary>
	/// Size reserves 72 bytes even though no fields are declared.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size=72)]
	[UnsafeValueType]
	[NativeCppClass]
	internal struct gcstring
	{
		[SpecialName]
		public static unsafe void MarshalCopy(gcstring* target, gcstring* source)
		{
			Module1.yu(target, source);
		}

		[SpecialName]
		public static unsafe void MarshalDestroy(gcstring* target)
		{
			Module1.yw(target);
		}
	}
}
