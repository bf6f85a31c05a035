using Microsoft.Win32.SafeHandles;
using System.Security;

namespace CoveUnmanaged
{
    /// <summary>
    /// Interface to use to peek and place into native buffer types.
    /// </summary>
    public interface IToNative
    {
        /// <summary>
        /// Constructs an allocated well formed native buffer type.
        /// </summary>
        unsafe _NativeBuffer* ToNativeBufferNew();
    }
}
