using IXVEVO.Omen.CommonLib.Enums;

namespace IXVEVO.Omen.CommonLib.Events
{
    /// <summary>
    /// Payload of MainFlowEvent: the stage to run next.
    /// </summary>
    public class MainFlowEventData
    {
        public InstallerStage Stage { get; set; }
    }
}
