namespace BravaRex.HardwareAccess
{
    using System.Collections.Generic;
    using System.Linq;

    using BravaRex.Common;
    using BravaRex.HardwareAccessInterfaces;
    using BravaRex.HardwareServices;
    using BravaRex.HardwareServices.SystemSimulator;

    /// <summary>
    /// Reads and writes processor registers through the MSR service. A named field is placed by
    /// its MsrFieldInfo: register address, lowest bit and length.
    /// </summary>
    public class MsrAccess : IMsrAccess
    {
        /// <summary>
        /// CPUID leaf that reports the family, model and stepping.
        /// </summary>
        private const uint VersionInformationLeaf = 1;

        /// <summary>
        /// IA32_PLATFORM_ID, whose bits 52:50 give the platform id.
        /// </summary>
        private const ulong PlatformIdAddress = 0x17;

        /// <summary>
        /// Family 6 models and the processor family each belongs to.
        /// </summary>
        private static readonly Dictionary<uint, ProcessorFamily> Families = new Dictionary<uint, ProcessorFamily>
        {
            { 0x1A, ProcessorFamily.Processor }, { 0x1E, ProcessorFamily.Processor }, { 0x1F, ProcessorFamily.Processor },
            { 0x25, ProcessorFamily.Processor }, { 0x2C, ProcessorFamily.Processor },
            { 0x2E, ProcessorFamily.ProcessorXeon }, { 0x2F, ProcessorFamily.ProcessorXeon },
            { 0x2A, ProcessorFamily.SandyBridgeClient }, { 0x2D, ProcessorFamily.SandyBridgeE },
            { 0x3A, ProcessorFamily.IVB }, { 0x3E, ProcessorFamily.IVB },
            { 0x3C, ProcessorFamily.HSW }, { 0x3F, ProcessorFamily.HSW }, { 0x45, ProcessorFamily.HSW }, { 0x46, ProcessorFamily.HSW },
            { 0x3D, ProcessorFamily.BroadwellProcessor }, { 0x47, ProcessorFamily.BroadwellProcessor }, { 0x4F, ProcessorFamily.BroadwellProcessor },
            { 0x4E, ProcessorFamily.SkylakeProcessor }, { 0x5E, ProcessorFamily.SkylakeProcessor },
            { 0x55, ProcessorFamily.SkylakeXProcessor },
            { 0x8E, ProcessorFamily.KabylakeProcessor }, { 0x9E, ProcessorFamily.KabylakeProcessor },
            { 0xA5, ProcessorFamily.CometlakeProcessor }, { 0xA6, ProcessorFamily.CometlakeProcessor },
            { 0xAA, ProcessorFamily.Mtl }, { 0xAC, ProcessorFamily.Mtl },
        };

        /// <summary>
        /// Family 6 models that the tuning rules tell apart.
        /// </summary>
        private static readonly Dictionary<uint, ProcessorModel> Models = new Dictionary<uint, ProcessorModel>
        {
            { 0x4F, ProcessorModel.BroadwellEP }, { 0x4E, ProcessorModel.SkylakeClient }, { 0x5E, ProcessorModel.SkylakeClient },
            { 0x55, ProcessorModel.SkylakeServer },
        };

        /// <summary>
        /// The definitions of the named fields.
        /// </summary>
        private readonly MsrFieldResolver fieldResolver = new MsrFieldResolver();

        /// <summary>
        /// The MSR service.
        /// </summary>
        private readonly IMsrService msrService;

        /// <summary>
        /// Initializes a new instance of the <see cref="MsrAccess"/> class.
        /// </summary>
        /// <param name="msrService">The MSR service.</param>
        public MsrAccess(IMsrService msrService)
        {
            Contract.Assert(msrService != null, "msrService must not be null");
            this.msrService = msrService;
        }

        /// <inheritdoc/>
        public ulong ReadMsr(MsrFieldId fieldId)
        {
            MsrFieldInfo field = this.GetFieldInfo(fieldId);
            return this.ReadMsr(field.Address, (byte)field.Offset, (byte)field.Length);
        }

        /// <inheritdoc/>
        public ulong ReadMsr(ulong address, byte offset, byte numBits)
        {
            return (this.msrService.ReadRawMsr(address) >> offset) & FieldMask(numBits);
        }

        /// <inheritdoc/>
        public ulong ReadMsr(ulong address)
        {
            return this.msrService.ReadRawMsr(address);
        }

