using System;
using System.Threading;
using BravaRex.Common;

namespace BravaRex.HardwareServices
{
    public class GraphicsDriverService : IGraphicsDriverService
    {
        public GraphicsDriverService()
        {
            // The watcher runs on its own thread for the life of the object; IsBackground keeps it
            // from holding the process open at shutdown.
            Thread thread = new Thread(GraphicsDriverResetThreadProc);
            thread.Name = EventWatchThreadName;
            thread.IsBackground = true;
            thread.Start();
        }

        private const string DriverResetEventHandleName = "XtuGraphicsDriverReset";

        private const string EventWatchThreadName = "GraphicsDriverEventThread";

        public event EventHandler Reset = delegate { };

        private void GraphicsDriverResetThreadProc()
        {
            Log.LogImportant("Starting graphics driver reset event watch");

            try
            {
                // Opening the named, manual-reset event ties the watch to whichever process
                // signals that name.
                using (EventWaitHandle waitHandle = new EventWaitHandle(false, EventResetMode.ManualReset, DriverResetEventHandleName))
                {
                    while (waitHandle.WaitOne())
                    {
                        Log.LogInformation("Received graphics driver reset event signal");
                        // A manual-reset event stays signaled until it is cleared, so without this
                        // line WaitOne would return at once and the loop would spin. It is cleared
                        // before the handlers run, so a signal raised while they run is kept.
                        waitHandle.Reset();
                        // Reset defaults to an empty delegate, so raising it never needs a null
                        // check.
                        Reset(this, EventArgs.Empty);
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogError(e + "Exception caught in the graphics driver reset thread proc. Watcher will terminate.");
            }

            Log.LogError("Graphics driver reset event watcher stopped");
        }
    }
}
