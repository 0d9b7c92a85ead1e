/*
 * Connects a camera-processing object to client messages and camera events, starts the camera
 * libraries, and hands control to MainStarter. Client message callbacks go directly to
 * Process_Camera methods. Camera events come back to the handlers here. Exit cases without a
 * normal charge build a CarChargeData with zero amounts and send it through the same
 * ProcessCamera. They also drive the ticket-box LED and voice when a station matches the
 * triggering channel on this host. Car-in and charge events are forwarded to iDataShare, first to
 * JQRX and then to the client.
 */
using ACS_Parking.BLL;
using ACS_Parking.Commons;
using ACS_Parking.Commons.CommonData;
using ACS_Parking.Commons.VideoRecognition;
using ACS_Parking.Commons.ModelSql;
using ACS_Parking.DBUtility;
using ACS_Parking.Model;
using ACS_SocketManage;
using ACS_SocketLib;
using Reformer.Parking.Process_Trigger;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Util;
using static ACS_Parking.Commons.ConfigInfo;
using Reformer.Parking.Machine;
using ACS_Parking.Commons.CommonInterface;
using HistoryDataTransfer;


namespace PakingVideoWindowsService
{
    class CameraRecognitionFrm
    {
        /// <summary>
        /// The one Process_Camera instance that client message callbacks, Init, MainStarter and
        /// every exit handler share.
        /// </summary>
        Process_Camera ProcessCamera;
        ProcessRequests_TicketBoxTcpService ticketBoxLed;
        public IDataShare iDataShare;

        /// <summary>
        /// The Process_Camera events are static and subscribed with +=, so each new instance adds
        /// another set of handlers. The Receive_ClientMessage members are assigned with =, so they
        /// point at the most recently constructed ProcessCamera.
        /// </summary>
        public CameraRecognitionFrm()
        {
            ProcessCamera = new Process_Camera(false);
            ticketBoxLed = new ProcessRequests_TicketBoxTcpService();

            //客户端消息委托处理
            iDataShare = new DataShareByService();

            Receive_ClientMessage.ProcessChargeInfoSuccess = ProcessCamera.ProcessAppChargeSuccess;
            Receive_ClientMessage.ProcessReTriggerCarCode = ProcessCamera.ProcessReTriggerCarCode;
            Receive_ClientMessage.ProcessOperateGateData = ProcessCamera.OperateGate;

            //相机识别
            Process_Camera.AlertNoInRecordEvent += Process_Camera_AlertNoInRecordEvent;
            Process_Camera.ShowInRecordListEvent += Process_Camera_ShowInRecordListEvent;
            Process_Camera.ShowMoneyByTicketEvent += Process_Camera_ShowMoneyByTicketEvent;
            Process_Camera.NullCarCodeAlertEvent += Process_Camera_NullCarCodeAlertEvent;
            Process_Camera.CarInEvent += Process_CarInEvent;
            Process_Camera.CarChargeEvent += Process_CarChargeEvent;
        }

        //相机识别初始化
        public void Init()
        {
            // A single try covers every step. If one camera library fails to initialise, the later
            // libraries, the camera list load and MainStarter.Init are all skipped, and only the
            // error log records it.
            try
            {
                Dahua_Camera dahua_Camera = new Dahua_Camera();
                dahua_Camera.Video_Init();
                NewIdentify_Camera newIdentify_Camera = new NewIdentify_Camera();
                newIdentify_Camera.Camera_Init();
                CameraE newIdentify_CameraE = new CameraE();
                newIdentify_CameraE.Camera_Init();

                // Only rows matching CameraType=1 are loaded. ProcessCamera receives them before
                // MainStarter.Init gets the same ProcessCamera.
                ACS_Parking.BLL.view_camerabychannel viewmodel_camerabychannel = new ACS_Parking.BLL.view_camerabychannel();
                List<ACS_Parking.Model.view_camerabychannel> CameraByChannelList = viewmodel_camerabychannel.GetModelList(" CameraType=1");
                ProcessCamera.Load_UpSelectCamera(CameraByChannelList);
                // 直接在服务中启动，需放到服务中初始化
                MainStarter.Init(ProcessCamera, iDataShare, ModelInfo.JQRXMachineKeepAliveTimeInterval);
            }
            catch (Exception exp)
            {
                LogFileCode.Write_SystemErrorLogs("车牌识别初始化失败，" + exp.ToString(), 0);
            }
        }

