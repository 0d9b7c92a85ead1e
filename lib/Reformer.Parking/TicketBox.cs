using System;
using System.Linq;
using System.Net.Sockets;
using ACS_Parking.Commons;
using ACS_SocketManage;
using Newtonsoft.Json.Linq;
using PakingVideo_ParkingCharge;
using UtilsLib.SystemHelper;

namespace Reformer.Parking.TicketBox
{
    /// <summary>
    /// The listener of the ticket boxes (TicketBoxPort): Record lines (a ticket issued at entry) and
    /// CardNo lines (a ticket shown to pay).
    /// </summary>
    public class TicketBox_Service
    {
        public static Action<string, string, DateTime> ProcessTicketBoxUpLoadRecord;
        public static Action<string, string> ProcessTicketBoxUpLoadCardNo;
        static TcpListener listener;

        public static void Start()
        {
            listener = NetHelper.ServeLines(ConfigInfo.TicketBoxPort, Receive);
        }

        public static void Stop()
        {
            listener?.Stop();
            listener = null;
        }

        static string Receive(string line)
        {
            JObject message = JObject.Parse(line);
            if ((string)message["cmd"] == "Record")
                ProcessTicketBoxUpLoadRecord?.Invoke((string)message["StationNo"], (string)message["CardNo"], DateTime.Parse((string)message["Time"]));
            else if ((string)message["cmd"] == "CardNo")
                ProcessTicketBoxUpLoadCardNo?.Invoke((string)message["StationNo"], (string)message["CardNo"]);
            return null;
        }
    }

    public class ServiceManage
    {
        public void StartService()
        {
            TicketBox_Service.Start();
        }

        public void StopService()
        {
            TicketBox_Service.Stop();
        }
    }

    public class Process_TicketBox
    {
        readonly ACS_Parking.BLL.tc_usercrdtm_in inRecords = new ACS_Parking.BLL.tc_usercrdtm_in();

        /// <summary>
        /// A ticket issued at that station: an in-record with that CardNo on the station's channel.
        /// </summary>
        public void ProcessTicketBox(string stationNo, string cardNo, DateTime time)
        {
            ACS_Parking.Model.pb_station station = TableDataCache.AllStationInfoList.Find(s => s.StationNo == stationNo);
            inRecords.Add(new ACS_Parking.Model.tc_usercrdtm_in { CarCode = "", CardNo = cardNo, InTime = time, ChannelID = station == null ? 0 : station.ChannelID, ImagePath = "" });
        }

        /// <summary>
        /// A ticket shown at that station: its fee, or that it has no record, on the station's LED.
        /// </summary>
        public void ProcessTicketBoxCardNo(string stationNo, string cardNo)
        {
            ACS_Parking.Model.tc_usercrdtm_in record = inRecords.GetModelList("CardNo=@p0", cardNo).FirstOrDefault();
            ProcessRequests_TicketBoxTcpService led = new ProcessRequests_TicketBoxTcpService();
            if (record == null)
                led.Set_LedInfo('B', stationNo, "无入场记录", cardNo);
            else
                led.Set_LedInfo('B', stationNo, "请缴费", JiSCost.Money(record.InTime, DateTime.Now, JiSCost.Rules[0], 0) + "元");
        }
    }
}
