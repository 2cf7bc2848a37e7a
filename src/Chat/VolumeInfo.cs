using System;
using System.Management;

namespace Chat
{
    /// <summary>
    /// Volume facts of one drive, read from WMI (Win32_LogicalDisk). Where WMI has no answer, the
    /// serial number is empty.
    /// </summary>
    internal class VolumeInfo
    {
        public string SerialNumber { get; private set; } = string.Empty;

        public static VolumeInfo FromDrive(string drive)
        {
            VolumeInfo info = new VolumeInfo();
            try
            {
                using (ManagementObject disk = new ManagementObject("Win32_LogicalDisk.DeviceID=\"" + drive + "\""))
                {
                    disk.Get();
                    info.SerialNumber = Convert.ToString(disk["VolumeSerialNumber"]) ?? string.Empty;
                }
            }
            catch (Exception)
            {
                info.SerialNumber = string.Empty;
            }
            return info;
        }
    }
}
