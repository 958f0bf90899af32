using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Intel.PerfTune.RemotingBoundary2;
using Intel.PerfTune.Server;

namespace Intel.SELRITIA.Tests.EndToEnd
{
    /// <summary>
    /// One real server for the whole test run, started in-process as the console starts it (with
    /// the shipped config file) on a free loopback port that PerfTuneChannel is pointed at.
    /// </summary>
    public static class ServerFixture
    {
        private static readonly Lazy<IService> s_Service = new Lazy<IService>(Start);

        public static IService Service
        {
            get { return s_Service.Value; }
        }

        private static IService Start()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            string dir = Path.GetDirectoryName(new Uri(typeof(ServerFixture).Assembly.CodeBase).LocalPath);
            PerfTuneChannel.Port = port;
            new PerfTuneServer(Path.Combine(dir, "PerfTuneConfig.xml")).Start(null);
            return new PerfTuneChannel().Connect();
        }
    }
}
