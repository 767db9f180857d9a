using BravaRex.Common;
using BravaRex.Common.Interfaces;
using Microsoft.VisualBasic.Devices;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.AccessControl;
using System.Text;

namespace MineMex.StressTesting
{
    /// <summary>
    /// Writes the LINPACK input file and runs the located executable with it as the only argument.
    /// </summary>
    public class TestLinPac : StressTestBase
    {
        private const string CpuTestId = "CpuStressTest";
        private string cpuTestExecName;
        private Dictionary<ulong, string> ramBuffer;
        /// <summary>
        /// Stays 0 if the core count query fails, and that 0 is then passed on as the thread count.
        /// </summary>
        private uint numLogicalCores = 0;

        static TestLinPac() => IoC.RegisterSingleton<IProcessLaunchLibrary, ProcessLaunchLibrary>();
        public TestLinPac() : this(IoC.Resolve<IProcessLaunchLibrary>()) { }
        public TestLinPac(IProcessLaunchLibrary processLauncher) : this(processLauncher, null) { }
        public TestLinPac(IProcessLaunchLibrary processLauncher, string linpackPath)
            : base(processLauncher)
        {
            this.cpuTestExecName = linpackPath;
        }

        /// <summary>
        /// Controls whether the CPU test will target an in-memory test size.
        /// </summary>
        public bool TestMemory
        {
            get;
            set;
        }

        /// <summary>
        /// Initializes the CPU test module to be ready for test processing.
        /// </summary>
        public void Initialize()
        {
            // Must run before Cancel, which clears this dictionary without a null check.
            ramBuffer = new Dictionary<ulong, string>();

            // An explicit path from the constructor skips the binary directory search.
            if (string.IsNullOrEmpty(cpuTestExecName))
            {
                // Find Stress Test Executable
                try
                {
                    cpuTestExecName = FileSystemCommon.SearchBinaryDirs("linpack_xeon64.exe");
                }
                catch (FileNotFoundException e)
                {
                    Log.LogError(e + " Stress test executable could not be located.");
                    this.TestExecutablePath = string.Empty;
                    // Returns early in the Failed state; RunThread will also reject the empty
                    // path.
                    this.TestState = StressTestState.Failed;
                    return;
                }
            }

            this.TestExecutablePath = cpuTestExecName;
            Log.LogInformation("Cpu stress test path set to: {0}", this.TestExecutablePath);

            try
            {
                // The efficient core count is added on top of the logical count, and the sum is
                // used as the thread count.
                this.numLogicalCores = ServiceInfo.ServiceInfoLibrary.Instance.Processor.GetLogicalCpuCoreCount() + ServiceInfo.ServiceInfoLibrary.Instance.Processor.GetPhysicalCpuEfficientCoreCount();
            }
            catch (Exception e)
            {
                Log.LogError(e + "Exception getting number of cores");
            }
        }

        /// <summary>
        /// Cancels a given stress test.  Once the test is cancelled, results cannot be obtained.  
        /// To clear the results once cancelled, call Start again.
        /// </summary>
        public override void Cancel()
        {
            base.Cancel();
            ramBuffer.Clear();
        }

