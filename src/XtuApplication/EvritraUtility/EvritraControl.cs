namespace BravaRex.XtuApplication.EvritraUtility
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Linq;

    using BravaRex.Common;
    using BravaRex.HardwareAccess;

    using Unity;

    internal class EvritraControl : IEvritraControl
    {
        /// <summary>
        ///     Directory containing the evritra configuration
        /// </summary>
        private static readonly string EvritraConfigDirectory = Path.Combine(
            FileSystemCommon.XtuDataDirectory, "Evritra");

        /// <summary>
        ///     Path of the XML file containing the evritra simulation data
        /// </summary>
        private static readonly string EvritraSimFilePath = Path.Combine(EvritraConfigDirectory, "sim.xml");

        /// <summary>
        ///     The registry abstraction
        /// </summary>
        private readonly IRegistryAbstraction registryAbstraction;

        /// <summary>
        ///     The Evritra control access interface
        /// </summary>
        private readonly IEvritraControlAccess controlAccess;

        /// <summary>
        ///     Initializes a new instance of the EvritraControl class.
        /// </summary>
        /// <param name="registry">Abstracted registry</param>
        /// <param name="controlAccess">Evritra control access</param>
        public EvritraControl(IRegistryAbstraction registry, IEvritraControlAccess controlAccess)
        {
            Contract.Assert(registry != null, "registry must not be null");
            Contract.Assert(controlAccess != null, "controlAccess must not be null");

            this.registryAbstraction = registry;
            this.controlAccess = controlAccess;
        }

        /// <summary>
        ///     Gets a value indicating whether or not tool support is enabled
        /// </summary>
        public bool ControlSupported { get; private set; }

        /// <summary>
        ///     Gets the maximum allowed profile level
        /// </summary>
        public int MaximumAllowedProfile { get; private set; }

        #region Initialization and Termination Logic

        /// <summary>
        ///     Initializes the Evritra control 
        /// </summary>
        [InjectionMethod]
        public void Initialize()
        {
            // Initialize default state
            this.ControlSupported = false;
            // These are the values for when the control is unsupported, so any early failure below
            // leaves the utility disabled.
            this.MaximumAllowedProfile = -1;

            // In this mode the support flag and maximum come from sim.xml instead of the hardware.
            // Any missing element or attribute throws, and the catch then resets both values.
            if (this.registryAbstraction.EvritraOcDebug)
            {
                try
                {
                    XElement data;
                    // DTDs and external resolution are turned off, so the file cannot pull in
                    // outside content.
                    XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                    using (XmlReader reader = XmlReader.Create(EvritraSimFilePath, settings))
                    {
                        data = XDocument.Load(reader).Root;
                    }

                    this.MaximumAllowedProfile =
                        Convert.ToInt32(data.Element("maximumProfile").Attribute("value").Value);
                    this.ControlSupported = Convert.ToBoolean(data.Element("systemIdentification").Attribute("supported").Value);
                }
                catch (Exception e)
                {
                    Log.LogError(
                        e + "Exception caught attempting to load evritra simulation file");
                    this.MaximumAllowedProfile = -1;
                    this.ControlSupported = false;
                }
            }
            else
            {
                Log.LogInformation("LC -> Reading control information");

                try
                {
                    // Get support status
                    this.ControlSupported = this.controlAccess.GetUtilitySupportFlag();
                    Log.LogInformation("Evritra Control Supported: {0}", this.ControlSupported);

                    // The maximum is only read when the hardware reports support. Otherwise it
                    // stays -1.
                    if (this.ControlSupported)
                    {
                        // Get the maximum supported profile level
                        this.MaximumAllowedProfile = (int)this.controlAccess.GetMaximumProfile();
                        Log.LogInformation("Evritra Maximum Profile: {0}", this.MaximumAllowedProfile);
                    }
                }
                catch (Exception e)
                {
                    Log.LogError(
                        e + "Exception caught attempting to load LOKOC configuration");
                    this.MaximumAllowedProfile = -1;
                    this.ControlSupported = false;
                }
            }
        }
        #endregion

        /// <summary>
        ///     Gets the lighting color
        /// </summary>
        /// <returns>Current lighting color</returns>
        public uint GetLightingColor()
        {
            return this.controlAccess.GetActiveLedColor();
        }

        /// <summary>
        ///     Sets the lighting color as an RGB value with the 4th byte ignored
        /// </summary>
        /// <param name="color">RGB color value - 4th byte ignored</param>
        public void SetLightingColor(uint color)
        {
            Log.LogInformation("LC->SetLightingColor({0:X}h)", color);
            this.controlAccess.SetActiveLedColor(color);
        }
    }
}
