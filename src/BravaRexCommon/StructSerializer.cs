namespace BravaRex.Common
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Copies blittable structures to and from the raw byte buffers the drivers exchange.
    /// </summary>
    public static class StructSerializer
    {
        /// <summary>
        /// Returns the bytes of a structure in its marshalled layout.
        /// </summary>
        /// <param name="value">The structure.</param>
        /// <returns>The raw bytes.</returns>
        public static byte[] RawSerialize(object value)
        {
            var size = Marshal.SizeOf(value);
            var buffer = new byte[size];
            var handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                Marshal.StructureToPtr(value, handle.AddrOfPinnedObject(), false);
            }
            finally
            {
                handle.Free();
            }

            return buffer;
        }

        /// <summary>
        /// Reads a structure from raw bytes at the given position.
        /// </summary>
        /// <typeparam name="T">The structure type.</typeparam>
        /// <param name="data">The raw bytes.</param>
        /// <param name="position">The offset of the structure in the bytes.</param>
        /// <returns>The structure.</returns>
        public static T RawDeserialize<T>(byte[] data, int position)
        {
            var size = Marshal.SizeOf(typeof(T));
            if (size > data.Length - position)
            {
                throw new ArgumentException("Buffer is too small for " + typeof(T).Name);
            }

            var handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                return (T)Marshal.PtrToStructure(new IntPtr(handle.AddrOfPinnedObject().ToInt64() + position), typeof(T));
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
