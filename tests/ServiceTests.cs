/*
 * Checks what the running service does around the parking flow: its start and stop side effects,
 * the ticket box protocol, moving old rows to the history database, the HTTP upload queue, cleanup
 * of old files, and the time pushes. The tests use the shared fixture's Main to stop and restart
 * it and to call two of its private timer methods. Time-based work is awaited with
 * Service.Eventually. Lines.Device catches what the service sends to a station or screen.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using ACS_Parking.Commons;
using Xunit;

namespace Tests
{
    [Collection("service")]
    public class ServiceTests
    {
        /// <summary>
        /// Kept so the tests can stop and restart Main and call its private timer methods.
        /// </summary>
        readonly Service service;

        public ServiceTests(Service service)
        {
            this.service = service;
        }

        /// <summary>
        /// A completed TCP connect means something is listening. A refused connect throws
        /// SocketException. The client is closed at once.
        /// </summary>
        static bool Accepts(int port)
        {
            try
            {
                using (new TcpClient("127.0.0.1", port)) return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        [Fact]
        public void StartWritesTheRowsAndOpensThePortsAndStopMarksTheStationStopped()
        {
            // The fixture empties pb_pstation, so this row was written by start for this host's
            // name and IP.
            Assert.Equal(1, Convert.ToInt32(Service.Scalar("select StationRun from pb_pstation where StationName=@p0 and IpAddress=@p1", Dns.GetHostName(), Util.Host.GetHostIP())));
            Assert.Equal(1, Convert.ToInt32(Service.Scalar("select IntParam from pb_sysparam where ParamName='票箱连服务'")));
            // The fixture blanks this value, so its 8 characters were filled in by start.
            Assert.Equal(8, Service.Scalar("select VarCharParam from pb_sysparam where ParamName='车场唯一标志'").ToString().Length);
            Assert.Equal(typeof(PakingVideoWindowsService.Main).Assembly.GetName().Version.ToString(), ConfigInfo.GetVersion());
            Assert.All(new[] { 6001, 6003, 6004, 6005, 6006 }, port => Assert.True(Accepts(port), "port " + port));

            // Stopping must be followed by StartLoad, which the finally block runs even when an
            // assertion fails, so later tests still have a running service.
            service.Main.CloseApp();
            try
            {
                // The query has no filter because this host's row is the only one in the table.
                Assert.Equal(0, Convert.ToInt32(Service.Scalar("select StationRun from pb_pstation")));
                Assert.False(Accepts(ConfigInfo.TicketBoxPort));
            }
            finally
            {
                service.Main.StartLoad();
            }
        }

        [Fact]
        public void TicketBoxRecordAndCardShowTheFeeOrNoRecord()
        {
            Service.Sql("delete from tc_usercrdtm_in");
            // 7113 is the listener of box "21", where the service sends LED lines.
            Lines box = Lines.Device(7113);
            Lines ticketBox = Lines.Client(ConfigInfo.TicketBoxPort);
            ticketBox.Send("{\"cmd\":\"Record\",\"StationNo\":\"21\",\"CardNo\":\"T100\",\"Time\":\"" + DateTime.Now.AddMinutes(-150).ToString("yyyy-MM-dd HH:mm:ss") + "\"}");
            // The record is stored on channel 1, the channel of box "21". Eventually covers the
            // time between the send and the row appearing.
            Assert.True(Service.Eventually(() => Convert.ToInt32(Service.Scalar("select count(*) from tc_usercrdtm_in where CardNo='T100' and ChannelID=1")) == 1));

            ticketBox.Send("{\"cmd\":\"CardNo\",\"StationNo\":\"21\",\"CardNo\":\"T100\"}");
            // An entry 150 minutes old gives 13.00, the same fee as the plate exit test.
            box.WaitFor("\"Led\"", "13.00元");
            ticketBox.Send("{\"cmd\":\"CardNo\",\"StationNo\":\"21\",\"CardNo\":\"T999\"}");
            box.WaitFor("\"Led\"", "无入场记录");
        }

        [Fact]
        public void TransferMovesOnlyTheRowsOlderThanTheKeptDays()
        {
            // "old" is one day past the kept days, and "recent" is well inside them.
            DateTime old = DateTime.Now.AddDays(-ConfigInfo.DataKeepDays - 1), recent = DateTime.Now.AddDays(-1);
            // Dropping the backup database first makes the backup table hold only the rows this
            // test moves.
            Service.Sql("drop database if exists acs_parking_bak; delete from tc_chargerecordinfo; delete from tc_usercrdtm_in;"
                + "insert into tc_chargerecordinfo (CarCode,ChargeDate) values ('old',@p0),('new',@p1);"
                + "insert into tc_usercrdtm_in (CarCode,InTime) values ('old',@p0),('new',@p1)", old, recent);

            HistoryDataTransfer.ChargerecordinfoTransfer.Transfer();
            HistoryDataTransfer.UsercrdtmTransfer.Transfer();

            foreach (string table in new[] { "tc_chargerecordinfo", "tc_usercrdtm_in" })
            {
                Assert.Equal("new", Service.Scalar("select group_concat(CarCode) from " + table));
                Assert.Equal("old", Service.Scalar("select group_concat(CarCode) from acs_parking_bak." + table));
            }
            // Both run flags must be back to false after Transfer returns.
            Assert.False(HistoryDataTransfer.ChargerecordinfoTransfer.DataTransferIsRun || HistoryDataTransfer.UsercrdtmTransfer.DataTransferIsRun);
        }

        [Fact]
        public void UploadPostsEachRowAndDeletesOnlyTheAnsweredOnes()
        {
            var requests = Http.Serve(7120);
            // The second row points at 7121, where nothing listens, so its post fails and the row
            // stays.
            Service.Sql("delete from tc_upload_httprequest; insert into tc_upload_httprequest (AddDate,DataType,Url,Data) values (now(),'in','http://localhost:7120/in','{\"a\":1}'),(now(),'in','http://localhost:7121/in','{}')");

            ACS_Parking.Commons.CommonBusiness.UpLoadHttpDataService.TimingUpLoadHttpData();

            Assert.True(requests.TryTake(out string request, 15000));
            Assert.Equal("/in {\"a\":1}", request);
            // Waits until only the row that got no answer is left.
            Assert.True(Service.Eventually(() => "http://localhost:7121/in".Equals(Service.Scalar("select group_concat(Url) from tc_upload_httprequest"))));
        }

        [Fact]
        public void CleanerDeletesOnlyTheFilesOlderThanTheKeptDays()
        {
            string oldImage = Path.Combine(ConfigInfo.ImagePath, "old.jpg"), newImage = Path.Combine(ConfigInfo.ImagePath, "new.jpg"), oldLog = Path.Combine(ConfigInfo.LogPath, "old.log");
            foreach (string file in new[] { oldImage, newImage, oldLog })
                File.WriteAllText(file, "x");
            // Only the image and the log are backdated past the kept days; new.jpg keeps the
            // current time.
            File.SetLastWriteTime(oldImage, DateTime.Now.AddDays(-ConfigInfo.PictureLogKeepDays - 1));
            File.SetLastWriteTime(oldLog, DateTime.Now.AddDays(-ConfigInfo.PictureLogKeepDays - 1));

            new ClearPictureAndLogsClass().Start();

            // Eventually allows the deletion to finish after Start returns.
            Assert.True(Service.Eventually(() => !File.Exists(oldImage) && !File.Exists(oldLog)));
            Assert.True(File.Exists(newImage));
        }

        [Fact]
        public void HourlyTimeSyncReachesTheStationsAndScreensPastAStationWithNoListener()
        {
            // Two screen rows of different types share port 7114; exactly one CheckTime is
            // expected there.
            Service.Sql("delete from tc_ledinfo; insert into tc_ledinfo (LedType,LedIp,Port) values ('4','127.0.0.1',7114),('1','127.0.0.1',7114)");
            Lines exitStation = Lines.Device(7111), screen = Lines.Device(7114);
            // Null arguments fill the two parameters of the private timer methods.
            object[] timerArgs = { null, null };

            typeof(PakingVideoWindowsService.Main).GetMethod("UpdateStationTime", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service.Main, timerArgs);
            typeof(PakingVideoWindowsService.Main).GetMethod("UpdateRV150Time", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service.Main, timerArgs);

            // The exit station gets SetTime with its type E and today's date.
            exitStation.WaitFor("\"SetTime\"", "\"Type\":\"E\"", DateTime.Now.ToString("yyyy-MM-dd"));
            screen.WaitFor("\"CheckTime\"");
            // A second CheckTime must not arrive: this WaitFor has to time out after 10 s, which
            // shows only one of the two screen rows got the push.
            Assert.Throws<Xunit.Sdk.XunitException>(() => screen.WaitFor("CheckTime"));
        }
    }
}
