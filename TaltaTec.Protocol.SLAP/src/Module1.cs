using System;
using System.Runtime.InteropServices;

namespace TaltaTec.Protocol.SLAP
{
    /// <summary>
    /// Global helpers of the front.
    /// </summary>
    internal static class Module1
    {
        /// <summary>
        /// Copies a C string of the engine into a String; a null pointer gives null.
        /// </summary>
        public static unsafe String StringFromCString(sbyte* text)
        {
            return text == null ? null : Marshal.PtrToStringAnsi((IntPtr)text);
        }
    }
}
