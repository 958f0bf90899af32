/*
 * Appends timestamped install messages to install.log in a SELRITIA folder under the temp path.
 * The static constructor builds that path and creates the folder before any call. Error logs its
 * message and then throws InstallException to abort the step, while Warn and Info only log. After
 * the first failed write, one entry goes to the Windows event log and logging stops for the rest
 * of the process.
 */
using System;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;

namespace Intel.SELRITIA.Logging
{
   public static class InstallLog
   {
      private static bool m_LoggingEnabled = true;
      private static string m_TemporaryFilesPath = "";
      private static string m_SelritiaTemporaryFilePath = "";
      private static string m_ApplicationName = "Intel(R) Desktop Control Center";
      private static string m_LogPath = "";

      /// <summary>
      /// This runs once before the first use of the class, so Log can rely on the folder existing.
      /// </summary>
      static InstallLog()
      {
         m_TemporaryFilesPath = Path.GetTempPath();
         m_SelritiaTemporaryFilePath = Path.Combine(m_TemporaryFilesPath, "SELRITIA");
         m_LogPath = Path.Combine(m_SelritiaTemporaryFilePath, "install.log");

         //If temp folder doesn't exist, create one.
         if(!Directory.Exists(m_SelritiaTemporaryFilePath))
         {
            Directory.CreateDirectory(m_SelritiaTemporaryFilePath);
         }
      }

      //This logs and then throws an exception.
      public static void Error(string message)
      {
         Log("ERROR: " + message);
         // Only the thrown message gets the support text appended; the log line keeps the plain
         // message.
         throw new InstallException(message + " Go to http://www.vendor.example/support/ for technical support.");
      }

      public static void Warn(string message)
      {
         Log("WARN: " + message);
      }

      public static void Info(string message)
      {
         Log("INFO: " + message);
      }

      private static void Log(string message)
      {
         if(m_LoggingEnabled && !string.IsNullOrEmpty(m_LogPath))
         {
            try
            {
               // Each call opens, appends to and closes the file, and the timestamp uses the
               // current culture's format.
               File.AppendAllText(m_LogPath, DateTime.Now.ToString() + " " + message + Environment.NewLine);
            }
            catch(Exception ex)
            {
               EventLog.WriteEntry(m_ApplicationName, @"Installation log failed to initialize. Disabling logging for the remainder of the installation. " + ex.Message, EventLogEntryType.Error);
               // Clearing the flag means later calls skip writing, so the event log gets one entry
               // rather than one per message.
               m_LoggingEnabled = false;
            }
         }
      }
   }
}
