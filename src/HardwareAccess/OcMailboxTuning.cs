namespace BravaRex.HardwareAccess
{
    using System.Collections.Generic;
    using System.Linq;

    using BravaRex.Common;
    using BravaRex.HardwareAccessInterfaces;
    using BravaRex.HardwareServices;

    /// <summary>
    /// The real-time device for the graphics controls that the mailbox's runtime commands hold:
    /// param1 is the domain and param2 the setting within it, and a value is its two's-complement
    /// 32-bit form. A control is served when the domain reports the capability it needs. The
    /// values read at start are the controls' defaults.
    /// </summary>
    public class OcMailboxTuning : IHardwareAccessDevice
    {
        /// <summary>
        /// The controls the mailbox can hold.
        /// </summary>
        private static readonly MailboxControl[] KnownControls =
        {
            new MailboxControl { ControlId = 100, Domain = MailboxDomain.Gpu, Setting = 0, Minimum = 0, Maximum = 60, IsRatio = true },
            new MailboxControl { ControlId = 58, Domain = MailboxDomain.Gpu, Setting = 1, Minimum = -500, Maximum = 500 },
        };

        /// <summary>
        /// The mailbox service.
        /// </summary>
        private readonly IOcMailboxService mailboxService;

        /// <summary>
        /// The controls this system's mailbox serves.
        /// </summary>
        private readonly List<MailboxControl> controls;

        /// <summary>
        /// The values read at start, by control id.
        /// </summary>
        private readonly Dictionary<uint, decimal> bootValues;

        /// <summary>
        /// Initializes a new instance of the <see cref="OcMailboxTuning"/> class.
        /// </summary>
        /// <param name="mailboxAccess">The mailbox access, asked for the domains' capabilities.</param>
        /// <param name="mailboxService">The mailbox service.</param>
        public OcMailboxTuning(IOcMailboxAccess mailboxAccess, IOcMailboxService mailboxService)
        {
            Contract.Assert(mailboxAccess != null, "mailboxAccess must not be null");
            Contract.Assert(mailboxService != null, "mailboxService must not be null");
            this.mailboxService = mailboxService;
            this.controls = KnownControls.Where(v => v.IsRatio ? mailboxAccess.RatioSupported(v.Domain) : mailboxAccess.VoltageOffsetSupported(v.Domain)).ToList();
            this.bootValues = this.controls.ToDictionary(v => v.ControlId, this.Read);
        }

        public bool SuppliesDefaultValue
        {
            get { return false; }
        }

        public bool IsRealTimeDevice
        {
            get { return true; }
        }

        public bool PromiscuousListener
        {
            get { return false; }
        }

        public IEnumerable<TuningControlData> TuningControls
        {
            get
            {
                return this.controls.Select(v => new TuningControlData
                {
                    ControlId = v.ControlId,
                    Active = this.Read(v),
                    Default = this.bootValues[v.ControlId],
                    AtBoot = this.bootValues[v.ControlId],
                    SupportedValues = Enumerable.Range(v.Minimum, v.Maximum - v.Minimum + 1).Select(s => (decimal)s).ToList(),
                    Settable = true,
                }).ToList();
            }
        }

        public WriteResult Write(uint controlId, decimal value)
        {
            MailboxControl control = this.controls.FirstOrDefault(v => v.ControlId == controlId);
            if (control == null)
            {
                return WriteResult.DontCare;
            }

            uint completionCode = this.mailboxService.WriteMailbox((uint)(int)value, (byte)MailboxCommand.WriteRuntimeCommands, (byte)control.Domain, control.Setting);
            return completionCode == 0 ? WriteResult.Success : WriteResult.Failed;
        }

        public decimal GetTuningControlByID(uint controlID)
        {
            MailboxControl control = this.controls.FirstOrDefault(v => v.ControlId == controlID);
            Contract.Assert(control != null, "The mailbox does not serve control " + ControlIdHelper.ControlIdToString(controlID));
            return this.Read(control);
        }

        /// <summary>
        /// Reads a control's value from the mailbox.
        /// </summary>
        /// <param name="control">The control.</param>
        /// <returns>The value.</returns>
        private decimal Read(MailboxControl control)
        {
            return (int)this.mailboxService.ReadMailbox((byte)MailboxCommand.ReadRuntimeCommands, (byte)control.Domain, control.Setting);
        }

        /// <summary>
        /// Where a control is held in the mailbox, and its range.
        /// </summary>
        private sealed class MailboxControl
        {
            public uint ControlId { get; set; }

            public MailboxDomain Domain { get; set; }

            public byte Setting { get; set; }

            public int Minimum { get; set; }

            public int Maximum { get; set; }

            public bool IsRatio { get; set; }
        }
    }
}
