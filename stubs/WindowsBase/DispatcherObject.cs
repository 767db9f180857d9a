// Stand-in for WPF's DispatcherObject where there is no WPF: an object with the dispatcher it belongs to.
namespace System.Windows.Threading
{
    /// <summary>
    /// An object bound to the dispatcher it was made with.
    /// </summary>
    public class DispatcherObject
    {
        public Dispatcher Dispatcher { get; } = new Dispatcher();
    }
}
