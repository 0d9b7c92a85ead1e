// Stand-ins for hardware that is not here: the camera SDKs (plates reach the service through the
// client line ReTriggerCarCode instead) and the dongle, a licence device that is always absent.
// What they log goes through Trace into the service's log.
using System.Diagnostics;

namespace ACS_Parking.Commons.VideoRecognition
{
    public class Dahua_Camera
    {
        public void Video_Init() { Trace.WriteLine("Dahua_Camera: 没有相机SDK"); }
    }

    public class NewIdentify_Camera
    {
        public void Camera_Init() { Trace.WriteLine("NewIdentify_Camera: 没有相机SDK"); }
    }

    public class CameraE
    {
        public void Camera_Init() { Trace.WriteLine("CameraE: 没有相机SDK"); }
    }

    public static class CameraHelp
    {
        public static void DisAllConnect() { Trace.WriteLine("CameraHelp: 没有相机连接"); }
    }
}

namespace ACS_Parking.Commons.DogHelp
{
    /// <summary>No dongle and no driver: every check fails.</summary>
    public static class DogUtil
    {
        public static int CheckDogDriver() { return -1; }
        public static int init_install() { return -1; }
        public static int InstallDogDriver() { return -1; }
        public static void free_install() { }
        public static bool CheckDog() { return false; }
    }

    public class DogInfoHelp
    {
        public void Write_UseDate_DogData() { Trace.WriteLine("没有加密狗，使用日期未写入"); }
    }
}
