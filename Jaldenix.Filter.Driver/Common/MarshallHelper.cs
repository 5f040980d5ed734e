using System;
using System.Runtime.InteropServices;

namespace Jaldenix.Filter.Common
{
    public static class MarshallHelper
    {
        /// <summary>
        /// Maps the bytes onto the structure's layout; bytes missing at the end read as zero.
        /// </summary>
        public static T DeserializeStructure<T>(byte[] data) where T : struct
        {
            byte[] buffer = new byte[Marshal.SizeOf(typeof(T))];
            Array.Copy(data, buffer, Math.Min(data.Length, buffer.Length));
            GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                return (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
