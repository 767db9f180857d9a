// Stand-in for WPF's Dispatcher where there is no WPF: there is no UI thread, so work runs at once.
namespace System.Windows.Threading
{
    /// <summary>
    /// Runs the work handed to it on the calling thread.
    /// </summary>
    public sealed class Dispatcher
    {
        public void Invoke(Action callback)
        {
            callback();
        }
    }
}
