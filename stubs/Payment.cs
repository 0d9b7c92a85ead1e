// Stand-ins for the payment services (WeChat, Alipay, UnionPay merchant scan pay and the UnionPay
// data upload), which are billing servers that can't be had here. Every payment answers unpaid.
using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace WxAliLib
{
    public class PayOnLineRet
    {
        public string TradeNo;
        public bool IsPaid;
    }

    public class QueryRet
    {
        public string TradeNo;
        public bool IsPaid;
    }

    public class PayOnLineClass
    {
        readonly string tradeNo;

        public PayOnLineClass(string tradeNo)
        {
            this.tradeNo = tradeNo;
        }

        public PayOnLineRet Pay() { return new PayOnLineRet { TradeNo = tradeNo }; }
        public QueryRet QueryPush(string tradeNo) { return new QueryRet { TradeNo = tradeNo }; }
    }

    public static class PayOnLineBiz
    {
        public static PayOnLineClass CreatePayClientInstance(int payType, string chargeType, string money, string cardNo, string carCode, string authCode,
            string inTime, string tradeNo, string chargeTime, string remark)
        {
            return new PayOnLineClass(tradeNo);
        }

        public static string BuildTradeNo(DateTime time) { return time.ToString("yyyyMMddHHmmssfff"); }
    }
}

namespace WxAliLib.WXSDK.lib
{
    public static class WxPayConfig
    {
        public static void Get_WxConfigInfo() { Trace.WriteLine("没有微信支付"); }
    }
}

namespace WxAliLib.AliPay
{
    public static class Config
    {
        public static void Get_AliConfigInfo() { Trace.WriteLine("没有支付宝支付"); }
    }
}

namespace WxAliLib.YinShangPay
{
    public static class PublicParamer
    {
        public static void GetParamInfo() { Trace.WriteLine("没有银商支付"); }
    }
}

namespace WxAliLib.YinShangPay.PayScan
{
    public static class PayScanClass
    {
        public static void Activeterminal() { Trace.WriteLine("没有银商支付，终端未激活"); }
    }

    public class frmYinShangPay : Form
    {
        public frmYinShangPay()
        {
            Text = "银商付款码（无支付服务）";
            Controls.Add(new Label { Text = "没有银商支付服务：未支付", AutoSize = true, Left = 20, Top = 20 });
        }
    }
}

namespace ACS_Parking.Commons.CommonBusiness
{
    public static class ClientUpLoadSHData
    {
        public static void UpLoadLogin(int type, string batchCodeDT) { Trace.WriteLine("没有银联服务器，未上传"); }
    }
}
