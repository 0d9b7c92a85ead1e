/*
 * Builds one kiosk object per station record, keyed by StationNo, and lets the rest of the service
 * reach kiosks by id or all at once. Each kiosk sends single lines to its station's IP and port,
 * and turns a kiosk's cash report into Process_Camera.ProcessAppChargeSuccess with the current
 * time as the charge time. MainStarter.Init builds the set from the cached stations of type "J"
 * and starts a timer that sends a JSON KeepAlive to every kiosk. Until Init has run, mainJQRX is
 * null.
 */
using System;
using System.Collections.Generic;
using ACS_Parking.Commons.Interface;
using MachineLib.JQRXModel;
using Reformer.Parking.Process_Trigger;
using UtilsLib.SystemHelper;

namespace MachineLib.JQRXModel
{
    /// <summary>A kiosk took cash for the stay of a car.</summary>
    public class In_equipment_receive_cash
    {
        public string CarCode;
        public DateTime InTime;
        public decimal Amount;
    }
}

namespace MachineLib.Machine
{
    /// <summary>A kiosk (robot) station, reached at its pb_station address one line at a time.</summary>
    public abstract class JQRXMachine
    {
        public string MachineID { get; protected set; }
        protected string Ip;
        protected int Port;

        /// <summary>
        /// Each call opens a new connection for the one line. A failed connect or one that takes
        /// more than 3 seconds is logged and gives false, and no exception reaches the caller.
        /// </summary>
        public bool Send(string line)
        {
            return NetHelper.SendLine(Ip, Port, line);
        }

        public abstract void Process_equipment_receive_cash(In_equipment_receive_cash data);
    }
}

namespace MachineLib
{
    /// <summary>The kiosks of the park, keyed by StationNo.</summary>
    public class JQRXMachineEx
    {
        /// <summary>
        /// If a StationNo appears twice in the station list, the later station replaces the earlier
        /// one.
        /// </summary>
        readonly Dictionary<string, JQRXMachineEntity> machines = new Dictionary<string, JQRXMachineEntity>();

        public JQRXMachineEx(Process_Camera processCamera, List<ACS_Parking.Model.pb_station> stations)
        {
            foreach (ACS_Parking.Model.pb_station station in stations)
                machines[station.StationNo] = new JQRXMachineEntity(processCamera, station);
        }

        /// <summary>
        /// Gives null for an unknown id instead of throwing.
        /// </summary>
        public IMachine GetRFMachine(string id)
        {
            return machines.TryGetValue(id, out JQRXMachineEntity machine) ? machine : null;
        }

        /// <summary>
        /// Sends one kiosk after another. An unreachable kiosk can hold up the rest for up to the
        /// 3-second connect timeout, and its failure does not stop the loop.
        /// </summary>
        public void SendAll(string line)
        {
            foreach (JQRXMachineEntity machine in machines.Values)
                machine.Send(line);
        }

        public class JQRXMachineEntity : Machine.JQRXMachine, IMachine
        {
            readonly Process_Camera processCamera;

            public JQRXMachineEntity(Process_Camera processCamera, ACS_Parking.Model.pb_station station)
            {
                this.processCamera = processCamera;
                MachineID = station.StationNo;
                Ip = station.StationIp;
                Port = station.StationPort;
            }

            /// <summary>The car has paid at the kiosk.</summary>
            public override void Process_equipment_receive_cash(In_equipment_receive_cash data)
            {
                // The stay is charged up to the moment this runs, not up to any time the kiosk
                // reports.
                processCamera.ProcessAppChargeSuccess(data.CarCode, data.InTime, DateTime.Now);
            }
        }
    }
}

namespace Reformer.Parking.Machine
{
    public static class MainStarter
    {
        public static MachineLib.JQRXMachineEx mainJQRX;
        /// <summary>
        /// Kept in a static field so the timer stays referenced and a later Init can dispose the
        /// old one before starting another.
        /// </summary>
        static System.Threading.Timer keepAliveTimer;

        /// <summary>
        /// Makes a kiosk of each pb_station of StationType 'J' and sends each KeepAlive every
        /// keepAliveSeconds.
        /// </summary>
        public static void Init(Process_Camera processCamera, ACS_Parking.Commons.CommonInterface.IDataShare iDataShare, int keepAliveSeconds)
        {
            // The filter runs on the cached station list at this moment, so stations added later
            // are reached only after Init runs again.
            mainJQRX = new MachineLib.JQRXMachineEx(processCamera, ACS_Parking.Commons.TableDataCache.AllStationInfoList.FindAll(s => s.StationType == "J"));
            keepAliveTimer?.Dispose();
            // The due time and the period are both keepAliveSeconds in milliseconds, so 30 gives
            // 30000. A value of 0 fires once, at once. The callback reads mainJQRX each time it
            // fires, so it uses the current set.
            keepAliveTimer = new System.Threading.Timer(state => mainJQRX.SendAll(Util.JSONConvert.Newtonsoft_JsonSerialize(new { cmd = "KeepAlive" })),
                null, keepAliveSeconds * 1000, keepAliveSeconds * 1000);
        }
    }
}
