namespace BravaRex.XtuApplication.EvritraUtility
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.IO;
    using System.IO.Ports;
    using System.Threading;

    using BravaRex.Common;

    using Unity;

    [SuppressMessage(
        "Microsoft.Design", 
        "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", 
        Justification = "Global application lifetime")]
    internal class OcButton : IOcButton
    {
        /// <summary>
        ///     Max amount of time between transition event notification
        /// </summary>
        private static readonly TimeSpan TransitionWaitTime = TimeSpan.FromMilliseconds(100);

        /// <summary>
        ///     Port address of the OC button
        /// </summary>
        private const string OcButtonSerialPort = "COM2";

        /// <summary>
        ///     DateTime of the last state change
        /// </summary>
        private DateTime lastChangeTime = DateTime.MinValue;

        /// <summary>
        ///     Registry abstraction
        /// </summary>
        private readonly IRegistryAbstraction registryAbstraction;

        /// <summary>
        ///     Serial port monitoring the button
        /// </summary>
        private SerialPort serialPort;

        /// <summary>
        ///     Initializes a new instance of the OcButton class.
        /// </summary>
        /// <param name="registry">Abstracted registry reference</param>
        public OcButton(IRegistryAbstraction registry)
        {
            Contract.Assert(registry != null, "registry must not be null");
            this.registryAbstraction = registry;
        }

        /// <summary>
        ///     Gets a value indicating whether or not overclocking mode is enabled
        /// </summary>
        public bool OcEnabled { get; private set; }

       
        /// <summary>
        ///     OC button state change
        /// </summary>
        public event Action<bool> OcEnabledChanged = delegate
            {
            };

        #region Initialization and Termination Logic
        /// <summary>
        ///     Initializes the OC button logic
        /// </summary>
        [InjectionMethod]
        public void Initialize()
        {
            if (this.registryAbstraction.EvritraOcButtonDebug)
            {
                Log.LogInformation("Using debug file based OC button monitoring");

                // Create a monitoring thread that preserves state
                ThreadPool.QueueUserWorkItem(
                    ctx =>
                    {
                        this.DebugOcButtonMonitor();
                    });

                // Nothing else to configure
                return;
            }

            // Real serial port monitoring
            Log.LogInformation("Initializing OC button monitor");
            try
            {
                // The port is only created here. It is opened in StartMonitoring, and a failure at
                // either step leaves serialPort null, which turns button handling into a no-op.
                this.serialPort = new SerialPort(OcButtonSerialPort);
                this.serialPort.PinChanged += this.OnSerialPinChanged;
            }
            catch (Exception e)
            {
                Log.LogError("Error attempting to initialize the OC button - {0}", e.Message);
                this.serialPort = null;
            }
        }

        /// <summary>
        ///     Begins monitoring the OC button
        /// </summary>
        public void StartMonitoring()
        {
            // Was the serial port setup?
            if (this.serialPort == null)
            {
                return;
            }

            Log.LogInformation("Starting button monitoring");

            // Open the serial port for monitoring
            try
            {
                this.serialPort.Open();

                // Set the current state
                this.EvaluateSerialPort();
            }
            catch (Exception e)
            {
                Log.LogError(
                    e + "Exception caught attempting to open COM port for monitoring the OC button");

                // Serial port has been invalidated
                this.serialPort = null;
            }
        }

        /// <summary>
        ///     Evaluates the current state of the OC button
        /// </summary>
        public void EvaluateButtonState()
        {
            Log.LogInformation("Re-evaluating OC button state");
            this.EvaluateSerialPort();
        }

        #endregion

        /// <summary>
        ///     Evaluates the serial port for a new state
        /// </summary>
        private void EvaluateSerialPort()
        {
            if (this.serialPort == null)
            {
                return;
            }

            // Somewhat aggressive debounce of the switch
            if (DateTime.Now - this.lastChangeTime > TransitionWaitTime)
            {
                // Disable
                if (this.serialPort.DsrHolding && this.OcEnabled)
                {
                    Log.LogInformation("Transitioning to OC Disable State");
                    this.OcEnabled = false;
                    // The handler runs on the serial event thread and does hardware tuning under
                    // its own lock before returning.
                    this.OcEnabledChanged(this.OcEnabled);
                    this.lastChangeTime = DateTime.Now;
                }

                // Enable
                else if (this.serialPort.CDHolding && !this.OcEnabled)
                {
                    Log.LogInformation("Transitioning to OC Enable State");
                    this.OcEnabled = true;
                    this.OcEnabledChanged(this.OcEnabled);
                    this.lastChangeTime = DateTime.Now;
                }
            }
        }

        /// <summary>
        ///     Handles changes to the pins
        /// </summary>
        /// <param name="sender">Not Used</param>
        /// <param name="e">Not Used</param>
        private void OnSerialPinChanged(object sender, SerialPinChangedEventArgs e)
        {
            this.EvaluateSerialPort();
        }

        /// <summary>
        ///     Debug thread for simulation environments
        /// </summary>
        private void DebugOcButtonMonitor()
        {
            // This loop never ends and holds a thread-pool thread for the life of the service. It
            // has no debounce, and the presence of the file means enabled.
            while (true)
            {
                // Check for a file on disk
                if (File.Exists(Path.Combine(FileSystemCommon.XtuDataDirectory, "OcButtonToggle")))
                {
                    if (!this.OcEnabled)
                    {
                        this.OcEnabled = true;
                        this.OcEnabledChanged(true);
                    }
                }
                else
                {
                    if (this.OcEnabled)
                    {
                        this.OcEnabled = false;
                        this.OcEnabledChanged(false);
                    }
                }

                // Check once a second
                Thread.Sleep(1000);
            }
        }
    }
}
