/*
 * Holds the shared logging, JSON and host helpers. LogFile appends time-stamped lines to one file
 * per day under LogPath, for normal and for error messages. It creates the folder on demand and
 * swallows any IO failure. Its static constructor routes Trace output into the normal log from the
 * first use of LogFile onward. JSONConvert wraps Newtonsoft.Json, and Host picks a local IPv4
 * address.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Newtonsoft.Json;

namespace Util
{
    /// <summary>
    /// Appends timed lines to yyyy-MM-dd.log and yyyy-MM-dd_error.log in LogPath. What the stand-ins
    /// of stubs/ write with Trace lands in the same log.
    /// </summary>
    public static class LogFile
    {
        /// <summary>
        /// The path is read on every write, so changing it takes effect at the next line.
        /// </summary>
        public static string LogPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log", "Server");
        /// <summary>
        /// Serialises writes to both files between threads of this process only.
        /// </summary>
        static readonly object locker = new object();

        static LogFile()
        {
            // Runs on the first use of LogFile. Trace output written before that moment does not
            // reach the log.
            Trace.Listeners.Add(new LogTraceListener());
        }

        public static void WriteLogMessage(string msg)
        {
            Write(".log", msg);
        }

        public static void WriteErrorLogMessage(string msg)
        {
            Write("_error.log", msg);
        }

        static void Write(string suffix, string msg)
        {
            try
            {
                lock (locker)
                {
                    Directory.CreateDirectory(LogPath);
                    // The file name is the day plus the suffix, so each day starts a new file.
                    // Each line starts with HH:mm:ss.fff and a space.
                    File.AppendAllText(Path.Combine(LogPath, DateTime.Now.ToString("yyyy-MM-dd") + suffix), DateTime.Now.ToString("HH:mm:ss.fff ") + msg + Environment.NewLine);
                }
            }
            catch { }
        }

        class LogTraceListener : TraceListener
        {
            /// <summary>
            /// Both Write and WriteLine append a whole line, so each Trace.Write fragment becomes
            /// its own log line.
            /// </summary>
            public override void Write(string message) { WriteLogMessage(message); }
            public override void WriteLine(string message) { WriteLogMessage(message); }
        }
    }

    public static class LogFileCode
    {
        public static void Write_SystemErrorLogs(string msg, int code)
        {
            // Puts the code in brackets before the message in the error log: code 5 with "x" gives
            // "[5] x".
            LogFile.WriteErrorLogMessage("[" + code + "] " + msg);
        }
    }

    public static class JSONConvert
    {
        public static T Newtonsoft_JsonDeserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static string Newtonsoft_JsonSerialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }
    }

    public static class Host
    {
        /// <summary>
        /// This machine's first non-loopback IPv4 address, else 127.0.0.1.
        /// </summary>
        public static string GetHostIP()
        {
            // Interface status is not checked, so an address of an interface that is down can be
            // picked. Order follows GetAllNetworkInterfaces.
            IPAddress ip = NetworkInterface.GetAllNetworkInterfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses).Select(a => a.Address)
                .FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a));
            return ip == null ? "127.0.0.1" : ip.ToString();
        }
    }
}
