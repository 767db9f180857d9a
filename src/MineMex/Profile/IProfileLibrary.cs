namespace MineMex.Profile
{
    /// <summary>
    /// The tuning profiles the SDK keeps, and their export as .xtu files.
    /// </summary>
    public interface IProfileLibrary
    {
        /// <summary>
        /// Adds a profile under a name, replacing one of the same name.
        /// </summary>
        void AddProfile(XtuTuningProfile profile, string profileName);

        /// <summary>
        /// Builds the profile of the current control values and hardware.
        /// </summary>
        XtuTuningProfile GetDefaultProfile();

        /// <summary>
        /// Writes a profile, or the default profile for "Default", as XML to a file.
        /// </summary>
        ExportState ExportProfile(string profileName, string filePath);

        /// <summary>
        /// Removes a profile; returns false when there is none of that name.
        /// </summary>
        bool RemoveProfile(string profileName);
    }
}
