// Stand-in for WPF's Application where there is no WPF: the running application, made by its host.
namespace System.Windows
{
    using System.Windows.Threading;

    /// <summary>
    /// The application of this process: Current is the last one made, null before any.
    /// </summary>
    public class Application : DispatcherObject
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }
    }
}
