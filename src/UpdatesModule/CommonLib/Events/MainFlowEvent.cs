namespace IXVEVO.Omen.CommonLib.Events
{
    /// <summary>
    /// Asks the installer's main flow for its next stage.
    /// </summary>
    public class MainFlowEvent : CommonPubSubEvent<MainFlowEventData>
    {
    }
}
