using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace BravaRex.Core
{
	/// <summary>
	/// The contract requires sessions, so each client keeps state on one session.
	/// </summary>
	[ServiceContract(SessionMode = SessionMode.Required)]
    public interface ICoreServer : IDisposable
    {
        IXtuTuning Tuning
        {
            get;
        }

        IXtuMonitoring Monitoring
        {
            get;
        }

        IXtuServiceInfo ServiceInformation
        {
            get;
        }

        /// <summary>
        /// Initializes directly from the given library and simulator files.
        /// </summary>
        void DirectInitialize(string libraryName, string simulatorFile, string simulationFilePath);
        void Start();
        void Stop();
    }

    [ServiceContract]
    public interface IXtuCore
    {
        [OperationContract]
        string GetServiceVersion();

        [OperationContract]
        string GetServiceSessionId();
    }

    [ServiceContract]
    public interface IXtuEvents
    {
        /// <summary>
        /// Events are fetched one at a time for a client process id.
        /// </summary>
        [OperationContract]
        KeyValuePair<string, string> GetNextEvent( int processId);

        /// <summary>
        /// The parameter is named clientAppName but is typed as an int.
        /// </summary>
        [OperationContract]
        bool Connect( int clientAppName);
    }
}
