using Microsoft.Win32.SafeHandles;
using System.Security;

namespace CoveUnmanaged
{
    /// <summary>
    /// Interface to use to peek and place into native buffer types.
    /// </summary>
    public interface IFromNative
    {

        /// <summary>
        /// Peeks well formed managed type from pointer to native buffer.
        /// </summary>
        /// <param name="ptr">Pointer to the base native buffer type.</param>
        /// <param name="length">Length of pointer to the native buffer type.</param>
        unsafe void FromNative(void* ptr, uint length);

    }
}
