using IXVEVO.Omen.CommonLib.Enums;
using System.Collections.Generic;

namespace IXVEVO.Omen.CommonLib
{
    /// <summary>
    /// The platform's install: the firmware package (program, arguments and state), the driver and
    /// software packages in install order, and the state of the whole install. It is saved as JSON
    /// in PlatformInstall.data.
    /// </summary>
    public class PlatformInfo
    {
        public string SWEXEName { get; set; }
        public string SWEXECmd { get; set; }
        public SWInstallStage SWInstallStates { get; set; }
        public List<SWInfo> SWList { get; set; } = new List<SWInfo>();
        public SWInstallStage SuperInstallStates { get; set; }
    }
}
