using System;
using System.Collections;
using System.Configuration;
using System.Globalization;
using System.Net;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;

namespace Intel.PerfTune.RemotingBoundary2
{
    /// <summary>
    /// The link between client and server: a TCP channel on this machine's loopback address, at
    /// the port the appSettings key "PerfTunePort" of the program's config names (DefaultPort when
    /// it names none). The server publishes its IService there; the client connects to it.
    /// </summary>
    public class PerfTuneChannel
    {
        public const string PortSetting = "PerfTunePort";
        public const int DefaultPort = 49515;
        public const string ServiceUri = "PerfTuneService";

        private const string ClientChannelName = "PerfTuneClient";
        private const string ServerChannelName = "PerfTuneServer";

        private static readonly object s_Lock = new object();
        private static int? s_Port;

        /// <summary>
        /// The service's port: from the setting, unless set here.
        /// </summary>
        public static int Port
        {
            get
            {
                lock (s_Lock)
                {
                    if (s_Port == null)
                    {
                        string setting = ConfigurationManager.AppSettings[PortSetting];
                        s_Port = string.IsNullOrEmpty(setting) ? DefaultPort : int.Parse(setting, CultureInfo.InvariantCulture);
                    }
                    return s_Port.Value;
                }
            }
            set
            {
                lock (s_Lock)
                {
                    s_Port = value;
                }
            }
        }

        /// <summary>
        /// Registers the client's channel once (listening on a free loopback port, so the server
        /// can call the client's EventProxy sinks back) and returns the server's IService.
        /// </summary>
        public IService Connect()
        {
            lock (s_Lock)
            {
                if (ChannelServices.GetChannel(ClientChannelName) == null)
                {
                    ChannelServices.RegisterChannel(CreateChannel(ClientChannelName, 0), false);
                }
            }
            string url = string.Format(CultureInfo.InvariantCulture, "tcp://{0}:{1}/{2}", IPAddress.Loopback, Port, ServiceUri);
            return (IService)Activator.GetObject(typeof(IService), url);
        }

        /// <summary>
        /// The server's side: registers the service's channel at Port and publishes the service
        /// there (give it an endless lease). Unregister the returned channel to stop serving.
        /// </summary>
        public static IChannel Publish(MarshalByRefObject service)
        {
            IChannel channel = CreateChannel(ServerChannelName, Port);
            ChannelServices.RegisterChannel(channel, false);
            RemotingServices.Marshal(service, ServiceUri);
            return channel;
        }

        private static IChannel CreateChannel(string name, int port)
        {
            IDictionary properties = new Hashtable();
            properties["name"] = name;
            properties["port"] = port;
            properties["bindTo"] = IPAddress.Loopback.ToString();
            properties["machineName"] = IPAddress.Loopback.ToString();
            BinaryServerFormatterSinkProvider serverProvider = new BinaryServerFormatterSinkProvider();
            serverProvider.TypeFilterLevel = TypeFilterLevel.Full;
            return new TcpChannel(properties, new BinaryClientFormatterSinkProvider(), serverProvider);
        }
    }
}
