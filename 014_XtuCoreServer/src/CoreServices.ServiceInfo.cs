namespace BravaRex.Core.Server
{
    /// <summary>
    /// The service information contract over the service information.
    /// </summary>
    public partial class CoreServices : IXtuServiceInfo
    {
        /// <summary>
        /// Looks up one item of the service information.
        /// </summary>
        /// <param name="itemId">The item's key.</param>
        /// <returns>The item's value; an empty string for an unknown key.</returns>
        public string LookupItem(string itemId)
        {
            string value;
            return itemId != null && this.serviceInformation.GetServiceInformation().TryGetValue(itemId, out value) ? value : string.Empty;
        }

        /// <summary>
        /// Connects a client.
        /// </summary>
        /// <returns>Always true.</returns>
        bool IXtuServiceInfo.Connect()
        {
            return true;
        }

        /// <summary>
        /// Tells whether the watchdog runs.
        /// </summary>
        /// <returns>True when it runs.</returns>
        public bool IsWatchdogRunning()
        {
            return this.serviceInformation.IsWatchdogRunning();
        }
    }
}
