/*
 * Declares the value types and service contracts that carry tuning, monitoring, drive and
 * configuration data between a client and a service. Defining CODE_ANALYSIS keeps the
 * SuppressMessage attributes in the compiled assembly, because that attribute is conditional on
 * this symbol. The structs are plain carriers. XtuTuningProposal values go into
 * IXtuTuning.ProposeChange, which returns per-id results and a reboot flag through out parameters,
 * and ApplyChanges then takes a reboot choice and a delay. ICoreServer exposes the tuning,
 * monitoring, service-info and config contracts as properties, next to its own setup, Start and
 * Stop calls.
 */
#define CODE_ANALYSIS

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using System.Diagnostics.CodeAnalysis;

using BravaRex.Common;

namespace BravaRex.Core
{
    #region Data Contracts
    [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Structs are currently not compared")]
    public struct CoreDrive
    {
        public string DriveModel { get; set; }
        public string SerialNum { get; set; }
        public string FirmwareRev { get; set; }
        public uint ControlCode { get; set; }
        /// <summary>
        /// These are plain ints with no range check. A default CoreDrive reports 0 for both and
        /// false for IsRaided, so an unset drive looks the same as one with index 0.
        /// </summary>
        public int RaidSetIndex { get; set; }
        public int RaidSetType { get; set; }
        public bool IsRaided { get; set; }
    }

    [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Structs are currently not compared")]
    public struct XtuTuningProposal
    {
        /// <summary>
        /// Id picks the control and Value is the requested setting. Decimal keeps values such as
        /// 0.1 exact, which double would not.
        /// </summary>
        public uint Id { get; set; }
        public decimal Value { get; set; }
    }

    [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Structs are currently not compared")]
    public struct XtuTuningProposalResult
    {
        /// <summary>
        /// The result echoes the proposal's Id and Value and adds per-item Enabled and
        /// RebootRequired flags. The caller can therefore match each result to its proposal by Id.
        /// </summary>
        public uint Id { get; set; }
        public decimal Value { get; set; }
        public bool Enabled { get; set; }
        public bool RebootRequired { get; set; }
    }

    [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Structs are currently not compared")]
    public partial struct XtuTuningControl
    {
        public uint Id { get; set; }
        public decimal DefaultValue { get; set; }
        public decimal ActiveValue { get; set; }
        public decimal ProposedValue { get; set; }
        public decimal BootValue { get; set; }
        public bool RequiresReboot { get; set; }
        /// <summary>
        /// SupportedValues is a reference inside a struct. Copying an XtuTuningControl shares one
        /// list between both copies, and a default instance holds null here.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Does not matter")]
        public List<decimal> SupportedValues { get; set; }
        public bool ReadOnly { get; set; }
        public bool Enabled { get; set; }
        public bool RealtimeOnly { get; set; }
    }

    [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Structs are currently not compared")]
    public struct XtuXmpControl
    {
        public uint Id { get; set; }
        public decimal Value { get; set; }
    }

    [SuppressMessage("Microsoft.Performance", "CA1815:OverrideEqualsAndOperatorEqualsOnValueTypes", Justification = "Structs are currently not compared")]
    public struct XtuMonitorData
    {
        public uint Id { get; set; }
        public decimal Minimum { get; set; }
        public decimal Maximum { get; set; }
    }

    #endregion

    #region Service Contracts
    /// <summary>
    /// SessionMode.Required makes WCF reject any endpoint whose binding cannot carry a session.
    /// </summary>
    [ServiceContract(SessionMode = SessionMode.Required)]
    public interface ICoreServer : IDisposable
    {
        IXtuTuning Tuning { get; }
        IXtuMonitoring Monitoring { get; }
        IXtuServiceInfo ServiceInformation { get; }
        IEvritraUtilConfig EvritraUtilConfig { get; }

        void Initialize(List<ConfigurationParameter> configList);

        /// <summary>
        /// This overload takes the library and simulator file names directly, while Initialize
        /// takes them as a configuration list.
        /// </summary>
        void DirectInitialize(string libraryName, string simulatorFile, string simulationFilePath);

        void Start();

        void Stop();
    }

    [ServiceContract]
    public interface IEvritraUtilConfig
    {
        [OperationContract]
        bool GetWatchdogRecoveryFlag();

        [OperationContract]
        bool GetEvritraUtilitySupported();

        [OperationContract]
        bool GetOverclockingEnabled();

        [OperationContract]
        int GetMaximumProfileLevel();

        [OperationContract]
        int GetSelectedProfileLevel();

        [OperationContract]
        void SetSelectedProfileLevel(int profileLevel);

        [OperationContract]
        decimal GetCurrentCpuFrequency();
    }

    /// <summary>
    /// Core Service Interface
    /// </summary>
    [ServiceContract]
    public interface IXtuCore
    {
        [OperationContract]
        string GetServiceVersion();

        [OperationContract]
        string GetServiceSessionId();
    }

    /// <summary>
    /// Core Events Interface
    /// </summary>
    [ServiceContract]
    public interface IXtuEvents
    {
        [OperationContract]
        string XtuEvents();

        [OperationContract]
        bool Connect(int clientAppName);
    }

    /// <summary>
    /// XTU Monitoring Interface
    /// </summary>
    [ServiceContract]
    public interface IXtuMonitoring : IDisposable
    {
        /// <summary>
        /// Each XtuMonitorData pairs a monitor id with its Minimum and Maximum. Those ids are what
        /// GetValue and MonitorIsReady expect.
        /// </summary>
        [OperationContract]
        List<XtuMonitorData> GetMonitorIds();

        [OperationContract]
        decimal GetValue(uint id);

        [OperationContract]
        bool MonitorIsReady(uint id);

        [OperationContract]
        bool Connect(int processId);

        [OperationContract]
        void Ping();

        [OperationContract]
        void Start(int processId);

        [OperationContract]
        void Stop(int processId);

        [OperationContract]
        bool IsRunning();
    }

    /// <summary>
    /// Service Info Interface
    /// </summary>
    [ServiceContract]
    public partial interface IXtuServiceInfo
    {
        [OperationContract]
        string LookupItem(string itemId);

        [OperationContract]
        bool Connect();

        [OperationContract]
        bool IsWatchdogRunning();
    }

    /// <summary>
    /// XTU Tuning Interface
    /// </summary>
    [ServiceContract]
    public partial interface IXtuTuning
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

        /// <summary>
        /// The discarded items come back through an out list, which WCF sends as part of the reply
        /// message.
        /// </summary>
        [OperationContract]
        void DiscardChanges(out List<XtuTuningProposalResult> changeList);

        /// <summary>
        /// The bool result comes with two outputs: the per-id deltas for the proposals, and whether
        /// applying them needs a reboot.
        /// </summary>
        [OperationContract]
        bool ProposeChange(List<XtuTuningProposal> proposals, out List<XtuTuningProposalResult> proposalDelta, out bool requiresReboot);

        [OperationContract]
        bool ApplyChanges(bool forceReboot, int tuningDelay);

        [OperationContract]
        decimal GetTuningControlByID(uint controlID);

        [OperationContract]
        int GetProcessorFamily();

        /// <summary>
        /// Each inner list holds one profile as a set of id and value proposals, in the same shape
        /// ProposeChange accepts.
        /// </summary>
        [OperationContract]
        List<List<XtuTuningProposal>> GetXmpProfiles();

        [OperationContract]
        List<CoreDrive> GetDrives();

        /// <summary>
        /// Sets whether controls are restored at suspend, with a list of control ids to leave out.
        /// </summary>
        [OperationContract]
        void SetSuspendRestoreOptions(bool restoreAtSuspend, List<uint> restoreExcludeControlList);

        /// <summary>
        /// Works like SetSuspendRestoreOptions but also takes an explicit list of control ids to
        /// restore, passed next to the exclude list.
        /// </summary>
        [OperationContract]
        void SetSuspendRestoreIncludeList(bool restoreAtSuspend, List<uint> restoreExcludeControlList, List<uint> restoreControlList);
    }
    #endregion
}