        /// <summary>
        /// Builds the arguments for the stress test executable based on test type and processor being stressed
        /// </summary>
        /// <returns>List of arguments to the stress test process</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification = "Item not disposed multiple times")]
        protected override List<string> GetProcessArgs()
        {
            // Generate the LINPACK input file.
            string filePath = linpack_input_file;

            // Obtain the amount of memory in the system
            ulong freeMemory = 0;

            // Get the the number of logical cores
            uint numLogicalCores = this.numLogicalCores;
            try
            {
                ComputerInfo comp = new Microsoft.VisualBasic.Devices.ComputerInfo();
                long maxValue = long.MaxValue; //Default to max signed int
                // AvailablePhysicalMemory is a ulong, so it is clamped to long.MaxValue before
                // converting to long, which keeps Convert.ToInt64 from overflowing.
                if (comp.AvailablePhysicalMemory < unchecked((ulong)maxValue))
                {
                    maxValue = Convert.ToInt64(comp.AvailablePhysicalMemory);
                }
                // Uses 85% of available memory. For example, 16,000,000,000 bytes gives
                // 13,600,000,000.
                freeMemory = checked((ulong)(maxValue * .85));
            }
            catch (Exception e)
            {
                Log.LogError(e + "Exception occurred trying to obtain available memory");
            }

            // Each of the per-array loops below writes one entry per array.
            ulong numArrays = 1;

            // The problem size is the side of a square matrix of 8-byte doubles. For example,
            // 13.6e9 / 8 = 1.7e9, and its square root is about 41,231, which is capped to 14000.
            // If reading memory failed, freeMemory is 0, so n is raised to the 4096 floor.
            ulong n = Convert.ToUInt64(Math.Sqrt(freeMemory / 8));
            if (n > 14000)
                n = 14000;

            if (n < 4096)
                n = 4096;

            // With TestMemory off, n is fixed at 4096 whatever the memory size.
            if (this.TestMemory == false)
            {
                // Helps set a higher priority on compute packages over IMC/Mesh during out of memory
                n = 4096;
            }

            // Set the number of threads in calculations to be the same as the number of logical cores.
            string OMP_NUM_THREADS = Convert.ToString(numLogicalCores, CultureInfo.InvariantCulture);
            // Turns off MKL dynamic thread adjustment so the thread count is exactly the one set
            // below. These are set on this process and take effect in the child only if the
            // launcher passes them on.
            Environment.SetEnvironmentVariable("MKL_DYNAMIC", "FALSE");
            Environment.SetEnvironmentVariable("MKL_NUM_THREADS", OMP_NUM_THREADS);
            Environment.SetEnvironmentVariable("OMP_NUM_THREADS", OMP_NUM_THREADS);
            Environment.SetEnvironmentVariable("KMP_AFFINITY", "granularity=thread,scatter");

            // Set over-ride behavior to ensure test uses the correct instruction sets in all cases
            if (this.TestType == StressTestType.CpuTestAVX)
            {
                // Enable AVX only
                Environment.SetEnvironmentVariable("MKL_ENABLE_INSTRUCTIONS", "AVX");
            }
            else if (this.TestType == StressTestType.CpuTestAVX2)
            {
                // Enable AVX2 only
                Environment.SetEnvironmentVariable("MKL_ENABLE_INSTRUCTIONS", "AVX2");
            }
            else if (this.TestType == StressTestType.CpuTestAVX512)
            {
                // Enable AVX512
                Environment.SetEnvironmentVariable("MKL_ENABLE_INSTRUCTIONS", "AVX512");
            }
            else
            {
                // Enable SSE4.2 only
                Environment.SetEnvironmentVariable("MKL_ENABLE_INSTRUCTIONS", "SSE4_2");
            }

            // Logs the value just set, which confirms which instruction set the override uses.
            Log.LogInformation("Run Stress Test with {0} Instructions", Environment.GetEnvironmentVariable("MKL_ENABLE_INSTRUCTIONS"));

            // The run count is set very high so the process keeps running until the duration
            // elapses and it is killed.
            int numRunsEach = 1000000;

            // Aligned value for M6 processors. Set to 2 for older processors as that is most efficient for data cache size
            uint align = 4;

            Log.LogInformation("Creating input data file for linpack test.");
            try
            {
                Log.LogInformation("Path for new input data file: {0}", filePath);
                // Creating the file truncates any earlier input file. Write-through flushes the
                // data to disk before the process reads it.
                using (FileStream f = new FileStream(filePath, FileMode.Create, FileAccess.Write, FileShare.Read, 4096, FileOptions.WriteThrough))
                using (var fileWriter = new StreamWriter(f))
                {
                    // ACL update for the file
                    File.SetAccessControl(filePath, new FileSecurity(filePath, AccessControlSections.Access));

                    // Data is flushed through to disk, so no need to wait for outside to signal that it is complete.
                    // Disposing/closing file- prepares contents for running
                    using (StreamWriter file = fileWriter)
                    {
                        // Build LINPACK input file on the fly so that the N parameter follows the available memory
                        StringBuilder BuildLinpackInputFile = new StringBuilder();

                        // The two header lines and the order of the lines that follow are the
                        // layout LINPACK reads. The problem size is written twice because the
                        // second line gives the leading dimension.
                        BuildLinpackInputFile.AppendFormat(CultureInfo.InvariantCulture, "Intel(R) LINPACK data file\r\n");
                        BuildLinpackInputFile.AppendFormat(CultureInfo.InvariantCulture, "Intel(R) LINPACK data\r\n");
                        BuildLinpackInputFile.AppendFormat(CultureInfo.InvariantCulture, "{0}\r\n", numArrays);

                        for (ulong i = 0; i < numArrays; i++)
                        {
                            BuildLinpackInputFile.AppendFormat(CultureInfo.InvariantCulture, "{0} ", n);
                        }

                        BuildLinpackInputFile.Append("\r\n");

                        for (ulong i = 0; i < numArrays; i++)
                        {
                            BuildLinpackInputFile.AppendFormat(CultureInfo.InvariantCulture, "{0} ", n); // Problem Size in Linear Arrays
                        }

                        BuildLinpackInputFile.Append("\r\n");

                        for (ulong i = 0; i < numArrays; i++)
                        {
                            BuildLinpackInputFile.AppendFormat(CultureInfo.InvariantCulture, "{0} ", numRunsEach); // Number of times to attempt to Run each Loop
                        }

                        BuildLinpackInputFile.Append("\r\n");

                        for (ulong i = 0; i < numArrays; i++)
                        {
                            BuildLinpackInputFile.AppendFormat(CultureInfo.InvariantCulture, "{0} ", align); // Number to use in Alignment of Arrays- Aligns for at minimum L2 cache line width for CFL, and L1 for ealier processors
                        }

                        BuildLinpackInputFile.Append("\r\n");

                        // Write new custom LINPACK input file
                        file.Write(BuildLinpackInputFile.ToString());

                        // Close file
                        file.Flush();
                        // Closing here releases the file before the path is returned, so the test
                        // process can open it.
                        file.Close();

                        Log.LogInformation("Linpack input data file path: {0}", Path.GetFullPath(filePath));

                        // Quote the path so that it can handle the spaces in the path, e.g. under user profile directory
                        filePath = string.Format("\"{0}\"", filePath);

                        // Returns a single item because RunThread uses the arguments only when the
                        // list has exactly one.
                        return new List<string> { filePath };
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogError(e + "Error while creating LinPack input file");
            }

            // On failure this returns null, and the test then starts with no arguments.
            return null;
        }
    }
}
