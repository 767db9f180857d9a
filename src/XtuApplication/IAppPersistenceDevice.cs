using BravaRex.Common;
using System.Collections.Generic;

namespace BravaRex.XtuApplication
{
    /// <summary>
    /// This interface provides the ability to cache and retrieve platform boot values. The cached tuning values should be
    /// treated as the current platform state (which is then used as the starting point for dependency resolution and other
    /// such operations).
    /// </summary>
    public interface IAppPersistenceDevice
    {
        /// <summary>
        /// Gets the platform controls that have been changed from their BIOS defaults.
        /// </summary>
        IEnumerable<TuningProposal> PlatformChanges { get; }

        /// <summary>
        /// Gets the boot values for the platform.
        /// </summary>
        IEnumerable<TuningProposal> BootValues { get; }

        /// <summary>
        /// Locks a persistence devices for writing changes.
        /// </summary>
        void LockWriteChanges();

        /// <summary>
        /// Unlocks a persistence devices for writing changes.
        /// </summary>
        void UnlockWriteChanges();

        /// <summary>
        /// Erase the data in persistent state
        /// </summary>
        void ClearChanges();

        /// <summary>
        /// Remove single control in persistent state
        /// </summary>
        /// <param name="controlId"> control id </param>
        void RemoveChange(uint controlId);

        /// <summary>
        /// Reintializes the Application persistence state in memory based on the current data from storage
        /// </summary>
        /// <param name="hardwareKey">Hardware key to load specific data.</param>
        void LoadSettings(string hardwareKey);

        /// <summary>
        /// commit changes to the store
        /// </summary>
        /// <param name="hardwareKey">Hardware key to load specific data.</param>
        /// <param name="tuningState">tuning state to be committed</param>
        void CommitChanges(string hardwareKey, IEnumerable<ProposableTuningControl> tuningState);
    }
}
