// Stand-in for the outside benchmark program p95-bench.exe, which MineMex embeds (BenchmarkTool)
// and BenchmarkLibrary starts with one argument, the results file to write. It times real
// complex FFTs of power-of-two lengths from 1024 up and writes one line per length as
// "length:average seconds per transform:transforms run"; BenchmarkLibrary scores the 1024 line.
namespace Stubs.P95Bench
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Text;

    /// <summary>
    /// The benchmark program.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Runs the benchmark and writes the results file.
        /// </summary>
        /// <param name="args">The results file path.</param>
        /// <returns>0 on success, 1 on a usage error.</returns>
        private static int Main(string[] args)
        {
            if (args.Length != 1)
            {
                Console.Error.WriteLine("usage: p95-bench <results file>");
                return 1;
            }

            var results = new StringBuilder();
            var wall = Stopwatch.StartNew();
            double checksum = 0;
            for (int power = 10; power <= 18; power++)
            {
                int length = 1 << power;
                int runs = Math.Max(4, (1 << 20) / length);
                var re = new double[length];
                var im = new double[length];
                var timer = new Stopwatch();
                for (int run = 0; run < runs; run++)
                {
                    for (int i = 0; i < length; i++)
                    {
                        re[i] = Math.Sin(i + run);
                        im[i] = 0;
                    }

                    timer.Start();
                    Fft(re, im);
                    timer.Stop();
                    checksum += re[1];
                }

                double seconds = timer.Elapsed.TotalSeconds / runs;
                results.AppendFormat(CultureInfo.InvariantCulture, "{0}:{1:0.0000000000##}:{2}\r\n", length, seconds, runs);
            }

            results.Insert(0, string.Format(CultureInfo.InvariantCulture, "1  t: {0:HH:mm:ss}  wall: {1}  check: {2:R}\r\n", DateTime.Now, wall.Elapsed, checksum));
            File.WriteAllText(args[0], results.ToString());
            return 0;
        }

        /// <summary>
        /// In-place iterative radix-2 fast Fourier transform.
        /// </summary>
        /// <param name="re">Real parts.</param>
        /// <param name="im">Imaginary parts.</param>
        private static void Fft(double[] re, double[] im)
        {
            int n = re.Length;
            for (int i = 1, j = 0; i < n; i++)
            {
                int bit = n >> 1;
                for (; (j & bit) != 0; bit >>= 1)
                {
                    j ^= bit;
                }

                j ^= bit;
                if (i < j)
                {
                    double t = re[i]; re[i] = re[j]; re[j] = t;
                    t = im[i]; im[i] = im[j]; im[j] = t;
                }
            }

            for (int size = 2; size <= n; size <<= 1)
            {
                double angle = -2 * Math.PI / size;
                double wRe = Math.Cos(angle), wIm = Math.Sin(angle);
                for (int start = 0; start < n; start += size)
                {
                    double uRe = 1, uIm = 0;
                    for (int k = 0; k < size / 2; k++)
                    {
                        int a = start + k, b = a + (size / 2);
                        double tRe = (re[b] * uRe) - (im[b] * uIm), tIm = (re[b] * uIm) + (im[b] * uRe);
                        re[b] = re[a] - tRe; im[b] = im[a] - tIm;
                        re[a] += tRe; im[a] += tIm;
                        double nextRe = (uRe * wRe) - (uIm * wIm);
                        uIm = (uRe * wIm) + (uIm * wRe);
                        uRe = nextRe;
                    }
                }
            }
        }
    }
}
