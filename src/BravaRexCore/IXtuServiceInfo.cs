/*
 * Adds WCF operation contracts to the partial service interface: a registry-key check, a feature
 * issue list, and a get/set pair keyed by XtuRebootOption.
 */
using System.Collections.Generic;
using System.ServiceModel;
using BravaRex.Common;

namespace BravaRex.Core;

public partial interface IXtuServiceInfo
{
	[OperationContract]
	void CheckForIsoSupportWithRegistryKey();

	[OperationContract]
	List<string> GenerateFeatureIssueList();

	[OperationContract]
	bool GetXtuRebootOption(XtuRebootOption rebootOption);

	[OperationContract]
	void SetXtuRebootOption(XtuRebootOption rebootOption, bool val);
}