        /// <summary>
        /// Returns the first station whose ChannelID equals the triggering camera's channel and
        /// whose ServerIp is this host's IP. Returns null when none matches, and every caller then
        /// skips the LED and voice output.
        /// </summary>
        ACS_Parking.Model.pb_station GetStation(OutUserinfo outUserinfo)
        {
            ACS_Parking.Model.pb_station RetData = null;
            var result = TableDataCache.AllStationInfoList.FindAll(b => b.ChannelID == outUserinfo.TriggerCamerabychannel.ChannelID && b.ServerIp == Host.GetHostIP());
            if (result != null && result.Count > 0) {
                RetData = result[0];
            }
            return RetData;
        }

        /// <summary>
        /// 处理无车牌
        /// </summary>
        void Process_Camera_NullCarCodeAlertEvent(OutUserinfo outUserinfo)
        {
            try
            {
                //处理无车牌
                // Plate not recognised: data is sent with the gate status open, charge type no
                // payment, and all numeric fields zero. Entry time and exit time are both the
                // current time.
                CarChargeData carChargeData = new CarChargeData("", null, outUserinfo.CurrentTime, 0, outUserinfo.TriggerCamerabychannel.ChannelID, outUserinfo.TriggerCamerabychannel.ChannelName,
                    outUserinfo.NewCarCode, outUserinfo.CurrentTime, 0, 0, 0, 0, 0, 0, GateStatusType.开闸, CarChargeType.不需缴费, outUserinfo.Result.imagePath,0,0);
                // The features code is not among the constructor arguments, so it is copied from
                // the recognition result before sending.
                carChargeData.featuresCode = outUserinfo.Result.FeaturesCode;
                ProcessCamera.SendCarChargeData(carChargeData);

                ACS_Parking.Model.pb_station model = GetStation(outUserinfo);
                // The ticket-box prompt is shown only when a station was found and
                // ModelInfo.GService is set. Otherwise only the charge data is sent and the log
                // line written.
                if (model != null && ModelInfo.GService)
                {
                    ticketBoxLed.Set_LedInfo('E', model.StationNo, " 未识别 ", "请刷条码");
                    ticketBoxLed.Play_Voice('E', model.StationNo, 0,  "QSXPCC" );
                }
                LogFile.WriteLogMessage("无车牌，请刷收费小票出场");

            }
            catch (Exception exp)
            {
                LogFile.WriteErrorLogMessage("相机识别后车辆出场事件通知，异常" + exp.ToString());
            }
        }

        /// <summary>
        /// Sends no charge data and only drives the ticket box. It has no try/catch, so an
        /// exception here reaches whatever raised the event.
        /// </summary>
        void Process_Camera_ShowMoneyByTicketEvent(OutUserinfo outUserinfo, SendLedDate ledNewDate)
        {
            ACS_Parking.Model.pb_station model = GetStation(outUserinfo);
            if (model != null && ModelInfo.GService)
            {
                ticketBoxLed.Set_LedInfo('E', model.StationNo, "到中央收", "费处缴费");
                ticketBoxLed.Play_Voice('E', model.StationNo, 0,  "WJFZYJF"  );                                               
            }      
        }


