/*
 * Central tuning contract. Changes are proposed first, either as individual proposals or as a
 * whole XtuTuningChangeList profile, which reports deltas and whether a reboot is needed; they are
 * then applied or discarded. Events announce proposals, applies, refreshes of active values and
 * control resets. Controls are looked up by uint id and checked for tunability, including
 * real-time tuning, and the Tune overloads act on one control or on a list. Speed optimizer state,
 * ratios around characterization and suspend restore options are also set here.
 */
using BravaRex.Common;
using BravaRex.Core;
using System.Collections.Generic;

namespace MineMex.Tuning
{
    public interface ITuningLibrary
    {
        event ApplyChangeDelegate OnApplyChanges;
        event System.Action OnActiveValuesRefresh;
        event ProposeChangesDelegate OnProposeChanges;
        event System.Action TuningControlReset;

        bool IsAutomatedProcessRunning { get; set; }
        bool Initialize();

        [System.Obsolete("InitializeCheck will be removed in future releases. Please use Initialize instead.")]
        bool InitializeCheck();

        List<ClientTuningControl> GetAvailableControls();
        List<ClientTuningControl> RescanAvailableControls();
        decimal GetCoreVoltageValue();
        ClientTuningControl GetControl(uint controlId);
        [System.Obsolete("BCLK topology varies across different platforms. Please check the for BCLK controls relevant to your platform using GetAvailableControls or GetControl")]
        bool IsBclkTunable();
        bool IsProcessorCoreTunable();
        bool IsProcessorGraphicTunable();
        bool IsProcessorRingCacheTunable();
        [System.Obsolete("EDRAM is no longer a supported feature on Intel platforms")]
        bool IsProcessorEdramTunable();
        bool IsMemoryTunable();
        /// <summary>
        /// isProfile and isModeSwitch default to false; callers that propose for a profile or a
        /// mode switch set them.
        /// </summary>
        TuningResult ProposeChange(List<ClientTuningProposal> proposals, out List<ClientTuningProposalResult> proposalDelta, out bool requiresReboot, bool isProfile = false, bool isModeSwitch = false);
        TuningResult ApplyChanges(bool forceRestart);
        void SetTuningDelay(int millisecond);
        List<ClientTuningProposalResult> DiscardChanges();

        bool IsIntelSpeedOptimizerSupported();
        int GetOverclockableTurboBins();
        List<XtuTuningProposal> GetSpeedOptimizerValues();
        int UpdateSpeedOptimizerState(bool updateState);
        int UpdateSpeedOptimizerState(bool updateState, IsoType isoType);
        int GetSpeedOptimizerState();
        bool DownloadLatestManifest();
        TuningResult SetRatiosBeforeCharacterization(decimal ratio, bool isFirstRatio);
        TuningResult RestoreRatiosAfterCharacterization();

        void Restart();
        bool IsControlTunable(uint nControlId);
        bool IsControlTunableRealTime(uint nControlId);
        TuningResult Tune(List<ClientTuningProposal> proposals, out bool bRequiresReboot);
        /// <summary>
        /// Unlike the list overload, this one takes bRequiresReboot as an input instead of
        /// reporting it; the next overload takes a uint value and reports the reboot need as out.
        /// </summary>
        TuningResult Tune(uint nControlId, decimal dValue, bool bRequiresReboot);
        TuningResult Tune(uint nControlId, uint dValue, out bool bRequiresReboot);
        int GetProcessorFamily();
        void SetSuspendRestoreOptions(bool restoreBootValueAtSuspend, List<uint> restoreExcludeControlList);
        /// <summary>
        /// Adds an explicit list of controls to restore alongside the exclusion list.
        /// </summary>
        void SetSuspendRestoreOptions(bool restoreBootValueAtSuspend, List<uint> restoreExcludeControlList, List<uint> restoreControlList);
        bool DoRestoreUserValuesAtBoot { get; set; }
        void Reset();
        void RefreshActiveValuesFromHardwareAccess(bool onApply);

        MineMex.Profile.XtuTuningChangeList GetActiveTuningProfile();
        bool ProposeTuningProfile(MineMex.Profile.XtuTuningChangeList profile, out MineMex.Profile.XtuTuningChangeList newProfile, out bool containsInvalidItems);
        bool ApplyTuningProfile();
        MineMex.Profile.XtuTuningProfile GetPreIsoProfile();
    }
}
