using System;
using System.Globalization;
using System.IO;

namespace Intel.Utilities
{
    /// <summary>
    /// Makes the log file of one server run: a new, time-stamped file in the temporary folder.
    /// </summary>
    public class ExceptionFileGenerator
    {
        private static readonly ExceptionFileGenerator m_Instance = new ExceptionFileGenerator();

        private ExceptionFileGenerator()
        {
        }

        public static ExceptionFileGenerator ExceptionFileGen
        {
            get { return m_Instance; }
        }

        /// <summary>
        /// The file made by the last FileGenerator call, or null before the first.
        /// </summary>
        public string FileName { get; private set; }

        /// <summary>
        /// Creates the file and makes it the current FileName.
        /// </summary>
        public void FileGenerator()
        {
            string name = string.Format(CultureInfo.InvariantCulture, "PerfTuneServer_{0:yyyyMMdd_HHmmss}_{1}.log",
                DateTime.Now, System.Diagnostics.Process.GetCurrentProcess().Id);
            string path = Path.Combine(Path.GetTempPath(), name);
            File.AppendAllText(path, string.Empty);
            FileName = path;
        }
    }
}
