/*
 * Callback that reports the status of applying changes.
 */
namespace MineMex.Tuning
{
    public delegate void ApplyChangeDelegate(ApplyChangeStatus applyChangeState);
}
