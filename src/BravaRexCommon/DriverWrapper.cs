/*
 * Opens a driver device once, in the constructor, and sends it I/O control requests until Dispose
 * closes the handle. Every DeviceIoControl overload ends in the byte-array overload. That overload
 * checks IsValid, calls kernel32, and returns 0 on success or the last Win32 error. Object inputs
 * are turned into raw bytes by StructSerializer. Struct outputs are read back from a buffer the
 * size of the struct. Where kernel32 is missing, construction only logs a warning and IsValid
 * stays false.
 */
namespace BravaRex.Common
{
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.Win32.SafeHandles;

    /// <summary>
    /// Opens a driver's device by name and sends it I/O control requests. Where the device (or the
    /// Windows API) is missing, the handle stays invalid and <see cref="IsValid"/> is false.
    /// </summary>
    public abstract class DriverWrapper : IDriverWrapper
    {
        private const uint GenericRead = 0x80000000;
        private const uint GenericWrite = 0x40000000;
        /// <summary>
        /// OPEN_EXISTING makes CreateFile fail when the device is absent instead of creating a
        /// file.
        /// </summary>
        private const uint OpenExisting = 3;

        private readonly SafeFileHandle handle;

        /// <summary>
        /// Initializes a new instance of the <see cref="DriverWrapper"/> class.
        /// </summary>
        /// <param name="deviceName">The device path, such as \\.\Name.</param>
        protected DriverWrapper(string deviceName)
        {
            try
            {
                // Share mode 0 asks for exclusive access. A failed open returns an invalid handle
                // rather than throwing, and IsValid reports it.
                this.handle = CreateFile(deviceName, GenericRead | GenericWrite, 0, IntPtr.Zero, OpenExisting, 0, IntPtr.Zero);
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
                // The handle stays null here, which is why IsValid and Dispose test for null.
                Log.LogWarning("Driver {0} cannot be opened here: {1}", deviceName, e.Message);
            }
        }

        /// <inheritdoc/>
        public bool IsValid
        {
            get { return this.handle != null && !this.handle.IsInvalid && !this.handle.IsClosed; }
        }

        /// <inheritdoc/>
        public long DeviceIoControl(uint ioControlCode, byte[] inBuffer, uint inBufferSize, ref byte[] outBuffer, uint outBufferSize, ref uint bytesReturned, IntPtr overlapped)
        {
            if (!this.IsValid)
            {
                throw new DriverAccessException("Driver is not open");
            }

            // Because SetLastError is true, the Win32 error code of a failed call is still
            // available to read here.
            return DeviceIoControl(this.handle, ioControlCode, inBuffer, inBufferSize, outBuffer, outBufferSize, out bytesReturned, overlapped) ? 0 : Marshal.GetLastWin32Error();
        }

        /// <inheritdoc/>
        public long DeviceIoControl(uint ioControlCode, object input, ref byte[] outBuffer)
        {
            var inBuffer = input == null ? null : StructSerializer.RawSerialize(input);
            uint bytesReturned = 0;
            // Buffer sizes come from the array lengths, with null arrays sized 0. The byte count
            // the call returns is dropped.
            return this.DeviceIoControl(ioControlCode, inBuffer, inBuffer == null ? 0u : (uint)inBuffer.Length, ref outBuffer, outBuffer == null ? 0u : (uint)outBuffer.Length, ref bytesReturned, IntPtr.Zero);
        }

        /// <inheritdoc/>
        public long DeviceIoControl(uint ioControlCode, object input)
        {
            byte[] outBuffer = null;
            return this.DeviceIoControl(ioControlCode, input, ref outBuffer);
        }

        /// <inheritdoc/>
        public long DeviceIoControl<T>(uint ioControlCode, out T output) where T : struct
        {
            return this.DeviceIoControl(ioControlCode, null, out output);
        }

        /// <inheritdoc/>
        public long DeviceIoControl<T>(uint ioControlCode, object input, out T output) where T : struct
        {
            // The buffer holds the marshalled size of T. Output is decoded whatever the status, so
            // callers must check the returned status before using it.
            var outBuffer = new byte[Marshal.SizeOf(typeof(T))];
            var status = this.DeviceIoControl(ioControlCode, input, ref outBuffer);
            output = StructSerializer.RawDeserialize<T>(outBuffer, 0);
            return status;
        }

        /// <summary>
        /// Closes the device handle.
        /// </summary>
        public void Dispose()
        {
            // Once disposed, IsClosed makes IsValid false, so later requests throw
            // DriverAccessException.
            if (this.handle != null)
            {
                this.handle.Dispose();
            }
        }

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool DeviceIoControl(SafeFileHandle device, uint ioControlCode, byte[] inBuffer, uint inBufferSize, [Out] byte[] outBuffer, uint outBufferSize, out uint bytesReturned, IntPtr overlapped);
    }
}
