/*
 * Runs a memory stress test: the constructor locates the stress executable, and GetProcessArgs
 * gives the base class one argument string. If the binary is missing, the path stays null, so the
 * base run marks the test Failed.
 */
using BravaRex.Common;
using BravaRex.Common.Interfaces;
using System;
using System.Collections.Generic;
using System.IO;

namespace MineMex.StressTesting
{
    public class MemoryTest : StressTestBase
    {
        private const string MemoryTestExecName = "PerfTuneStressTest.exe";
        private const int DefaultMemoryBuffer = 409600;

        public MemoryTest(IProcessLaunchLibrary processLauncher)
            : base(processLauncher)
        {
            // Find Stress Test Executable Name
            try
            {
                TestExecutablePath = FileSystemCommon.SearchBinaryDirs(MemoryTestExecName);
            }
            catch (FileNotFoundException e)
            {
                Log.LogError(e + " Failed to find the memory stress test binary.");
                TestExecutablePath = null;
            }
        }

        protected override List<string> GetProcessArgs()
        {
            List<string> args = new List<string>();

            // Yields "MEM 01:00:00 409600"; the base class passes only a single-element list
            // through as the argument.
            args.Add(string.Format("MEM {0} {1}", Convert.ToString(new TimeSpan(1, 0, 0)), Convert.ToString(DefaultMemoryBuffer)));

            return args;
        }
    }
}
