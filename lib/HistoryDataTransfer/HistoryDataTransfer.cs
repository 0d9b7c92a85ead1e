using System;
using ACS_Parking.Commons;
using ACS_Parking.DBUtility;
using Util;

namespace HistoryDataTransfer
{
    /// <summary>Moves the charge records older than the kept days into the backup database.</summary>
    public static class ChargerecordinfoTransfer
    {
        public static bool DataTransferIsRun;

        public static void Transfer()
        {
            DataTransferIsRun = true;
            TableTransfer.Move("tc_chargerecordinfo", "ChargeDate");
            DataTransferIsRun = false;
        }
    }

    /// <summary>Moves the in-records older than the kept days into the backup database.</summary>
    public static class UsercrdtmTransfer
    {
        public static bool DataTransferIsRun;

        public static void Transfer()
        {
            DataTransferIsRun = true;
            TableTransfer.Move("tc_usercrdtm_in", "InTime");
            DataTransferIsRun = false;
        }
    }

    static class TableTransfer
    {
        /// <summary>
        /// Moves the rows whose dateColumn is older than ConfigInfo.DataKeepDays into the same table
        /// of ConfigInfo.BakDataBase, made when missing. A failure is logged.
        /// </summary>
        public static void Move(string table, string dateColumn)
        {
            try
            {
                string bak = ConfigInfo.BakDataBase + "." + table;
                int moved = DbHelperMySQL.ExecuteSql("create database if not exists " + ConfigInfo.BakDataBase + "; create table if not exists " + bak + " like " + table + ";"
                    + "insert into " + bak + " select * from " + table + " where " + dateColumn + "<@p0; delete from " + table + " where " + dateColumn + "<@p0;",
                    DateTime.Now.AddDays(-ConfigInfo.DataKeepDays));
                LogFile.WriteLogMessage("转移历史数据" + table + "，影响行数：" + moved);
            }
            catch (Exception ex)
            {
                LogFile.WriteErrorLogMessage("转移历史数据" + table + "异常，" + ex);
            }
        }
    }
}
