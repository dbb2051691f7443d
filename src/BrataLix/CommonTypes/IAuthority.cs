/*
 * Declares a single read-only short value exposed through Get.
 */
namespace BrataLix.CommonTypes
{
    public interface IAuthority
    {
        short Get { get; }
    }
}
