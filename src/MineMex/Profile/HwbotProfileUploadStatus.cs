namespace MineMex.Profile
{
    /// <summary>
    /// Result of uploading a profile to HWBOT
    /// </summary>
    public enum HwbotProfileUploadStatus
    {
        /// <summary>
        /// The upload succeeded
        /// </summary>
        HWBOT_UPLOAD_SUCCESSFUL = 0,

        /// <summary>
        /// The profile is invalid
        /// </summary>
        HWBOT_UPLOAD_INVALID_PROFILE = 1,

        /// <summary>
        /// No network connection was detected
        /// </summary>
        HWBOT_UPLOAD_NO_NETWORK_CONNECTION = 2,

        /// <summary>
        /// The returned URL is not valid
        /// </summary>
        HWBOT_UPLOAD_INVALID_URL = 3,

        /// <summary>
        /// No default browser is configured
        /// </summary>
        HWBOT_UPLOAD_NO_DEFAULT_BROWSER = 4,

        /// <summary>
        /// The profile export was prevented
        /// </summary>
        HWBOT_UPLOAD_EXCEPTION = 5,

        /// <summary>
        /// The upload failed
        /// </summary>
        HWBOT_UPLOAD_FAILED = 6,
    }
}
