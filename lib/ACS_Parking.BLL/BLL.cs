/*
 * Per-table data-access classes built on BaseBLL<T>, which supplies list, insert, update, max-key
 * and delete by reflection over the model. Most of these classes add nothing, and a few add one
 * lookup or insert. The daily-totals class writes its SQL straight to DbHelperMySQL instead of
 * going through BaseBLL.
 */
using System;
using System.Linq;
using ACS_Parking.Commons;
using ACS_Parking.Commons.ModelSql;
using ACS_Parking.DBUtility;

namespace ACS_Parking.BLL
{
    public class pb_sysParam : BaseBLL<Model.pb_sysparam>
    {
        /// <summary>
        /// The parameter row of that name, or null.
        /// </summary>
        public Model.pb_sysparam GetParam(string name)
        {
            // With duplicate names the first row the query returns wins; a missing name gives
            // null, which the ConfigInfo callers turn into off or 0.
            return GetModelList("ParamName=@p0", name).FirstOrDefault();
        }
    }

    public class pb_pstation : BaseBLL<Model.pb_pstation> { }

    public class pb_station : BaseBLL<Model.pb_station> { }

    public class tc_ledinfo : BaseBLL<Model.tc_ledinfo> { }

    public class view_camerabychannel : BaseBLL<Model.view_camerabychannel> { }

    public class tc_chargerule : BaseBLL<Model.tc_chargerule> { }

    public class tc_usercrdtm_in : BaseBLL<Model.tc_usercrdtm_in> { }

    public class tc_upload_httprequest : BaseBLL<Model.tc_upload_httprequest> { }

    public class tc_chargerecordinfo_bill : BaseBLL<Model.tc_chargerecordinfo> { }

    public class tc_systemalarm : BaseBLL<Model.tc_systemalarm>
    {
        public bool Save_SystemAlarm(int source, string stationNo, int type, string content, DateTime time, int level)
        {
            // AlarmID stays 0, so Add leaves it to auto-increment and returns the new id; true
            // means that id is above 0.
            return Add(new Model.tc_systemalarm { AlarmSource = source, StationNo = stationNo, AlarmType = type, AlarmContent = content, AlarmTime = time, AlarmLevel = level }) > 0;
        }
    }

    public class pb_dictype : BaseBLL<Model.pb_dictype>
    {
        /// <summary>
        /// The name of that code in the dictionary of that table, or "".
        /// </summary>
        public string Get_DicTypeName(DictTab tab, string code)
        {
            // The enum is cast so DicType binds as its int value to @p0, and the code binds to
            // @p1.
            Model.pb_dictype dic = GetModelList("DicType=@p0 and DicCode=@p1", (int)tab, code).FirstOrDefault();
            return dic == null ? "" : dic.DicName;
        }
    }

    public class tc_chargerecordinfototalbyday
    {
        /// <summary>
        /// Rebuilds the daily totals of the charge records, for that day (yyyy-MM-dd) or, with null,
        /// for every day; returns today.
        /// </summary>
        public string Get_ChargerecordinfoTotalbyday(string day)
        {
            string where = day == null ? "" : " where date(ChargeDate)=@p0";
            // Both statements run in one call and share @p0. With a day, only that day's total row
            // is deleted and re-inserted; with null, the whole table is emptied and every date
            // recomputed, one row per date.
            DbHelperMySQL.ExecuteSql("delete from tc_chargerecordinfototalbyday" + (day == null ? "" : " where ChargeDay=@p0") + ";"
                + "insert into tc_chargerecordinfototalbyday (ChargeDay, RecordCount, TotalMoney) select date(ChargeDate), count(*), sum(ChargeMoney) from tc_chargerecordinfo"
                + where + " group by date(ChargeDate)", day);
            return DateTime.Now.ToString("yyyy-MM-dd");
        }
    }
}
