/*
 * Plain property classes that BaseBLL<T> fills and writes by reflection. The class name is the
 * table, each property name must match a column, a DBNull column keeps the property's default, and
 * values pass through Convert.ChangeType to the property type. Update binds the first property to
 * @p0 and the rest in declared order, and Add treats an int key of 0 as auto-increment, so
 * reordering properties changes which one is the key.
 */
using System;

// The rows of the acs_parking tables (db/acs_parking.sql): a class a table or view, its first property the key.
namespace ACS_Parking.Model
{
    public class pb_sysparam
    {
        /// <summary>
        /// Nonzero when inserted by ConfigInfo.SaveVersion, which sets max+1 itself.
        /// </summary>
        public int RecordId { get; set; }
        public string ParamName { get; set; }
        /// <summary>
        /// Read as a switch where 1 means on, or as a number such as a day count.
        /// </summary>
        public int IntParam { get; set; }
        public string VarCharParam { get; set; }
    }

    public class pb_pstation
    {
        public int StationID { get; set; }
        public string StationNo { get; set; }
        public string StationName { get; set; }
        public string IpAddress { get; set; }
        public int StationRun { get; set; }
    }

    public class pb_station
    {
        public int StationID { get; set; }
        /// <summary>
        /// The code comm_util.SendToStation matches before sending to StationIp and StationPort.
        /// </summary>
        public string StationNo { get; set; }
        public string StationType { get; set; }
        public int ChannelID { get; set; }
        public string ServerIp { get; set; }
        public string StationIp { get; set; }
        public int StationPort { get; set; }
    }

    public class tc_ledinfo
    {
        public int LedID { get; set; }
        public string LedType { get; set; }
        public string LedIp { get; set; }
        public int Port { get; set; }
    }

    public class view_camerabychannel
    {
        public int CameraID { get; set; }
        public string CameraIp { get; set; }
        public int CameraType { get; set; }
        public int ChannelID { get; set; }
        public string ChannelName { get; set; }
        /// <summary>0 entry, 1 exit.</summary>
        public int InOutType { get; set; }
    }

    public class tc_chargerule
    {
        public int RuleID { get; set; }
        public string RuleName { get; set; }
        public string UserType { get; set; }
        public int FreeMinutes { get; set; }
        public int FirstMinutes { get; set; }
        public decimal FirstMoney { get; set; }
        public int UnitMinutes { get; set; }
        public decimal UnitMoney { get; set; }
        public decimal DayMaxMoney { get; set; }

        /// <summary>
        /// A list that displays rules through ToString shows their names; a null RuleName gives
        /// null.
        /// </summary>
        public override string ToString()
        {
            return RuleName;
        }
    }

    public class tc_usercrdtm_in
    {
        public int RecordID { get; set; }
        public string CarCode { get; set; }
        public string CardNo { get; set; }
        /// <summary>
        /// The backup move compares this against now minus DataKeepDays.
        /// </summary>
        public DateTime InTime { get; set; }
        public int ChannelID { get; set; }
        public string ImagePath { get; set; }
    }

    public class tc_chargerecordinfo
    {
        public int RecordID { get; set; }
        public string CarCode { get; set; }
        public DateTime InTime { get; set; }
        /// <summary>
        /// Its date part groups the daily totals; the full value decides the move to the backup
        /// database.
        /// </summary>
        public DateTime ChargeDate { get; set; }
        public int ChargeType { get; set; }
        public string ChargeSource { get; set; }
        public int ChannelID { get; set; }
        public int ChargeRuleID { get; set; }
        public int ChargeUserID { get; set; }
        public int AmountType { get; set; }
        public int CarStyleid { get; set; }
        public decimal ChargeMoney { get; set; }
    }

    public class tc_systemalarm
    {
        /// <summary>
        /// Left 0 by Save_SystemAlarm, so the database assigns it.
        /// </summary>
        public int AlarmID { get; set; }
        public int AlarmSource { get; set; }
        public string StationNo { get; set; }
        public int AlarmType { get; set; }
        public string AlarmContent { get; set; }
        public DateTime AlarmTime { get; set; }
        public int AlarmLevel { get; set; }
    }

    public class pb_dictype
    {
        public int DicID { get; set; }
        /// <summary>
        /// Holds the int value of a DictTab member.
        /// </summary>
        public int DicType { get; set; }
        public string DicCode { get; set; }
        public string DicName { get; set; }
    }

    public class tc_upload_httprequest
    {
        public int ID { get; set; }
        public DateTime AddDate { get; set; }
        public string DataType { get; set; }
        public string Url { get; set; }
        public string Data { get; set; }
    }
}
