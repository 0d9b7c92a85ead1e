// The network stand-ins. "Stubs.exe http PORT": the mobile platform; it keeps what is posted to it
// in memory and prints it; ClearServerRecords empties it and answers how many it removed.
// "Stubs.exe tcp PORT": a ticket box, LED screen or kiosk; it prints each line it is sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Stubs
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = int.Parse(args[1]);
            if (args[0] == "http")
                Http(port);
            else
                Tcp(port);
        }

        static void Tcp(int port)
        {
            TcpListener listener = new TcpListener(IPAddress.Any, port);
            listener.Start();
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                new Thread(() =>
                {
                    using (StreamReader reader = new StreamReader(client.GetStream(), Encoding.UTF8))
                    {
                        string line;
                        while ((line = reader.ReadLine()) != null)
                            Console.WriteLine(line);
                    }
                }) { IsBackground = true }.Start();
            }
        }

        static void Http(int port)
        {
            List<string> records = new List<string>();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://+:" + port + "/");
            listener.Start();
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string path = context.Request.Url.AbsolutePath.Trim('/');
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                Console.WriteLine(path + " " + body);
                string answer;
                if (path == "ClearServerRecords")
                {
                    answer = "{\"removed\":" + records.Count + "}";
                    records.Clear();
                }
                else
                {
                    records.Add(body);
                    answer = "{\"result\":true}";
                }
                byte[] data = Encoding.UTF8.GetBytes(answer);
                context.Response.ContentType = "application/json";
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
        }
    }
}
