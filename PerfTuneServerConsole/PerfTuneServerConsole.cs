/*
 * Starts a server from command-line arguments and reports whether startup worked. Main parses
 * name=value settings and flag words into the singleton Instance, then sets up exception logging
 * and writes or removes a console marker value in the registry. Next it loads an optional client
 * type by reflection and constructs and starts the server. In console mode it waits for a key and
 * calls ServerConsoleStop, which reads the registry key handle and server kept on the same
 * instance. Every run of Main ends by logging the outcome and raising OnServerStarted with it,
 * while a launch-progress marker is set on entry and cleared later by a timer or on stop.
 */
namespace Intel.PerfTune.ServerConsole
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Text;
    using System.Reflection;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using Intel.PerfTune.Server;
    using Intel.PerfTune.ServerConsole.Properties;
    using Intel.Utilities;
    using Microsoft.Win32;

    /// <summary>
    /// Keeps one shared instance whose fields carry parsed settings, the open registry key and the
    /// running server from Main to ServerConsoleStop.
    /// </summary>
    public sealed class PerfTuneServerConsole
    {

        /// <summary>
        /// Receives true only when the server's Start returned without throwing during Main.
        /// </summary>
        public delegate void DelegateServerStarted(bool success);

        /// <summary>
        /// Null while nobody has subscribed, which is why Main checks it before invoking.
        /// </summary>
        private static DelegateServerStarted serverStarted;

        /// <summary>
        /// Synchronized accessors on a static event lock on the type, so concurrent subscriptions
        /// cannot lose a handler; the invocation in Main takes no such lock.
        /// </summary>
        public static event DelegateServerStarted OnServerStarted
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add { serverStarted += value; }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove { serverStarted -= value; }
        }

        /// <summary>
        /// Argument names are lowercased before being compared with these constants.
        /// </summary>
        private const String CONFIG = "config";
        private const String CLIENT_PATH = "clientpath";
        private const String CLIENT_TYPE = "clienttype";
        private const String REBOOT = "reboot";
        /// <summary>
        /// Matched with Contains, so a full path ending in this file name is also skipped.
        /// </summary>
        private const String EXECUTABLE = "perftuneserverconsole.exe";
        private const String DEBUG_SET = "debug";

        private const String REGISTRY_ENTRY_PATH = @"SOFTWARE\Intel\XTUservice";
        private const String REGISTRY_VALUE_IS_CONSOLE = "IsConsole";
        private const String CONSOLE_VALUE_TRUE = "yes";

        /// <summary>
        /// Logs to whatever ExceptionHandling.DefaultFileName is at the time, so lines written
        /// before Main redirects it in debug mode go to the earlier default.
        /// </summary>
        public static void WriteLine(String str)
        {
            ExceptionHandling.Log(EventLogEntryType.Information, str, (Exception)null, null, ExceptionHandling.DefaultFileName);
            System.Console.WriteLine(str);
        }

        /// <summary>
        /// The text is used as a composite format string, so braces other than a valid {0}
        /// placeholder make AppendFormat throw FormatException.
        /// </summary>
        public static void WriteLine(String str,Object obj)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat(str, obj);
            WriteLine(sb.ToString());
        }   

        //*** fields to be set through commandline args
        private volatile static PerfTuneServerConsole instance;
        private String m_ConfigPath;
        private String m_PerfTuneClientPath;
        private String m_PerfTuneClientType;
        private Boolean m_SimulatorFlag = false;
        private RegistryKey m_hKey;
        private Boolean m_Registry_IsConsole_Set;

        private Type m_ClientType;
        private PerfTuneServer m_PerfTuneServer = null;

        /// <summary>
        /// Double-checked locking on sync; the volatile field makes the fully constructed object
        /// visible to other threads before they skip the lock.
        /// </summary>
        public static PerfTuneServerConsole Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (sync)
                    {
                        if (instance == null)
                        {
                            instance = new PerfTuneServerConsole();
                        }
                    }
                }
                return instance;
            }
        }


        private static object sync = new object();
        private Boolean m_DebugIsSet;
        private ExceptionFileGenerator m_ExceptionFileGenerator;
        private Boolean m_ConsoleIsSet;

        /// <summary>
        /// Lets Main run as a thread or callback taking one object; anything other than a string
        /// array fails the cast with InvalidCastException.
        /// </summary>
        public static void AlternateMain(object test)
        {
            String[] a = (String[])test;
            Main(a);
        }

        [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.Reflection.Assembly.LoadFile")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public static void Main(String[] args)
        {
            // Becomes true only after Start returns, and the finally block reports this value.
            bool success = false;
            WriteLine("XTU Server starting...");
            XtuServiceLaunchProgress.UpdateProgressInfo(true);
            List<Exception> exceptions = new List<Exception>();
            try
            {
                List<String> lcase_args = new List<String>(args);
                String[] startIndex;
                int headerIgnoreindex;

                // With "console" present the full process command line is used, whose first
                // element is the program path, so parsing starts at 1; e.g. [prog, console,
                // config=a.xml] parses from index 1. Otherwise args already excludes the program,
                // so parsing starts at 0.
                if (lcase_args.Contains("console"))
                {
                    headerIgnoreindex = 1;
                    startIndex = Environment.GetCommandLineArgs();
                }
                else
                {
                    headerIgnoreindex = 0;
                    startIndex = args;
                }


                StringBuilder msg = new StringBuilder();
                // Produces one log line such as "Main: a, b, c" from every element, including a
                // skipped program path.
                for (int i = 0; i < startIndex.Length; i++)
                {
                    if (i > 0)
                    {
                        msg.AppendFormat(", {0}", startIndex[i]);
                    }
                    else
                    {
                        msg.AppendFormat("Main: {0}", startIndex[i]);
                    }
                }
                WriteLine(msg.ToString());

                PerfTuneServerConsole instance = PerfTuneServerConsole.Instance;
                instance.m_SimulatorFlag = false;

                for (int i = headerIgnoreindex; i < startIndex.Length; i++)
                {
                    String arg = startIndex[i];
                    if (arg != null)
                    {
                        //config, clientpath,clienttype
                        if (arg.Contains("="))
                        {
                            // remove possible leading hyphen
                            if (arg[0] == '-')
                            {
                                arg = arg.Substring(1);
                            }
                            // Splits at the first equals sign, so "config=a=b" gives name "config"
                            // and value "a=b".
                            int index = arg.IndexOf('=');
                            String name = arg.Substring(0, index);
                            String value = arg.Substring(index + 1);
                            // Each end loses at most one quote, checked separately, so
                            // "\"C:\\x.xml\"" becomes C:\x.xml and a value with only a leading
                            // quote loses just that quote.
                            if (value.StartsWith("\""))
                            {
                                value = value.Remove(0, 1);
                            }
                            if (value.EndsWith("\""))
                            {
                                value = value.Remove(value.Length - 1, 1);
                            }
                            // Names are matched case-insensitively while values keep their case;
                            // an unknown name throws, which lands in the outer catch and ends
                            // startup with success false.
                            switch (name.ToLower())
                            {
                                case CONFIG:
                                    instance.m_ConfigPath = value;
                                    break;
                                case CLIENT_PATH:
                                    instance.m_PerfTuneClientPath = value;
                                    break;
                                case CLIENT_TYPE:
                                    instance.m_PerfTuneClientType = value;
                                    break;
                                default:
                                    throw new Exception("Invalid Command line argument OR Invalid registry entry");
                            }
                        }
                        else if (arg.ToLower().Equals("-realserver") || arg.ToLower().Equals("realserver"))
                        {
                            instance.m_SimulatorFlag = false;
                        }
                        else if (arg.ToLower().Contains(EXECUTABLE))
                        {
                            continue;
                        }
                        else if (arg.ToLower().Equals(DEBUG_SET) || arg.ToLower().Equals("-debug"))
                        {
                            instance.m_DebugIsSet = true;
                        }
                        else if ((arg.ToLower().Equals("console")) || arg.ToLower().Equals("-console"))
                        {
                            instance.m_ConsoleIsSet = true;
                        }
                        else
                        {
                            //Wait for a key while all other params fail.
                            System.Console.ReadKey();
                        }
                        
                    }
                }

                //Build exception log
                if (instance.m_DebugIsSet || instance.m_SimulatorFlag)
                {
                    // In debug mode a log file is generated and becomes the default target for
                    // later logging; otherwise the generator is fetched but no file is generated
                    // and the default name is left alone.
                    instance.m_ExceptionFileGenerator = ExceptionFileGenerator.ExceptionFileGen;
                    instance.m_ExceptionFileGenerator.FileGenerator();

                    ExceptionHandling.DefaultFileName = instance.m_ExceptionFileGenerator.FileName;
                    ExceptionHandling.DefaultAppName = PerfTuneServer.AppName;
                }
                else
                {
                    instance.m_ExceptionFileGenerator = ExceptionFileGenerator.ExceptionFileGen;
                }

                //*** Write default value for console to the registry
                try
                {
                    
                    // Opens the key writable under the local machine hive and creates it if
                    // missing; any failure here is logged with the collected exceptions and
                    // startup continues.
                    instance.m_hKey = Registry.LocalMachine;
                    instance.m_hKey = instance.m_hKey.OpenSubKey(REGISTRY_ENTRY_PATH, true);
                    if (instance.m_hKey == null)
                    {
                        instance.m_hKey = Registry.LocalMachine;
                        instance.m_hKey = instance.m_hKey.CreateSubKey(REGISTRY_ENTRY_PATH);
                    }

                    // Console mode records the marker and remembers that it did, so
                    // ServerConsoleStop can remove it later.
                    if (instance.m_ConsoleIsSet || instance.m_SimulatorFlag)
                    {
                        String debug = @CONSOLE_VALUE_TRUE;
                        instance.m_hKey.SetValue(REGISTRY_VALUE_IS_CONSOLE, debug);
                        instance.m_Registry_IsConsole_Set = true;
                    }
                    else
                    {
                        // The value list is checked first because RegistryKey.DeleteValue(name)
                        // throws ArgumentException when the value does not exist; this clears a
                        // marker left by an earlier console run.
                        List<String> valuesNames = new List<String>(instance.m_hKey.GetValueNames());
                        if (valuesNames.Contains(@REGISTRY_VALUE_IS_CONSOLE))
                        {
                            instance.m_hKey.DeleteValue(REGISTRY_VALUE_IS_CONSOLE);
                            instance.m_Registry_IsConsole_Set = false;
                        }
                    }

                }
                catch (Exception ex)
                {
                    msg = new StringBuilder();
                    msg.AppendFormat(Resources.FAIL_RegistryWrite, REGISTRY_ENTRY_PATH, REGISTRY_VALUE_IS_CONSOLE);
                    exceptions.Add(ex);
                    ExceptionHandling.Log(EventLogEntryType.Error, msg.ToString(), exceptions, null, ExceptionHandling.DefaultFileName);
                }
                WriteLine("m_ConfigPath=" + (instance.m_ConfigPath ?? "(null)"));
                WriteLine("m_PerfTuneClientPath=" + (instance.m_PerfTuneClientPath ?? "(null)"));
                WriteLine("m_PerfTuneClientType=" + (instance.m_PerfTuneClientType ?? "(null)"));

                // Without a config path nothing is started and success stays false.
                if (instance.m_ConfigPath != null || instance.m_SimulatorFlag)
                {
                    // The client type is loaded only when both path and type name were given.
                    // GetType with throwOnError false returns null when the name is missing,
                    // matching case-insensitively, so null can reach Start. A load exception
                    // instead sets typeof(Object) and logs a warning.
                    if (instance.m_PerfTuneClientPath != null && instance.m_PerfTuneClientType != null)
                    {
                        try
                        {
                            var assm = Assembly.LoadFile(instance.m_PerfTuneClientPath);
                            instance.m_ClientType = assm.GetType(instance.m_PerfTuneClientType, false, true);
                        }
                        catch (Exception ex)
                        {
                            instance.m_ClientType = typeof(Object);
                            msg = new StringBuilder();
                            msg.AppendFormat(Resources.FAIL_LoadAssemblyType, instance.m_PerfTuneClientPath, instance.m_PerfTuneClientType);
                            ExceptionHandling.Log(EventLogEntryType.Warning, msg.ToString(), ex, ExceptionHandling.DefaultAppName, ExceptionHandling.DefaultFileName);
                        }
                    }

                    if (instance.m_SimulatorFlag)
                    {
                        ExceptionHandling.Log(EventLogEntryType.Error, "Simulator not currently supported.");
                    }
                    else if (!instance.m_SimulatorFlag)
                    {
                        try
                        {
                            ExceptionHandling.Log(EventLogEntryType.Information, "Attempting to start XTU Server.", null, null, ExceptionHandling.DefaultFileName);

                            // The server is built from the config path and started with the
                            // resolved client type (null when none was given); any exception is
                            // wrapped and rethrown to the outer catch.
                            instance.m_PerfTuneServer = new PerfTuneServer(instance.m_ConfigPath);
                            instance.m_PerfTuneServer.Start(instance.m_ClientType);
                            success = true;

                            WriteLine("XTU Server started.");
                        }
                        catch (Exception ex)
                        {
                            throw new Exception("Unhandled error encountered while starting the server.", ex);
                        }

                        // After a successful start the progress marker is set to false, then
                        // cleared by a one-shot timer after 30 seconds (30000 ms) through
                        // _ClearLaunchProgress.
                        XtuServiceLaunchProgress.UpdateProgressInfo(false);
                        TimerSingleUse.CreateAndFire(_ClearLaunchProgress, null, (int)TimeSpan.FromSeconds(30).TotalMilliseconds );

                    }
                    else
                    {
                        throw new Exception("Unable to start the Server - Running Mode UNKNOWN, check the registry entries");
                    }
                }


                if (!instance.m_SimulatorFlag)
                {
                    // Blocks only when this run wrote the console marker and the server started;
                    // without console mode Main returns and leaves the server running.
                    if (instance.m_Registry_IsConsole_Set)
                    {
                        if (success)
                        {
                            WriteLine("Press any key to STOP the server");
                            System.Console.ReadKey();



                            // A key press stops the server, removes the marker and clears launch
                            // progress before Main returns.
                            ServerConsoleStop();
                        }


                    }
                }
                else
                {
                    ExceptionHandling.Log(EventLogEntryType.Information, "Simulator flag set, not sending start signal", null, null, ExceptionHandling.DefaultFileName);
                }
            }
            catch (Exception ex)
            {
                success = false;
                // Appended to the same list as any earlier registry failure, so one error entry
                // can carry both.
                exceptions.Add(ex);
                ExceptionHandling.Log(EventLogEntryType.Error, Resources.FAIL_UnexpectedErrorStarting, exceptions, ExceptionHandling.DefaultAppName, ExceptionHandling.DefaultFileName);
            }
            finally
            {
                // Runs for success and failure alike, so subscribers always learn the outcome,
                // even when argument parsing threw.
                ExceptionHandling.Log(EventLogEntryType.Information, string.Format("Sending server start signal: {0}", success), null, null, ExceptionHandling.DefaultFileName);

                // dispatch our start event
                if (serverStarted != null)
                {
                    serverStarted(success);
                }
            }
        }

        /// <summary>
        /// Has the single object parameter the timer callback needs; the argument is not used.
        /// </summary>
        private static void _ClearLaunchProgress(object ignored)
        {
            XtuServiceLaunchProgress.ClearProgressInfo();
        }

        /// <summary>
        /// Uses state that Main left on the singleton. Registry or Stop exceptions are logged, not
        /// thrown, and the stopped line is written either way.
        /// </summary>
        public static void ServerConsoleStop()
        {
            try
            {
                var instance = PerfTuneServerConsole.Instance;

                if (instance != null)
                {
                    if (instance.m_Registry_IsConsole_Set)
                    {
                        // The marker is removed before stopping, and the flag reset keeps a second
                        // call from trying to delete it again.
                        instance.m_hKey.DeleteValue(REGISTRY_VALUE_IS_CONSOLE);
                        instance.m_Registry_IsConsole_Set = false;
                    }

                    instance.m_PerfTuneServer.Stop();
                }

                // Clears launch progress at once rather than waiting for the 30-second timer
                // started in Main.
                _ClearLaunchProgress(null);
            }
            catch (Exception ex)
            {
                ExceptionHandling.Log(EventLogEntryType.Error, Resources.FAIL_UnexpectedErrorStopping, ex, ExceptionHandling.DefaultAppName, ExceptionHandling.DefaultFileName);
            }

            WriteLine("XTU Server stopped.");
        }


    }
}
