using System.Collections.Generic;
using System.ServiceModel;
using BravaRex.Common;

namespace BravaRex.Core;

/// <summary>
/// WCF contract for tuning controls, proposals, speed optimization and restore settings.
/// </summary>
[ServiceContract]
public interface IXtuTuning
{
	[OperationContract]
	void Restart();

	[OperationContract]
	bool Connect();

	[OperationContract]
	void Disconnect();

	[OperationContract]
	List<XtuTuningControl> GetAllControls();

	[OperationContract]
	List<uint> GetControlIds();

	[OperationContract]
	XtuTuningControl GetControl(uint id);

	[OperationContract]
	void DiscardChanges(SdkClientToken clientToken, out List<XtuTuningProposalResult> changeList);

	/// <summary>
	/// Proposals are staged, not applied: results come back through the out parameters, and
	/// ApplyChanges commits them. isProfile defaults to false when omitted.
	/// </summary>
	[OperationContract]
	TuningResult ProposeChange(List<XtuTuningProposal> proposals, SdkClientToken clientToken, out List<XtuTuningProposalResult> proposalDelta, out bool requiresReboot, bool isProfile = false);

	/// <summary>
	/// Commits the pending proposals; forceReboot and tuningDelay are passed to the service
	/// unchanged.
	/// </summary>
	[OperationContract]
	TuningResult ApplyChanges(bool forceReboot, int tuningDelay, SdkClientToken clientToken);

	[OperationContract]
	decimal GetTuningControlByID(uint controlID);

	[OperationContract]
	int GetProcessorFamily();

	/// <summary>
	/// The exclude list names controls left out of the restore on suspend.
	/// </summary>
	[OperationContract]
	void SetSuspendRestoreOptions(bool restoreAtSuspend, List<uint> restoreExcludeControlList);

	/// <summary>
	/// Takes an include list as well as the exclude list.
	/// </summary>
	[OperationContract]
	void SetSuspendRestoreIncludeList(bool restoreAtSuspend, List<uint> restoreExcludeControlList, List<uint> restoreControlList);

	[OperationContract]
	bool GetDoRestoreUserValuesOnBoot();

	[OperationContract]
	void SetDoRestoreUserValuesOnBoot(bool val);

	[OperationContract]
	List<XtuTuningProposal> GetSpeedOptimizerValues(IsoType isoType = IsoType.General);

	[OperationContract]
	List<XtuTuningProposal> GetAiOptimizerBaseValues();

	[OperationContract]
	int PerformSpeedOptimization(bool optimizedCheckOnly, SdkClientToken clientToken);

	/// <summary>
	/// isoType is passed as an int here, while GetSpeedOptimizerValues takes the IsoType enum.
	/// </summary>
	[OperationContract]
	int PerformTypedSpeedOptimization(bool optimizedCheckOnly, int isoType, SdkClientToken clientToken);

	[OperationContract]
	bool ApplyBootValues(SdkClientToken clientToken);

	[OperationContract]
	bool DownloadLatestManifest();

	[OperationContract]
	int TurnOffSpeedOptimization(bool restorePreviousSettings, SdkClientToken clientToken);

	[OperationContract]
	decimal GetCoreVoltageValue();

	[OperationContract]
	uint GetMailBoxActiveValue(uint id);

	/// <summary>
	/// forceAcRatios defaults to false; RestoreRatiosAfterCharacterization is the matching undo
	/// call.
	/// </summary>
	[OperationContract]
	TuningResult SetRatiosBeforeCharacterization(decimal ratio, bool isFirstRatio, SdkClientToken clientToken, bool forceAcRatios = false);

	[OperationContract]
	TuningResult RestoreRatiosAfterCharacterization(SdkClientToken clientToken);

	[OperationContract]
	void RefreshActiveValuesFromHardwareAccess();
}
