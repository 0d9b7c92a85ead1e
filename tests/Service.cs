using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ACS_Parking.DBUtility;
using UtilsLib.SystemHelper;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The service started once, as Service1 starts it, on a park with an entry channel 1 and an exit
    /// channel 2: ticket box "21" (channel 1, port 7113), exit station "11" (port 7111) and kiosk "1"
    /// (port 7112) on channel 2, all prompted by this host.
    /// </summary>
    public class Service
    {
        public readonly PakingVideoWindowsService.Main Main = new PakingVideoWindowsService.Main();

        public Service()
        {
            Sql("delete from pb_station; delete from pb_camera; delete from pb_channel; delete from pb_pstation; delete from tc_usercrdtm_in; delete from tc_chargerecordinfo;"
                + "delete from tc_ledinfo; delete from tc_upload_httprequest; delete from pb_sysparam where ParamName in ('票箱连服务','程序版本');"
                + "update pb_sysparam set VarCharParam='' where ParamName='车场唯一标志';"
                + "insert into pb_channel values (1,'入口',0),(2,'出口',1); insert into pb_camera (CameraIp,CameraType,ChannelID) values ('127.0.0.1',1,1),('127.0.0.1',1,2);"
                + "insert into pb_station (StationNo,StationType,ChannelID,ServerIp,StationIp,StationPort) values ('21','B',1,@p0,'127.0.0.1',7113),"
                + "('11','E',2,@p0,'127.0.0.1',7111),('1','J',2,@p0,'127.0.0.1',7112)", Util.Host.GetHostIP());
            Main.StartLoad();
        }

        public static int Sql(string sql, params object[] values)
        {
            return DbHelperMySQL.ExecuteSql(sql, values);
        }

        public static object Scalar(string sql, params object[] values)
        {
            return DbHelperMySQL.GetSingle(sql, values);
        }

        /// <summary>An in-record of that plate or ticket, minutes ago.</summary>
        public static void CarIn(string carCode, string cardNo, int minutesAgo)
        {
            Sql("insert into tc_usercrdtm_in (CarCode,CardNo,InTime,ChannelID,ImagePath) values (@p0,@p1,@p2,1,'')", carCode, cardNo, DateTime.Now.AddMinutes(-minutesAgo));
        }

        /// <summary>Waits until the condition holds, for 15 s at most.</summary>
        public static bool Eventually(Func<bool> condition)
        {
            for (int i = 0; i < 150 && !condition(); i++)
                Thread.Sleep(100);
            return condition();
        }
    }

    [CollectionDefinition("service")]
    public class ServiceCollection : ICollectionFixture<Service> { }

    /// <summary>The lines that a device (or a client connection) receives.</summary>
    public class Lines
    {
        static readonly Dictionary<int, Lines> Devices = new Dictionary<int, Lines>();
        readonly BlockingCollection<string> received = new BlockingCollection<string>();
        StreamWriter writer;

        /// <summary>A device listening on that port, with nothing received yet.</summary>
        public static Lines Device(int port)
        {
            if (!Devices.TryGetValue(port, out Lines lines))
                NetHelper.ServeLines(port, (Devices[port] = lines = new Lines()).Receive);
            while (lines.received.TryTake(out _)) { }
            return lines;
        }

        /// <summary>A client connected to the port of the service.</summary>
        public static Lines Client(int port)
        {
            Lines lines = new Lines();
            TcpClient client = new TcpClient("127.0.0.1", port);
            lines.writer = new StreamWriter(client.GetStream(), new UTF8Encoding(false)) { AutoFlush = true };
            StreamReader reader = new StreamReader(client.GetStream(), Encoding.UTF8);
            new Thread(() => { string line; while ((line = reader.ReadLine()) != null) lines.Receive(line); }) { IsBackground = true }.Start();
            Thread.Sleep(200);
            return lines;
        }

        string Receive(string line)
        {
            received.Add(line);
            return null;
        }

        public void Send(string line)
        {
            writer.WriteLine(line);
        }

        /// <summary>The next line that holds every part; fails after 10 s without one.</summary>
        public string WaitFor(params string[] parts)
        {
            while (received.TryTake(out string line, 10000))
                if (Array.TrueForAll(parts, line.Contains))
                    return line;
            throw new Xunit.Sdk.XunitException("no line with " + string.Join(", ", parts));
        }
    }

    /// <summary>An HTTP server on localhost that answers 200 and keeps "path body" of each request.</summary>
    public static class Http
    {
        static readonly Dictionary<int, BlockingCollection<string>> Servers = new Dictionary<int, BlockingCollection<string>>();

        public static BlockingCollection<string> Serve(int port)
        {
            if (Servers.TryGetValue(port, out BlockingCollection<string> requests))
                return requests;
            Servers[port] = requests = new BlockingCollection<string>();
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    requests.Add(context.Request.Url.AbsolutePath + " " + new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd());
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return requests;
        }
    }
}
