/*
 * Kinds of characterization; besides None, only a CPU test exists.
 */
namespace MineMex.Tuning
{
    public enum CharacterizationType
    {
        None,
        CpuTest,
    }
}
