using System.Collections.Generic;
using BravaRex.Common;

namespace BravaRex.HardwareServices.SystemSimulator
{
    /// <summary>
    /// Where each named MSR field lies in the registers, so MSR overloads can be put into the raw
    /// register table.
    /// </summary>
    public class MsrFieldResolver
    {
        private static readonly List<MsrFieldInfo> FieldList = new List<MsrFieldInfo>
        {
            new MsrFieldInfo { Id = MsrFieldId.NehalemTdpEnable, Address = 0x1AC, Offset = 15, Length = 1 },
            new MsrFieldInfo { Id = MsrFieldId.NehalemTdcEnable, Address = 0x1AC, Offset = 31, Length = 1 },
            new MsrFieldInfo { Id = MsrFieldId.MISC_PWR_MGMT_18_20, Address = 0x1AA, Offset = 18, Length = 3 },
            new MsrFieldInfo { Id = MsrFieldId.CoreIaTdpLock, Address = 0x610, Offset = 63, Length = 1 },
            new MsrFieldInfo { Id = MsrFieldId.CoreGfxTdpLock, Address = 0x640, Offset = 31, Length = 1 },
            new MsrFieldInfo { Id = MsrFieldId.PlatformPowerLimit1, Address = 0x65C, Offset = 0, Length = 15 },
        };

        /// <summary>
        /// Gets the field locations.
        /// </summary>
        public IEnumerable<MsrFieldInfo> Fields
        {
            get { return FieldList; }
        }
    }
}
