using System;
using System.Collections.Generic;
using System.Linq;

using System.Security;
using System.Diagnostics.CodeAnalysis;

namespace BravaRex.XtuApplication
{
    /// <summary>
    /// This interface defines the API functionality for the XTU tuning service.
    /// </summary>
    public interface ITuning
    {
        /// <summary>
        /// Publishes an event when the tuning service is restarted
        /// </summary>
        event Action XtuTuningControlReset;
        /// <summary>        
        /// Gets a list of all the hardware tuning controls that are implemented by the processor.
        /// </summary>
        /// <value>A collection containing the tuning controls that are implemented by the processor</value>
        IEnumerable<ProposableTuningControl> AvailableControls { get; }
        /// <summary>
        /// Gets a list of SubPart control IDs that should not be restored upon resume from suspend.
        /// </summary>        
        List<uint> RestoreExcludeControlList { get; }
        /// <summary>
        /// Gets a list of SubPart control IDs that should be restored upon resume from suspend.
        /// This overrides the default list of all SubPart controls available for the current processor.
        /// </summary>        
        List<uint> RestoreControlList { get; }
        /// <summary>
        /// Gets a flag indicating that if the client should tune certain controls up on resume from suspend.
        /// </summary>
        bool DoRestoreAtSuspend { get; }

        /// <summary>
        /// Applies a set of tuning proposals and then issues a reboot command if reboot is required.  
        /// </summary>    
        /// <param name="forceReboot">Flag indicating whether to force a reboot, if true treats this as a RequiresReboot 
        /// change, regardless of whether the proposal set requires it.The reboot request must be made 
        /// shortly after this method is called to avoid leaving the system in an inconsistent state.
        /// </param>
        /// <param name="tuningDelay">Tuning cycle delay (seconds). If 0.feedback delay will be zero.</param>
        /// <returns>A flag indicating true if the reboot is issued, otherwise false</returns>
        bool ActivateChanges(bool forceReboot, int tuningDelay);

        /// <summary>
        /// Gets the current value of a tuning control by its ID.
        /// </summary>
        /// <param name="controlID">The control ID</param>
        /// <returns>The current value of the control</returns>
        /// <exception cref="Common.PlatformException">Thrown on hardware error</exception>
        decimal GetTuningControlByID(uint controlID);

        /// <summary>
        /// Gets the processor family enumeration value for the current processor
        /// </summary>
        /// <returns>Identifier for the processor family</returns>
        /// <exception cref="Common.PlatformException">Thrown on hardware error</exception>
        int GetProcessorFamily();

        /// <summary>
        /// Discard all changes on next suspend/resume cycle.
        /// </summary>
        /// <param name="changeList">A list containing the controls that will be discarded</param>
        void DiscardChanges(out IList<TuningProposalResult> changeList);

        /// <summary>
        /// Issues a proposal to modify one of more proposable tuning controls.  The tuning API service will ensure:
        ///    1) that the proposal does not exceed the control hardware limitations.
        ///    2) that the proposal resolves all internal dependancies between proposed controls.
        /// 
        /// Proposals must be chosen from the set of proposable controls returned by the AvailableControls property.
        /// </summary>
        /// <param name="proposal">The proposal to be applied</param>
        /// <param name="proposalDelta">
        /// A set of tuning control IDs and  delta values representing the difference between the values in the changeset and 
        /// their desired values if they had been passed as part of a previous proposal set.  This will allow the UI to synchronize
        /// with the new calculated state.
        /// </param>
        /// <param name="requiresReboot">Flag indicating whether a reborting the system is needed to activate the change</param>
        /// <returns>
        ///   <c>true</c>   Change was proposed without error
        ///   <c>false</c> Change was cancelled, proposal not applied
        /// </returns>
        bool ProposeChange(IList<TuningProposal> proposal, out IList<TuningProposalResult> proposalDelta, out bool requiresReboot);

        /// <summary>
        /// Issues a request to reboot the system.  The reboot request is issued asynchronously, however the
        /// caller must expect that the system may go offline immediately after this call has been issued if the platform 
        /// dictates it.
        /// </summary>
        void Reboot();

        /// <summary>
        /// Returns the XMP profiles stored in memory. The list returned contains one
        /// profile per list
        /// </summary>
        /// <returns>The memory profiles or an empty list if there are none available.</returns>
        List<List<TuningProposal>> GetXmpProfiles();

        /// <summary>
        /// Sets the options for suspend restore.
        /// </summary>
        /// <param name="restoreAtSuspend">
        ///   <c>true</c> retore at suspend; <c>false</c> do not restore.
        /// </param>
        /// <param name="restoreExcludeControlList">List of controls that should not be restored</param>
        void SetSuspendRestoreOptions(bool restoreAtSuspend, List<UInt32> restoreExcludeControlList);

        /// <summary>
        /// Sets the options for suspend restore.
        /// </summary>
        /// <param name="restoreAtSuspend">
        ///   <c>true</c> retore at suspend; <c>false</c> do not restore.
        /// </param>
        /// <param name="restoreExcludeControlList">List of controls that should not be restored</param>
        /// <param name="restoreControlList">List of controls that should be restored if available (overrides default list)</param>
        void SetSuspendRestoreOptions(
            bool restoreAtSuspend,
            List<UInt32> restoreExcludeControlList,
            List<UInt32> restoreControlList);
    }

    /// <summary>
    /// Represents an incoming tuning proposal.  The ITuning API will apply the semantics of dependancy
    /// checking to resolve the final state of each proposal based on the proposed values entered.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", 
                     "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", 
                     Justification="Structs are currently not compared")]
    public struct TuningProposal {

        /// <summary>
        /// The control ID of the tuning control
        /// </summary>
        public UInt32 ControlId;

        /// <summary>
        /// The proposed new value for the control.
        /// </summary>
        public decimal ProposedValue;
    }

    /// <summary>
    /// The final result of a proposed tuning change, as processed by the ITuning ProposeChange() method.
    /// The results can then be applied to a UI for the purpose of giving feedback to the user.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", 
                     "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", 
                     Justification="Structs are currently not compared")]
    public struct TuningProposalResult {

        /// <summary>
        /// The control ID of the tuning control
        /// </summary>
        public UInt32 ControlId;

        /// <summary>
        /// The final value for the proposed control.  May be different
        /// from the the value given in the proposal depending upon the proposal logic.
        /// </summary>
        public decimal ProposedValue;

        /// <summary>
        /// A flag indicating whether the control is enabled, i.e. available for
        ///  tuning on the system.
        /// </summary>
        public bool Enabled;

        /// <summary>
        /// A flag indicating whether proposed change requires a reboot to take effect.
        /// </summary>
        public bool RebootRequired;
    }
}
