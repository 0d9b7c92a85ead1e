/*
 * Runs the parking video service's lifecycle. StartLoad verifies the database, loads shared static
 * configuration and registers this host as the running station. It then starts background listener
 * threads, ticket-box handlers, camera recognition and timers. CloseApp marks the station stopped
 * and shuts down the service manager and the camera. Most state lives in static classes such as
 * ConfigInfo, so StartLoad's order matters: configuration is loaded before anything that reads its
 * flags. Periodic work runs three ways: a one-second timer for the nightly data transfer, hourly
 * timers that push the current time to ticket boxes and LED screens, and an endless thread that
 * refreshes daily charge totals.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using ACS_Parking.Commons;
using ACS_Parking.BLL;
using System.IO;
using Util;
using UtilsLib.SystemUtils;
using ACS_Parking.Commons.DogHelp;
using ACS_Parking.Commons.CommonBusiness;
using System.Timers;
using System.ServiceProcess;
using Reformer.Parking.TicketBox;
using ACS_SocketLib;
using PakingVideo_ParkingCharge;
using WxAliLib;
using WxAliLib.WXSDK.lib;

namespace PakingVideoWindowsService
{
    /// <summary>
    /// Owns one camera recognizer, one service manager and one cleanup worker; StartLoad starts
    /// them, and CloseApp stops the manager and the camera of the same instance.
    /// </summary>
    public class Main
    {

        private CameraRecognitionFrm CameraRecognition = new CameraRecognitionFrm();
        private ServiceManage Manage = new ServiceManage();
        //子服务列表
        List<string> lstChildServices = new List<string>();

        /// <summary>
        /// Started in StartLoad's delayed-services section; CloseApp does not stop it.
        /// </summary>
        private ClearPictureAndLogsClass clearPictureAndLogsClass = new ClearPictureAndLogsClass();
        /// <summary>
        /// Steps run in sequence on the caller's thread, and only some are wrapped in try/catch:
        /// SetSysparam, the terminal activation task and the timer handlers. An exception from any
        /// other step ends StartLoad, so the later listeners and timers are never started.
        /// </summary>
        public void StartLoad()
        {
            #region 连接数据库
            // Checked first, because nearly every later step reads or writes database tables
            // through the BLL classes.
            OperateSql.Check_SqlServer_Connection(ACS_Parking.DBUtility.DbHelperMySQL.connectionString, System.Configuration.ConfigurationManager.AppSettings["DAL"]);//判断数据库能否连接
            LogFile.WriteLogMessage("数据库连接正常");
            #endregion

            TerminalInformation.CurrentTerminal = 1; //表示服务端 Serve
            ConfigInfo.GetFilePathConfigInfo();
            TerminalInformation.GetLogPath();
            LogFile.WriteLogMessage("正在开启图片加密狗服务...");
            //获取参数配置信息
            ConfigInfo.Get_ConfigInfo(false);
           

            //公共参数检测
            ConfigInfo.publicParam.SelfCheck(ProcessHelper.GetFirstProcessDirPath("ParkingVideo_UploadAppWindowsService.exe"), PublicParamCheck);
            // Must come after Get_ConfigInfo, since it reads ConfigInfo.ParkUniqueID to decide
            // whether to generate a new park ID.
            SetSysparam();
            
             ConfigInfo.SaveVersion(2);  //系统启动保存当前版本

             ConfigInfo.GetVersion();  //系统启动获取版本
             ModelInfo.Get_ConfigInfo();  //获取信息发布开关
             WxPayConfig.Get_WxConfigInfo();
             WxAliLib.AliPay.Config.Get_AliConfigInfo();

            // The terminal activation runs on a pool task with every exception logged, so a
            // failed activation never stops the rest of startup.
            if (ConfigInfo.UseYinShangPay)
            {
                 // Loaded synchronously, so the parameters are in place before the activation task
                 // below starts.
                 WxAliLib.YinShangPay.PublicParamer.GetParamInfo();//获取银商支付信息

                 //连接银商车场扫码付
                 Task.Factory.StartNew(() =>
                 {
                     try
                     {
                         WxAliLib.YinShangPay.PayScan.PayScanClass.Activeterminal(); //激活终端
                     }
                     catch (Exception ex)
                     {
                         LogFile.WriteErrorLogMessage("激活银商终端,异常" + ex.ToString());
                     }
                 });
             }


            LogFile.WriteLogMessage("初始化P终端服务状态成功");
            #region 延迟服务
            clearPictureAndLogsClass.Start();
            TableDataCache.LoadTableCache();
            JiSCost.Init();      //计时收费初始化
            #endregion
            // Marks the station row as running (1) with this host's IP and name; CloseApp writes 0
            // to the same row.
            Update_PStationState(1);
            ConfigInfo.IsServer = true;
            #region 上传银联参数到服务器
            if (ConfigInfo.IsUpLoadSHData)
            {
                ClientUpLoadSHData.UpLoadLogin(0, ConfigInfo.shCommonData.batchCodeDT);
            }
            #endregion

            //打开端口监听线程
            Receive_ClientMessage ms = new Receive_ClientMessage();
            // Each listener runs on its own background thread, so StartLoad returns without
            // waiting for them, and none of them keeps the process alive after the foreground
            // threads exit.
            System.Threading.Thread MsThr = new System.Threading.Thread(ms.StartListen_Client);
            MsThr.IsBackground = true;
            MsThr.Start();

            //打开udp端口监听线程
            Receive_UdpClientMessage ums = new Receive_UdpClientMessage();
            System.Threading.Thread UMsThr = new System.Threading.Thread(ums.ListenRequest_Udp);
            UMsThr.IsBackground = true;
            UMsThr.Start();

            ////打开PM15监听线程
            Receive_PM15ClientMessage pms = new Receive_PM15ClientMessage();
            System.Threading.Thread Pm15MsThr = new System.Threading.Thread(pms.StartListen_Client);
            Pm15MsThr.IsBackground = true;
            Pm15MsThr.Start();

            //手机端口监听
            Receive_MoblieClientMessage rms = new Receive_MoblieClientMessage();
            System.Threading.Thread Rec_MTHRThr = new System.Threading.Thread(rms.Listen_MobileClient);
            Rec_MTHRThr.IsBackground = true;
            Rec_MTHRThr.Start();

            #region 票箱连服务
            pb_sysParam PsSysParam = new pb_sysParam();
            // Ensures the '票箱连服务' parameter is 1. The first matching row is updated if one exists;
            // otherwise a new row is inserted.
            List<ACS_Parking.Model.pb_sysparam> sysparam_list = PsSysParam.GetModelList("ParamName='票箱连服务'");
            if (sysparam_list != null && sysparam_list.Count > 0)
            {
                sysparam_list[0].IntParam = 1;
                PsSysParam.Update(sysparam_list[0]);
            }
            else
            {
                int id = PsSysParam.GetMaxId();
                ACS_Parking.Model.pb_sysparam model_sysparam = new ACS_Parking.Model.pb_sysparam();
                // The new key is the current maximum plus one; for example, a table whose highest
                // RecordId is 41 gets row 42.
                model_sysparam.RecordId = id + 1;
                model_sysparam.ParamName = "票箱连服务";
                model_sysparam.IntParam = 1;
                PsSysParam.Add(model_sysparam);
            }


            Manage.StartService();
            Process_TicketBox ticketBoxProcess = new Process_TicketBox();
            // These callbacks are static, so every ticket-box upload in the process goes to this
            // one Process_TicketBox instance until they are assigned again.
            TicketBox_Service.ProcessTicketBoxUpLoadRecord = ticketBoxProcess.ProcessTicketBox;
            TicketBox_Service.ProcessTicketBoxUpLoadCardNo = ticketBoxProcess.ProcessTicketBoxCardNo;
            #endregion
            
            
            DogInfoHelp doginfo = new DogInfoHelp();
            doginfo.Write_UseDate_DogData();

            // Initialised here and disconnected in CloseApp.
            CameraRecognition.Init();

            #region 优财车场开启端口监听
            if (ConfigInfo.IsYouCaiService)
            {
                Parking_UploadDataToYouCaiService.Receive_YouCaiClientMessage rms_YouCai = new Parking_UploadDataToYouCaiService.Receive_YouCaiClientMessage();
                System.Threading.Thread Rec_MTHRThr_YouCai = new System.Threading.Thread(rms_YouCai.Listen_MobileClient);
                Rec_MTHRThr_YouCai.IsBackground = true;
                Rec_MTHRThr_YouCai.Start();
            }
            #endregion

            #region 加密狗控制
            Receive_ClientMessage CheckDog = new Receive_ClientMessage();
            CheckDog.TimeScan_CheckDog();
            #endregion

            Receive_ClientMessage.iDataShare = new DataShareByService();//共享service数据
            UpLoadHttpDataService.TimingUpLoadHttpData();

            #region 定时转移数据到备份库
            // The timer ticks every second, but DataTransfer only does work on the first tick of a
            // day that lands in the minute 02:00.
            if (ConfigInfo.DataTransfer)
            {
                System.Timers.Timer timerTransfer = new System.Timers.Timer(1000);
                timerTransfer.Elapsed += new System.Timers.ElapsedEventHandler(DataTransfer);
                timerTransfer.Start();
            }
            #endregion

            #region 定时更新票箱日期
            // 3600000 ms is one hour, so the first ticket-box clock sync happens an hour after
            // startup, not immediately.
            System.Timers.Timer timerStationTime = new System.Timers.Timer(3600000);
            timerStationTime.Elapsed += new System.Timers.ElapsedEventHandler(UpdateStationTime);
            timerStationTime.Start();
            #endregion

            #region 定时更新广告屏日期
            // Same one-hour period as the ticket-box sync, also first firing an hour after start.
            System.Timers.Timer timerRV150Time = new System.Timers.Timer(3600000);
            timerRV150Time.Elapsed += new System.Timers.ElapsedEventHandler(UpdateRV150Time);
            timerRV150Time.Start();
            #endregion

            #region 定时更新收费记录汇总
            // The method is an endless loop, so it gets a dedicated background thread rather than
            // a timer.
            System.Threading.Thread myThreadupdateChargerecordinfoTotalByDay = new System.Threading.Thread(UpdateChargerecordinfoTotalByDay);
            myThreadupdateChargerecordinfoTotalByDay.IsBackground = true;
            myThreadupdateChargerecordinfoTotalByDay.Start();
            #endregion
           
        }
       
        /// <summary>
        /// Writes StationRun 0 before stopping the manager and camera. Background listener threads
        /// and timers are not stopped here; they end with the process.
        /// </summary>
        public void CloseApp()
        {

            Update_PStationState(0);
            //断开摄像机连接
         
            Manage.StopService();
            CameraRecognition.DisConnect();
            
            LogFile.WriteLogMessage("停止视频识别服务...");//写入日志记录
        }
        private void Init_Dog()
        {
            int ret = -1;
            int ret_check = DogUtil.CheckDogDriver();
            if (ret_check != 0)//检查加密狗
            {
                ret_check = DogUtil.init_install();
                ret = DogUtil.InstallDogDriver();
                DogUtil.free_install();
                LogFile.WriteLogMessage("安装加密狗驱动，返回：" + ret);
            }
        }

        /// <summary>
        /// 更新登录终端状态
        /// </summary>
        public void Update_PStationState(int iState)
        {
            // Only the first row returned is touched. With an empty table, a row numbered "001" is
            // added, so later calls find a row to update. IP and host name are refreshed on every
            // call, which picks up a renamed machine.
            bool bIsExist = false;
            pb_pstation ob_pb_pstation = new pb_pstation();
            List<ACS_Parking.Model.pb_pstation> pstationList = ob_pb_pstation.GetModelList("");
            if (pstationList != null && pstationList.Count > 0) bIsExist = true;

            ACS_Parking.Model.pb_pstation ob_pb_pstationmodel = new ACS_Parking.Model.pb_pstation();
            if (bIsExist)  //已存在station
            {
             
                ob_pb_pstationmodel = pstationList[0];
                ob_pb_pstationmodel.StationRun = iState;
                ob_pb_pstationmodel.IpAddress = Host.GetHostIP();
                ob_pb_pstationmodel.StationName = Dns.GetHostName();
                ob_pb_pstation.Update(ob_pb_pstationmodel);
            }
            else
            {
                ob_pb_pstationmodel.IpAddress = Host.GetHostIP();
                ob_pb_pstationmodel.StationName = Dns.GetHostName();
                ob_pb_pstationmodel.StationNo = "001";
                ob_pb_pstationmodel.StationRun = iState;
                ob_pb_pstation.Add(ob_pb_pstationmodel);
            }

        }

        /// <summary>
        /// 处理公共参数自检任务
        /// </summary>
        public void PublicParamCheck()
        {
            // Passed to SelfCheck as a callback. It points io_image_dir at this executable's base
            // folder, both in memory and in the stored parameter. Errors are logged rather than
            // thrown, so the caller carries on.
            try
            {
                ConfigInfo.publicParam.io_image_dir = AppDomain.CurrentDomain.BaseDirectory;
                PublicParam.SetValueByName("io_image_dir", ConfigInfo.publicParam.io_image_dir);
            }
            catch (Exception ex)
            {
                LogFile.WriteErrorLogMessage("处理公共参数自检结束，异常" + ex.ToString());
            }
        }
        

        #region 定时转移数据到备份库
        private DateTime lastTransferDay;
        /// <summary>
        /// The transfer starts on the first tick within 02:00 each day; lastTransferDay keeps it to
        /// once a day, as a tick may skip the second 02:00:00.
        /// Each transfer gets its own thread unless its DataTransferIsRun flag is already set,
        /// which prevents a second copy from starting.
        /// </summary>
        private void DataTransfer(object sender, ElapsedEventArgs e)
        {
            // lastTransferDay starts as DateTime.MinValue, so the first 02:00 tick after startup
            // runs. For example, ticks at 02:00:00.4 and 02:00:01.4 both match the hour and
            // minute, but the second one finds today already stored and does nothing.
            if (DateTime.Now.TimeOfDay.Hours == 2 && DateTime.Now.TimeOfDay.Minutes == 0 && lastTransferDay != DateTime.Today)
            {
                lastTransferDay = DateTime.Today;
                LogFile.WriteLogMessage("定时转移历史数据开始");
                if (!HistoryDataTransfer.ChargerecordinfoTransfer.DataTransferIsRun)
                {
                    System.Threading.Thread myThread = new System.Threading.Thread(new System.Threading.ThreadStart(HistoryDataTransfer.ChargerecordinfoTransfer.Transfer));
                    myThread.IsBackground = true;
                    myThread.Start();
                }
                
                if (!HistoryDataTransfer.UsercrdtmTransfer.DataTransferIsRun)
                {
                    System.Threading.Thread myThread = new System.Threading.Thread(new System.Threading.ThreadStart(HistoryDataTransfer.UsercrdtmTransfer.Transfer));
                    myThread.IsBackground = true;
                    myThread.Start();
                }
                // Logged as soon as the threads are launched, not when the transfers finish.
                LogFile.WriteLogMessage("定时转移历史数据结束");
            }
        }
        #endregion

        #region 定时更新票箱时间
        /// <summary>
        /// 定时更新票箱时间
        /// </summary>
        private void UpdateStationTime(object sender, ElapsedEventArgs e)
        {
            try
            {
                pb_station pbstation = new pb_station();
                // Only stations of type B, E or D are synced. char.Parse needs StationType to be
                // exactly one character; otherwise it throws, and the outer catch skips the
                // remaining stations.
                List<ACS_Parking.Model.pb_station> stationList = pbstation.GetModelList("StationType='B' or  StationType='E' or StationType='D'");
                if (stationList != null && stationList.Count > 0)
                {
                    int ret;
                    foreach (ACS_Parking.Model.pb_station station in stationList)
                    {
                        // The weekday is sent as .NET's DayOfWeek number, from Sunday 0 to
                        // Saturday 6.
                        ret = ACS_SocketLib.comm_util.TOCS_TB_SetDateTime(char.Parse(station.StationType), station.StationNo, DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, DateTime.Now.Hour, DateTime.Now.Minute, DateTime.Now.Second, Convert.ToInt32(DateTime.Now.DayOfWeek));
                        LogFile.WriteLogMessage("同步票箱时间,终端号：" + station.StationNo + " 返回值：" + ret);
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.WriteErrorLogMessage("同步票箱时间失败," + ex.ToString());
            }
        }
        #endregion

        #region 定时更新广告屏日期
        /// <summary>
        /// 定时更新广告屏日期
        /// </summary>
        private void UpdateRV150Time(object sender, ElapsedEventArgs e)
        {
            try
            {
                tc_ledinfo tcledinfo = new tc_ledinfo();
                // Only LED records of type '4' are synced. Each send result is logged, and an
                // exception on one screen ends the loop for the rest.
                List<ACS_Parking.Model.tc_ledinfo> ledinfoList = tcledinfo.GetModelList("LedType='4'");
                if (ledinfoList != null && ledinfoList.Count > 0)
                {
                    bool ret;
                    foreach (ACS_Parking.Model.tc_ledinfo ledInfo in ledinfoList)
                    {
                        ret = ACS_SocketLib.Socket_SendLedMessage.SendClientMessage(ACS_SocketLib.Socket_SendLedMessage.SetCheckTime(2, 1), ledInfo.LedIp,ledInfo.Port);
                        LogFile.WriteLogMessage("同步RV150时间,LedIp：" + ledInfo.LedIp + " 返回值：" + ret);
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.WriteErrorLogMessage("同步RV150时间失败," + ex.ToString());
            }
        }
        #endregion

        /// <summary>
        /// 设置系统参数
        /// </summary>
        public void SetSysparam()
        {
            #region 设置车场唯一ID
            try
            {
                if (String.IsNullOrEmpty(ConfigInfo.ParkUniqueID))
                {
                    // Built from the current time as HHmmssfff, parsed as an integer, written in
                    // hex, left-padded to 7 digits and followed by one random digit from 0 to 9.
                    // At 10:30:15.123, 103015123 becomes 623E2D3, giving for example 623E2D35. The
                    // largest time, 235959999, is still 7 hex digits and fits an int.
                    string parkUniqueID = int.Parse(DateTime.Now.ToString("HHmmssfff")).ToString("X").PadLeft(7, '0') + new Random().Next(10);
                    pb_sysParam ob_pb_sysParam = new pb_sysParam();
                    List<ACS_Parking.Model.pb_sysparam> lstParam = ob_pb_sysParam.GetModelList(" ParamName='车场唯一标志'");
                    // The ID is stored only if the parameter row already exists; nothing is
                    // inserted, and ConfigInfo.ParkUniqueID itself is not changed here.
                    if (lstParam != null && lstParam.Count > 0)
                    {
                        lstParam[0].VarCharParam = parkUniqueID;
                        ob_pb_sysParam.Update(lstParam[0]);
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.WriteErrorLogMessage("服务启动设置数据库参数表,异常" + ex.ToString());
            }
            #endregion
        }

        #region 定时更新收费统计中间表
        /// <summary>
        /// 定时更新收费统计中间表
        /// </summary>
        private void UpdateChargerecordinfoTotalByDay()
        {
            // Holds the string last returned by Get_ChargerecordinfoTotalbyday; starting empty
            // forces a refresh on the first pass.
            string updateChargerecordinfoTotalDate = String.Empty;

            while (true)
            {
                try
                {
                    DateTime dtNow = DateTime.Now;
                    // Refreshes when nothing is stored yet, or when the stored value differs from
                    // today's yyyy-MM-dd and the hour is not 0; otherwise it waits 30 minutes. For
                    // example, if yesterday's date is stored, a pass at 00:40 waits, while a pass
                    // at 01:10 refreshes.
                    if (String.IsNullOrEmpty(updateChargerecordinfoTotalDate) || (updateChargerecordinfoTotalDate != dtNow.ToString("yyyy-MM-dd") && dtNow.Hour != 0))
                    {
                        tc_chargerecordinfototalbyday ob_tc_ChargerecordinfoTotalByDay = new tc_chargerecordinfototalbyday();
                        updateChargerecordinfoTotalDate = ob_tc_ChargerecordinfoTotalByDay.Get_ChargerecordinfoTotalbyday(null);
                    }
                    else
                    {
                        Thread.Sleep(1800000);  //缩短时间，提高业务时效性
                    }
                }
                catch (Exception ex)
                {
                    LogFile.WriteErrorLogMessage("服务定时更新收费统计中间表,异常" + ex.ToString());
                    // After an error the loop waits the same 30 minutes and retries, so the thread
                    // never exits.
                    Thread.Sleep(1800000);  //缩短时间，提高业务时效性
                    continue;
                }
            }
        }
        #endregion

        #region 启动子服务
        /// <summary>
        /// 启动子服务
        /// </summary>
        private void StartChildService()
        {
            try
            {

                //将主机配置文件复制到车场车位报数服务配置文件
                try
                {
                    System.IO.File.Copy(@".\PakingVideoWindowsService.exe.config", @".\PaymentMachineWindowsService.exe.config", true);
                }
                catch
                {
                    LogFile.WriteLogMessage("缴费机服务复制配置文件异常...");
                }
                ControlChildService(true);
                    
            }
            catch (Exception ex)
            {
                LogFile.WriteErrorLogMessage("启动子服务,异常" + ex.ToString());
            }
        }

        /// <summary>
        /// 停止子服务
        /// </summary>
        private void StopChildService()
        {
            ControlChildService(false);
        }

        /// <summary>
        /// 控制子服务运行
        /// </summary>
        /// <param name="isStart"></param>
        private void ControlChildService(bool isStart)
        {
            string strName = isStart ? "启动" : "停止";
            try
            {
                foreach (string childServiceName in lstChildServices)
                {
                    try
                    {
                        if (isStart)
                        {
                           WindowsServerControl.StartService(childServiceName);
                        }
                        else
                        {
                            WindowsServerControl.StopService(childServiceName);
                        }
                    }
                    catch (Exception ex)
                    {
                        LogFile.WriteErrorLogMessage(strName+"子服务:" + childServiceName + ",异常" + ex.ToString());
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile.WriteErrorLogMessage(strName+"子服务,异常" + ex.ToString());
            }
        } 
        #endregion
    }
}
