using System;
using System.IO;
using System.Reflection;
using Intel.PerfTune.ServerConsole;
using Xunit;

namespace Intel.SELRITIA.Tests.Server
{
    /// <summary>
    /// The XTUService host over the server console (021), as the service control manager starts it.
    /// </summary>
    public class XtuServiceTests
    {
        /// <summary>
        /// `OnStart` is reached through reflection, so a failure inside it arrives wrapped in
        /// `TargetInvocationException`. The inner exception must be `InvalidOperationException`.
        /// </summary>
        [Fact]
        public void AServerThatFailsToStartFailsTheServiceStart()
        {
            // The `config=` argument points into a temp folder that does not exist, so the server
            // cannot start.
            var service = new XtuService(new[] { "config=" + Path.Combine(Path.GetTempPath(), "no-such-folder", "PerfTuneConfig.xml") });
            MethodInfo onStart = typeof(XtuService).GetMethod("OnStart", BindingFlags.Instance | BindingFlags.NonPublic);

            var error = Assert.Throws<TargetInvocationException>(() => onStart.Invoke(service, new object[] { new string[0] }));
            Assert.IsType<InvalidOperationException>(error.InnerException);
        }
    }
}
