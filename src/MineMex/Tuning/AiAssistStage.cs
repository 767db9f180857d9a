/*
 * Stages of an AI-assisted tuning run, from stress testing and inferencing through to the end
 * states; AiAssistStage_Invalid is the default.
 */
namespace MineMex.Tuning
{
    public enum AiAssistStage
    {
        AiAssistStage_Invalid,
        AiAssistStage_Stress,
        AiAssistStage_Inferencing,
        AiAssistStage_Complete,
        AiAssistStage_UnsupportedPlatform,
        AiAssistStage_Failed,
        AiAssistStage_Cancel
    }
}
