/*
 * Turns a plate reported on a channel into database changes and events. On an entry channel it
 * adds an in-record and raises CarInEvent. On any other channel it finds the plate's in-record and
 * prices the stay with JiSCost.Rules[0]. A free stay is saved as a charge and opens the gate; a
 * ticketed car gets its fee shown; any other car gets a closed-gate charge to pay.
 * Load_UpSelectCamera must fill the channel map first, and JiSCost must hold at least one rule.
 * The events are static, so every instance shares the same subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ACS_Parking.Commons;
using ACS_Parking.Commons.CommonData;
using ACS_SocketLib;
using PakingVideo_ParkingCharge;
using Util;
using InRecord = ACS_Parking.Model.tc_usercrdtm_in;

namespace Reformer.Parking.Process_Trigger
{
    /// <summary>
    /// Turns a plate seen at a channel into in-records, charge records and the events that tell
    /// the clients, kiosks and stations. The fee uses the first rule of JiSCost.
    /// </summary>
    public class Process_Camera
    {
        public static event Action<TriggerCarCodeInData> CarInEvent;
        public static event Action<CarChargeData> CarChargeEvent;
        public static event Action<OutUserinfo> NullCarCodeAlertEvent;
        public static event Action<OutUserinfo> AlertNoInRecordEvent;
        public static event Action<OutUserinfo, List<InRecord>> ShowInRecordListEvent;
        public static event Action<OutUserinfo, SendLedDate> ShowMoneyByTicketEvent;

        /// <summary>
        /// Maps ChannelID to camera. A later camera on the same channel replaces the earlier one.
        /// </summary>
        readonly Dictionary<int, ACS_Parking.Model.view_camerabychannel> cameras = new Dictionary<int, ACS_Parking.Model.view_camerabychannel>();
        readonly ACS_Parking.BLL.tc_usercrdtm_in inRecords = new ACS_Parking.BLL.tc_usercrdtm_in();

        public Process_Camera(bool isClient) { }

        public void Load_UpSelectCamera(List<ACS_Parking.Model.view_camerabychannel> list)
        {
            foreach (ACS_Parking.Model.view_camerabychannel camera in list)
                cameras[camera.ChannelID] = camera;
        }

        public void ProcessReTriggerCarCode(string carCode, int channelId)
        {
            // A plate from a channel with no loaded camera is only logged, and no event is raised.
            if (!cameras.TryGetValue(channelId, out ACS_Parking.Model.view_camerabychannel camera))
            {
                LogFile.WriteErrorLogMessage("通道" + channelId + "没有相机");
                return;
            }
            DateTime now = DateTime.Now;
            // InOutType 0 means entry. Any other value is handled as an exit.
            if (camera.InOutType == 0)
            {
                // No existing record is looked for, and an empty plate is accepted here. A second
                // entry of the same plate adds another row, and exits use the first row the query
                // returns.
                inRecords.Add(new InRecord { CarCode = carCode, CardNo = "", InTime = now, ChannelID = channelId, ImagePath = "" });
                CarInEvent?.Invoke(new TriggerCarCodeInData { CarCode = carCode, InTime = now, ChannelID = channelId, ChannelName = camera.ChannelName, ImagePath = "" });
                return;
            }
            OutUserinfo outUserinfo = new OutUserinfo { NewCarCode = carCode, CurrentTime = now, TriggerCamerabychannel = camera };
            // An empty plate is rejected only on exit.
            if (string.IsNullOrEmpty(carCode))
            {
                NullCarCodeAlertEvent?.Invoke(outUserinfo);
                return;
            }
            InRecord record = inRecords.GetModelList("CarCode=@p0", carCode).FirstOrDefault();
            if (record == null)
            {
                // Looks for near matches: plates of the same length that differ in exactly one
                // position. For example, ABC128 matches a record of ABC123, but ABC1234 and ABD124
                // do not.
                List<InRecord> similar = inRecords.GetModelList("CHAR_LENGTH(CarCode)=@p0", carCode.Length).FindAll(r => r.CarCode.Where((c, i) => c != carCode[i]).Count() == 1);
                if (similar.Count > 0)
                    ShowInRecordListEvent?.Invoke(outUserinfo, similar);
                else
                    AlertNoInRecordEvent?.Invoke(outUserinfo);
                return;
            }
            // Charged up to now with nothing paid yet. If JiSCost has no rules, Rules[0] throws
            // here.
            decimal fee = JiSCost.Money(record.InTime, now, JiSCost.Rules[0], 0);
            // A zero fee, such as a stay within FreeMinutes, saves the charge, deletes the
            // in-record and opens the gate. A ticketed record only has its fee shown and nothing
            // is saved. Any other car gets a closed-gate charge, and its in-record stays until
            // payment arrives.
            if (fee == 0)
                SendCarChargeData(Charge(record, now, 0, camera, GateStatusType.开闸, CarChargeType.不需缴费));
            else if (!string.IsNullOrEmpty(record.CardNo))
                ShowMoneyByTicketEvent?.Invoke(outUserinfo, new SendLedDate { Line1 = carCode, Line2 = fee + "元" });
            else
                SendCarChargeData(Data(record, now, fee, camera, GateStatusType.关闸, CarChargeType.需缴费));
        }

        /// <summary>
        /// The car paid for its stay from inTime at chargeTime: the charge record is saved, its
        /// in-record deleted.
        /// </summary>
        public void ProcessAppChargeSuccess(string carCode, DateTime inTime, DateTime chargeTime)
        {
            // With no in-record for the plate, a new unsaved record is used. Charge then calls
            // Delete with that record's default RecordID.
            InRecord record = inRecords.GetModelList("CarCode=@p0", carCode).FirstOrDefault() ?? new InRecord { CarCode = carCode, CardNo = "", ImagePath = "" };
            // The saved InTime and the fee both follow the kiosk's inTime, even when an in-record
            // was found.
            record.InTime = inTime;
            decimal fee = JiSCost.Money(inTime, chargeTime, JiSCost.Rules[0], 0);
            // No camera is passed, so the charge record's channel is 0 and the data has ChannelID
            // 0 and an empty ChannelName. With the gate closed, SendCarChargeData opens nothing.
            SendCarChargeData(Charge(record, chargeTime, fee, null, GateStatusType.关闸, CarChargeType.已缴费));
        }

        /// <summary>
        /// Opens the gate of the out channel when the data says so, then hands the data on.
        /// </summary>
        public void SendCarChargeData(CarChargeData data)
        {
            // Only 开闸 sends a gate command, and the gate is sent before subscribers hear of the
            // charge.
            if (data.GateStatus == GateStatusType.开闸)
                OperateGate(data.OutChannelID, 1);
            CarChargeEvent?.Invoke(data);
        }

        /// <summary>
        /// Sends Gate to every station of that channel.
        /// </summary>
        public void OperateGate(int channelId, int operate)
        {
            // Goes by the cached station list. A channel with no station sends nothing and reports
            // no error.
            foreach (ACS_Parking.Model.pb_station station in TableDataCache.AllStationInfoList.FindAll(s => s.ChannelID == channelId))
                comm_util.SendToStation(station.StationNo, new { cmd = "Gate", Operate = operate });
        }

        CarChargeData Charge(InRecord record, DateTime chargeTime, decimal fee, ACS_Parking.Model.view_camerabychannel camera, GateStatusType gate, CarChargeType type)
        {
            // The charge record is added before the in-record is deleted, so if Add throws, the
            // in-record is kept.
            new ACS_Parking.BLL.tc_chargerecordinfo_bill().Add(new ACS_Parking.Model.tc_chargerecordinfo
            {
                CarCode = record.CarCode,
                InTime = record.InTime,
                ChargeDate = chargeTime,
                ChargeType = (int)type,
                ChargeSource = "",
                ChannelID = camera == null ? 0 : camera.ChannelID,
                ChargeRuleID = JiSCost.Rules[0].RuleID,
                ChargeMoney = fee
            });
            inRecords.Delete(record.RecordID);
            return Data(record, chargeTime, fee, camera, gate, type);
        }

        /// <summary>
        /// The rule id is again that of Rules[0]. With no camera, the channel values become 0 and
        /// "".
        /// </summary>
        static CarChargeData Data(InRecord record, DateTime outTime, decimal fee, ACS_Parking.Model.view_camerabychannel camera, GateStatusType gate, CarChargeType type)
        {
            return new CarChargeData(record.CardNo, record.ImagePath, record.InTime, record.ChannelID, camera == null ? 0 : camera.ChannelID, camera == null ? "" : camera.ChannelName,
                record.CarCode, outTime, fee, 0, 0, fee, record.RecordID, JiSCost.Rules[0].RuleID, gate, type, "", 0, 1);
        }
    }
}
