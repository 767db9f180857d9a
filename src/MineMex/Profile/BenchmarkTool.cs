namespace MineMex.Profile
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using MineMex.Common;
    using FileSystemCommon = BravaRex.Common.FileSystemCommon;

    /// <summary>
    /// A helper class to help create a benchmark tool to help run the tool and test
    /// This class helps in recreating the binary from memory into file for BenchmarkTool
    /// </summary>
    internal class BenchmarkTool
    {
        /// <summary>
        /// The P95 Benchmark tool app
        /// </summary>
        private const string P95BenchmarkToolApp = "p95-bench.exe";

        /// <summary>
        /// Initializes a new instance of the <see cref="BenchmarkTool"/> class.
        /// </summary>
        public BenchmarkTool()
        {
        }

        /// <summary>
        /// Recalculates the file from embedded file
        /// </summary>
        /// <returns>New path of the Benchmark file</returns>
        public string RecreateFileFromEmbeddedResource()
        {
            // Read the embedded resource from this assembly
            byte[] benchmarkToolContents = null;

            // Read embedded resource
            Assembly assembly = Assembly.GetExecutingAssembly();

            foreach (string thisResource in assembly.GetManifestResourceNames())
            {
                if (thisResource.EndsWith(BenchmarkTool.P95BenchmarkToolApp))
                {
                    using (Stream resourceStream = assembly.GetManifestResourceStream(thisResource))
                    {
                        int bufferSize = (int)resourceStream.Length;
                        benchmarkToolContents = new byte[bufferSize];
                        resourceStream.Read(benchmarkToolContents, 0, bufferSize);
                    }

                    break;
                }
            }

            // Write the benchmark to a temporary filename
            string benchmarkToolPath = null;
            if (benchmarkToolContents.Length != 0)
            {
                try
                {
                    // Attempt to write the benchmark tool to the temp path
                    benchmarkToolPath = Path.Combine(FileSystemCommon.XtuTempDirectory, BenchmarkTool.P95BenchmarkToolApp);
                    if (File.Exists(benchmarkToolPath))
                    {
                        File.Delete(benchmarkToolPath);
                    }

                    // write the stream to file
                    using (Stream file = File.Open(benchmarkToolPath, FileMode.CreateNew))
                    {
                        file.Write(benchmarkToolContents, 0, benchmarkToolContents.Length);
                        File.SetAttributes(benchmarkToolPath, File.GetAttributes(benchmarkToolPath) | FileAttributes.Hidden);
                    }
                }
                catch (System.Exception exception)
                {
                    Log.LogError(exception, "Access to the path is denied");
                    benchmarkToolPath = null;
                }
            }

            // Return what the name of the file is so it can be launched... we've already validated it
            // Signature won't be checked because it is an "internal" file
            return benchmarkToolPath;
        }
    }       
}
