/*
 * Adds a WCF getter and setter pair for one boolean flag to the partial tuning contract.
 */
using System.Collections.Generic;
using System.ServiceModel;
using BravaRex.Common;

namespace BravaRex.Core;

public partial interface IXtuTuning
{
	[OperationContract]
	bool GetDoRestoreUserValuesOnBoot();

	[OperationContract]
	void SetDoRestoreUserValuesOnBoot(bool val);
}
