using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.ServiceProcess;
using System.Text;
using System.Threading;
using Util;

namespace UtilsLib.SystemUtils
{
    public static class ProcessHelper
    {
        /// <summary>
        /// The folder of the first running process of that program, "" when none runs.
        /// </summary>
        public static string GetFirstProcessDirPath(string exe)
        {
            try
            {
                Process process = Process.GetProcessesByName(Path.GetFileNameWithoutExtension(exe)).FirstOrDefault();
                return process == null ? "" : Path.GetDirectoryName(process.MainModule.FileName);
            }
            catch
            {
                return "";
            }
        }
    }

    public static class WindowsServerControl
    {
        public static void StartService(string name)
        {
            using (ServiceController controller = new ServiceController(name))
                controller.Start();
        }

        public static void StopService(string name)
        {
            using (ServiceController controller = new ServiceController(name))
                controller.Stop();
        }
    }
}

namespace UtilsLib.SystemHelper
{
    /// <summary>
    /// The line and HTTP helpers that every device, client and platform sender shares. A failure
    /// is logged and returned, never thrown.
    /// </summary>
    public static class NetHelper
    {
        static readonly Encoding Utf8 = new UTF8Encoding(false);

        /// <summary>
        /// Connects, writes one line and closes.
        /// </summary>
        public static bool SendLine(string ip, int port, string line)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    if (!client.ConnectAsync(ip, port).Wait(3000))
                        throw new System.TimeoutException("连接超时");
                    byte[] data = Utf8.GetBytes(line + "\n");
                    client.GetStream().Write(data, 0, data.Length);
                }
                return true;
            }
            catch (Exception ex)
            {
                LogFile.WriteErrorLogMessage("发送到" + ip + ":" + port + "失败，" + ex.GetBaseException().Message);
                return false;
            }
        }

        /// <summary>
        /// Posts the JSON and returns the answer of a 2xx reply, else null.
        /// </summary>
        public static string PostJson(string url, string json)
        {
            try
            {
                using (WebClient client = new WebClient { Encoding = Utf8 })
                {
                    client.Headers[HttpRequestHeader.ContentType] = "application/json";
                    return client.UploadString(url, json);
                }
            }
            catch (Exception ex)
            {
                LogFile.WriteErrorLogMessage("上传到" + url + "失败，" + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Listens on the port, a thread a client; each line read goes to onLine, whose answer (when
        /// not null) is written back. While connected, a client's writer is kept in clients.
        /// Returns the listener (Stop closes the port), or null when the port can't be opened.
        /// </summary>
        public static TcpListener ServeLines(int port, Func<string, string> onLine, List<StreamWriter> clients = null)
        {
            TcpListener listener = new TcpListener(IPAddress.Any, port);
            try
            {
                listener.Start();
            }
            catch (Exception ex)
            {
                LogFile.WriteErrorLogMessage("打开端口" + port + "失败，" + ex.Message);
                return null;
            }
            Run(() =>
            {
                try
                {
                    while (true)
                    {
                        TcpClient client = listener.AcceptTcpClient();
                        Run(() => Serve(client, onLine, clients));
                    }
                }
                catch (Exception ex)
                {
                    LogFile.WriteLogMessage("端口" + port + "停止监听，" + ex.Message);
                }
            });
            return listener;
        }

        static void Serve(TcpClient client, Func<string, string> onLine, List<StreamWriter> clients)
        {
            using (client)
            using (StreamReader reader = new StreamReader(client.GetStream(), Utf8))
            using (StreamWriter writer = new StreamWriter(client.GetStream(), Utf8) { AutoFlush = true })
            {
                if (clients != null)
                    lock (clients) clients.Add(writer);
                try
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        try
                        {
                            string answer = onLine(line);
                            if (answer != null)
                                lock (writer) writer.WriteLine(answer);
                        }
                        catch (Exception ex)
                        {
                            LogFile.WriteErrorLogMessage("处理消息" + line + "异常，" + ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    LogFile.WriteLogMessage("客户端断开，" + ex.Message);
                }
                finally
                {
                    if (clients != null)
                        lock (clients) clients.Remove(writer);
                }
            }
        }

        static void Run(ThreadStart start)
        {
            new Thread(start) { IsBackground = true }.Start();
        }
    }
}
