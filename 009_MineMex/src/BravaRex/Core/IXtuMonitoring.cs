using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace BravaRex.Core;

/// <summary>
/// WCF contract for sensor monitoring; it extends IDisposable, so implementations must release
/// their resources when the client is done.
/// </summary>
[ServiceContract]
public interface IXtuMonitoring : IDisposable
{
	[OperationContract]
	List<XtuMonitorData> GetMonitorIds();

	[OperationContract]
	decimal GetValue(uint id);

	[OperationContract]
	Dictionary<uint, decimal> GetValues();

	[OperationContract]
	bool MonitorIsReady(uint id);

	/// <summary>
	/// Connect, Start and Stop take the caller's process id, letting the service tell clients
	/// apart.
	/// </summary>
	[OperationContract]
	bool Connect(int processId);

	[OperationContract]
	void Ping();

	[OperationContract]
	void Start(int processId);

	[OperationContract]
	void UpdateLoggingStatus(bool isDisable);

	[OperationContract]
	void UpdatePollingPeriod(int period);

	[OperationContract]
	int GetPollingPeriod();

	[OperationContract]
	void Stop(int processId);

	[OperationContract]
	bool IsRunning();
}
