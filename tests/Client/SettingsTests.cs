using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using Intel.SELRITIA.Preferences;
using Intel.SELRITIA.Updates;
using Xunit;

namespace Intel.SELRITIA.Tests.Client
{
    /// <summary>
    /// These tests and ModelTests change Settings.Default and the Preferences, so they do not run
    /// in parallel.
    /// </summary>
    [Collection("Client settings")]
    public class SettingsTests
    {
        [Fact]
        public void UserSettingsRoundTripThroughSave()
        {
            Settings.Default.SurveyAvailableUrl = "file:///survey";
            Settings.Default.SurveyAvailableVersion = 2.5;
            Settings.Default.Save();

            var read = new Settings();
            Assert.Equal("file:///survey", read.SurveyAvailableUrl);
            Assert.Equal(2.5, read.SurveyAvailableVersion);
            Assert.Equal("XTUService", read.Global_PerfTuneServiceName);

            Settings.Default.Reset();
        }

        [Fact]
        public void SurveyUpdateReportsANewerSurveyOnce()
        {
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            string prefix = string.Format("http://127.0.0.1:{0}/", ((IPEndPoint)port.LocalEndpoint).Port);
            port.Stop();
            var server = new HttpListener();
            server.Prefixes.Add(prefix);
            server.Start();
            new Thread(() =>
            {
                byte[] survey = Encoding.UTF8.GetBytes("<Configuration><item name=\"Survey URL\" value=\"http://127.0.0.1/survey\"/>"
                    + "<item name=\"Status\" value=\"true\"/><item name=\"Version\" value=\"2.5\"/></Configuration>");
                while (server.IsListening)
                {
                    try
                    {
                        HttpListenerContext context = server.GetContext();
                        context.Response.OutputStream.Write(survey, 0, survey.Length);
                        context.Response.Close();
                    }
                    catch (Exception) { }
                }
            }) { IsBackground = true }.Start();

            Settings.Default["SurveyConfigurationUrl"] = prefix + "survey.xml";
            Preferences.Preferences.PreviousSurveyVersion = 0;
            var update = new SurveyUpdate();
            int reported = 0;
            update.Update += sender => reported++;
            // CheckForUpdate first asks wininet.dll whether the machine is online, which Mono does
            // not have; the check itself is the private method it then calls.
            MethodInfo check = typeof(SurveyUpdate).GetMethod("ProcessSurveyConfigFile", BindingFlags.NonPublic | BindingFlags.Instance);
            try
            {
                // The start's update listener runs CheckForUpdate on its worker; the wininet.dll
                // failure ends that check without ending the process, and the next check starts.
                var listener = new UpdateListener();
                listener.Attach(update);
                FieldInfo worker = typeof(UpdateListener).GetField("m_ListenerThread", BindingFlags.NonPublic | BindingFlags.Instance);
                listener.UpdateCheck();
                var first = (Thread)worker.GetValue(listener);
                Assert.True(first.Join(10000));
                listener.UpdateCheck();
                Assert.NotSame(first, worker.GetValue(listener));
                Assert.True(((Thread)worker.GetValue(listener)).Join(10000));
                Assert.Equal(0, reported);

                check.Invoke(update, null);
                Assert.Equal(1, reported);
                Assert.Equal("http://127.0.0.1/survey", Settings.Default.SurveyAvailableUrl);
                Assert.Equal(2.5, new Settings().SurveyAvailableVersion);

                // Once the survey was taken (the notification window records its version), the
                // same survey is not reported again.
                Preferences.Preferences.PreviousSurveyVersion = 2.5;
                check.Invoke(update, null);
                Assert.Equal(1, reported);
                Assert.Equal(0, Settings.Default.SurveyAvailableVersion);
            }
            finally
            {
                server.Stop();
                Preferences.Preferences.Reset();
                Settings.Default.Reset();
            }
        }
    }
}
