/*
 * Callback that receives the name of the process reported as active.
 */
namespace MineMex.Profile
{
    public delegate void UpdateActiveProcessHandler(string processName);
}