        /// <summary>
        /// Sends the same open-gate, no-payment data and prompt as
        /// Process_Camera_AlertNoInRecordEvent.
        /// </summary>
        void Process_Camera_ShowInRecordListEvent(OutUserinfo outUserinfo, List<ACS_Parking.Model.tc_usercrdtm_in> modelList)
        {   
            // Any exception while building or sending the data also skips the LED and voice
            // output, because both sit in the same try.
            try
            {
                //在场内无记录
                CarChargeData carChargeData = new CarChargeData("", null, outUserinfo.CurrentTime, 0, outUserinfo.TriggerCamerabychannel.ChannelID, outUserinfo.TriggerCamerabychannel.ChannelName,
               outUserinfo.NewCarCode, outUserinfo.CurrentTime, 0, 0, 0, 0, 0, 0, GateStatusType.开闸, CarChargeType.不需缴费, outUserinfo.Result.imagePath, 0, 0);
                carChargeData.featuresCode = outUserinfo.Result.FeaturesCode;
                ProcessCamera.SendCarChargeData(carChargeData);
                LogFile.WriteLogMessage("车牌号："+outUserinfo.NewCarCode+",不在场内");

                #region LED显示，提示缴费出场
                ACS_Parking.Model.pb_station model = GetStation(outUserinfo);
                if (model != null && ModelInfo.GService)
                {
                    ticketBoxLed.Set_LedInfo('E', model.StationNo, "如已缴费", "请刷条码");
                    ticketBoxLed.Play_Voice('E', model.StationNo, 0,  "YJFXPCC");
                }
                #endregion
            }
            catch (Exception exp)
            {
                LogFile.WriteErrorLogMessage("未找到场内记录发送数据，异常" + exp.ToString());
            }
        }


        /// <summary>
        /// 读取场内记录失败
        /// </summary>
        void Process_Camera_AlertNoInRecordEvent(OutUserinfo outUserinfo)
        {
            try
            {
                //在场内无记录
                CarChargeData carChargeData = new CarChargeData("", null, outUserinfo.CurrentTime, 0, outUserinfo.TriggerCamerabychannel.ChannelID, outUserinfo.TriggerCamerabychannel.ChannelName,
               outUserinfo.NewCarCode, outUserinfo.CurrentTime, 0, 0, 0, 0, 0, 0, GateStatusType.开闸, CarChargeType.不需缴费, outUserinfo.Result.imagePath, 0, 0);
                carChargeData.featuresCode = outUserinfo.Result.FeaturesCode;
                ProcessCamera.SendCarChargeData(carChargeData);
                LogFile.WriteLogMessage("车牌号：" + outUserinfo.NewCarCode + ",不在场内");

                #region LED显示，提示缴费出场
                ACS_Parking.Model.pb_station model = GetStation(outUserinfo);
                if (model != null && ModelInfo.GService)
                {
                    ticketBoxLed.Set_LedInfo('E', model.StationNo, "如已缴费", "请刷条码");
                    ticketBoxLed.Play_Voice('E', model.StationNo, 0,  "YJFXPCC");
                }
                #endregion
            }
            catch (Exception exp)
            {
                LogFile.WriteErrorLogMessage("未找到场内记录发送数据，异常" + exp.ToString());
            }          
        }

        /// <summary>
        /// Closes every camera connection through CameraHelp. It does not detach the event handlers
        /// subscribed in the constructor.
        /// </summary>
        public void DisConnect()
        {
            CameraHelp.DisAllConnect();
        }


        /// <summary>
        /// 车辆进场通知回调
        /// </summary>
        public void Process_CarInEvent(ACS_Parking.Commons.CommonData.TriggerCarCodeInData triggerCarCodeInData)
        {
            try
            {
                // JQRX is notified before the client. If the JQRX send throws, the client send is
                // skipped and only the error is logged.
                iDataShare.Send_JQRX_CarIn(triggerCarCodeInData);
                iDataShare.Send_Client_CarIn(triggerCarCodeInData);
            }
            catch (Exception exp)
            {
                LogFile.WriteErrorLogMessage("进场识别发送，异常" + exp.ToString());
            }
        }

        /// <summary>
        /// 车辆出场通知回调
        /// </summary>
        public void Process_CarChargeEvent(ACS_Parking.Commons.CommonData.CarChargeData data)
        {
            try
            {
                // Same order as the car-in handler: a failure sending to JQRX means the client
                // never receives this charge data.
                iDataShare.Send_JQRX_CarCharge(data);
                iDataShare.Send_Client_CarCharge(data);
            }
            catch (Exception exp)
            {
                LogFile.WriteErrorLogMessage("收费信息处理异常" + exp.ToString());
            }
        }
    }
}
