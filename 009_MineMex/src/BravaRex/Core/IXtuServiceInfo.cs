using System.Collections.Generic;
using System.ServiceModel;
using BravaRex.Common;

namespace BravaRex.Core;

/// <summary>
/// WCF contract for service status, feature issues and reboot options.
/// </summary>
[ServiceContract]
public interface IXtuServiceInfo
{
	[OperationContract]
	void CheckForIsoSupportWithRegistryKey();

	[OperationContract]
	string LookupItem(string itemId);

	[OperationContract]
	bool Connect();

	[OperationContract]
	bool IsWatchdogRunning();

	[OperationContract]
	List<string> GenerateFeatureIssueList();

	/// <summary>
	/// Reads one reboot option flag; SetXtuRebootOption writes the same flag.
	/// </summary>
	[OperationContract]
	bool GetXtuRebootOption(XtuRebootOption rebootOption);

	[OperationContract]
	void SetXtuRebootOption(XtuRebootOption rebootOption, bool val);
}
