namespace BravaRex.Common
{
    using System;

    /// <summary>
    /// An open handle to a kernel driver and the I/O control requests sent through it. Each call
    /// returns 0 on success or the failing Win32 error.
    /// </summary>
    public interface IDriverWrapper : IDisposable
    {
        /// <summary>
        /// Gets a value indicating whether the driver was opened.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Sends raw buffers to the driver.
        /// </summary>
        /// <param name="ioControlCode">The control code.</param>
        /// <param name="inBuffer">The input bytes.</param>
        /// <param name="inBufferSize">The input size.</param>
        /// <param name="outBuffer">The output bytes.</param>
        /// <param name="outBufferSize">The output size.</param>
        /// <param name="bytesReturned">The count of bytes the driver wrote.</param>
        /// <param name="overlapped">The overlapped structure, or zero.</param>
        /// <returns>0 or the error.</returns>
        long DeviceIoControl(uint ioControlCode, byte[] inBuffer, uint inBufferSize, ref byte[] outBuffer, uint outBufferSize, ref uint bytesReturned, IntPtr overlapped);

        /// <summary>
        /// Sends a structure (or nothing, when null) and fills the whole output buffer.
        /// </summary>
        /// <param name="ioControlCode">The control code.</param>
        /// <param name="input">The input structure, or null.</param>
        /// <param name="outBuffer">The output bytes.</param>
        /// <returns>0 or the error.</returns>
        long DeviceIoControl(uint ioControlCode, object input, ref byte[] outBuffer);

        /// <summary>
        /// Sends a structure and reads nothing back.
        /// </summary>
        /// <param name="ioControlCode">The control code.</param>
        /// <param name="input">The input structure.</param>
        /// <returns>0 or the error.</returns>
        long DeviceIoControl(uint ioControlCode, object input);

        /// <summary>
        /// Sends nothing and reads a structure back.
        /// </summary>
        /// <typeparam name="T">The output structure.</typeparam>
        /// <param name="ioControlCode">The control code.</param>
        /// <param name="output">The output structure.</param>
        /// <returns>0 or the error.</returns>
        long DeviceIoControl<T>(uint ioControlCode, out T output) where T : struct;

        /// <summary>
        /// Sends a structure and reads a structure back.
        /// </summary>
        /// <typeparam name="T">The output structure.</typeparam>
        /// <param name="ioControlCode">The control code.</param>
        /// <param name="input">The input structure.</param>
        /// <param name="output">The output structure.</param>
        /// <returns>0 or the error.</returns>
        long DeviceIoControl<T>(uint ioControlCode, object input, out T output) where T : struct;
    }
}
