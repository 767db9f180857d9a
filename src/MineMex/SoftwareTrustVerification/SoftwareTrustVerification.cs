namespace MineMex.SoftwareTrustVerification
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Runtime.InteropServices;
  using System.Security.Cryptography.X509Certificates;
  using System.Windows;
  using MineMex.Common;

  /// <summary>
  /// Class that verifies the digital signature and certificate trust
  /// chain of a downloaded content file.
  /// </summary>
  public class SoftwareTrustVerification
  {
    private static readonly string PARENTLAUNCHDIR = BravaRex.Common.FileSystemCommon.XtuProgramFilesDirectory;
    private static List<string> dllList = new List<string>
    { "AiAssist.dll",
      "XtuCommon.dll",
      "HardwareAccess.dll",
      "HardwareAccessInterfaces.dll",
      "HardwareServiceInterfaces.dll",
      "HardwareServices.dll",
      "IntelBenchmarkSDK.dll",
      "MineMex.dll",
      "PlatformDetection.dll",
      "ProfileHelperModel.dll",
      "XtuApplication.dll",
      "XtuApplicationInterfaces.dll",
      "XtuCoreServer.dll",
      "NativeServiceUtilities.dll",
      "XtuInterface.dll",
      "msvcp110.dll",
      "msvcr110.dll",
      "CustomThemes.dll",
      "Intel.Ias3-4.5.dll",
      "LiveCharts.dll",
      "LiveCharts.Wpf.dll",
      "PerfTuneCommon.dll",
      "ProfilesApi.dll",
      "SoftwareUpdateLib.dll",
      "SplashDisplay.dll",
      "StandardTheme.dll",
      "Xtu3ServiceLayer.dll",
      "XtuBenchmark.dll",
      "XtuCoreClient.dll",
      "libiomp5md.dll",
      "intel-ias3.dll",
      "Microsoft.Practices.Unity.dll" };
    private static List<string> exeList = new List<string> { "linpack_xeon64.exe" };
    private readonly List<X509Certificate2> trustedCertificatesData = new List<X509Certificate2>();

    /// <summary>
    /// Default constructor with no provided certificates. VerifyFileTrustChain() succeeds without a chain check
    /// until trusted certificate(s) have been provided
    /// </summary>
    public SoftwareTrustVerification()
    {
    }

    public bool IsTrustedCertificate(Uri currentUrl, string pinnedCertificate)
    {
      bool isPinnedCertificate = false;
      X509Certificate2 remoteCertificate = null;

      try
      {
        var request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(currentUrl);
        var response = (System.Net.HttpWebResponse)request.GetResponse();
        response.Close();

        X509Certificate cert = request.ServicePoint.Certificate;
        remoteCertificate = new X509Certificate2(cert);

        if (remoteCertificate != null && remoteCertificate.Verify())
        {
          if (pinnedCertificate != null)
          {
            string base64 = System.Convert.ToBase64String(remoteCertificate.RawData);
            isPinnedCertificate = pinnedCertificate.Equals(base64);
          }
        }
      }
      catch (Exception)
      {
        isPinnedCertificate = false;
      }
      finally
      {
        if (remoteCertificate != null)
        {
          remoteCertificate.Dispose();
        }
      }
      return isPinnedCertificate;
    }

    /// <summary>
    /// Alternate constructor that takes in a byte[] of trusted root certificates for verification
    /// </summary>
    /// <param name="trustedCertificatesData">enumerable of binary data representing trusted X509 certificates</param>
    public SoftwareTrustVerification(IEnumerable<byte[]> trustedCertificatesData)
    {
      if(trustedCertificatesData != null)
      {
        int expectedCertCount = trustedCertificatesData.Count();

        foreach (byte[] certData in trustedCertificatesData)
        {
          if(certData == null)
          {
            throw new ArgumentException("Certificate data must be non-null", "trustedCertificatesData");
          }

          X509Certificate2 cert = null;

          try
          {
            cert = new X509Certificate2(certData);
            if(!cert.Verify())
            {
              System.Diagnostics.Trace.WriteLine(string.Format("Could not verify trusted cert {0} - It can not be considered as trusted", cert.FriendlyName));
              continue;
            }

            this.trustedCertificatesData.Add(cert);
            cert = null;
          }
          catch (Exception ex)
          {
            throw new ArgumentException("Provided certificate data must represent valid certificates", "trustedCertificatesData", ex);
          }
          finally
          {
            if(cert != null)
            {
              cert.Dispose();
            }
          }
        }

        if(this.trustedCertificatesData.Count == 0 && expectedCertCount > 0)
        {
          throw new ArgumentException("All provided certificate data failed certificate verification", "trustedCertificatesData");
        }
      }
    }

    /// <summary>
    /// Verify that the current file is signed with a valid signature and is able
    /// to be traced up to a trusted root
    /// </summary>
    /// <param name="fileStream">File to check for valid trust</param>
    /// <returns>True if the file has a valid certificate trust chain and was signed. False otherwise.</returns>
    public bool VerifyFileTrustChain(FileStream fileStream)
    {
      if(fileStream == null)
      {
        throw new ArgumentNullException("fileStream");
      }

      // succeed if no trusted certificates were provided and no exceptions were thrown
      if(this.trustedCertificatesData.Count == 0)
      {
        return true;
      }

      try
      {
        bool chainVerified = VerifyCertificateChain(fileStream.Name);
        // There are no trusted certificates that can verify the certificate chain
        if(!chainVerified)
        {
          System.Diagnostics.Trace.WriteLine(string.Format("Signature verified, but required trust chain could not be verified on file {0}", fileStream.Name));
          return false;
        }

        return true;
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine(string.Format("Exception caught while attempting to verify file {0} - assuming verification failure", fileStream.Name));
        System.Diagnostics.Trace.WriteLine(ex.ToString());

        return false;
      }
    }

    /// <summary>
    /// Verify that the current file is digitally signed with a signature
    /// </summary>
    /// <param name="fileStream">File to check for a valid digital signature</param>
    /// <returns>True if the file was signed. False otherwise.</returns>
    public bool VerifyFileSignature(FileStream fileStream)
    {
      if(fileStream == null)
      {
        throw new ArgumentNullException("fileStream");
      }

      try
      {
        bool signatureVerifed = VerifyDigitalSignature(fileStream.Name);
        if(!signatureVerifed)
        {
          System.Diagnostics.Trace.WriteLine(string.Format("Signature verification failed on file {0}", fileStream.Name));
          return false;
        }

        return true;
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine(string.Format("Exception caught while attempting to verify file {0} - assuming verification failure", fileStream.Name));
        System.Diagnostics.Trace.WriteLine(ex.ToString());

        return false;
      }
    }

    public static bool VerifyInstalledFileSignatures()
    {
      bool verificationsSucceeded = true;
      string xtuLaunchDirectory = PARENTLAUNCHDIR;
      if (Directory.Exists(xtuLaunchDirectory))
      {
        //Iterate through all of dlls
        SoftwareTrustVerification target = new SoftwareTrustVerification();

        var selectedFiles = Directory.GetFiles(xtuLaunchDirectory, "*.dll", SearchOption.AllDirectories);
        foreach (var fileName in selectedFiles)
        {
          if (dllList.Contains(fileName.Split('\\').LastOrDefault(), StringComparer.OrdinalIgnoreCase))
          {
            if (!target.VerifySignature(fileName))
            {
              verificationsSucceeded = false;
              break;
            }
          }
        }
        if(verificationsSucceeded)
        {
          string exeDirectory = Path.Combine(xtuLaunchDirectory, "Binaries");
          verificationsSucceeded = VerifyFilesInList(exeList, exeDirectory);
        }
      }

      //Iterate through the Windows system directory
      if (verificationsSucceeded)
      {
        string driverDirectory = Environment.GetFolderPath(Environment.SpecialFolder.System);
        if(Directory.Exists(driverDirectory))
        {
          verificationsSucceeded = VerifyFilesInList(dllList, driverDirectory);
        }
      }
      
      if (!verificationsSucceeded)
      {
        MessageBox.Show("XTU signature validation failed. One or more files does not have a valid signature!", "Permission Denied", MessageBoxButton.OK, MessageBoxImage.Hand);
      }
      return verificationsSucceeded;
    }

    public bool VerifySignature(string filePath)
    {
      return VerifyDigitalSignature(filePath);
    }

    // Helper method for VerifyInstalledFileSignatures to verify that each specified file is signed
    private static bool VerifyFilesInList(List<string> fileNames, string directoryPath)
    {
      bool verificationsSucceeded = true;
      SoftwareTrustVerification target = new SoftwareTrustVerification();
      string filePath = string.Empty;
      //Iterate through files
      foreach (var fileName in fileNames)
      {
        filePath = Path.Combine(directoryPath, fileName);
        if (File.Exists(filePath))
        {
          if (!target.VerifySignature(filePath))
          {
            verificationsSucceeded = false;
            break;
          }
        }
      }
      return verificationsSucceeded;
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands", Justification = "Encapsulated by trusted code")]
    private bool VerifyCertificateChain(string filePath)
    {
      X509Certificate certificate = null;
      X509Certificate2 certificateFromFile = null;
      bool chainVerified = false;

      try
      {
        var certificates = this.trustedCertificatesData.Where(v => v.Verify());
        if(certificates.Count() == 0)
        {
          System.Diagnostics.Trace.WriteLine("There are no verifiable trusted certificates available - assuming verification failure");
          return false;
        }

        certificate = X509Certificate.CreateFromSignedFile(filePath);
        certificateFromFile = new X509Certificate2(certificate);
        if (!certificateFromFile.Verify())
        {
          System.Diagnostics.Trace.WriteLine(string.Format("File certificate could not be verified on {0} - assuming verification failure", filePath));
          return false;
        }

        // Now create chain to verify the certificate chain info of the file in question
        using (X509Chain x509Chain = new X509Chain())
        {
          x509Chain.Build(certificateFromFile);
          foreach (X509ChainElement chainElement in x509Chain.ChainElements)
          {
            // Check the root certificate to see if we indicated that we trusted that certificate.
            if (this.trustedCertificatesData.Contains(chainElement.Certificate))
            {
              System.Diagnostics.Trace.WriteLine(string.Format("Trusted certificate '{0}' found in certificate chain", chainElement.Certificate.ToString()));
              chainVerified = true;
              break;
            }
          }
        }

        return chainVerified;
      }
      catch (Exception ex)
      {
        chainVerified = false;
        System.Diagnostics.Trace.WriteLine("Exception caught while attempting to verify certificate chain information for file" + filePath + " - assuming verification failure");
        System.Diagnostics.Trace.WriteLine(ex);
        return false;
      }
      finally
      {
        if(certificate != null)
        {
          certificate.Dispose();
        }
        if(certificateFromFile != null)
        {
          certificateFromFile.Dispose();
        }
      }
    }

    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Security", "CA2122:DoNotIndirectlyExposeMethodsWithLinkDemands", Justification = "Encapsulated by trusted code")]
    private bool VerifyDigitalSignature(string filePath)
    {
      IntPtr buffer = IntPtr.Zero;
      IntPtr filePathPtr = IntPtr.Zero;
      bool verificationSucceeded = false;
      X509Certificate certificate = null;
      X509Certificate2 certificateFromFile = null;

      try
      {
        WinVerifyTrustData trustData = WinVerifyTrustTypes.CreateWinTrustDataForFileVerification();
        WinVerifyTrustFileInfo fileInfo = WinVerifyTrustTypes.CreateWinTrustFileInfo();

        filePathPtr = Marshal.StringToCoTaskMemAuto(filePath);
        fileInfo.FilePath = filePathPtr;

        // We wrap the WinTrustFileInfo in an unmanaged buffer and
        // point the WinVerifyTrustData union pointer to it.
        buffer = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(WinVerifyTrustFileInfo)));
        Marshal.StructureToPtr(fileInfo, buffer, false);
        trustData.UnionPointer = buffer;

        WinVerifyTrustReturn returnCode = ProcessHelper.CallWinVerifyTrust(
            WinVerifyTrustTypes.InvalidHandleValue,
            WinVerifyTrustTypes.WinTrustActionGenericVerifyV2,
            trustData);

        verificationSucceeded = returnCode == WinVerifyTrustReturn.Success;

        // If the signature verification succeeded (e.g. We have a signed file and a corresponding digital signature) we need to make sure that the
        //  certificate is signed by Intel (They may be hacking into other peoples signed binaries - we need to prevent that from happening)
        if (verificationSucceeded)
        {
          certificate = X509Certificate.CreateFromSignedFile(filePath);
          certificateFromFile = new X509Certificate2(certificate);

          verificationSucceeded = HasOrganization(certificateFromFile.IssuerName, "Intel Corporation") || HasOrganization(certificateFromFile.IssuerName, "Microsoft Corporation") ||
                                  HasOrganization(certificateFromFile.SubjectName, "Intel Corporation");
        }

        return verificationSucceeded;
      }
      catch (Exception ex)
      {
        verificationSucceeded = false;
        System.Diagnostics.Trace.WriteLine("Exception caught verifying file integrity: " + ex);
        return false;
      }
      finally
      {
        if (certificate != null)
        {
          certificate.Dispose();
        }
        if (certificateFromFile != null)
        {
          certificateFromFile.Dispose();
        }

        if (buffer != IntPtr.Zero)
        {
          Marshal.FreeCoTaskMem(buffer);
        }

        if (filePathPtr != IntPtr.Zero)
        {
          Marshal.FreeCoTaskMem(filePathPtr);
        }
      }
    }

    // Checks whether the distinguished name has an O attribute exactly equal to the given organization
    private static bool HasOrganization(X500DistinguishedName name, string organization)
    {
      string decoded = name.Decode(X500DistinguishedNameFlags.UseNewLines);
      return decoded.Split(new[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries)
                    .Any(part => string.Equals(part.Trim(), "O=" + organization, StringComparison.Ordinal));
    }
  }
}
