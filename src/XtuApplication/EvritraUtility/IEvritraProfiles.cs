namespace BravaRex.XtuApplication.EvritraUtility
{
    using System.Collections.Generic;

    /// <summary>
    /// Provides powerplan generation information.
    /// </summary>
    public interface IEvritraProfiles
    {
        /// <summary>
        /// Gets the number of profile levels available.
        /// </summary>
        int ProfileLevelsSupported { get; }

        /// <summary>
        /// Gets the profile numbered by the requested profile level.
        /// </summary>
        /// <param name="profileLevel">The requested profile level (0, 1, or 2 - where high numbers are high performance)</param>
        /// <returns>An enumerable of tuning proposals that define the profile.</returns>
        IEnumerable<TuningProposal> GetProfile(int profileLevel);

        /// <summary>
        /// Gets the color corresponding to the profile level.
        /// </summary>
        /// <param name="profileLevel">The requested profile level (0, 1, or 2 - where high numbers are high performance)</param>
        /// <returns>A 4-byte integer representing the color</returns>
        uint GetProfileColor(int profileLevel);
    }
}
