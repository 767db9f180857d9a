namespace MineMex.Common
{
    /// <summary>
    /// Fixed names and switches of the SDK.
    /// </summary>
    public static class IntelOcSdkConstants
    {
        /// <summary>
        /// Name of the temporary profile made for a HWBOT upload.
        /// </summary>
        public const string HwbotProfileName = "HWBOT Validation";

        /// <summary>
        /// Id of that profile.
        /// </summary>
        public const string HwbotProfileId = "8c1e9d54-3f0b-4c6e-9a27-5d2b7e4f1a60";

        /// <summary>
        /// Gets a value indicating whether profiles carry the hardware list HWBOT shows.
        /// </summary>
        public static bool IsHWBOTSupported { get { return true; } }
    }
}
