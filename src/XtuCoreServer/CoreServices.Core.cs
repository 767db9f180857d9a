namespace BravaRex.Core.Server
{
    /// <summary>
    /// The core contract: the service's version and session.
    /// </summary>
    public partial class CoreServices : IXtuCore
    {
        /// <summary>
        /// Gets the service's version.
        /// </summary>
        /// <returns>The version.</returns>
        public string GetServiceVersion()
        {
            return this.LookupItem("ServiceVersion");
        }

        /// <summary>
        /// Gets the id of this run of the service.
        /// </summary>
        /// <returns>The session id.</returns>
        public string GetServiceSessionId()
        {
            return this.LookupItem("ServiceSessionId");
        }
    }
}
