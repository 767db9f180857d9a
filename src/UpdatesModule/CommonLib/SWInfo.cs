using IXVEVO.Omen.CommonLib.Enums;

namespace IXVEVO.Omen.CommonLib
{
    /// <summary>
    /// One driver or software package of the install: its program, relative to the installer's
    /// folder, the program's arguments, and its install state.
    /// </summary>
    public class SWInfo
    {
        public SWCategory Category { get; set; }
        public string SWEXEName { get; set; }
        public string SWEXECmd { get; set; }
        public SWInstallStage SWInstallStates { get; set; }
    }
}
