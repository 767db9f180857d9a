namespace BravaRex.Core.Server
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;

    /// <summary>
    /// The events contract: each connected client has a queue of the names of the events raised
    /// since it connected, and takes them one at a time.
    /// </summary>
    public partial class CoreServices : IXtuEvents
    {
        private readonly Dictionary<string, Queue<string>> eventQueues = new Dictionary<string, Queue<string>>();

        /// <summary>
        /// Takes the caller's next event.
        /// </summary>
        /// <returns>The event's name; an empty string when none is waiting.</returns>
        public string XtuEvents()
        {
            lock (this.eventQueues)
            {
                Queue<string> queue;
                return this.eventQueues.TryGetValue(ClientKey(), out queue) && queue.Count > 0 ? queue.Dequeue() : string.Empty;
            }
        }

        /// <summary>
        /// Connects a client: events raised from now on are kept for it.
        /// </summary>
        /// <param name="clientAppName">The client's id.</param>
        /// <returns>Always true.</returns>
        bool IXtuEvents.Connect(int clientAppName)
        {
            string key = ClientKey();
            lock (this.eventQueues)
            {
                this.eventQueues[key] = new Queue<string>();
            }

            IContextChannel channel = OperationContext.Current?.Channel;
            if (channel != null)
            {
                channel.Closed += (sender, e) => this.Disconnect(key);
                channel.Faulted += (sender, e) => this.Disconnect(key);
            }

            return true;
        }

        /// <summary>
        /// Gives the caller's session id; calls made in this process share one key.
        /// </summary>
        private static string ClientKey()
        {
            return OperationContext.Current?.SessionId ?? string.Empty;
        }

        /// <summary>
        /// Hooks the events of the service's parts.
        /// </summary>
        private void HookEvents()
        {
            this.tuning.XtuTuningControlReset += () => this.Publish("XtuTuningControlReset");
            this.monitoring.XtuMonitorReset += () => this.Publish("XtuMonitorReset");
            this.graphicsDriverResetAgent.GraphicsControlsReset += (sender, e) => this.Publish("GraphicsControlsReset");
            this.evritraApp.OcStateChanged += () => this.Publish("OcStateChanged");
        }

        /// <summary>
        /// Queues an event for every connected client.
        /// </summary>
        private void Publish(string name)
        {
            lock (this.eventQueues)
            {
                foreach (Queue<string> queue in this.eventQueues.Values)
                {
                    queue.Enqueue(name);
                }
            }
        }

        private void Disconnect(string key)
        {
            lock (this.eventQueues)
            {
                this.eventQueues.Remove(key);
            }
        }
    }
}
