namespace BravaRex.Common
{
    /// <summary>
    /// One physical core as the service describes it under the SerializedPlatformCores key.
    /// </summary>
    public class CoreInformation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CoreInformation"/> class (for serialization).
        /// </summary>
        public CoreInformation()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CoreInformation"/> class as a copy.
        /// </summary>
        /// <param name="copy">The core to copy.</param>
        public CoreInformation(CoreInformation copy)
        {
            this.Index = copy.Index;
            this.IsEfficientCore = copy.IsEfficientCore;
        }

        /// <summary>
        /// Gets or sets the core's index.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether it is an efficient core.
        /// </summary>
        public bool IsEfficientCore { get; set; }
    }
}
