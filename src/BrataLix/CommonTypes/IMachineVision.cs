/*
 * Declares untyped image processing plus a NumMVObjects count.
 */
namespace BrataLix.CommonTypes
{
    public interface IMachineVision
    {
        int NumMVObjects { get; }
        object Process(object image);
    }
}