        /// <inheritdoc/>
        public uint WriteMsr(MsrFieldId fieldId, ulong value)
        {
            MsrFieldInfo field = this.GetFieldInfo(fieldId);
            ulong mask = FieldMask(field.Length) << field.Offset;
            ulong register = this.msrService.ReadRawMsr(field.Address);
            return this.msrService.WriteRawMsr(field.Address, (register & ~mask) | ((value << field.Offset) & mask));
        }

        /// <inheritdoc/>
        public MsrMultiCoreReadOutput ReadMultiCoreMsr(MsrMultiCoreRead input)
        {
            return this.msrService.ReadRawMultiCoreMsr(StructSerializer.RawSerialize(input));
        }

        /// <inheritdoc/>
        public uint WriteMultiCoreMsr(MsrFieldId fieldId, ulong affinity, ulong andMask, ulong dataOrMask)
        {
            return this.msrService.WriteRawMultiCoreMsr((uint)this.GetFieldInfo(fieldId).Address, affinity, andMask, dataOrMask);
        }

        /// <inheritdoc/>
        public List<uint> ReadCpuInfo(uint infoType)
        {
            return this.msrService.ReadCpuInfo(infoType);
        }

        /// <inheritdoc/>
        public List<uint> ReadCpuInfoRetrieve(uint cpuFunctionInfoType, uint cpuSubfunctionInfoType)
        {
            return this.msrService.ReadCpuInfoRetrieve(cpuFunctionInfoType, cpuSubfunctionInfoType);
        }

        /// <inheritdoc/>
        public CpuPerCoreIdResults ReadPerCoreCpuInfo(ulong affinity, int infoType, int infoParam)
        {
            return this.msrService.ReadPerCoreCpuInfo(affinity, infoType, infoParam);
        }

        /// <inheritdoc/>
        public MsrFieldInfo GetFieldInfo(MsrFieldId id)
        {
            return this.fieldResolver.Fields.First(v => v.Id == id);
        }

        /// <summary>
        /// Gives the registers of CPUID leaf 1 in hexadecimal.
        /// </summary>
        /// <returns>The registers, comma separated.</returns>
        public string ReadRawInfo()
        {
            return string.Join(",", this.ReadCpuInfo(VersionInformationLeaf).Select(v => v.ToString("X8")));
        }

        /// <inheritdoc/>
        public ProcessorFamily GetProcessorFamily()
        {
            ProcessorFamily family;
            return this.ReadFamily() == 6 && Families.TryGetValue(this.ReadModel(), out family) ? family : ProcessorFamily.Unknown;
        }

        /// <inheritdoc/>
        public ProcessorModel GetProcessorModel()
        {
            ProcessorModel model;
            return this.ReadFamily() == 6 && Models.TryGetValue(this.ReadModel(), out model) ? model : ProcessorModel.Unknown;
        }

        /// <inheritdoc/>
        public ulong GetProcessorPlatformId()
        {
            return this.ReadMsr(PlatformIdAddress, 50, 3);
        }

        /// <inheritdoc/>
        public uint GetProcessorStepping()
        {
            return this.ReadVersion() & 0xF;
        }

        /// <inheritdoc/>
        public bool IsMsrValidForThisPlatform(MsrFieldId fieldId)
        {
            return this.fieldResolver.Fields.Any(v => v.Id == fieldId);
        }

        /// <summary>
        /// Gives a mask of the given number of low bits.
        /// </summary>
        /// <param name="length">The number of bits.</param>
        /// <returns>The mask.</returns>
        private static ulong FieldMask(int length)
        {
            return length >= 64 ? ulong.MaxValue : (1UL << length) - 1;
        }

        /// <summary>
        /// Reads EAX of CPUID leaf 1.
        /// </summary>
        /// <returns>The version information.</returns>
        private uint ReadVersion()
        {
            return this.ReadCpuInfo(VersionInformationLeaf).FirstOrDefault();
        }

        /// <summary>
        /// Reads the family: bits 11:8 of the version information.
        /// </summary>
        /// <returns>The family.</returns>
        private uint ReadFamily()
        {
            return (this.ReadVersion() >> 8) & 0xF;
        }

        /// <summary>
        /// Reads the model: bits 7:4 of the version information, extended by bits 19:16.
        /// </summary>
        /// <returns>The model.</returns>
        private uint ReadModel()
        {
            uint version = this.ReadVersion();
            return ((version >> 4) & 0xF) | ((version >> 12) & 0xF0);
        }
    }
}
