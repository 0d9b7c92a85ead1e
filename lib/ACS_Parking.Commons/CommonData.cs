/*
 * Carries entry, exit and charge data between the parking service's parts, and declares the
 * contracts for sharing that data with clients and kiosks and for sending lines to devices. The
 * two enums serialize by name, so the JSON holds the member text instead of 0 or 1.
 * TimingUpLoadHttpData starts a timer whose callback reads every queued upload row and posts each
 * one. A row is deleted only when its post gets a reply, so rows that fail stay queued and are
 * retried on a later tick.
 */
using System;
using ACS_Parking.BLL;
using ACS_Parking.Commons.CommonData;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UtilsLib.SystemHelper;
using Util;

namespace ACS_Parking.Commons.CommonData
{
    /// <summary>
    /// StringEnumConverter writes and reads the member names, so renaming a member changes the JSON
    /// that receivers see and stops stored names from parsing.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum GateStatusType { 开闸, 关闸 }

    [JsonConverter(typeof(StringEnumConverter))]
    public enum CarChargeType { 不需缴费, 需缴费, 已缴费 }

    public class SendLedDate
    {
        public string Line1, Line2;
    }

    public class TriggerCarCodeInData
    {
        public string CarCode, ChannelName, ImagePath;
        public DateTime InTime;
        public int ChannelID;
    }

    /// <summary>What the recognition gave besides the plate.</summary>
    public class RecognitionResult
    {
        public string imagePath = "", FeaturesCode = "";
    }

    /// <summary>A plate seen at an exit.</summary>
    public class OutUserinfo
    {
        public string NewCarCode;
        public DateTime CurrentTime;
        public Model.view_camerabychannel TriggerCamerabychannel;
        public RecognitionResult Result = new RecognitionResult();
    }

    /// <summary>A car at an exit: its stay, its fee and what the gate does.</summary>
    public class CarChargeData
    {
        public string CardNo, InImage, OutChannelName, CarCode, OutImage, featuresCode;
        public DateTime InTime, OutTime;
        public int InChannelID, OutChannelID, RecordID, ChargeRuleID, CarStyle, UserType;
        public decimal ShouldMoney, PaidMoney, DiscountMoney, ChargeMoney;
        public GateStatusType GateStatus;
        public CarChargeType ChargeType;

        /// <summary>
        /// The arguments are positional and several neighbours share a type (four decimals, runs of
        /// ints), so swapped arguments still compile; their order also differs from the field
        /// declarations.
        /// </summary>
        public CarChargeData(string cardNo, string inImage, DateTime inTime, int inChannelID, int outChannelID, string outChannelName, string carCode, DateTime outTime,
            decimal shouldMoney, decimal paidMoney, decimal discountMoney, decimal chargeMoney, int recordID, int chargeRuleID,
            GateStatusType gateStatus, CarChargeType chargeType, string outImage, int carStyle, int userType)
        {
            CardNo = cardNo; InImage = inImage; InTime = inTime; InChannelID = inChannelID; OutChannelID = outChannelID; OutChannelName = outChannelName;
            CarCode = carCode; OutTime = outTime; ShouldMoney = shouldMoney; PaidMoney = paidMoney; DiscountMoney = discountMoney; ChargeMoney = chargeMoney;
            RecordID = recordID; ChargeRuleID = chargeRuleID; GateStatus = gateStatus; ChargeType = chargeType; OutImage = outImage; CarStyle = carStyle; UserType = userType;
        }
    }
}

namespace ACS_Parking.Commons.CommonInterface
{
    /// <summary>Hands the entries and exits on to the clients and the kiosks.</summary>
    public interface IDataShare
    {
        void Send_JQRX_CarIn(TriggerCarCodeInData data);
        void Send_Client_CarIn(TriggerCarCodeInData data);
        void Send_JQRX_CarCharge(CarChargeData data);
        void Send_Client_CarCharge(CarChargeData data);
    }
}

namespace ACS_Parking.Commons.Interface
{
    /// <summary>A device that is looked up by its id and sent one line at a time.</summary>
    public interface IMachine
    {
        string MachineID { get; }
        bool Send(string line);
    }
}

namespace ACS_Parking.Commons.CommonBusiness
{
    /// <summary>
    /// Every 10 seconds posts each tc_upload_httprequest row's Data to its Url and deletes the rows
    /// that were answered 2xx.
    /// </summary>
    public static class UpLoadHttpDataService
    {
        /// <summary>
        /// Kept in a static field so the timer stays referenced and is not garbage collected while
        /// the service runs.
        /// </summary>
        static System.Threading.Timer timer;

        public static void TimingUpLoadHttpData()
        {
            // A due time of 0 runs the first pass at once, then one pass every 10000 ms.
            timer = new System.Threading.Timer(UpLoad, null, 0, 10000);
        }

        static void UpLoad(object state)
        {
            try
            {
                tc_upload_httprequest bll = new tc_upload_httprequest();
                // An empty filter selects every row; PostJson returns null when the post fails or
                // the reply is not 2xx, so that row is kept for the next pass.
                foreach (Model.tc_upload_httprequest row in bll.GetModelList(""))
                    if (NetHelper.PostJson(row.Url, row.Data) != null)
                        bll.Delete(row.ID);
            }
            catch (Exception ex)
            {
                // An exception ends the whole pass, and the rows not yet posted wait for the next
                // tick.
                LogFile.WriteErrorLogMessage("上传HTTP数据异常，" + ex);
            }
        }
    }
}
