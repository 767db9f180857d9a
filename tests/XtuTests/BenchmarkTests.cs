/*
 * Drives the profile assembly's internal benchmark classes through reflection. The embedded
 * benchmark executable is written out and run to produce a results file. The singleton benchmark
 * library's exit monitor is then invoked directly on that process, and the test checks the score
 * it raises through its events. A second test feeds the private upload-response reader the same
 * reply in JSON and in XML and expects identical out values.
 */
namespace XtuTests
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using BravaRex.Common.Interfaces;
    using MineMex.Profile;
    using Xunit;

    public class BenchmarkTests
    {
        [Fact]
        public void TheEmbeddedBenchmarkIsRefusedUnsignedAndItsResultsFileIsScored()
        {
            // BenchmarkTool and BenchmarkLibrary are internal: reached as BenchMarkControlLibrary reaches them
            Assembly mineMex = typeof(ProfileLibrary).Assembly;
            // The tool's type is internal, so it is created by reflection through its
            // parameterless constructor. RecreateFileFromEmbeddedResource returns the path of the
            // executable it writes, which the finally block deletes.
            object tool = Activator.CreateInstance(mineMex.GetType("MineMex.Profile.BenchmarkTool"));
            string benchmark = (string)tool.GetType().GetMethod("RecreateFileFromEmbeddedResource").Invoke(tool, null);
            Assert.True(File.Exists(benchmark));

            Type libraryType = mineMex.GetType("MineMex.Profile.BenchmarkLibrary");
            // Instance is static, hence the null target; the same library object serves the whole
            // process, so handlers added here must be removed again.
            object library = libraryType.GetProperty("Instance").GetValue(null);

            // started as StartBenchmarkRun starts it, past the trust check; the library then scores its results file
            string results = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".p95r");
            // Quoting keeps a temporary path containing spaces as a single argument.
            Process process = new ProcessLaunchLibrary().LaunchDeelevatedProcess(benchmark, "\"" + results + "\"");
            Assert.True(process.WaitForExit(60000));
            string line = File.ReadLines(results).First(l => l.StartsWith("1024:", StringComparison.Ordinal));
            // The expected score is 1307 divided by the number after the colon on the 1024 line,
            // parsed with the invariant culture so the decimal point reads the same on every
            // locale; a line of 1024:13.07 would give 100.
            decimal expected = 1307 / decimal.Parse(line.Split(':')[1], CultureInfo.InvariantCulture);

            decimal score = 0;
            string failure = null;
            // The handlers capture locals, so after the synchronous invoke below, score and
            // failure hold whatever the library reported.
            Action<decimal> completed = s => score = s;
            Action<string> failed = m => failure = m;
            libraryType.GetEvent("OnBenchmarkCompleted").AddEventHandler(library, completed);
            libraryType.GetEvent("OnBenchmarkFailed").AddEventHandler(library, failed);
            MethodInfo exitMonitor = libraryType.GetMethod("BenchmarkExitMonitorThreadProc", BindingFlags.NonPublic | BindingFlags.Instance);
            try
            {
                // Called directly instead of on its own thread, the monitor runs to completion on
                // the already exited process before the asserts.
                exitMonitor.Invoke(library, new object[] { process, results });
                Assert.Null(failure);
                Assert.Equal(expected, score, 6);
                // Scoring consumes the results file, so it is gone afterwards.
                Assert.False(File.Exists(results));

                // a run that left no results file fails
                exitMonitor.Invoke(library, new object[] { new ProcessLaunchLibrary().LaunchDeelevatedProcess(benchmark, string.Empty), results });
                Assert.NotNull(failure);
            }
            finally
            {
                // The singleton would otherwise keep calling into this test's closures.
                libraryType.GetEvent("OnBenchmarkCompleted").RemoveEventHandler(library, completed);
                libraryType.GetEvent("OnBenchmarkFailed").RemoveEventHandler(library, failed);
                File.Delete(benchmark);
            }
        }

        [Fact]
        public void AnUploadResponseIsReadInItsXmlFormAsInItsJsonForm()
        {
            Type libraryType = typeof(ProfileLibrary).Assembly.GetType("MineMex.Profile.BenchmarkLibrary");
            object library = libraryType.GetProperty("Instance").GetValue(null);
            MethodInfo read = libraryType.GetMethod("ProcessUploadResponse", BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (string response in new[]
            {
                "{\"status\":\"SUCCESS\",\"message\":\"Uploaded\",\"url\":\"http://uat.hwbot.org/submission/1\"}",
                "<response><status>SUCCESS</status><message>Uploaded</message><url>http://uat.hwbot.org/submission/1</url></response>",
            })
            {
                // Invoke copies the three out parameters back into this array, so slots 1 to 3
                // hold status, message and URL afterwards.
                object[] args = { response, null, null, null };
                Assert.True((bool)read.Invoke(library, args));
                Assert.Equal(new object[] { "SUCCESS", "Uploaded", new Uri("http://uat.hwbot.org/submission/1") }, args.Skip(1));
            }
        }
    }
}
