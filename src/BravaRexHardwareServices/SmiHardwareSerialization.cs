using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.InteropServices;
using BravaRex.Common;

namespace BravaRex.HardwareServices
{
    /// <summary>
    /// Provides a methods for obtaining SMI object
    /// </summary>
    public static class SmiHardwareSerialization
    {
        /// <summary>
        /// Stored as a little-endian uint, so its bytes in memory read as the characters in the
        /// comment.
        /// </summary>
        private const uint Bd2Signature = 0x32444224; //"$BD2"

        /// <summary>
        /// Get the default header for this SMI object
        /// </summary>
        /// <returns>SmiSettingsHeader</returns>
        public static SmiSettingsHeader GetBiosSettingHeader()
        {
            var smiHeader = new SmiSettingsHeader();

            smiHeader.Signature = Bd2Signature;
            smiHeader.MajorRevision = 0x2;
            smiHeader.MinorRevision = 0x0;

            return smiHeader;
        }

        /// <summary>
        /// Convert from byte array to IEnumerable<SmiSettingEntry>
        /// </summary>
        /// <param name="readValuesData">Byte array of SMI values</param>
        /// <returns>IEnumerable<SmiSettingEntry></returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Covered by assertion")]
        public static IEnumerable<SmiSettingEntry> FromReadValues(byte[] readValuesData)
        {
            Contract.Assert(readValuesData != null, "readValueData must not be null");

            var biosEntries = new List<SmiSettingEntry>();

            int len = readValuesData.Length;
            int headerLen = Marshal.SizeOf(typeof(SmiSettingsHeader));
            if (len >= headerLen)
            {
                var smiHeader = StructSerializer.RawDeserialize<SmiSettingsHeader>(readValuesData, 0);
                int biosEntryLen = Marshal.SizeOf(typeof(SmiSettingEntry));
                // The count comes from the data, so the whole entry range is checked before any
                // entry is read.
                if (smiHeader.BiosSettingCount * biosEntryLen + headerLen <= len)
                {
                    for (int i = 0; i < smiHeader.BiosSettingCount; i++)
                    {
                        // Entries follow the header back to back; for example, with a 16-byte
                        // header and 8-byte entries, entry 2 starts at 16 + 2 * 8 = 32.
                        var offset = headerLen + i * biosEntryLen;
                        var val = StructSerializer.RawDeserialize<SmiSettingEntry>(readValuesData, offset);
                        biosEntries.Add(val);
                    }
                }
                else
                {
                    Log.LogError("Data length must be large enough to contain all setting entries");
                }
            }

            return biosEntries;
        }

        /// <summary>
        /// Convert from IEnumerable<SmiSettingEntry> to byte array.  Applies the
        /// default SMI object header info.
        /// </summary>
        /// <param name="biosEntries">Provides a list of SMI values</param>
        /// <returns>Byte array of SMI values wrapped with the header.</returns>
        public static byte[] ToReadValues(IEnumerable<SmiSettingEntry> biosEntries)
        {
            SmiSettingsHeader smiHeader = GetBiosSettingHeader();
            return ToReadValues(smiHeader, biosEntries);
        }

        /// <summary>
        /// Convert from IEnumerable<SmiSettingEntry> to byte array.  Applies the
        /// SMI object header info provided.
        /// </summary>
        /// <param name="smiHeader">Default header info for SMI object</param>
        /// <param name="biosEntries">Provides a list of SMI values</param>
        /// <returns>Byte array of SMI values wrapped with the header.</returns>
        public static byte[] ToReadValues(SmiSettingsHeader smiHeader, IEnumerable<SmiSettingEntry> biosEntries)
        {
            Contract.Assert(biosEntries != null, "biosEntries must not be null");

            var biosArr = biosEntries.ToList();
            var cnt = biosArr.Count;

            int headerLen = Marshal.SizeOf(typeof(SmiSettingsHeader));
            int biosEntryLen = Marshal.SizeOf(typeof(SmiSettingEntry));
            // Zero entries give a buffer holding only the header.
            var buf = new byte[headerLen + biosEntryLen * cnt];

            // Count and total length are always overwritten from the entries, whatever the
            // caller's header holds; smiHeader is a copy when the type is a struct.
            smiHeader.BiosSettingCount = (uint)cnt;
            smiHeader.Length = (uint)buf.Length;

            Array.Copy(StructSerializer.RawSerialize(smiHeader), 0, buf, 0, headerLen);

            for (int i = 0; i < cnt; i++)
            {
                var biosEntryBytes = StructSerializer.RawSerialize(biosArr[i]);
                Array.Copy(biosEntryBytes, 0, buf, headerLen + i * biosEntryLen, biosEntryLen);
            }

            return buf;
        }
    }
}
