/*
 * Provides a test form that runs the service in-process: loading it calls Main.StartLoad, and
 * closing it calls CloseApp on a newly created Main. The buttons send sample entry and exit
 * records to the mobile platform, clear its records, and open the payment and robot test dialogs.
 * One button runs a mixed sequence of billing, payment, alarm, barcode and message calls with
 * fixed values. Two helper methods share lockTestList to show one lock holder blocking another
 * thread.
 */
using ACS_SocketLib.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Windows.Forms;
using ACS_Parking.Commons;
using ACS_Parking.Model;
using ACS_Parking.BLL;
using ACS_Parking.Commons.CommonBusiness;
using ACS_SocketLib;
using System.ServiceProcess;
using UtilsLib.SystemHelper;
using System.Threading.Tasks;
using WxAliLib.YinShangPay.PayScan;
using UtilsLib.SystemUtils;
using WxAliLib;

namespace PakingVideoWindowsService
{
    public partial class frmTest : Form
    {
        public frmTest()
        {
            InitializeComponent();
        }

        /// <summary>
        /// StartLoad runs on the UI thread, so the form does not appear until every startup step
        /// has returned.
        /// </summary>
        private void frmTest_Load(object sender, EventArgs e)
        {
            Main Mn = new Main();
            Mn.StartLoad();
        }

        private void frmTest_FormClosing(object sender, FormClosingEventArgs e)
        {
            // This Main is created at closing time, separate from the instance started in
            // frmTest_Load.
            Main Mn = new Main();
            Mn.CloseApp();
        }

        List<int> lockTestList = new List<int>();

        /// <summary>
        /// Sends a fixed sample entry record on a background thread, passing the record as the
        /// thread's start argument. The key and park ID are read from Send_MobileServerMessage's
        /// static fields at click time.
        /// </summary>
        private void btnInUpLoad_Click(object sender, EventArgs e)
        {
            UpLoadInRecordsInfo ob = new UpLoadInRecordsInfo();
            ob.imgName = "浙AUU736_20140811162047296.jpg";
            ob.inTime = "2014-08-01 16:20:47";
            ob.licensePlateNumber = "浙AUU736";
            ob.key = Send_MobileServerMessage.LoginKey;
            ob.parkId = Send_MobileServerMessage.parkId;
            ob.record_id = "139521";
            Thread th = new Thread(Send_MobileServerMessage.UpLoadInRecords);
            th.IsBackground = true;
            th.Start(ob);
        }

        /// <summary>
        /// Same as the entry upload, but the record carries an exit time and goes to
        /// UpLoadOutRecords.
        /// </summary>
        private void btnOutUpLoad_Click(object sender, EventArgs e)
        {
            UpLoadOutRecordsInfo ob = new UpLoadOutRecordsInfo();
            ob.imgName = "浙AUU736_20140811162047296.jpg";
            ob.outTime = "2014-08-01 16:20:47";
            ob.licensePlateNumber = "浙AUU736";
            ob.key = Send_MobileServerMessage.LoginKey;
            ob.parkId = Send_MobileServerMessage.parkId;
            ob.record_id = "139521";
            Thread th = new Thread(Send_MobileServerMessage.UpLoadOutRecords);
            th.IsBackground = true;
            th.Start(ob);
        }

        private object lockdd = new object();
        private void button1_Click(object sender, EventArgs e)
        {
            DataTable dtreport = new DataTable();
            dtreport.Columns.Add("A");
            dtreport.Columns.Add("B");
            DataRow dr = dtreport.NewRow();
            dr["A"] = 1;
            dr["B"] = 1;
            dtreport.Rows.Add(dr);

            DataTable dtreportNew = new DataTable();
            dtreportNew.Columns.Add("A");
            dtreportNew.Columns.Add("B");
            DataRow drNew = dtreportNew.NewRow();
            drNew["A"] = 1;
            drNew["B"] = 1;
            dtreportNew.Rows.Add(drNew);

            byte[] buff1 = new byte[10];
            string testStr = buff1[0].ToString();

            // ClearServerRecords runs on a pool task, but Wait blocks the UI thread until it ends,
            // so the form freezes for the whole call.
            Task<bool> tsk = Task<bool>.Factory.StartNew(() => Send_MobileServerMessage.ClearServerRecords());
            tsk.Wait();
            var ret = tsk.Result;
        }

        List<int> _lst = new List<int>();
        private List<int> Lst
        {
            get { return _lst; }
        }

        /// <summary>
        /// 测试线程加锁效果
        /// </summary>
        void readwrite()
        {
            // Holds the lock on lockTestList for 60 seconds after removing 1 and 2, so delete,
            // which locks the same list, blocks until then.
            lock (lockTestList)
            {
                lockTestList.Remove(1);
                lockTestList.Remove(2);
                Thread.Sleep(1000 * 60);
            }
        }

