/*
 * Reports the machine's internet connectivity through the wininet connection-state call and picks
 * a proxy for HTTP requests to a given destination. Connectivity comes from the flag word the
 * native call fills in, tested bit by bit against InternetConnectionState values. GetProxy tries
 * the caller's proxy first and then the system default proxy, checking each with a live request
 * through ValidateProxy, and returns null when neither works. Requests built here share
 * ConnectionTimeout, and exceptions inside each proxy attempt are logged through LoggingManager.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using Intel.SELRITIA.Logging;

namespace Intel.SELRITIA.Net
{

    public class NetworkUtils
    {
        /// <summary>
        /// The value is in milliseconds, so each request built here times out after 60 seconds,
        /// including each proxy validation.
        /// </summary>
        const int ConnectionTimeout = 60000;
        /// <summary>
        /// Returns false when there is no connection; otherwise Flags receives a bit mask that
        /// callers here test against InternetConnectionState values.
        /// </summary>
        [DllImport("wininet.dll", CharSet = CharSet.Auto)]
        extern static bool InternetGetConnectedState(ref int Flags, int Reserved);

        [DllImport("wininet.dll", CharSet = CharSet.Auto)]
        extern static bool InternetCheckConnection(string Url, int Flags, int Reserved);

        [DllImport("JSProxy.dll", CharSet = CharSet.Auto)]
        extern static bool InternetGetProxyInfo(string lpszUrl,
                                                int dwUrlLength,
                                                string lpszUrlHostName,
                                                int dwUrlHostNameLength,
                                                ref string lplpszProxyHostName,
                                                ref int lpdwProxyHostNameLength);

        /// <summary>
        /// Tests bits in a fixed order (LAN, Modem, Configured, Proxy, Offline) and the first set
        /// bit wins, so flags 6 (LAN 2 plus Proxy 4) give LAN. A false return from the native call,
        /// or a mask with none of these bits, leaves Offline.
        /// </summary>
        public static InternetConnectionState GetInternetConnectionState()
        {
            int Desc = 0;
            bool Conn = false;
            InternetConnectionState connState = InternetConnectionState.Offline;
            Conn = InternetGetConnectedState(ref Desc, 0);
            if (Conn)
            {

                if ((Desc & (int) InternetConnectionState.LAN) > 0)
                {
                    connState = InternetConnectionState.LAN;
                }

                else if ((Desc & (int) InternetConnectionState.Modem) > 0)
                {
                    connState = InternetConnectionState.Modem;
                }
                else if ((Desc & (int) InternetConnectionState.Configured) > 0)
                {
                    connState = InternetConnectionState.Configured;
                }
                else if ((Desc & (int) InternetConnectionState.Proxy) > 0)
                {
                    connState = InternetConnectionState.Proxy;
                }
                else if ((Desc & (int) InternetConnectionState.Offline) > 0)
                {
                    connState = InternetConnectionState.Offline;
                }
            }
            return connState;
        }


        /// <summary>
        /// Starts from true and clears it when the native call fails or when the Configured or
        /// Offline bit is set. For example, flags 2 give true, while 66 (LAN plus Configured) give
        /// false because Configured is checked whatever other bits are present.
        /// </summary>
        public static bool IsConnectedToInternet()
        {
            int Desc = 0;
            bool Conn = false;
            bool isConnected = true;

            Conn = InternetGetConnectedState(ref Desc, 0);
            if (Conn)
            {
                if ((Desc & (int) InternetConnectionState.Configured) > 0)
                {
                    // 64. The local system is configured for Internet access.
                    isConnected = false;
                }
                else if ((Desc & (int) InternetConnectionState.Offline) > 0)
                {
                    // 32. The local system is in offline mode.
                    isConnected = false;
                }
            }
            else
            {
                isConnected = false;
            }

            return isConnected;
        }

        /// <summary>
        /// Each attempt makes a real request to strDestinationUrl and can wait up to
        /// ConnectionTimeout, so one call can block for about two timeouts. An exception ends only
        /// the attempt it occurs in, and the next attempt still runs.
        /// </summary>
        public static WebProxy GetProxy(string strDestinationUrl, string strProxyUrl)
        {
            WebProxy proxy = null;

            // First, attempt to use the proxy provided by the caller
            LoggingManager.Post(AlertType.Information, "Proxy", String.Format("Attempting to validate user defined proxy: '{0}'", strProxyUrl));
            try
            {
                proxy = new WebProxy(strProxyUrl, true);
                if (ValidateProxy(strDestinationUrl, proxy) == true)
                {
                    LoggingManager.Post(AlertType.Information, "Proxy", String.Format("Successfully validated user defined proxy: '{0}'", strProxyUrl));
                    return proxy;
                }
                else
                {
                    LoggingManager.Post(AlertType.Information, "Proxy", String.Format("Error validating user defined proxy: '{0}'", strProxyUrl));
                    // Proxy is invalid.  Lets try a default proxy
                }
            }
            catch (Exception eX)
            {
                LoggingManager.Post(AlertType.Exception, "Proxy", eX);
            }

            // Second, we will try the default proxy
            LoggingManager.Post(AlertType.Information, "Proxy", String.Format("Attempting to validate default proxy"));
            try
            {
                // May be null, or a WebProxy built with a null address when no system proxy
                // applies; the same validation runs on it either way.
                proxy = GetDefaultProxy(strDestinationUrl);
                if (ValidateProxy(strDestinationUrl, proxy) == true)
                {
                    LoggingManager.Post(AlertType.Information, "Proxy", String.Format("Successfully validated default proxy"));
                    return proxy;
                }
                LoggingManager.Post(AlertType.Information, "Proxy", String.Format("Error validating default proxy"));
            }
            catch (Exception eX)
            {
                LoggingManager.Post(AlertType.Exception, "Proxy", eX);
            }

            LoggingManager.Post(AlertType.Information, "Proxy", String.Format("Could not validate proxy, defaulting to using no proxy"));
            return null;
        }


        /// <summary>
        /// The cast means a URL that does not produce an HttpWebRequest, such as a file URL, throws
        /// InvalidCastException.
        /// </summary>
        public static WebRequest CreateWebRequest(string strDestinationUrl)
        {
            WebRequest request = (HttpWebRequest)WebRequest.Create(strDestinationUrl);
            request.Timeout = ConnectionTimeout;
            return request;
        }

        /// <summary>
        /// A proxy counts as valid when a request through it returns a response without throwing;
        /// HttpWebRequest raises WebException for error status codes, so those count as failures. A
        /// non-HTTP URL makes the 'as' cast null, and the exception that follows also returns
        /// false.
        /// </summary>
        private static bool ValidateProxy(string strDestinationUrl, WebProxy proxy)
        {
            HttpWebRequest request = null;
            HttpWebResponse response = null;
            try
            {
                request = WebRequest.Create(strDestinationUrl) as HttpWebRequest;
                request.Timeout = ConnectionTimeout;
                request.Proxy = proxy;

                response = request.GetResponse() as HttpWebResponse;

                response.GetResponseStream();

                // Closing releases the connection so repeated validations do not use up pooled
                // connections.
                response.Close();
                return true;
            }
            catch (Exception eX)
            {
                WebException webEx = eX as WebException;
                // An error response carried by a WebException also holds a connection, so it is
                // closed before logging.
                if (webEx != null && webEx.Response != null) webEx.Response.Close();
                LoggingManager.Post(AlertType.Exception, "Validating Proxy", eX);
                return false;
            }
        }


        /// <summary>
        /// Attaches the current user's default credentials so that a proxy which asks for
        /// authentication can accept the request; any failure is logged and null is returned.
        /// </summary>
        private static WebProxy GetDefaultProxy(string strDestinationUrl)
        {
            WebProxy proxy = null;

            try
            {
                // Create the proxy using default settings
                proxy = new WebProxy(GetDefaultProxyUrl(strDestinationUrl), true);
                proxy.Credentials = CredentialCache.DefaultCredentials;
            }
            catch (Exception eX)
            {
                LoggingManager.Post(AlertType.Exception, "Getting Default Proxy", eX);
            }

            return proxy;
        }

        private static string GetDefaultProxyUrl(string strDestinationUrl)
        {
            IWebProxy objDefaultProxy = WebRequest.DefaultWebProxy;
            // When no proxy applies to the destination, null is returned so that no proxy is used.
            Uri destination = new Uri(strDestinationUrl);
            Uri proxyUri = objDefaultProxy.GetProxy(destination);
            if (proxyUri == null || proxyUri == destination) return null;
            return proxyUri.ToString();
        }



    }
}
