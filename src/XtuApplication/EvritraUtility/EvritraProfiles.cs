namespace BravaRex.XtuApplication.EvritraUtility
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Security.Cryptography.Xml;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Xml;
    using System.Xml.Linq;

    using BravaRex.Common;

    /// <summary>
    ///     Class encapsulates data loading representing a profile - e.g. candidate proposals for a profile transition event
    /// </summary>
    public class EvritraProfiles : IEvritraProfiles
    {
        /// <summary>
        ///     Directory containing the evritra configuration
        /// </summary>
        private static readonly string ConfigDirectoryPath = Path.Combine(
            FileSystemCommon.XtuDataDirectory, "Evritra");

        /// <summary>
        ///     Path of the XML file containing the evritra configuration
        /// </summary>
        private static readonly string ConfigFilePath = Path.Combine(ConfigDirectoryPath, "config.xml");

        /// <summary>
        ///     XML element name of the signature node
        /// </summary>
        private const string SignatureElementName = "Signature";

        /// <summary>
        ///     The certificate for config.xml verification
        /// </summary>
        private const string VerificationCert = @"-----BEGIN CERTIFICATE-----
MIIDyjCCArKgAwIBAgIJANamfRPEra+fMA0GCSqGSIb3DQEBBQUAMEwxCzAJBgNV
BAYTAlVTMRMwEQYDVQQIEwpTb21lLVN0YXRlMRowGAYDVQQKExFJbnRlbCBDb3Jw
b3JhdGlvbjEMMAoGA1UEAxMDWFRVMB4XDTEzMDMwNDE5NTc1OFoXDTE2MDMwMzE5
NTc1OFowTDELMAkGA1UEBhMCVVMxEzARBgNVBAgTClNvbWUtU3RhdGUxGjAYBgNV
BAoTEUludGVsIENvcnBvcmF0aW9uMQwwCgYDVQQDEwNYVFUwggEiMA0GCSqGSIb3
DQEBAQUAA4IBDwAwggEKAoIBAQCmwYJbYau1aTbB8Rkflq7zJeCXwy1l99oIANmG
gy7AYjE5/kxUqcMq0SWVUB7caM1xnu2X6BIPbCooVLkVWAr2S/EhhxxftxRAHtkj
l2dcGvGEjOr/3gjA/U7LP22fciua3ncBKfIsqVzTekgbEH5WrLUnIleSINcnc5oq
vAtysHFLshq1k1I4USsMd594tVjhbCXJsFZbFZpEWB1rFRKjRBCVoQ7KyeFbqs3w
hAhg6GOBfa5GnBAxZk1KcaOv1zornh/K0czmhqGn5bemcHfyHfyKmTfHOewaHDFe
MRsjeIkm0X87pB7vYiQhDvRrYZRNXfKqS9VclhqDIRtDCNHrAgMBAAGjga4wgasw
HQYDVR0OBBYEFABB9ccHgOEVBAnQbOWwvQV6W++1MHwGA1UdIwR1MHOAFABB9ccH
gOEVBAnQbOWwvQV6W++1oVCkTjBMMQswCQYDVQQGEwJVUzETMBEGA1UECBMKU29t
ZS1TdGF0ZTEaMBgGA1UEChMRSW50ZWwgQ29ycG9yYXRpb24xDDAKBgNVBAMTA1hU
VYIJANamfRPEra+fMAwGA1UdEwQFMAMBAf8wDQYJKoZIhvcNAQEFBQADggEBAEFw
FvEDsEjeld5yMSfDdfxNTr4KFzPBk13niFOnX+EWwx0FT8ZXApfgA+9u5MZijV47
UQaKLy7U/8tcbKqJCGv+9RZsxP/wjvWi+pRNkydN+cZvDa7jbsJ/8v3xmD7JZBmc
17EgLoRYD//kX9Wsfp0pDiTRejr2z3YrvzjGKbhO1PHd0b4DVfky0g1pjWbCi/Lv
Pdn/xKXL5pbD5UIgAJRd5SEOOrSJAlaXbCOt3hQo76eaeoReaxlDOE8mV7KvoTRn
tE94cgY1+3zJvFTBrVZ6VE5NYVWyN7qWaE/6IIgODKbaCPG0tOSYlawYbdDHvFLB
zamSVKkrP5drIdyh18Q=
-----END CERTIFICATE-----
";
        /// <summary>
        ///     Profile definition private class
        /// </summary>
        private class ProfileDefinition
        {
            public TuningProposal[] Proposal { get; set; }

            public uint Color { get; set; }
        }

        /// <summary>
        ///     Encapsulates the individual profile definitions
        /// </summary>
        private readonly IDictionary<int, ProfileDefinition> profileLevels;

        /// <summary>
        ///     Reference to abstracted registry
        /// </summary>
        private readonly IRegistryAbstraction registryAbstraction;

        /// <summary>
        ///     Initializes a new instance of the EvritraProfiles class.
        /// </summary>
        /// <param name="registryAbstraction">Abstract registry reference</param>
        /// <param name="serviceInformation">Service information access</param>
        public EvritraProfiles(IRegistryAbstraction registryAbstraction, IServiceInformation serviceInformation)
        {
            Contract.Assert(registryAbstraction != null, "registryAbstraction must not be null");
            Contract.Assert(serviceInformation != null, "serviceInformation must not be null");

            this.registryAbstraction = registryAbstraction;
            this.ProfileLevelsSupported = 0;

            // Load profiles from the signed configuration file
            
            IDictionary<int, ProfileDefinition> profiles = this.GetProfiles(serviceInformation);
            if (profiles != null)
            {
                // The highest level number, not the count, defines the range, so any gap in the
                // numbering makes GetProfile throw for the missing level.
                this.ProfileLevelsSupported = profiles.Keys.Max();
                this.profileLevels = profiles;
            }
        }

        /// <summary>
        ///     Gets the number of profile levels supported
        /// </summary>
        public int ProfileLevelsSupported { get; private set; }

        /// <summary>
        ///     Gets the profile associated with a specific level
        /// </summary>
        /// <param name="profileLevel">Numeric identifier of the desired profile level</param>
        /// <returns>Profile if successfully loaded and supported, null otherwise</returns>
        public IEnumerable<TuningProposal> GetProfile(int profileLevel)
        {
            // Check the profile level
            if (profileLevel < 1 || profileLevel > this.ProfileLevelsSupported)
            {
                return null;
            }

            // Return the profile data
            return this.profileLevels[profileLevel].Proposal;
        }

        /// <summary>
        ///     Gets the color associated with a specific profile level
        /// </summary>
        /// <param name="profileLevel">Numeric identifier of the desired profile level</param>
        /// <returns>Color value if supported and successfully loaded, 0 otherwise</returns>
        public uint GetProfileColor(int profileLevel)
        {
            // Check the profile level
            if (profileLevel < 1 || profileLevel > this.ProfileLevelsSupported)
            {
                return 0;
            }

            // Return the profile data
            return this.profileLevels[profileLevel].Color;
        }

        /// <summary>
        ///     Verifies the signature on the evritra configuration
        /// </summary>
        /// <param name="configXml">Loaded Configuration XML Document</param>
        /// <returns>Boolean indicating result</returns>
        private bool VerifyConfigSignature(XDocument configXml)
        {
            // This registry switch makes any unsigned configuration pass the check.
            if (this.registryAbstraction.DisableEvritraProfileCheck)
            {
                Log.LogWarning(
                    "Evritra profile signature check has been disabled for debugging");
                return true;
            }

            try
            {
                // Load the verification certificate
                X509Certificate2 cert =
                    new X509Certificate2(
                        Encoding.UTF8.GetBytes(VerificationCert));

                // Load the xml from the config in a format that supports signature checking
                XmlDocument doc = new XmlDocument { PreserveWhitespace = true };
                using (XmlReader reader = configXml.CreateReader())
                {
                    doc.Load(reader);
                }

                // Verify the signature
                SignedXml signatureVerification = new SignedXml(doc);
                XmlNodeList list =  doc.GetElementsByTagName(SignatureElementName);
                // Only the first Signature element is checked. If there is none, the cast yields
                // null, LoadXml throws, and the check fails.
                signatureVerification.LoadXml(list[0] as XmlElement);
                // With the second argument true, only the signature is checked against the
                // embedded certificate, and the certificate chain is not built or validated.
                return signatureVerification.CheckSignature(cert, true);
            }
            catch (Exception e)
            {
                Log.LogError(
                    e + "Exception encountered attempting to verify configuration signature - assuming failure");
                return false;
            }
        }

        /// <summary>
        ///     Load the OC profiles
        /// </summary>
        /// <param name="serviceInfo">Information about the service to determine correct profiles to load</param>
        /// <returns>Collection of supported profiles</returns>
        private IDictionary<int, ProfileDefinition> GetProfiles(IServiceInformation serviceInfo)
        {
            Log.LogInformation("LP->Initialize - Loading configuration file");

            // Attempt to load the configuration file
            try
            {
                // Do we have a configuration file
                if (!File.Exists(ConfigFilePath))
                {
                    Log.LogWarning("LP configuration file does not exist - skipping");
                    return null;
                }

                // Load the configuration file
                XDocument data;
                XmlReaderSettings settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };
                using (XmlReader reader = XmlReader.Create(ConfigFilePath, settings))
                {
                    data = XDocument.Load(reader, LoadOptions.PreserveWhitespace);
                }

                // Check the config is signed
                if (!this.VerifyConfigSignature(data))
                {
                    Log.LogError("LP configuration file failed signature check");
                    return null;
                }

                // Find the node for our processor type
                return data.Descendants("target")
                    .First(v => serviceInfo.ProcessorBrandString.Contains(v.Attribute("match").Value))
                    .Descendants("level")
                    .ToDictionary(
                        x => Convert.ToInt32(x.Attribute("number").Value), 
                        y => new ProfileDefinition
                            {
                                // Profile Information
                                Proposal =
                                    y.Element("profile")
                                     .Elements("control")
                                     .Select(
                                         z =>
                                         new TuningProposal
                                             {
                                                 ControlId = Convert.ToUInt32(z.Attribute("id").Value), 
                                                 ProposedValue =
                                                     Convert.ToDecimal(z.Attribute("value").Value, CultureInfo.InvariantCulture)
                                             })
                                     .ToArray(), 

                                // Color 
                                Color =
                                    uint.Parse(
                                        y.Element("color")
                                         .Attribute("code")
                                         .Value.Trim('h'), 
                                        NumberStyles.AllowHexSpecifier, 
                                        CultureInfo.InvariantCulture)
                            });
            }
            catch (Exception e)
            {
                Log.LogError("Error loading LP configuration file");
                Log.LogError(e.ToString());
                return null;
            }
        }
    }
}
