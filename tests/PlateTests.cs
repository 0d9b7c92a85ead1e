/*
 * Runs the full path of a car through the service: plate lines on the client port, prompts
 * captured by fake device listeners, payment advice from the YouCai port, kiosk cash, and then the
 * fee formula alone. The constructor clears in-records and charge records before each test.
 * Charged combines the recorded fee and the car's remaining in-record count into one value.
 * Because WaitFor consumes lines, the expected lines must be awaited in the order the service
 * sends them.
 */
using System;
using ACS_Parking.Commons;
using ACS_Parking.Model;
using MachineLib;
using MachineLib.JQRXModel;
using PakingVideo_ParkingCharge;
using Reformer.Parking.Machine;
using Xunit;

namespace Tests
{
    [Collection("service")]
    public class PlateTests
    {
        public PlateTests(Service service)
        {
            // xUnit builds a new instance for each test, so every test starts with no in-records
            // and no charges.
            Service.Sql("delete from tc_usercrdtm_in; delete from tc_chargerecordinfo");
        }

        static string Plate(string carCode, int channelId)
        {
            return "{\"cmd\":\"ReTriggerCarCode\",\"CarCode\":\"" + carCode + "\",\"ChannelID\":" + channelId + "}";
        }

        static object Charged(string carCode)
        {
            // Returns "fee/count", so "5.00/0" means the charge was recorded and the in-record was
            // removed.
            return Service.Scalar("select concat(ChargeMoney,'/',(select count(*) from tc_usercrdtm_in where CarCode=@p0)) from tc_chargerecordinfo where CarCode=@p0", carCode);
        }

        [Fact]
        public void EntryFeeExitAndPaidThroughTheClientPort()
        {
            // Device drains lines left from earlier tests, so only lines sent during this test are
            // matched.
            Lines client = Lines.Client(ConfigInfo.ClientPort), kiosk = Lines.Device(7112);

            client.Send(Plate("浙A10001", 1));
            client.WaitFor("\"CarIn\"", "浙A10001");
            kiosk.WaitFor("\"CarIn\"", "浙A10001");
            Assert.Equal(1L, Service.Scalar("select count(*) from tc_usercrdtm_in where CarCode='浙A10001'"));

            // A car that entered 150 minutes ago and has no ticket; it leaves on exit channel 2
            // and is prompted to pay 13.00.
            Service.CarIn("浙A10002", "", 150);
            client.Send(Plate("浙A10002", 2));
            client.WaitFor("\"CarCharge\"", "浙A10002", "关闸", "需缴费", "\"ChargeMoney\":13.00");

            client.Send("{\"cmd\":\"ChargeInfoSuccess\",\"CarCode\":\"浙A10002\",\"InTime\":\"2026-01-01 08:00:00\",\"ChargeTime\":\"2026-01-01 09:00:00\"}");
            client.WaitFor("\"CarCharge\"", "浙A10002", "已缴费");
            kiosk.WaitFor("\"CarCharge\"", "浙A10002", "已缴费");
            // The recorded 5.00 differs from the prompted 13.00, and the success message carries
            // its own one-hour InTime and ChargeTime.
            Assert.Equal("5.00/0", Charged("浙A10002"));
        }

        [Fact]
        public void ExitPromptsAtTheStationForNoPlateNotInParkAndTicket()
        {
            Lines client = Lines.Client(ConfigInfo.ClientPort), exitStation = Lines.Device(7111);

            // An exit with no plate opens the gate. The station gets the gate line, the prompt
            // lines and a code line, in that order.
            client.Send(Plate("", 2));
            exitStation.WaitFor("\"Gate\"", "\"Operate\":1");
            exitStation.WaitFor(" 未识别 ", "请刷条码");
            exitStation.WaitFor("QSXPCC");
            client.WaitFor("\"CarCharge\"", "开闸", "不需缴费");

            // A plate with no in-record gets a different prompt and code.
            client.Send(Plate("浙A20001", 2));
            exitStation.WaitFor("如已缴费", "请刷条码");
            exitStation.WaitFor("YJFXPCC");

            // An in-record that carries a ticket number gets a third prompt and code.
            Service.CarIn("浙A20002", "0712345678", 150);
            client.Send(Plate("浙A20002", 2));
            exitStation.WaitFor("到中央收", "费处缴费");
            exitStation.WaitFor("WJFZYJF");
        }

        [Fact]
        public void YouCaiAdviceRecordsThePayment()
        {
            Service.CarIn("渝ACU435", "", 10);
            Lines platform = Lines.Client(ConfigInfo.YouCaiPort);

            // The in-record is 10 minutes old, but the advice carries its own times, about 6.5
            // hours apart, and 29.00 is expected.
            platform.Send("{\"mediaNo\":\"渝ACU435\",\"inputTime\":\"20170531081841\",\"payTime\":\"20170531145607\"}");

            platform.WaitFor("\"result\":true");
            Assert.Equal("29.00/0", Charged("渝ACU435"));
        }

        [Fact]
        public void KioskCashRecordsThePayment()
        {
            Service.CarIn("浙A30001", "", 100);
            // Takes kiosk "1" from the running service, so the cash goes through the live machine
            // object.
            var kiosk = (JQRXMachineEx.JQRXMachineEntity)MainStarter.mainJQRX.GetRFMachine("1");

            kiosk.Process_equipment_receive_cash(new In_equipment_receive_cash { CarCode = "浙A30001", InTime = DateTime.Now.AddMinutes(-100), Amount = 9 });

            Assert.Equal("9.00/0", Charged("浙A30001"));
        }

        [Fact]
        public void FeeRules()
        {
            // 15 free minutes, 5 for the first hour, 2 for each started 30 minutes after that, and
            // at most 30 a day.
            var rule = new tc_chargerule { FreeMinutes = 15, FirstMinutes = 60, FirstMoney = 5, UnitMinutes = 30, UnitMoney = 2, DayMaxMoney = 30 };
            DateTime inTime = new DateTime(2026, 1, 1, 8, 0, 0);
            Func<double, decimal, decimal> money = (minutes, paid) => JiSCost.Money(inTime, inTime.AddMinutes(minutes), rule, paid);

            Assert.Equal(0, money(15, 0));
            Assert.Equal(5, money(15.01, 0));
            Assert.Equal(5, money(60, 0));
            // 61 minutes: 5 for the first hour plus one started unit, 2, for 7.
            Assert.Equal(7, money(61, 0));
            // 91 minutes: the 30 minutes past the hour fill one unit, and the 91st minute starts a
            // second, so 5 + 2×2 = 9.
            Assert.Equal(9, money(91, 0));
            Assert.Equal(30, money(23 * 60, 0));
            // Two full days at the cap of 30 each, then the 30 minutes after them are charged as a
            // new first hour of 5.
            Assert.Equal(2 * 30 + 5, money(2 * 1440 + 30, 0));
            // The amount already paid is subtracted: 9 - 5 = 4. An overpayment gives 0, never a
            // negative fee.
            Assert.Equal(4, money(91, 5));
            Assert.Equal(0, money(91, 50));
            rule.DayMaxMoney = 0;
            // With no cap, the first day costs 5 plus 1380/30 = 46 units of 2. The extra 30
            // minutes start a new first hour of 5.
            Assert.Equal(5 + 46 * 2 + 5, money(1440 + 30, 0));
        }
    }
}
