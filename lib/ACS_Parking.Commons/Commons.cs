/*
 * Process-wide settings and helpers. ConfigInfo loads App.config values and pb_sysparam rows into
 * static fields, and PublicParam reads and rewrites PublicParam.ini. Small static classes cache
 * stations, check the database, clean old files, save alarms and decode ticket codes. Call order
 * matters: GetFilePathConfigInfo must run before TerminalInformation.GetLogPath and the cleaner,
 * Get_ConfigInfo before the cleaner and before anything reading ParkUniqueID, and LoadTableCache
 * before stations are looked up.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using ACS_Parking.BLL;
using MySqlConnector;
using Util;

namespace ACS_Parking.Commons
{
    /// <summary>
    /// The settings of App.config and the parameter rows of pb_sysparam (IntParam 1 = on).
    /// </summary>
    public static class ConfigInfo
    {
        public static string ImagePath, LogPath, ServerIp, MobileServerUrl, BakDataBase, ParkUniqueID;
        public static int ClientPort, UdpPort, PM15Port, MobilePort, YouCaiPort, TicketBoxPort;
        public static bool UseYinShangPay, IsUpLoadSHData, IsYouCaiService, DataTransfer, IsServer;
        /// <summary>Days kept before the transfer to the backup database, and by the cleaner.</summary>
        public static int DataKeepDays, PictureLogKeepDays;
        public static PublicParam publicParam = new PublicParam();
        public static SHCommonData shCommonData = new SHCommonData();

        /// <summary>
        /// Relative paths in App.config resolve against the program folder, and both folders are
        /// created if absent. int.Parse throws when a port setting is missing or not a number, so
        /// startup stops there.
        /// </summary>
        public static void GetFilePathConfigInfo()
        {
            var settings = ConfigurationManager.AppSettings;
            ImagePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, settings["ImagePath"]);
            LogPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, settings["LogPath"]);
            Directory.CreateDirectory(ImagePath);
            Directory.CreateDirectory(LogPath);
            ServerIp = settings["ServerIp"];
            MobileServerUrl = settings["MobileServerUrl"];
            BakDataBase = settings["BakDataBase"];
            ClientPort = int.Parse(settings["ClientPort"]);
            UdpPort = int.Parse(settings["UdpPort"]);
            PM15Port = int.Parse(settings["PM15Port"]);
            MobilePort = int.Parse(settings["MobilePort"]);
            YouCaiPort = int.Parse(settings["YouCaiPort"]);
            TicketBoxPort = int.Parse(settings["TicketBoxPort"]);
        }

        public static void Get_ConfigInfo(bool isClient)
        {
            pb_sysParam bll = new pb_sysParam();
            // Each read is a separate query; a missing row gives null, which leaves a flag false
            // and a day count 0.
            ParkUniqueID = bll.GetParam("车场唯一标志")?.VarCharParam;
            UseYinShangPay = bll.GetParam("银商支付")?.IntParam == 1;
            IsUpLoadSHData = bll.GetParam("上传银联数据")?.IntParam == 1;
            IsYouCaiService = bll.GetParam("优财车场")?.IntParam == 1;
            DataTransfer = bll.GetParam("数据转移")?.IntParam == 1;
            DataKeepDays = bll.GetParam("数据保留天数")?.IntParam ?? 0;
            // A value of 0 or less makes each hourly cleaner pass return at once.
            PictureLogKeepDays = bll.GetParam("图片日志保存天数")?.IntParam ?? 0;
        }

        /// <summary>
        /// Writes this program's version into the row 程序版本 (IntParam = the terminal).
        /// </summary>
        public static void SaveVersion(int terminal)
        {
            pb_sysParam bll = new pb_sysParam();
            Model.pb_sysparam row = bll.GetParam("程序版本");
            bool exists = row != null;
            if (!exists)
                row = new Model.pb_sysparam { RecordId = bll.GetMaxId() + 1, ParamName = "程序版本" };
            row.IntParam = terminal;
            // The version is read from the assembly that contains ConfigInfo, as its four-part
            // string.
            row.VarCharParam = typeof(ConfigInfo).Assembly.GetName().Version.ToString();
            if (exists)
                bll.Update(row);
            else
                bll.Add(row);
        }

        public static string GetVersion()
        {
            return new pb_sysParam().GetParam("程序版本")?.VarCharParam;
        }
    }

    public class SHCommonData
    {
        public string batchCodeDT = "";
    }

    /// <summary>
    /// The parameters shared with the other services, in PublicParam.ini (name=value lines).
    /// </summary>
    public class PublicParam
    {
        public string io_image_dir;
        /// <summary>
        /// Static, so the dir of the last SelfCheck call is where SetValueByName writes, for every
        /// instance.
        /// </summary>
        static string filePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PublicParam.ini");

        /// <summary>
        /// Reads PublicParam.ini from dir (the program's folder when dir is ""), then calls check.
        /// </summary>
        public void SelfCheck(string dir, Action check)
        {
            filePath = Path.Combine(dir == "" ? AppDomain.CurrentDomain.BaseDirectory : dir, "PublicParam.ini");
            // Each line splits at its first '=', so a=b=c sets a to "b=c". Lines without '=' are
            // skipped, and a name matching no public field of this object is ignored.
            if (File.Exists(filePath))
                foreach (string[] pair in File.ReadAllLines(filePath).Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2))
                    GetType().GetField(pair[0].Trim())?.SetValue(this, pair[1].Trim());
            // check runs even when the file is absent, with the fields left as they were.
            check();
        }

        public static void SetValueByName(string name, string value)
        {
            // Every line whose trimmed name equals name is dropped and the new pair appended at
            // the end: with a=1 and b=2, setting a to 3 leaves b=2 then a=3. A missing file is
            // created holding the single pair.
            List<string> lines = File.Exists(filePath) ? File.ReadAllLines(filePath).Where(l => l.Split('=')[0].Trim() != name).ToList() : new List<string>();
            lines.Add(name + "=" + value);
            File.WriteAllLines(filePath, lines);
        }
    }

    public static class TerminalInformation
    {
        /// <summary>1 = server.</summary>
        public static int CurrentTerminal;

        public static void GetLogPath()
        {
            // Needs ConfigInfo.LogPath, so GetFilePathConfigInfo must run first; any terminal
            // other than 1 logs under Client.
            LogFile.LogPath = Path.Combine(ConfigInfo.LogPath, CurrentTerminal == 1 ? "Server" : "Client");
        }
    }

    public static class ModelInfo
    {
        public static bool GService;
        public static int JQRXMachineKeepAliveTimeInterval = 30;

        public static void Get_ConfigInfo()
        {
            pb_sysParam bll = new pb_sysParam();
            GService = bll.GetParam("信息发布")?.IntParam == 1;
            // A missing row keeps the current value, 30 unless changed before.
            JQRXMachineKeepAliveTimeInterval = bll.GetParam("机器人心跳间隔")?.IntParam ?? JQRXMachineKeepAliveTimeInterval;
        }
    }

    public static class TableDataCache
    {
        public static List<Model.pb_station> AllStationInfoList = new List<Model.pb_station>();

        public static void LoadTableCache()
        {
            // Replaces the list with every pb_station row. comm_util.SendToStation searches only
            // this copy, so stations added later are not found until this is called again.
            AllStationInfoList = new pb_station().GetModelList("");
        }
    }

    public static class OperateSql
    {
        /// <summary>
        /// Opens and closes a connection; a failure throws, naming the DAL.
        /// </summary>
        public static void Check_SqlServer_Connection(string conn, string dal)
        {
            try
            {
                using (MySqlConnection connection = new MySqlConnection(conn))
                    connection.Open();
            }
            catch (Exception ex)
            {
                // The driver's message is appended and the original is kept as the inner
                // exception.
                throw new Exception(dal + " 数据库连接失败，" + ex.Message, ex);
            }
        }
    }

    /// <summary>
    /// Now and then every hour, deletes the files under ImagePath and LogPath older than the kept days.
    /// </summary>
    public class ClearPictureAndLogsClass
    {
        static Timer timer;

        public void Start()
        {
            // Due time 0 runs the first pass at once, then every 3600000 ms (one hour); the static
            // field keeps the timer referenced.
            timer = new Timer(Clear, null, 0, 3600000);
        }

        static void Clear(object state)
        {
            try
            {
                if (ConfigInfo.PictureLogKeepDays <= 0)
                    return;
                // With 30 days kept, any file last written more than 30 days before this pass is
                // deleted, in all subfolders.
                DateTime before = DateTime.Now.AddDays(-ConfigInfo.PictureLogKeepDays);
                foreach (string dir in new[] { ConfigInfo.ImagePath, ConfigInfo.LogPath })
                    foreach (string file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                        if (File.GetLastWriteTime(file) < before)
                            File.Delete(file);
            }
            catch (Exception ex)
            {
                // An error such as a locked file ends this pass; the next hour starts over.
                LogFile.WriteErrorLogMessage("清理图片和日志异常，" + ex);
            }
        }
    }

    public enum SetAlarmSource { 智能引擎 }

    /// <summary>The value is the DicType of pb_dictype.</summary>
    public enum DictTab { 通道警报类型 }

    public static class PublicClass
    {
        public static bool Save_SystemAlarm(SetAlarmSource src, string stationNo, int type, string content)
        {
            // Alarms saved here always get level 0 and the current time.
            return new BLL.tc_systemalarm().Save_SystemAlarm((int)src, stationNo, type, content, DateTime.Now, 0);
        }
    }

    /// <summary>
    /// A ticket code: 16 hex characters; 0-1 the station no, 2-9 the issue time in seconds since
    /// 2000-01-01, 10-11 the passengers.
    /// </summary>
    public static class ParseBarCodeClass
    {
        static bool IsValid(string code)
        {
            // Exactly 16 hex digits, in either case; anything else, including null, is rejected.
            return code != null && Regex.IsMatch(code, "^[0-9A-Fa-f]{16}$");
        }

        public static string Get_BarCodeStationNo(string code)
        {
            return IsValid(code) ? code.Substring(0, 2) : "";
        }

        public static bool ParseBarCode(string code, ref string day, ref int passengers)
        {
            // On false, day and passengers keep their old values.
            if (!IsValid(code))
                return false;
            // Example: 0100015180020000 gives station 01; 0x00015180 = 86400 seconds, one day
            // after the base date; and 02 = 2 passengers.
            day = new DateTime(2000, 1, 1).AddSeconds(Convert.ToUInt32(code.Substring(2, 8), 16)).ToString("yyyy-MM-dd");
            passengers = Convert.ToInt32(code.Substring(10, 2), 16);
            return true;
        }
    }
}

namespace Commons.Forms
{
    public static class DevMessageBox
    {
        public static void Info(string text)
        {
            // Blocks until the user closes the box.
            System.Windows.Forms.MessageBox.Show(text, "提示", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
        }
    }
}
