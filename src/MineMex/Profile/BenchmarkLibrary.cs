namespace MineMex.Profile
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Net.NetworkInformation;
    using System.Runtime.Serialization.Json;
    using System.Text;
    using System.Threading;
    using System.Xml;
    using MineMex.Common;
    using FileSystemCommon = BravaRex.Common.FileSystemCommon;
    using MineMex.ProcessLauncher;
    using MineMex.ServiceInfo;
    using Microsoft.Win32;

    /// <summary>
    /// A <see cref="Singleton"/> for the BenchmarkLibrary
    /// </summary>
    internal class BenchmarkLibrary : IBenchmarkLibrary
    {
        /// <summary>
        /// HWBOT Service Uri 
        /// </summary>
        private readonly Uri HWBOTUrl = new Uri("http://uat.hwbot.org/");

        /// <summary>
        /// Locking object for static initialization and locking object to be used inside the singleton
        /// </summary>
        private static object instanceLocker = new object();

        /// <summary>
        /// Singleton instance of this class
        /// </summary>
        private static BenchmarkLibrary instance;

        /// <summary>
        /// The P95 Adjustment factor
        /// </summary>
        private const decimal AdjustmentFactor = 1307;

        /// <summary>
        /// Lock object
        /// </summary>
        private readonly object synchLock = new object();

        /// <summary>
        /// Instance of a Benchmark process
        /// </summary>
        private Process benchmarkProcess;

        /// <summary>
        /// Instance of an XtuBenchmarkData used to store benchmark results
        /// </summary>
        private XtuBenchmarkData benchmarkData;

        /// <summary>
        /// Process interface
        /// </summary>
        private readonly IProcessLibrary processLauncher = new ProcessLibrary();

        /// <summary>
        /// Benchmark result comparison data instance
        /// </summary>
        private XtuBenchmarkData benchMarkResultsSaved = default(XtuBenchmarkData);

        /// <summary>
        /// Profile library instance
        /// </summary>
        private IProfileLibrary profileLibrary = ProfileLibrary.Instance;

        /// <summary>
        /// Service Info instance
        /// </summary>
        private MineMex.ServiceInfo.IServiceInfoLibrary serviceInfo = ServiceInfoLibrary.Instance;

        /// <summary>
        /// Prevents a default instance of the <see cref="BenchmarkLibrary"/> class from being created.
        /// </summary>
        private BenchmarkLibrary()
        {
        }

        /// <summary>
        /// Occurs when [on benchmark completed].
        /// </summary>
        public event System.Action<decimal> OnBenchmarkCompleted = delegate { };

        /// <summary>
        /// Occurs when [on benchmark failed].
        /// </summary>
        public event System.Action<string> OnBenchmarkFailed = delegate { };

        /// <summary>
        /// Gets the instance.
        /// </summary>
        public static BenchmarkLibrary Instance
        {
            get
            {
                lock (instanceLocker)
                {
                    if (instance == null)
                    {
                        instance = new BenchmarkLibrary();
                    }
                }

                return instance;
            }
        }

        /// <summary>
        /// Gets or sets the benchmark results.
        /// </summary>
        /// <value>
        /// The benchmark results.
        /// </value>
        public XtuBenchmarkData BenchmarkResults
        {
            get
            {
                return this.benchMarkResultsSaved;
            }

            set
            {
                this.benchMarkResultsSaved = value;
            }
        }

        /// <summary>
        /// Attempt to Start a proecss for a benchmark run
        /// </summary>
        /// <param name="benchmarkPath">Path to benchmark to run</param>
        /// <returns>True if process starts successfully, False otherwise</returns>
        public bool StartBenchmarkRun(string benchmarkPath)
        {
            bool returnValue = false;

            lock (this.synchLock)
            {
                if (this.benchmarkProcess == null)
                {
                    try
                    {
                        // Generate a new filename with a UUID to store benchmark results
                        var resultsFilename = Path.Combine(
                            Path.GetTempPath(),
                            string.Format("{0}.p95r", Guid.NewGuid()));

                        // Formats the parameter passed to the P95 benchmark process
                        string benchmarkParams = string.Format("\"{0}\"", resultsFilename);

                        // Start a benchmark run - exception thrown upon error
                        Log.LogInformation("Starting benchmark process: {0}", new object[] { benchmarkPath });
                        Process process = this.processLauncher.ValidateAndLaunchProcess(benchmarkPath, benchmarkParams);

                        // (An exception would be thrown at this point if it fails)
                        // Validated process is safe
                        if (process == null)
                        {
                            throw new InvalidOperationException("Failed to start benchmark process");
                        }

                        // Queue a threadpool thread to wait for features process to exit
                        ThreadPool.QueueUserWorkItem(ctx => this.BenchmarkExitMonitorThreadProc(process, resultsFilename));

                        // Save off process
                        this.benchmarkProcess = process;

                        // Return success
                        returnValue = true;
                    }
                    catch (Exception ex)
                    {
                        Log.LogError(ex);
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Cancel running benchmark 
        /// </summary>
        public void CancelBenchmarkRun()
        {
            lock (this.synchLock)
            {
                if (this.benchmarkProcess != null)
                {
                    try
                    {
                        this.benchmarkProcess.Kill();
                        this.benchmarkProcess.WaitForExit();
                    }
                    catch (Exception ex)
                    {
                        // NOTE: There shouldn't really be an error here. Killing the process
                        // triggers the monitoring thread's "WaitForExit" and will attempt to
                        // set the completion task.
                        // NOTE: Should ideally see this in log as STATUS_CONTROL_C_EXIT if no problem
                        Log.LogError(ex, "Exception caught attempting to cancel benchmark");
                    }
                    finally
                    {
                        // Restore sleep
                        SleepCoverage.RestoreSleep();
                    }
                }
            }
        }

        /// <summary>
        /// Uploads the profile to H W B o t.
        /// </summary>
        /// <param name="profileName">Name of the profile.</param>
        /// <param name="benchmarkScoreData">The benchmark score data. It represents Benchmark runs completed in the last 2</param>
        /// <returns>string</returns>
        public HwbotProfileUploadStatus UploadProfileToHWBOT(string profileName, XtuBenchmarkData benchmarkScoreData)
        {
            string responseStatus = string.Empty;
            string profileFilePath = string.Empty;
            try
            {
                // Build the URI
                var uriBuilder = new Uri(
                    this.HWBOTUrl,
                    "/data/api?"
                    + "client=XTU&"
                    + "always200OK=true&"
                    + "clientVersion=" + this.serviceInfo.ServiceInfo.GetOverclockingServiceVersion());

                Uri url;
                string responseMessage;
                if (profileName == IntelOcSdkConstants.HwbotProfileName)
                {
                    // Create new XtuTuningProfile here. 
                    var xtuDummyProfile = new MineMex.Profile.XtuTuningProfile
                    {
                        // Update the Profile Id with HWBOT profile Id.
                        ProfileId = IntelOcSdkConstants.HwbotProfileId,

                        // Name of the created profile will be "HWBOT Validation".
                        ProfileName = IntelOcSdkConstants.HwbotProfileName,

                        // BenchmarkScore is passed to the XTU tuning profile created above.
                        BenchmarkScore = benchmarkScoreData.BenchmarkScore.ToString(),

                        // Based on the HWBOT requirement, update profile with the current system harware details in order to preview the same in HWBOT
                        // We need to pass the benchmark score and current System hardware and settings in order to preview the same HWBOT validation page.
                        // HighestCPUTemperature is passed to the XTU tuning profile created above.
                        HighestCPUTemperature = benchmarkScoreData.HighestCpuTemperature.ToString(),

                        // MaxProcessorFrequency is passed to the XTU tuning profile created above.
                        MaxProcFrequency = benchmarkScoreData.MaxCpuFrequency.ToString(),
                        Hardware = new List<SystemHardwareItem>(),
                        Controls = new List<TuningControlItem>()
                    };

                    // Add the profile details to XTU.
                    profileLibrary.AddProfile(xtuDummyProfile, xtuDummyProfile.ProfileName);

                    // The newly xtuDummyProfile name will be "HWBOT Validation". Get the dummyprofile path in order to export the profile to HWBOT
                    // Append the new profile path with .xml since this file is an XML formatted one.
                    profileFilePath = Path.Combine(FileSystemCommon.XtuTempDirectory, profileLibrary.GetDefaultProfile().ProfileId);

                    // Create the current Benchmark score, temperature and CPU System data to be exported to HWBOT
                    var exportstate = profileLibrary.ExportProfile((IntelOcSdkConstants.HwbotProfileName), profileFilePath);

                    // Now remove the dummy profile since it used only for HWBOT upload purpose.
                    profileLibrary.RemoveProfile(IntelOcSdkConstants.HwbotProfileName);

                    if (exportstate != ExportState.ExportSucceeded)
                    {
                        if (exportstate == ExportState.ExportPrevented)
                        {
                            return HwbotProfileUploadStatus.HWBOT_UPLOAD_EXCEPTION;
                        }

                        return HwbotProfileUploadStatus.HWBOT_UPLOAD_FAILED;
                    }
                }
                else
                {
                    if (profileName != null)
                    {
                        // Get the profile path in order to export the profile to HWBOT
                        profileFilePath = Path.Combine(FileSystemCommon.XtuTempDirectory, profileName);

                        var exportstate = profileLibrary.ExportProfile(profileName, profileFilePath);

                        if (exportstate != ExportState.ExportSucceeded)
                        {
                            return HwbotProfileUploadStatus.HWBOT_UPLOAD_FAILED;
                        }
                    }
                    else
                    {
                        return HwbotProfileUploadStatus.HWBOT_UPLOAD_INVALID_PROFILE;
                    }
                }

                // Check if network is available
                if (NetworkInterface.GetIsNetworkAvailable())
                {
                    // Pass the url from the above URIbuilder and profile created to export HWBOT upload datapage
                    string response = UploadFile(uriBuilder.AbsoluteUri, profileFilePath);

                    // Trace the upload file response. This trace will be helpful in case of any API changes happen in HWBOT Upload response
                    Log.LogInformation(response);

                    // Process the response from HWBOT upload
                    ProcessUploadResponse(response, out responseStatus, out responseMessage, out url);

                    // Handle the success case
                    if (responseStatus.ToUpper(CultureInfo.InvariantCulture).Equals("SUCCESS"))
                    { 
                        // Get the default configured browser
                        var defaultBrowserPath = GetDefaultBrowser();
                        if (defaultBrowserPath != string.Empty)
                        {
                            // Check if given url begins with http or https
                            if (url.Scheme == Uri.UriSchemeHttp || url.Scheme == Uri.UriSchemeHttps)
                            {
                                // Launch the url in Default browser and display the HWBOT results page
                                int pid = 0;
                                var status = this.TryShellExecute(url.AbsoluteUri, string.Empty, true, out pid);
                                if (status)
                                {
                                    return HwbotProfileUploadStatus.HWBOT_UPLOAD_SUCCESSFUL;
                                }
                            }
                            else
                            {
                                Log.LogError("Returned upload URL is not a valid HTTP or HTTPS protocol link.");
                                return HwbotProfileUploadStatus.HWBOT_UPLOAD_INVALID_URL;
                            }
                        }
                        else
                        {
                            return HwbotProfileUploadStatus.HWBOT_UPLOAD_NO_DEFAULT_BROWSER;
                        }
                    }
                    else
                    {
                        Log.LogError(string.Format("Error uploading profile: Status = {0}, Message = {1}", responseStatus, responseMessage));
                        return HwbotProfileUploadStatus.HWBOT_UPLOAD_FAILED;
                    }
                }
                else
                {
                    Log.LogError("Network connection was not detected at the time of upload. User notified.");
                    return HwbotProfileUploadStatus.HWBOT_UPLOAD_NO_NETWORK_CONNECTION;
                }
            }
            catch (Win32Exception ex)
            {
                if (ex.ErrorCode == -2147467259)
                {
                    Log.LogError("An exception occurred while trying to launch the default browser");
                    Log.LogError(ex);

                    return HwbotProfileUploadStatus.HWBOT_UPLOAD_NO_DEFAULT_BROWSER;
                }
            }
            catch (Exception ex)
            {
                Log.LogError("An error occurred while trying to upload the profile or settings.");
                Log.LogError(ex);

                return HwbotProfileUploadStatus.HWBOT_UPLOAD_FAILED;
            }
            finally
            {
                // Delete the temporary saved profile xml file
                this.CleanupFile(profileFilePath);
            }

            return HwbotProfileUploadStatus.HWBOT_UPLOAD_FAILED;
        }

        /// <summary>
        /// Thread proc responsible for waiting for the benchmark process to exit
        /// </summary>
        /// <param name="benchmarkProcess">Benchmark process to wait for</param>
        /// <param name="resultsFilePath">Path to the results file</param>
        private void BenchmarkExitMonitorThreadProc(Process benchmarkProcess, string resultsFilePath)
        {
            // NOTE: The expectation is the process load, UI created and run as expected, and 
            // only fail on some kind of external issue (kill/cancel/plug removed/etc)

            // Log message saying we've exited
            Log.LogInformation("Benchmark run completed - parsing results file");

            // Lock can't span an async operation...
            try
            {
                // Prevent system sleep during the benchmark run (the state belongs to this thread).
                SleepCoverage.DelaySleep();

                // NOTE: Process really doesn't have exited until handle is released
                benchmarkProcess.WaitForExit();

                // Restore sleep
                SleepCoverage.RestoreSleep();

                // Benchmark process has exited - clear the running process
                lock (this.synchLock)
                {
                    this.benchmarkProcess = null;
                }

                benchmarkProcess.Dispose();

                // Check if file exists
                if (File.Exists(resultsFilePath))
                {
                    // Read file and pass to benchmark completed scoring function
                    var resultsFileContents = File.ReadAllLines(resultsFilePath);

                    // Score the results file and notify of score
                    var thisScore = this.ScoreResultsFile(resultsFileContents);
                    this.OnBenchmarkCompleted(thisScore);

                    // Save the Benchmark score in XTUB
                    this.benchmarkData.BenchmarkScore = thisScore;

                    // Remove results file
                    File.Delete(resultsFilePath);
                }
                else
                {
                    string message = "Benchmark Run unsuccesfull and process did not create the results file";

                    Log.LogError(message + resultsFilePath);

                    // Notify failure of benchmark
                    this.OnBenchmarkFailed(message);
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Exception caught processing benchmark completion");

                // Notify failure of benchmark
                this.OnBenchmarkFailed(ex.Message);
            }
        }

        /// <summary>
        /// Score the contents of a benchmark results file
        /// </summary>
        /// <param name="resultsFileContents">Results file contents to score</param>
        /// <returns>Saved Benchmark Score</returns>
        private decimal ScoreResultsFile(string[] resultsFileContents)
        {
            // We can probably do this more efficiently, but this works....
            // P95 Benchmark Tool writes the run data to a textfile as below
            // 1  t: 10:35:18  i: 1000  wall: 0.00:00:00.0192  min: 0.0000000044  avg: 0.0000000192  max: 0.0005855232
            // 1024: 1024  0.0000000192
            // 2048: 2048  0.0000000192
            // 4096: 4096  0.0000000192
            // 8192: 8192  0.0000000192
            // 16384: 16384  0.0000000192
            // 32768: 32768  0.0000000192
            // 65536: 65536  0.0000000192
            // 131072: 131072  0.0000000192
            // 262144: 262144  0.0000000192
            // 524288: 524288  0.0000000192
            // 1048576: 1048576  0.0000000192
            // 2097152: 2097152  0.0000000192
            // 4194304: 4194304  0.0000000192
            // 8388608: 8388608  0.0000000192
            // 16777216: 16777216  0.0000000192
            // 33554432: 33554432  0.0000000192
            // 67108864: 67108864  0.0000000192
            // 134217728: 134217728  0.0000000192
            // 268435456: 268435456  0.0000000192
            // 536870912: 536870912  0.0000000192
            // 1073741824: 1073741824  0.0000000192
            // 2147483648: 2147483648  0.0000000192
            // 4294967296: 4294967296  0.0000000192
            // 8589934592: 8589934592  0.0000000192
            // 17179869184: 17179869184  0.0000000192
            // 34359738368: 34359738368  0.0000000192
            // 68719476736: 68719476736  0.0000000192

            // where field #1 is vector power, #2 is vector length and #3 is time in seconds
            string lineStringValue = resultsFileContents.Select(l => l.Split(':'))
                                            .Where(ls => ls.Length == 3)
                                            .First(nels => nels.ElementAt(0) == "1024")
                                            .ElementAt(1);
            var decimalValue = Convert.ToDecimal(lineStringValue, CultureInfo.InvariantCulture);

            // Score is calculated as follows
            // (1 / decimalValue) * 1307 
            return (1 / decimalValue) * AdjustmentFactor;
        }

        /// <summary>
        /// Try/Failure method for launching processes using a hint of "what to do"
        /// </summary>
        /// <param name="shellExec">What to Execute</param>
        /// <param name="args">Execution Args</param>
        /// <param name="launchTopMost"> If the HWBOT browser could be launched in top most window</param>
        /// <param name="pid">PID of launch</param>
        /// <returns>Bool indicating a successful launch or not</returns>
        private bool TryShellExecute(string shellExec, string args, bool launchTopMost, out int pid)
        {
            Log.LogInformation("TryShellExecute Called - Exec: {0}, Args: {1}", new object[] { shellExec, args });
            try
            {
                // Build the process information
                ProcessStartInfo si = new ProcessStartInfo(shellExec, args);
                si.UseShellExecute = true;

                // Start the process
                Process proc = Process.Start(si);

                if (proc == null)
                {
                    Log.LogWarning("Did not receive process info from shell execute request - not necessarily a failure, but returning one");
                    pid = -1;
                    return false;
                }

                pid = proc.Id;
                Log.LogInformation("Process shelled - PID: {0}", new object[] { pid });
                return true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Exception caught attempting to shell execute command");
                pid = -1;
                return false;
            }
        }

        /// <summary>
        /// Uploads the file.
        /// </summary>
        /// <param name="uri">The uri.</param>
        /// <param name="filePath">The file path.</param>
        /// <returns>string</returns>
        private string UploadFile(string uri, string filePath)
        {
            using (WebClient webClient = new WebClient())
            {
                // HWBOT upload response is in bytes
                byte[] response = webClient.UploadFile(uri, filePath);
                return webClient.Encoding.GetString(response);
            }
        }

        /// <summary>
        /// This method helps in deleting the xml profile data file which is saved in temp directory path
        /// </summary>
        /// <param name="filepath">The file path.</param>
        private void CleanupFile(string filepath)
        {
            try
            {
                // Delete the exported profile xml from tem directory so that user can select the same profile for HOWBOT upload in next time.
                File.Delete(filepath);
            }
            catch (Exception ex)
            {
                Log.LogError("An exception occurred while trying to delete " + filepath);
                Log.LogError(ex);
            }
        }

        /// <summary>
        /// This method identifies the default browser path of system in which XTU 6.0 is running.
        /// </summary>
        /// <returns>string</returns>
        private string GetDefaultBrowser()
        {
            RegistryKey regKey = null;
            string defaultBrowser = string.Empty;

            try
            {
                // get the default browser used by the os
                regKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice");

                if (regKey != null)
                {
                    string progIdValue = regKey.GetValue("Progid").ToString();
                    regKey.Close();
                    regKey = Registry.ClassesRoot.OpenSubKey(progIdValue + @"\shell\open\command");

                    defaultBrowser = regKey.GetValue(null).ToString().Replace("\"", string.Empty);
                }
                else
                {
                    regKey = Registry.ClassesRoot.OpenSubKey(@"http\shell\open\command");
                    defaultBrowser = regKey.GetValue(null).ToString().Replace("\"", string.Empty);
                }

                // get the browser executable
                if (!defaultBrowser.EndsWith(".exe", StringComparison.OrdinalIgnoreCase))
                {
                    return defaultBrowser.Substring(0, defaultBrowser.LastIndexOf(".exe", StringComparison.OrdinalIgnoreCase) + 4);
                }

                return defaultBrowser;
            }
            catch (Exception ex)
            {
                Log.LogError("An exception occurred while trying to get the default browser");
                Log.LogError(ex);
            }
            finally
            {
                if (regKey != null)
                {
                    regKey.Close();
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Parses an error response from upload
        /// </summary>
        /// <param name="response">The response.</param>
        /// <param name="status">The status.</param>
        /// <param name="message">The message.</param>
        /// <param name="url">The URL.</param>
        /// <returns>bool</returns>
        private bool ProcessUploadResponse(string response, out string status, out string message, out Uri url)
        {
            status = string.Empty;
            message = string.Empty;
            url = this.HWBOTUrl;
            UploadResponse responseObject = new UploadResponse();

            //// This format says
            ////    Response
            ////      Status <text>
            ////      Message <text>
            ////      URL <text> (if successful)
            using (var stream = new MemoryStream(Encoding.Unicode.GetBytes(response)))
            {
                // Use json ReadObject method for deserializing
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(UploadResponse));
                try
                {
                    responseObject = (UploadResponse)serializer.ReadObject(stream);
                }
                catch (System.Runtime.Serialization.SerializationException)
                {
                    // Not JSON: the XML form is read below
                    responseObject = null;
                }
            }

            if (responseObject != null)
            {
                status = responseObject.Status;
                message = responseObject.Message;
                url = this.ProcessUrlResponse(responseObject.Url);
                return true;
            }

            try
            {
                XmlDocument xmlDocument = new XmlDocument();
                xmlDocument.XmlResolver = null;
                xmlDocument.LoadXml(response);
                status = xmlDocument.SelectSingleNode("//status").InnerText;
                message = xmlDocument.SelectSingleNode("//message").InnerText;
                if (status.ToUpper(CultureInfo.InvariantCulture).Equals("SUCCESS"))
                {
                    url = this.ProcessUrlResponse(xmlDocument.SelectSingleNode("//url").InnerText);
                }

                return true;
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Exception while parsing upload response string for status.");
            }

            return false; // failure
        }

        /// <summary>
        /// Processes the URL response & updates url scheme with http / https based on schemes received from HWBOT Upload response url
        /// </summary>
        /// <param name="url">The URL.</param>
        /// <returns>Instance of <see cref="Uri"/></returns>
        private Uri ProcessUrlResponse(string url)
        {
            Uri returnUri = this.HWBOTUrl;

            try
            {
                // Check for absolute or relative
                Uri retUri = new Uri(url, UriKind.RelativeOrAbsolute);

                // Extract Scheme & Url path / Parameters for post processing
                string scheme = retUri.IsAbsoluteUri ? retUri.Scheme : this.HWBOTUrl.Scheme;
                string urlPath = retUri.IsAbsoluteUri ? retUri.PathAndQuery : (new Uri(scheme + Uri.SchemeDelimiter + url).PathAndQuery);

                // Validate Scheme processing
                if (!Uri.CheckSchemeName(scheme) || (scheme != Uri.UriSchemeHttp && scheme != Uri.UriSchemeHttps))
                {
                    scheme = this.HWBOTUrl.Scheme;
                }

                // Parse and create the update Uri
                returnUri = new Uri(scheme + Uri.SchemeDelimiter + this.HWBOTUrl.Host + urlPath);

                // Final URI Validation
                if (!Uri.IsWellFormedUriString(returnUri.AbsoluteUri, UriKind.Absolute))
                {
                    returnUri = this.HWBOTUrl;
                }
            }
            catch (Exception ex)
            {
                Log.LogError(ex, "Error occurred while attempting to process URL from response string. Using default HWBOT URL");
            }

            // Return back the HWBOT URL
            return returnUri;
        }
    }

    /// <summary>
    /// Interface to handle Benchmark runs
    /// </summary>
    internal interface IBenchmarkLibrary
    {
        /// <summary>
        /// Occurs when [on benchmark completed].
        /// </summary>
        event System.Action<decimal> OnBenchmarkCompleted;

        /// <summary>
        /// Occurs when [on benchmark failed].
        /// </summary>
        event System.Action<string> OnBenchmarkFailed;

        /// <summary>
        /// Gets or sets the benchmark results.
        /// </summary>
        /// <value>
        /// The benchmark results.
        /// </value>
        XtuBenchmarkData BenchmarkResults { get; set; }

        /// <summary>
        /// This method starts the benchmark run
        /// </summary>
        /// <param name="benchPath">path to the benchmark Tool to be used</param>
        /// <returns>Whether the benchmark run suceeded or failed</returns>
        bool StartBenchmarkRun(string benchPath);

        /// <summary>
        /// This method cancels the benchmark run
        /// </summary>
        void CancelBenchmarkRun();

        /// <summary>
        /// Uploads the profile to H W B o t.
        /// </summary>
        /// <param name="profileName">Name of the profile.</param>
        /// <param name="benchmarkData">The benchmark data.</param>
        /// <returns>Returns the HWBOT Status</returns>
        HwbotProfileUploadStatus UploadProfileToHWBOT(string profileName, XtuBenchmarkData benchmarkData);
    }

    /// <summary>
    /// Helper structure to share data regarding the benchmark
    /// </summary>
    public struct XtuBenchmarkData
    {
        /// <summary>
        /// Benchmark Score - the last run
        /// </summary>
        public decimal BenchmarkScore;

        /// <summary>
        /// Max CPU Frequency
        /// </summary>
        public decimal MaxCpuFrequency;

        /// <summary>
        /// Highest CPU Temperature
        /// </summary>
        public decimal HighestCpuTemperature;
    }
}