        void delete()
        {
            lock (lockTestList)
            {
                lockTestList.Remove(3);
            }
        }
        private  void button3_Click(object sender, EventArgs e)
        {
            // ShowDialog is modal, so the test form waits until the payment dialog closes.
            frmYinShangPay frm = new frmYinShangPay();
            frm.ShowDialog();
        }

        private void button4_Click(object sender, EventArgs e)
        {
            frmJQRX frm = new frmJQRX();
            frm.ShowDialog();
        }

        /// <summary>
        /// The steps run in order on the UI thread, and any exception stops the rest, so later
        /// calls run only if the earlier ones succeed.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            bool result = new ACS_Parking.BLL.tc_systemalarm().Save_SystemAlarm(0, "55", 123, "sss", DateTime.Now, 10);

            int id= new ACS_Parking.BLL.tc_chargerecordinfo_bill().Add(new ACS_Parking.Model.tc_chargerecordinfo()
            {
                CarCode="浙A12345",
                 InTime= DateTime.Parse("2014-01-01 00:00:21"),
                  ChargeDate= DateTime.Parse("2014-01-01 06:00:21"),
                  ChargeType=4,
                   ChargeSource="200",
                    ChannelID=1,
                     ChargeRuleID=1,
                      ChargeUserID=1,
                       AmountType=0,
                        CarStyleid=0
            });


            // The same timestamp feeds both the trade number and the submitted time string, so the
            // two match. richTextBox1's text is passed as one of the pay arguments.
            DateTime now = DateTime.Now;
            //2、创建扫码支付类
            PayOnLineClass payOnLineClientInstance = PayOnLineBiz.CreatePayClientInstance(1,  "2", "0.01", "卡号", "车牌号",  richTextBox1.Text, "2018-05-31 17:09:00", PayOnLineBiz.BuildTradeNo(now), now.ToString("yyyy-MM-dd HH:mm:ss"), "d");

            //3、请求支付
            PayOnLineRet payRet=  payOnLineClientInstance.Pay();

            // Queries with the trade number returned by Pay, not one built locally.
            QueryRet queryRet = payOnLineClientInstance.QueryPush(payRet.TradeNo);

            string warn = new ACS_Parking.BLL.pb_dictype().Get_DicTypeName(DictTab.通道警报类型, "8");
            ACS_Parking.Commons.PublicClass.Save_SystemAlarm(SetAlarmSource.智能引擎, "204", 8, warn);


            ACS_Parking.BLL.tc_upload_httprequest bll = new ACS_Parking.BLL.tc_upload_httprequest();
            ACS_Parking.Model.tc_upload_httprequest model = new ACS_Parking.Model.tc_upload_httprequest();
            model.AddDate = DateTime.Now;
            model.DataType = "aa";
            model.Url = "asds";
            model.Data = "a";
            bll.Add(model);


            #region 条码解析
            string no = ParseBarCodeClass.Get_BarCodeStationNo("071BB66279FCAC49");
            string day = "";
            int Passengers = 0;
            // day and Passengers are filled in by ParseBarCode through ref.
            ParseBarCodeClass.ParseBarCode("071BB66279FCAC49", ref day, ref Passengers);
            #endregion
            #region 测试多线程修改List<int>

            // Seeds 1, 2 and 3 for the lock test started at the end of this method.
            lockTestList.Add(1);
            lockTestList.Add(2);
            lockTestList.Add(3);
            #endregion

            string testStrLeaver = "{\"acountNo\":\"20170531145600\",\"amount\":\"1000\",\"currentTime\":\"20170531145600\",\"datasrc\":\"优财支付\",\"inputTime\":\"20170531081841\",\"mediaNo\":\"渝ACU435\",\"parkCount\":\"23839\",\"parkNo\":\"5000005001050018\",\"payAcountNo\":\"20170531145605159357\",\"payTime\":\"20170531145607\",\"payType\":\"04\",\"rsv1\":null,\"rsv2\":null,\"transCode\":\"07100004\"}";
            Parking_UploadDataToYouCaiService.ProcessRequests_YouCaiServer process = new Parking_UploadDataToYouCaiService.ProcessRequests_YouCaiServer();
            // Feeds a fixed JSON charge notice straight into the handler, without going through
            // the network listener.
            process.ReceiveAdviceCharge(testStrLeaver);

            Send_ServiceMessage wr = new Send_ServiceMessage();
            wr.SendChargeInfoSuccessInfo("吉AL2178", DateTime.Parse("2017-03-02 05:16:25"), DateTime.Parse("2017-03-02 12:18:40"));
            // Starting readwrite first does not guarantee it takes the lock first. If it wins,
            // delete waits up to a minute to remove 3; if delete wins, 3 is removed at once.
            new Thread(readwrite) { IsBackground = true }.Start();
            new Thread(delete) { IsBackground = true }.Start();
        }

        private static object locker = new object();
    }
}
