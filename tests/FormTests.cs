/*
 * Drives one settings form, the mobile-server upload calls, ticket code parsing and the daily
 * totals table, all against the one service fixture of the "service" collection. The form test
 * reads its controls by name. The upload test catches the requests with a local HTTP listener. The
 * other two check return values and database rows.
 */
using System;
using System.Windows.Forms;
using ACS_Parking.Commons;
using ACS_SocketLib;
using ACS_SocketLib.Model;
using Xunit;

namespace Tests
{
    [Collection("service")]
    public class FormTests
    {
        /// <summary>
        /// Taking the fixture makes xUnit start the shared service before these tests run; the
        /// instance itself is not used.
        /// </summary>
        public FormTests(Service service) { }

        [Fact]
        public void FeeCalculatorShowsTheFeeOfTheChosenRule()
        {
            using (PakingVideoWindowsService.frmJiSCost form = new PakingVideoWindowsService.frmJiSCost())
            {
                // Show raises the form's Load event, so the rule combo is filled before its text
                // and items are read.
                form.Show();
                ComboBox rules = (ComboBox)form.Controls["cmb_ChargeType"];
                Assert.Equal("----请选择----", rules.Text);

                rules.SelectedIndex = 1;
                ((Button)form.Controls["button3"]).PerformClick();

                Assert.Equal("150.00", form.Controls["txt_Money"].Text);
            }
        }

        [Fact]
        public void MobileUploadAndClear()
        {
            // Listens on the port of the configured mobile URL; each request is queued as "path
            // body".
            var requests = Http.Serve(new Uri(ConfigInfo.MobileServerUrl).Port);

            Send_MobileServerMessage.UpLoadInRecords(new UpLoadInRecordsInfo { licensePlateNumber = "浙AUU736", inTime = "2014-08-01 16:20:47" });
            Assert.True(requests.TryTake(out string request, 10000));
            Assert.Contains("/UpLoadInRecords {", request);
            Assert.Contains("\"licensePlateNumber\":\"浙AUU736\"", request);

            // Returns true because the listener answers every request with status 200.
            Assert.True(Send_MobileServerMessage.ClearServerRecords());
            Assert.True(requests.TryTake(out request, 10000));
            Assert.StartsWith("/ClearServerRecords {", request);
        }

        [Fact]
        public void TicketCodeRules()
        {
            // The sentinels prove that a failed parse leaves both ref arguments untouched.
            string day = "", badDay = "unchanged";
            int passengers = 0, badPassengers = -1;

            Assert.Equal("07", ParseBarCodeClass.Get_BarCodeStationNo("071BB66279FCAC49"));
            Assert.True(ParseBarCodeClass.ParseBarCode("071BB66279FCAC49", ref day, ref passengers));
            // The day is 2000-01-01 plus the seconds given by hex characters 2 to 9 of the code.
            Assert.Equal(new DateTime(2000, 1, 1).AddSeconds(0x1BB66279).ToString("yyyy-MM-dd"), day);
            // The next two hex characters, FC, give 252 passengers.
            Assert.Equal(0xFC, passengers);

            // Inputs that are one character short, one character long, and 16 long with a non-hex
            // G.
            foreach (string bad in new[] { "071BB66279FCAC4", "071BB66279FCAC49A", "071BB66279FCAC4G" })
            {
                Assert.Equal("", ParseBarCodeClass.Get_BarCodeStationNo(bad));
                Assert.False(ParseBarCodeClass.ParseBarCode(bad, ref badDay, ref badPassengers));
            }
            Assert.Equal("unchanged", badDay);
            Assert.Equal(-1, badPassengers);
        }

        [Fact]
        public void DailyTotalsCountAndSumEachDay()
        {
            // Two records fall on the first day, one at 23:59:59, and one falls exactly at
            // midnight of the next day, so the test covers the day boundary.
            Service.Sql("delete from tc_chargerecordinfo; insert into tc_chargerecordinfo (CarCode,ChargeDate,ChargeMoney) values"
                + " ('a','2026-01-01 08:00:00',5),('b','2026-01-01 23:59:59',7.5),('c','2026-01-02 00:00:00',2)");

            Assert.Equal(DateTime.Now.ToString("yyyy-MM-dd"), new ACS_Parking.BLL.tc_chargerecordinfototalbyday().Get_ChargerecordinfoTotalbyday(null));

            // Day one counts 2 records for 5 + 7.5 = 12.50, and day two counts 1 record for 2.00.
            Assert.Equal("2026-01-01:2:12.50,2026-01-02:1:2.00", Service.Scalar("select group_concat(concat(ChargeDay,':',RecordCount,':',TotalMoney) order by ChargeDay) from tc_chargerecordinfototalbyday"));
        }
    }
}
