/*
 * Windows service wrapper that runs the parking program's Main on start and closes it on stop.
 * OnStart runs the startup on a background task, so the service manager gets control back at once.
 * OnStop calls CloseApp only if that task has already created main. Startup and shutdown errors go
 * to the log file, not the event log.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
using Util;

namespace PakingVideoWindowsService
{
    public class Service1 : ServiceBase
    {
        private System.Diagnostics.EventLog eventLog1;
        private System.ComponentModel.IContainer components = null;
        private Main main;

        public Service1()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            System.Threading.Tasks.Task.Factory.StartNew(() =>
            {
                try
                {
                    // main is created here on the task thread. A stop request that arrives before
                    // this line runs finds main null and closes nothing.
                    if (main == null)
                        main = new Main();

                    LogFile.WriteLogMessage("开始启动服务...");
                    main.StartLoad();
                    LogFile.WriteLogMessage("结束启动服务...");
                }
                catch (Exception exp)
                {
                    LogFile.WriteErrorLogMessage("启动服务异常" + exp.ToString());
                }
            });
        }

        protected override void OnStop()
        {
            try
            {
                if (main != null)
                {
                    LogFile.WriteLogMessage("开始停止服务...");
                    main.CloseApp();
                    LogFile.WriteLogMessage("结束停止服务...");
                }
            }
            catch (Exception exp)
            {
                LogFile.WriteErrorLogMessage("停止服务异常" + exp.ToString());
            }
        }

        /// <summary>
        /// Writes msg to the Application event log under the source set in InitializeComponent.
        /// type 0, 1 and 2 map to Information, Warning and Error. Any other value, for example 5,
        /// keeps the Information default.
        /// </summary>
        public void logmessage(string msg, int type)
        {
            EventLogEntryType entrytype = EventLogEntryType.Information;
            switch (type)
            {
                case 0:
                    entrytype = EventLogEntryType.Information;
                    break;
                case 1:
                    entrytype = EventLogEntryType.Warning;
                    break;
                case 2:
                    entrytype = EventLogEntryType.Error;
                    break;
            }
            this.eventLog1.WriteEntry(msg, entrytype);
        }

        protected override void Dispose(bool disposing)
        {
            // components is never assigned in this class, so only base.Dispose does work here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.eventLog1 = new System.Diagnostics.EventLog();
            ((System.ComponentModel.ISupportInitialize)(this.eventLog1)).BeginInit();
            // 
            // eventLog1
            // 
            this.eventLog1.Log = "Application";
            this.eventLog1.Source = "OCS 通信中心";
            // 
            // Service1
            // 
            this.ServiceName = "Service1";
            ((System.ComponentModel.ISupportInitialize)(this.eventLog1)).EndInit();
        }
    }
}
