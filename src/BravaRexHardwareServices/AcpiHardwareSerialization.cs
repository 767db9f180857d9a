using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using BravaRex.Common;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Serializes and deserializes ACPI driver requests and responses
    /// </summary>
    public static class AcpiHardwareSerialization
    {
        /// <summary>
        /// Convert serialized available control information into high level objects.
        /// </summary>
        /// <param name="data">Serialized data as provided by the ACPI driver.</param>
        /// <returns>An enumeration of available controls</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Assertion covers this.")]
        public static IEnumerable<AcpiControlInfo> FromGetAvailableControls(byte[] data)
        {
            // Only null is rejected here. A buffer shorter than the 4-byte header gives a negative
            // count, so the loop never runs and an empty list comes back.
            Contract.Assert(data != null, "Provided data array must not be null");

            // Use a list for convenience.. normally this is bad, but this is most likely going to be an
            // unmanaged approach anyway.
            var ret = new List<AcpiControlInfo>();

            // Trailing bytes that do not fill a whole record are dropped by the integer division
            // in the loop header.
            int dataLength = data.Length;
            // The record size is the marshalled size, not the managed size, so the struct layout
            // attributes of AcpiControlInfo fix the wire format.
            int size = Marshal.SizeOf(typeof(AcpiControlInfo));

            // length = numberOfrecords x recordSize + 4 (for stringbuilder error code)
            for (int count = (dataLength - 4) / size, i = 0; i < count; i++)
            {
                // current offset
                int offset = i * size + 4;

                // Worked example: with a record size of 16 and a 52-byte buffer, the count is (52
                // - 4) / 16 = 3, at offsets 4, 20 and 36.
                Contract.Assert(offset < dataLength, "Current offset must be within the data's boundaries");

                // Marshall to object and add to the list.
                var control = StructSerializer.RawDeserialize<AcpiControlInfo>(data, offset);
                // Records are added in buffer order, and callers may rely on that order matching
                // the driver's.
                ret.Add(control);
            }

            return ret;
        }

        /// <summary>
        /// Inverse of FromGetAvailableControls. The first 4 bytes are left zero in the error code
        /// slot, so a round trip reports success with the same records.
        /// </summary>
        public static byte[] ToGetAvailableControls(IEnumerable<AcpiControlInfo> controls)
        {
            Contract.Assert(controls != null, "Provided control enumeration must not be null");
            // The enumeration is materialized once, so the count and the indexed copies below see
            // the same items.
            List<AcpiControlInfo> controlsList = controls.ToList();

            int size = Marshal.SizeOf(typeof(AcpiControlInfo));
            // Worked example: 3 records of 16 bytes give 3 * 16 + 4 = 52 bytes. An empty input
            // gives a 4-byte buffer holding only the zero code.
            var ret = new byte[(controlsList.Count * size) + 4];

            for (int i = 0; i < controlsList.Count; i++)
            {
                // Exactly size bytes are copied per record, so each record starts at 4 + i * size,
                // as FromGetAvailableControls expects.
                Array.Copy(StructSerializer.RawSerialize(controlsList[i]), 0, ret, (i * size) + 4, size);
            }

            return ret;
        }

        /// <summary>
        /// Convert serialized supported discrete value information into high level objects.
        /// </summary>
        /// <param name="data">Serialized data as provided by the ACPI driver.</param>
        /// <returns>An enumeration of supported discrete values</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Assertion covers this.")]
        public static IEnumerable<AcpiDiscreteValue> FromGetSupportedDiscreteValues(byte[] data)
        {
            // Same layout as available controls: a 4-byte code, then fixed-size AcpiDiscreteValue
            // records. An undersized buffer yields an empty list.
            Contract.Assert(data != null, "Provided data array must not be null");

            // Use a list for convenience.. normally this is bad, but this is most likely going to be an
            // unmanaged approach anyway.
            var ret = new List<AcpiDiscreteValue>();

            int dataLength = data.Length;
            // Marshalled size of AcpiDiscreteValue sets the record stride. A partial trailing
            // record is ignored.
            int size = Marshal.SizeOf(typeof(AcpiDiscreteValue));

            // length = numberOfrecords x recordSize + 4 (for stringbuilder error code)
            for (int count = (dataLength - 4) / size, i = 0; i < count; i++)
            {
                // current offset
                int offset = i * size + 4;

                Contract.Assert(offset < dataLength, "Current offset must be within the data's boundaries");

                // Marshall to object and add to the list.
                var control = StructSerializer.RawDeserialize<AcpiDiscreteValue>(data, offset);
                ret.Add(control);
            }

            return ret;
        }

        /// <summary>
        /// Inverse of FromGetSupportedDiscreteValues. The leading code stays zero.
        /// </summary>
        public static byte[] ToGetSupportedDiscreteValues(IEnumerable<AcpiDiscreteValue> values)
        {
            Contract.Assert(values != null, "Provided control id enumeration must not be null");
            List<AcpiDiscreteValue> valuesList = values.ToList();

            int size = Marshal.SizeOf(typeof(AcpiDiscreteValue));
            // The count times the record size, plus 4 for the error code slot.
            var ret = new byte[(valuesList.Count * size) + 4];

            for (int i = 0; i < valuesList.Count; i++)
            {
                Array.Copy(StructSerializer.RawSerialize(valuesList[i]), 0, ret, (i * size) + 4, size);
            }

            return ret;
        }

        /// <summary>
        /// Convert serialized xmp data into high level objects.
        /// </summary>
        /// <param name="data">Serialized data as provided by the ACPI driver.</param>
        /// <returns>An enumeration of Xmp display values</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Assertion covers this.")]
        public static IEnumerable<XmpDisplayValue> FromGetXmpData(byte[] data)
        {
            // Same layout: a 4-byte code, then XmpDisplayValue records. The record count comes
            // from the buffer length, not from a header field.
            Contract.Assert(data != null, "Provided data array must not be null");

            // Use a list for convenience.. normally this is bad, but this is most likely going to be an
            // unmanaged approach anyway.
            var ret = new List<XmpDisplayValue>();

            int dataLength = data.Length;
            int size = Marshal.SizeOf(typeof(XmpDisplayValue));

            // length = numberOfrecords x recordSize + 4 (for stringbuilder error code)
            for (int count = (dataLength - 4) / size, i = 0; i < count; i++)
            {
                // current offset
                int offset = i * size + 4;

                Contract.Assert(offset < dataLength, "Current offset must be within the data's boundaries");

                // Marshall to object and add to the list.
                var control = StructSerializer.RawDeserialize<XmpDisplayValue>(data, offset);
                ret.Add(control);
            }

            return ret;
        }

        /// <summary>
        /// Inverse of FromGetXmpData. The code slot stays zero.
        /// </summary>
        public static byte[] ToGetXmpData(IEnumerable<XmpDisplayValue> values)
        {
            Contract.Assert(values != null, "Provided control id enumeration must not be null");
            List<XmpDisplayValue> valuesList = values.ToList();

            int size = Marshal.SizeOf(typeof(XmpDisplayValue));
            // The count times the record size, plus the 4-byte code slot.
            var ret = new byte[(valuesList.Count * size) + 4];

            for (int i = 0; i < valuesList.Count; i++)
            {
                Array.Copy(StructSerializer.RawSerialize(valuesList[i]), 0, ret, (i * size) + 4, size);
            }

            return ret;
        }

        /// <summary>
        /// Convert serialized read setting response into high level object.
        /// </summary>
        /// <param name="data">Serialized data as provided by the ACPI driver.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Assertion covers this.")]
        public static AcpiBiosRead FromReadBiosSetting(byte[] data)
        {
            // This response has no header and holds exactly one AcpiBiosRead, so the whole buffer
            // maps to a single struct at offset 0.
            Contract.Assert(data != null, "Provided data array must not be null");

            int dataLength = data.Length;

            // Check that the size of the buffer is the expected size
            Contract.Assert(Marshal.SizeOf(typeof(AcpiBiosRead)) == dataLength, "Size of buffer should equal size of acpi read setting structure");

            // Marshall to object and return: current offset = 0
            AcpiBiosRead ret = StructSerializer.RawDeserialize<AcpiBiosRead>(data, 0);

            return ret;
        }

        /// <summary>
        /// No header is written. The output is exactly one marshalled AcpiBiosRead, matching what
        /// FromReadBiosSetting asserts.
        /// </summary>
        public static byte[] ToReadBiosSetting(AcpiBiosRead setting)
        {
            int size = Marshal.SizeOf(typeof(AcpiBiosRead));
            var data = new byte[size];

            // Copies only the marshalled size, so the buffer length always equals the struct size.
            Array.Copy(StructSerializer.RawSerialize(setting), data, size);

            return data;
        }

        /// <summary>
        /// Convert serialized available monitor info into high level objects.
        /// </summary>
        /// <param name="data">Serialized data as provided by the ACPI driver.</param>
        /// <returns>An enumeration of available monitor info</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Assertion covers this.")]
        public static IEnumerable<AcpiMonitorInfo> FromGetMonitorData(byte[] data)
        {
            // Unlike the other lists, this format has an 8-byte header: the total length at 0 and
            // the record count at 4.
            Contract.Assert(data != null, "Provided data array must not be null");

            // Use a list for convenience.. normally this is bad, but this is most likely going to be an
            // unmanaged approach anyway.
            var ret = new List<AcpiMonitorInfo>();

            int dataLength = data.Length;
            int size = Marshal.SizeOf(typeof(AcpiMonitorInfo));

            // The count comes from the header, not the buffer length. The buffer must be at least
            // 8 bytes or this read throws.
            int count = BitConverter.ToInt32(data, 4);

            // records follow an 8 byte header holding the length and the number of records
            for (int i = 0; i < count; i++)
            {
                // current offset
                int offset = i * size + 8;

                // Worked example: with a record size of 20, record 2 starts at 2 * 20 + 8 = 48.
                Contract.Assert(offset < dataLength, "Current offset must be within the data's boundaries");

                // Marshall to object and add to the list.
                var control = StructSerializer.RawDeserialize<AcpiMonitorInfo>(data, offset);
                ret.Add(control);
            }

            return ret;
        }

        /// <summary>
        /// Inverse of FromGetMonitorData. It writes both header fields so the reader can take the
        /// count from offset 4.
        /// </summary>
        public static byte[] ToGetMonitorData(IEnumerable<AcpiMonitorInfo> monitors)
        {
            Contract.Assert(monitors != null, "Provided control enumeration must not be null");
            List<AcpiMonitorInfo> monitorList = monitors.ToList();

            int size = Marshal.SizeOf(typeof(AcpiMonitorInfo));
            // Worked example: 2 monitors of 20 bytes give 2 * 20 + 8 = 48 bytes.
            var ret = new byte[(monitorList.Count * size) + 8];

            // The total length stored includes the 8 header bytes themselves.
            BitConverter.GetBytes(ret.Length).CopyTo(ret, 0);
            BitConverter.GetBytes(monitorList.Count).CopyTo(ret, 4);

            for (int i = 0; i < monitorList.Count; i++)
            {
                Array.Copy(StructSerializer.RawSerialize(monitorList[i]), 0, ret, (i * size) + 8, size);
            }

            return ret;
        }
    }
}
