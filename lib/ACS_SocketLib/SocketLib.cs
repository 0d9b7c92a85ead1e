/*
 * TCP and UDP listeners take one-line JSON messages and route them by cmd to static handlers.
 * Senders push JSON lines to clients, kiosks, stations, LED screens and the mobile and YouCai
 * platforms. Receive_ClientMessage and its port-only subclasses share one handler set and one
 * client list, so the same handler runs whichever listener gets a message. Station sends depend on
 * TableDataCache being loaded, and the mobile calls on ParkUniqueID from
 * ConfigInfo.Get_ConfigInfo.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ACS_Parking.Commons;
using ACS_Parking.Commons.CommonData;
using ACS_Parking.Commons.CommonInterface;
using ACS_Parking.Commons.DogHelp;
using Newtonsoft.Json.Linq;
using Reformer.Parking.Machine;
using Util;
using UtilsLib.SystemHelper;

namespace ACS_SocketLib
{
    /// <summary>
    /// The listener of the charge clients (ClientPort): one JSON line a message, dispatched by cmd.
    /// Every connected client gets what Broadcast sends.
    /// </summary>
    public class Receive_ClientMessage
    {
        /// <summary>
        /// Assigned by the host; an unassigned handler makes its message a silent no-op. YouCai
        /// payment advices invoke this same charge handler.
        /// </summary>
        public static Action<string, DateTime, DateTime> ProcessChargeInfoSuccess;
        public static Action<string, int> ProcessReTriggerCarCode;
        public static Action<int, int> ProcessOperateGateData;
        public static IDataShare iDataShare;
        /// <summary>
        /// Handed to NetHelper.ServeLines and read by Broadcast, which locks the list itself while
        /// sending.
        /// </summary>
        static readonly List<StreamWriter> Clients = new List<StreamWriter>();
        static Timer checkDogTimer;
        readonly int port;

        public Receive_ClientMessage() : this(ConfigInfo.ClientPort) { }

        /// <summary>
        /// Subclasses reuse all the behaviour and differ only by the port passed here.
        /// </summary>
        protected Receive_ClientMessage(int port)
        {
            this.port = port;
        }

        public void StartListen_Client()
        {
            NetHelper.ServeLines(port, Dispatch, Clients);
        }

        public static string Dispatch(string line)
        {
            // Malformed JSON, a missing field or a bad date throws out of here; the UDP listener
            // catches and logs it.
            JObject message = JObject.Parse(line);
            switch ((string)message["cmd"])
            {
                case "ChargeInfoSuccess":
                    // The times are read with DateTime.Parse, matching the yyyy-MM-dd HH:mm:ss
                    // text Send_ServiceMessage writes.
                    ProcessChargeInfoSuccess?.Invoke((string)message["CarCode"], DateTime.Parse((string)message["InTime"]), DateTime.Parse((string)message["ChargeTime"]));
                    break;
                case "ReTriggerCarCode":
                    ProcessReTriggerCarCode?.Invoke((string)message["CarCode"], (int)message["ChannelID"]);
                    break;
                case "OperateGate":
                    ProcessOperateGateData?.Invoke((int)message["ChannelID"], (int)message["Operate"]);
                    break;
                default:
                    LogFile.WriteErrorLogMessage("未知的客户端消息：" + line);
                    break;
            }
            // Always returns null, unlike the YouCai handler, which returns a reply string.
            return null;
        }

        public static void Broadcast(string line)
        {
            // The list stays locked for the whole pass. Each writer is also locked, so this line
            // cannot interleave with another write to it, and a failing client is logged and
            // skipped.
            lock (Clients)
                foreach (StreamWriter writer in Clients)
                    try
                    {
                        lock (writer) writer.WriteLine(line);
                    }
                    catch (Exception ex)
                    {
                        LogFile.WriteErrorLogMessage("发送客户端消息失败，" + ex.Message);
                    }
        }

        /// <summary>
        /// Asks the dongle now and every 10 minutes; when it is absent, every client is told.
        /// </summary>
        public void TimeScan_CheckDog()
        {
            // 600000 ms is the 10 minutes; only a failed check sends anything, as
            // {"cmd":"CheckDog","Result":false}.
            checkDogTimer = new Timer(state =>
            {
                if (!DogUtil.CheckDog())
                {
                    LogFile.WriteErrorLogMessage("未检测到加密狗");
                    Broadcast(JSONConvert.Newtonsoft_JsonSerialize(new { cmd = "CheckDog", Result = false }));
                }
            }, null, 0, 600000);
        }
    }

    public class Receive_PM15ClientMessage : Receive_ClientMessage
    {
        public Receive_PM15ClientMessage() : base(ConfigInfo.PM15Port) { }
    }

    public class Receive_MoblieClientMessage : Receive_ClientMessage
    {
        public Receive_MoblieClientMessage() : base(ConfigInfo.MobilePort) { }

        public void Listen_MobileClient()
        {
            StartListen_Client();
        }
    }

    /// <summary>The client lines as UDP datagrams on UdpPort.</summary>
    public class Receive_UdpClientMessage
    {
        public void ListenRequest_Udp()
        {
            try
            {
                using (UdpClient udp = new UdpClient(ConfigInfo.UdpPort))
                {
                    IPEndPoint from = null;
                    while (true)
                    {
                        // Each datagram is taken as one whole message in UTF-8; the sender's
                        // address is filled in but not used.
                        string line = Encoding.UTF8.GetString(udp.Receive(ref from));
                        try
                        {
                            Receive_ClientMessage.Dispatch(line);
                        }
                        catch (Exception ex)
                        {
                            // A bad datagram is logged, and the loop waits for the next one.
                            LogFile.WriteErrorLogMessage("处理UDP消息" + line + "异常，" + ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only a socket failure, such as the port being taken, ends listening; it is not
                // restarted here.
                LogFile.WriteErrorLogMessage("UDP监听异常，" + ex.Message);
            }
        }
    }

    /// <summary>Clients get the line by the broadcast, kiosks through MainStarter.mainJQRX.</summary>
    public class DataShareByService : IDataShare
    {
        static string Line(string cmd, object data)
        {
            // Wraps the payload under data, as {"cmd":"CarIn","data":{...}}, unlike the flat
            // fields clients send in.
            return JSONConvert.Newtonsoft_JsonSerialize(new { cmd, data });
        }

        public void Send_JQRX_CarIn(TriggerCarCodeInData data)
        {
            // Nothing is sent while MainStarter.mainJQRX is null.
            MainStarter.mainJQRX?.SendAll(Line("CarIn", data));
        }

        public void Send_Client_CarIn(TriggerCarCodeInData data)
        {
            Receive_ClientMessage.Broadcast(Line("CarIn", data));
        }

        public void Send_JQRX_CarCharge(CarChargeData data)
        {
            MainStarter.mainJQRX?.SendAll(Line("CarCharge", data));
        }

        public void Send_Client_CarCharge(CarChargeData data)
        {
            Receive_ClientMessage.Broadcast(Line("CarCharge", data));
        }
    }

    public class Send_ServiceMessage
    {
        public bool SendChargeInfoSuccessInfo(string carCode, DateTime inTime, DateTime chargeTime)
        {
            // Goes to the server's client port, where Dispatch reads it as ChargeInfoSuccess;
            // seconds are the finest unit kept.
            return NetHelper.SendLine(ConfigInfo.ServerIp, ConfigInfo.ClientPort, JSONConvert.Newtonsoft_JsonSerialize(new
            {
                cmd = "ChargeInfoSuccess",
                CarCode = carCode,
                InTime = inTime.ToString("yyyy-MM-dd HH:mm:ss"),
                ChargeTime = chargeTime.ToString("yyyy-MM-dd HH:mm:ss")
            }));
        }
    }

    /// <summary>The mobile platform at MobileServerUrl.</summary>
    public static class Send_MobileServerMessage
    {
        public static string LoginKey
        {
            get { return ConfigurationManager.AppSettings["MobileLoginKey"]; }
        }

        public static string parkId
        {
            get { return ConfigInfo.ParkUniqueID; }
        }

        static string Post(string path, object data)
        {
            string answer = NetHelper.PostJson(ConfigInfo.MobileServerUrl + path, JSONConvert.Newtonsoft_JsonSerialize(data));
            // A null answer is logged as 失败 and returned as null.
            LogFile.WriteLogMessage(path + "，平台返回：" + (answer ?? "失败"));
            return answer;
        }

        public static void UpLoadInRecords(object record)
        {
            Post("UpLoadInRecords", record);
        }

        public static void UpLoadOutRecords(object record)
        {
            Post("UpLoadOutRecords", record);
        }

        public static bool ClearServerRecords()
        {
            // True means any reply came back, whatever its content.
            return Post("ClearServerRecords", new { key = LoginKey, parkId }) != null;
        }
    }

    public static class comm_util
    {
        /// <summary>
        /// Sets the clock of the station of that StationNo: 0 sent, -1 not.
        /// </summary>
        public static int TOCS_TB_SetDateTime(char type, string stationNo, int year, int month, int day, int hour, int minute, int second, int week)
        {
            // Invalid parts, such as month 13, make the DateTime constructor throw rather than
            // return -1.
            string time = new DateTime(year, month, day, hour, minute, second).ToString("yyyy-MM-dd HH:mm:ss");
            return SendToStation(stationNo, new { cmd = "SetTime", Type = type, Time = time, Week = week }) ? 0 : -1;
        }

        /// <summary>
        /// Sends the message as a line to the address of the station of that StationNo.
        /// </summary>
        public static bool SendToStation(string stationNo, object message)
        {
            // The first station with an equal StationNo in the cached list.
            ACS_Parking.Model.pb_station station = TableDataCache.AllStationInfoList.Find(s => s.StationNo == stationNo);
            if (station == null)
            {
                LogFile.WriteErrorLogMessage("未找到终端：" + stationNo);
                return false;
            }
            return NetHelper.SendLine(station.StationIp, station.StationPort, JSONConvert.Newtonsoft_JsonSerialize(message));
        }
    }

    public static class Socket_SendLedMessage
    {
        /// <summary>
        /// The line that sets an LED screen's clock to now.
        /// </summary>
        public static string SetCheckTime(int type, int flag)
        {
            // Only builds the line; send it with SendClientMessage to the screen's ip and port.
            return JSONConvert.Newtonsoft_JsonSerialize(new { cmd = "CheckTime", Type = type, Flag = flag, Time = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") });
        }

        public static bool SendClientMessage(string line, string ip, int port)
        {
            return NetHelper.SendLine(ip, port, line);
        }
    }
}

namespace ACS_SocketLib.Model
{
    public class UpLoadRecordsInfo
    {
        /// <summary>
        /// Newtonsoft serializes public fields by default, so these names are the JSON keys.
        /// </summary>
        public string imgName, licensePlateNumber, key, parkId, record_id;
    }

    public class UpLoadInRecordsInfo : UpLoadRecordsInfo
    {
        public string inTime;
    }

    public class UpLoadOutRecordsInfo : UpLoadRecordsInfo
    {
        public string outTime;
    }
}

namespace ACS_SocketManage
{
    /// <summary>LED lines and voice prompts at a ticket box or exit station.</summary>
    public class ProcessRequests_TicketBoxTcpService
    {
        public bool Set_LedInfo(char type, string stationNo, string line1, string line2)
        {
            // Type, being a char, is written as a one-character string in the JSON.
            return ACS_SocketLib.comm_util.SendToStation(stationNo, new { cmd = "Led", Type = type, Line1 = line1, Line2 = line2 });
        }

        public bool Play_Voice(char type, string stationNo, int volume, string code)
        {
            return ACS_SocketLib.comm_util.SendToStation(stationNo, new { cmd = "Voice", Type = type, Volume = volume, Code = code });
        }
    }
}

namespace Parking_UploadDataToYouCaiService
{
    public class Receive_YouCaiClientMessage
    {
        public void Listen_MobileClient()
        {
            NetHelper.ServeLines(ConfigInfo.YouCaiPort, new ProcessRequests_YouCaiServer().ReceiveAdviceCharge);
        }
    }

    public class ProcessRequests_YouCaiServer
    {
        /// <summary>
        /// A payment advice of the YouCai platform: the car (mediaNo) paid for its stay from
        /// inputTime at payTime (yyyyMMddHHmmss). Returns the reply line.
        /// </summary>
        public string ReceiveAdviceCharge(string json)
        {
            bool result = false;
            try
            {
                JObject advice = JObject.Parse(json);
                // Both times must be exactly 14 digits in yyyyMMddHHmmss; anything else throws,
                // and the reply says false.
                DateTime inTime = DateTime.ParseExact((string)advice["inputTime"], "yyyyMMddHHmmss", null);
                DateTime payTime = DateTime.ParseExact((string)advice["payTime"], "yyyyMMddHHmmss", null);
                // result turns true even when no handler is assigned, since only a throw stops it.
                ACS_SocketLib.Receive_ClientMessage.ProcessChargeInfoSuccess?.Invoke((string)advice["mediaNo"], inTime, payTime);
                result = true;
            }
            catch (Exception ex)
            {
                LogFile.WriteErrorLogMessage("优财缴费通知异常，" + ex);
            }
            // The reply is {"result":true} or {"result":false}.
            return JSONConvert.Newtonsoft_JsonSerialize(new { result });
        }
    }
}
