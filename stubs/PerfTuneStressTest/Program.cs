// Stand-in for the outside memory stress program PerfTuneStressTest.exe, which MemoryTest starts
// as "PerfTuneStressTest MEM <duration hh:mm:ss> <buffer size in KiB>". It fills the buffer with
// a different pattern each pass (address in address, walking ones, pseudo-random), reads it back
// and counts mismatches, on all processors, until the duration is over (or it is killed).
namespace Stubs.PerfTuneStressTest
{
    using System;
    using System.Diagnostics;
    using System.Globalization;
    using System.Threading;
    using System.Threading.Tasks;

    /// <summary>
    /// The memory stress program.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Runs the memory test.
        /// </summary>
        /// <param name="args">MEM, the duration and the buffer size in KiB.</param>
        /// <returns>0 when no errors were found, 1 on a usage error, 2 on memory errors.</returns>
        private static int Main(string[] args)
        {
            TimeSpan duration;
            long kib;
            if (args.Length != 3 || args[0] != "MEM" || !TimeSpan.TryParse(args[1], CultureInfo.InvariantCulture, out duration)
                || !long.TryParse(args[2], NumberStyles.None, CultureInfo.InvariantCulture, out kib) || kib < 1)
            {
                Console.Error.WriteLine("usage: PerfTuneStressTest MEM <hh:mm:ss> <buffer KiB>");
                return 1;
            }

            var buffer = new ulong[kib * 1024 / sizeof(ulong)];
            int chunks = Environment.ProcessorCount;
            long chunkLength = (buffer.LongLength + chunks - 1) / chunks;
            long errors = 0;
            var timer = Stopwatch.StartNew();
            for (ulong pass = 0; timer.Elapsed < duration; pass++)
            {
                ulong p = pass;
                Parallel.For(0, chunks, c =>
                {
                    long end = Math.Min(buffer.LongLength, (c + 1) * chunkLength);
                    for (long i = c * chunkLength; i < end; i++)
                    {
                        buffer[i] = Pattern(p, i);
                    }

                    long bad = 0;
                    for (long i = c * chunkLength; i < end; i++)
                    {
                        if (buffer[i] != Pattern(p, i))
                        {
                            bad++;
                        }
                    }

                    Interlocked.Add(ref errors, bad);
                });

                Console.WriteLine("Pass {0}: {1} KiB, {2} errors, {3:hh\\:mm\\:ss} elapsed", pass + 1, kib, Interlocked.Read(ref errors), timer.Elapsed);
            }

            return errors == 0 ? 0 : 2;
        }

        /// <summary>
        /// The value that pass <paramref name="pass"/> writes at <paramref name="index"/>.
        /// </summary>
        private static ulong Pattern(ulong pass, long index)
        {
            ulong i = (ulong)index;
            switch (pass % 3)
            {
                case 0:
                    return i ^ (pass << 40);
                case 1:
                    return 1UL << (int)((i + pass) % 64);
                default:
                    ulong x = (i + pass) * 0x9E3779B97F4A7C15;
                    x ^= x >> 31;
                    return x * 0xBF58476D1CE4E5B9;
            }
        }
    }
}
