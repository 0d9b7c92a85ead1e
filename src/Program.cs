using System.ServiceProcess;
using System.Windows.Forms;

namespace PakingVideoWindowsService
{
    static class Program
    {
        /// <summary>
        /// No argument runs the service (hosted by mono-service); "test" opens frmTest, "jiscost" opens frmJiSCost.
        /// </summary>
        static void Main(string[] args)
        {
            if (args.Length == 0)
                ServiceBase.Run(new ServiceBase[] { new Service1() });
            else if (args[0] == "test")
                Application.Run(new frmTest());
            else if (args[0] == "jiscost")
                Application.Run(new frmJiSCost());
            // Mono aborts and waits for the background threads at exit, and the totals loop of Main
            // sleeps 30 minutes in its catch: exit at once when the service or form has stopped.
            System.Environment.Exit(0);
        }
    }
}
