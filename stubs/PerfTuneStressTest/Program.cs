// STAND-IN for the external stress-test program PerfTuneStressTest.exe that the server's CPU and
// memory stress tests (026) start beside the PerfTune assembly. "CPU <seconds> <cpus>" keeps that
// many threads busy, "MEM <seconds> <size>" allocates size bytes and walks them over and over, for
// the time given (seconds may be fractional); then it exits with 0.
using System;
using System.Globalization;
using System.Threading;

namespace PerfTuneStressTest
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("Usage: PerfTuneStressTest CPU <seconds> <cpus> | MEM <seconds> <size>");
                return 1;
            }
            DateTime end = DateTime.UtcNow + TimeSpan.FromSeconds(double.Parse(args[1], CultureInfo.InvariantCulture));
            int count = int.Parse(args[2], CultureInfo.InvariantCulture);
            switch (args[0].ToUpperInvariant())
            {
                case "CPU":
                    var threads = new Thread[count];
                    for (int i = 0; i < count; i++)
                    {
                        threads[i] = new Thread(() => Spin(end));
                        threads[i].Start();
                    }
                    foreach (Thread thread in threads)
                    {
                        thread.Join();
                    }
                    return 0;
                case "MEM":
                    Walk(new byte[count], end);
                    return 0;
                default:
                    Console.Error.WriteLine("Unknown test: {0}", args[0]);
                    return 1;
            }
        }

        private static void Spin(DateTime end)
        {
            double x = 1;
            while (DateTime.UtcNow < end)
            {
                x = Math.Sqrt(x + 1);
            }
        }

        /// <summary>
        /// Writes a pattern through the buffer and reads it back, until the end time.
        /// </summary>
        private static void Walk(byte[] buffer, DateTime end)
        {
            for (byte pass = 0; DateTime.UtcNow < end; pass++)
            {
                for (int i = 0; i < buffer.Length; i++)
                {
                    buffer[i] = (byte)(i + pass);
                }
                for (int i = 0; i < buffer.Length; i++)
                {
                    if (buffer[i] != (byte)(i + pass))
                    {
                        throw new InvalidOperationException("Memory check failed at " + i);
                    }
                }
            }
        }
    }
}
