/*
 * Checks that NetworkUtils.CreateWebRequest returns an HttpWebRequest with a 60000 ms timeout, and
 * that a file URL ends in an InvalidCastException instead of another request type.
 */
using System;
using System.Net;
using Intel.SELRITIA.Net;
using Xunit;

namespace Intel.SELRITIA.Tests.Client
{
    public class NetTests
    {
        [Fact]
        public void WebRequestsAreHttpOnlyWithTheConnectionTimeout()
        {
            WebRequest request = NetworkUtils.CreateWebRequest("http://127.0.0.1/feed.xml");
            Assert.IsType<HttpWebRequest>(request);
            Assert.Equal(60000, request.Timeout);

            Assert.Throws<InvalidCastException>(() => NetworkUtils.CreateWebRequest("file:///tmp/feed.xml"));
        }
    }
}
