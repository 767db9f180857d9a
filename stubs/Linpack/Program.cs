// Stand-in for the outside LINPACK CPU stress program linpack_xeon64.exe, which TestLinPac starts
// with one argument, the LINPACK input file it wrote (two header lines, the number of tests, then
// per test the problem sizes, leading dimensions, run counts and alignments). For each test it
// solves a dense n x n system by LU factorisation with partial pivoting on OMP_NUM_THREADS threads
// (all processors when unset or 0), run after run, and prints time, GFlops and residual per run.
// With the run counts TestLinPac writes it keeps loading the CPU until it is killed.
namespace Stubs.Linpack
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;

    /// <summary>
    /// The LINPACK program.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Reads the input file and runs the tests.
        /// </summary>
        /// <param name="args">The input file path.</param>
        /// <returns>0 when all runs pass, 1 on a usage or input error, 2 on a failed residual check.</returns>
        private static int Main(string[] args)
        {
            long[] numbers;
            try
            {
                numbers = File.ReadAllLines(args[0]).Skip(2)
                    .SelectMany(l => l.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
                    .Select(t => long.Parse(t, CultureInfo.InvariantCulture)).ToArray();
            }
            catch (Exception e) when (e is IndexOutOfRangeException || e is IOException || e is FormatException || e is UnauthorizedAccessException)
            {
                Console.Error.WriteLine("usage: linpack_xeon64 <input file>: " + e.Message);
                return 1;
            }

            int tests = (int)numbers[0];
            if (tests < 1 || numbers.Length < 1 + (4 * tests))
            {
                Console.Error.WriteLine("Input file holds too few values for {0} tests", tests);
                return 1;
            }

            int threads;
            int.TryParse(Environment.GetEnvironmentVariable("OMP_NUM_THREADS"), out threads);
            var options = new ParallelOptions { MaxDegreeOfParallelism = threads > 0 ? threads : Environment.ProcessorCount };
            Console.WriteLine("Threads: {0}", options.MaxDegreeOfParallelism);
            Console.WriteLine("Size   LDA    Align. Time(s)    GFlops     Residual     Check");
            for (int test = 0; test < tests; test++)
            {
                int n = (int)numbers[1 + test];
                int lda = (int)Math.Max(n, numbers[1 + tests + test]);
                long runs = numbers[1 + (2 * tests) + test];
                long align = numbers[1 + (3 * tests) + test];
                var a = new double[(long)lda * n];
                var b = new double[n];
                for (long run = 0; run < runs; run++)
                {
                    Fill(a, b, n, lda, run);
                    var timer = Stopwatch.StartNew();
                    bool solved = Solve(a, b, n, lda, options);
                    double seconds = timer.Elapsed.TotalSeconds;
                    double residual = solved ? Residual(b, n, run) : double.NaN;
                    bool pass = residual < 16;
                    Console.WriteLine(
                        string.Format(CultureInfo.InvariantCulture, "{0,-6} {1,-6} {2,-6} {3,-10:F3} {4,-10:F4} {5,-12:E4} {6}", n, lda, align, seconds, (((2.0 / 3.0) * n * n * n) + (2.0 * n * n)) / seconds / 1e9, residual, pass ? "pass" : "fail"));
                    if (!pass)
                    {
                        return 2;
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Element (i, j) of the matrix of a run, made again for the residual check.
        /// </summary>
        /// <param name="i">Row.</param>
        /// <param name="j">Column.</param>
        /// <param name="run">Run number.</param>
        /// <returns>A value in [-0.5, 0.5).</returns>
        private static double Element(long i, long j, long run)
        {
            ulong x = ((ulong)i * 0x9E3779B97F4A7C15) ^ ((ulong)j * 0xC2B2AE3D27D4EB4F) ^ ((ulong)run * 0x165667B19E3779F9);
            x ^= x >> 29;
            x *= 0xBF58476D1CE4E5B9;
            x ^= x >> 32;
            return ((x >> 11) * (1.0 / 9007199254740992.0)) - 0.5;
        }

        /// <summary>
        /// Fills the matrix (column-major) and sets b to the row sums, so that the solution is all ones.
        /// </summary>
        private static void Fill(double[] a, double[] b, int n, int lda, long run)
        {
            Array.Clear(b, 0, n);
            for (int j = 0; j < n; j++)
            {
                for (int i = 0; i < n; i++)
                {
                    double v = Element(i, j, run);
                    a[((long)j * lda) + i] = v;
                    b[i] += v;
                }
            }
        }

        /// <summary>
        /// Solves A x = b in place (x in b) by right-looking LU with partial pivoting.
        /// </summary>
        /// <returns>False when the matrix is singular.</returns>
        private static bool Solve(double[] a, double[] b, int n, int lda, ParallelOptions options)
        {
            var pivots = new int[n];
            for (int k = 0; k < n; k++)
            {
                long colK = (long)k * lda;
                int p = k;
                for (int i = k + 1; i < n; i++)
                {
                    if (Math.Abs(a[colK + i]) > Math.Abs(a[colK + p]))
                    {
                        p = i;
                    }
                }

                if (a[colK + p] == 0)
                {
                    return false;
                }

                pivots[k] = p;
                double inverse = 1 / a[colK + p];
                Swap(a, colK + k, colK + p);
                for (int i = k + 1; i < n; i++)
                {
                    a[colK + i] *= inverse;
                }

                int kk = k;
                Parallel.For(k + 1, n, options, j =>
                {
                    long colJ = (long)j * lda;
                    Swap(a, colJ + kk, colJ + pivots[kk]);
                    double f = a[colJ + kk];
                    if (f != 0)
                    {
                        for (int i = kk + 1; i < n; i++)
                        {
                            a[colJ + i] -= f * a[colK + i];
                        }
                    }
                });
            }

            for (int k = 0; k < n; k++)
            {
                Swap(b, k, pivots[k]);
                for (int i = k + 1; i < n; i++)
                {
                    b[i] -= a[((long)k * lda) + i] * b[k];
                }
            }

            for (int k = n - 1; k >= 0; k--)
            {
                b[k] /= a[((long)k * lda) + k];
                for (int i = 0; i < k; i++)
                {
                    b[i] -= a[((long)k * lda) + i] * b[k];
                }
            }

            return true;
        }

        /// <summary>
        /// Normalised residual |A x - b| / (n |A| |x| eps), in max norms, against the matrix of the run made again.
        /// </summary>
        private static double Residual(double[] x, int n, long run)
        {
            double worst = 0, normA = 0, normX = 0;
            for (int i = 0; i < n; i++)
            {
                double sum = 0, row = 0;
                for (int j = 0; j < n; j++)
                {
                    double v = Element(i, j, run);
                    sum += v * (x[j] - 1);
                    row += Math.Abs(v);
                }

                worst = Math.Max(worst, Math.Abs(sum));
                normA = Math.Max(normA, row);
                normX = Math.Max(normX, Math.Abs(x[i]));
            }

            return worst / (n * normA * normX * 2.220446049250313e-16);
        }

        /// <summary>
        /// Swaps two array elements.
        /// </summary>
        private static void Swap(double[] v, long i, long j)
        {
            double t = v[i];
            v[i] = v[j];
            v[j] = t;
        }
    }
}
