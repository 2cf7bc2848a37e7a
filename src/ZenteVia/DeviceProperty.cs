/*
 * Reads hardware and system identifiers of the current Windows machine when constructed, and
 * derives a device identity and a notify token from them. Serials that pass the length and
 * placeholder checks become identity blocks. The machine name and then the processor id are added
 * as fallbacks until at least two blocks exist, and InitIdentity hashes them. Afterwards the
 * values are only read, through getters or the ToMap, Properties and DeviceTable dictionaries.
 * GetInstance creates one shared instance on first use.
 */
using Lib;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZenteVia
{
    public class DeviceProperty
    {
        public static string PLATFORM_KEY = "platform";
        public static string MACADDRESS_KEY = "mac";
        public static string PROCESSOR_ID_KEY = "processorId";
        public static string MOTHERBOARD_SN_KEY = "motherBoard";
        public static string MACHINE_NAME_KEY = "machineName";
        public static string WINDOWS_VERSION_KEY = "windowsVersion";
        public static string SYSTEM_DRIVE_SN_KEY = "systemDriveSN";
        public static string SYSTEM_UUID_KEY = "systemUUID";
        public static string DEVICE_USERNAME_KEY = "username";
        public static string IDENTITY_KEY = "identity";
        public static string LETTER_KEY = "letter";
        public static string InvalidMacAddress = "00:00:00:00:00:00";
        /// <summary>
        /// A serial equal to one of these placeholders is left out of the identity. Matching is
        /// exact and case-sensitive, so other spellings pass.
        /// </summary>
        public static string[] InvalidMotherBoards = {"None",
                                                        "Base Board Serial Number",
                                                        "To be filled by O.E.M.",
                                                        "Default string",
                                                        "Not Applicable",
                                                        "Default",
                                                        "No Information",
                                                        "Not Available",
                                                        "To be filled by OEM",
                                                        "Base Board Serial",
                                                        ".",
                                                        "NotAvailable",
                                                        "NO Asset Information",
                                                        "Not Specified",
                                                        "NO Enclosure",
                                                        "Base Board",
                                                        "BASEBOARD SERIAL NUMBER",
                                                        "None (SMBIOS 2.7)"
                                                        };

        /// <summary>
        /// Placeholder lists for drive serials and system UUIDs, checked the same exact way.
        /// </summary>
        public static string[] InvalidDrives = {"SerialNumber",
                                                    "0",
                                                    "123456789123",
                                                    "00000000"};

        public static string[] InvalidSYSUUID = {"None",
                                                    " ",
                                                    "12345678-90EA-B622-1062-5D7FA95CC06C",
                                                    "03000200-0400-0500-0006-000700080009",
                                                    "Not Found",
                                                    "Oem",
                                                    ""};

        public string Platform
        {
            get { return platform; }
        }

        public string MacAddress
        {
            get { return macAddress; }
        }
        public string ProcessorId
        {
            get { return processorId; }
        }
        public string MotherboardSerialNumber
        {
            get { return motherboardSerialNumber; }
        }

        public string MachineName
        {
            get { return machineName; }
        }

        public string WindowsVersion
        {
            get { return windowsVersion; }
        }

        public string SystemDriveSerialNumber
        {
            get { return systemDriveSerialNumber; }
        }

        public string SystemUuid
        {
            get { return systemUuid; }
        }

        public string DeviceUsername
        {
            get { return deviceUsername; }
        }

        public string Identity
        {
            get { return identity; }
        }

        public string NotifyToken
        {
            get { return notifyToken; }
        }


        private string platform = "Windows";
        private string identity = "";
        private string macAddress = "";
        private string processorId = "";
        private string motherboardSerialNumber = "";
        private string machineName = "";
        private string windowsVersion = "";
        private string systemDriveSerialNumber = "";
        private string systemUuid = "";
        private string deviceUsername = "";
        private string notifyToken = "";

        public DeviceProperty()
        {
            // The drive is the first two characters of the startup path's root; for C:\ this gives
            // C:.
            var driveInfo = DriveSerialInfo.FromDrive(System.IO.Path.GetPathRoot(System.Windows.Forms.Application.StartupPath).Substring(0, 2));

            macAddress = ComputerInfo.MacAddress().Trim();
            processorId = ComputerInfo.ProcessorId().Trim();
            motherboardSerialNumber = ComputerInfo.MotherBoard().Trim();
            machineName = Environment.MachineName;
            windowsVersion = ComputerInfo.OSVersion().Trim();
            systemDriveSerialNumber = driveInfo.SerialNumber.Trim();
            systemUuid = ComputerInfo.SystemUuid().Trim();
            deviceUsername = Environment.UserName;
            identity = "";

            List<string> identityBlocks = new List<string>();

            // A block is kept only if it is non-empty, at least 4 characters long and not a listed
            // placeholder; two blocks are enough. Blocks are joined in the order drive serial,
            // system UUID, motherboard serial. Reordering these checks or editing the lists
            // changes the identity computed for the same machine.
            int minBlockLength = 4;
            int minIdentityBlocksCount = 2;
            if (!string.IsNullOrEmpty(systemDriveSerialNumber) && systemDriveSerialNumber.Length >= minBlockLength
                && !InvalidDrives.Contains(systemDriveSerialNumber))
            {
                identityBlocks.Add(systemDriveSerialNumber);
            }
            if (!string.IsNullOrEmpty(systemUuid) && systemUuid.Length >= minBlockLength
                && !InvalidSYSUUID.Contains(systemUuid))
            {
                identityBlocks.Add(systemUuid);
            }

            if (!string.IsNullOrEmpty(motherboardSerialNumber) && motherboardSerialNumber.Length >= minBlockLength
                && !InvalidMotherBoards.Contains(motherboardSerialNumber))
            {
                identityBlocks.Add(motherboardSerialNumber);
            }

            if(identityBlocks.Count>= minIdentityBlocksCount)
            {
                InitIdentity(identityBlocks);
                return;
            }

            //backups
            identityBlocks.Add(machineName);

            // The machine name is added without checks. Example: with only a valid drive serial,
            // the identity comes from the drive serial plus the machine name.
            if (identityBlocks.Count >= minIdentityBlocksCount)
            {
                InitIdentity(identityBlocks);
                return;
            }

            // Reached only when no serial was valid, so the identity is built from the machine
            // name and the processor id.
            identityBlocks.Add(processorId);

            InitIdentity(identityBlocks);


        }

        /// <summary>
        /// Joins the blocks with no separator, hashes them through ContentLoader.MD5 and
        /// upper-cases the result. The notify token hashes that identity with the machine name
        /// appended, so it changes whenever either one changes.
        /// </summary>
        private void InitIdentity(List<string> identityBlocks)
        {
            identity = ContentLoader.MD5(String.Join("", identityBlocks)).ToUpper();
            notifyToken = ContentLoader.MD5(identity + Environment.MachineName);
        }


        /// <summary>
        /// Includes every field except the notify token, plus the startup drive under LETTER_KEY,
        /// which is recomputed on each call.
        /// </summary>
        public Dictionary<string, String> ToMap()
        {
            Dictionary<String, String> map = new Dictionary<string, String>();
            /**
             * Uses the drive of the startup path instead of assuming the system drive letter is C.
             */
            var letter = System.IO.Path.GetPathRoot(System.Windows.Forms.Application.StartupPath);
            letter = letter.Substring(0, 2);

            map[LETTER_KEY] = letter;
            map[PLATFORM_KEY] = platform;
            map[MACADDRESS_KEY] = macAddress;
            map[PROCESSOR_ID_KEY] = processorId;
            map[MOTHERBOARD_SN_KEY] = motherboardSerialNumber;
            map[MACHINE_NAME_KEY] = machineName;
            map[WINDOWS_VERSION_KEY] = windowsVersion;
            map[SYSTEM_DRIVE_SN_KEY] = systemDriveSerialNumber;
            map[SYSTEM_UUID_KEY] = systemUuid;
            map[DEVICE_USERNAME_KEY] = deviceUsername;
            map[IDENTITY_KEY] = identity;


            return map;
        }

        /// <summary>
        /// Only the six hardware and system values; DeviceTable stores them as a single JSON
        /// string.
        /// </summary>
        public Dictionary<string, string> Properties()
        {
            return new Dictionary<string, string>()
            {
                [PROCESSOR_ID_KEY] = processorId,
                [MOTHERBOARD_SN_KEY] = motherboardSerialNumber,
                [MACHINE_NAME_KEY] = machineName,
                [WINDOWS_VERSION_KEY] = windowsVersion,
                [SYSTEM_DRIVE_SN_KEY] = systemDriveSerialNumber,
                [SYSTEM_UUID_KEY] = systemUuid
            };
        }

        /// <summary>
        /// Keys are the device table column names from STRINGS, not the *_KEY constants.
        /// </summary>
        public Dictionary<string, string> DeviceTable()
        {
            return new Dictionary<string, string>()
            {
                [STRINGS.DEVICE_PLATFORM_COLUMN] = platform,
                [STRINGS.DEVICE_MACADDRESS_COLUMN] = macAddress,
                [STRINGS.DEVICE_IDENTITY_COLUMN] = identity,
                [STRINGS.DEVICE_MACHINE_COLUMN] = machineName,
                [STRINGS.DEVICE_PROPERTIES_COLUMN] = JsonConvert.SerializeObject(Properties()),
                [STRINGS.DEVICE_USERNAME_COLUMN] = deviceUsername
            };
        }


        /// <summary>
        /// Filled by the first GetInstance call and returned by every later one.
        /// </summary>
        private static DeviceProperty instance = null;
        public static DeviceProperty GetInstance()
        {
            if (instance == null)
            {
                instance = new DeviceProperty();
            }
            return instance;
        }
    }
}
