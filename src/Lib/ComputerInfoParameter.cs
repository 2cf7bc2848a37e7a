/*
 * Holds the string constants that ComputerInfo passes to WMI and uses in its results: class names,
 * property names, dictionary keys for AllInfo2 and the interface prefixes that CleanDiskDrive
 * tests.
 */
namespace  Lib
{
	public class ComputerInfoParameter
	{
		/// <summary>
		/// WMI class names handed to ManagementClass by the Fetcher overloads; a misspelt name
		/// makes the fetch return an empty string.
		/// </summary>
		public const string Win32_Processor = "Win32_Processor";
		public const string Win32_BaseBoard = "Win32_BaseBoard";
		public const string Win32_VideoController = "Win32_VideoController";
		public const string Win32_DiskDrive = "Win32_DiskDrive";
		public const string Win32_BIOS = "Win32_BIOS";
		public const string Win32_USBController = "Win32_USBController";
		public const string Win32_SoundDevice = "Win32_SoundDevice";
		public const string Win32_Battery = "Win32_Battery";
		public const string Win32_NetworkAdapterConfiguration = "Win32_NetworkAdapterConfiguration";
		public const string Win32_OperatingSystem = "Win32_OperatingSystem";
		public const string Win32_PhysicalMedia = "Win32_PhysicalMedia";
		public const string Win32_ComputerSystemProduct = "Win32_ComputerSystemProduct";
		
		/// <summary>
		/// Property names must match WMI's spelling and case exactly, because Fetcher finds them
		/// with a case-sensitive == comparison.
		/// </summary>
		public const string ProcessorId = "ProcessorId";
		public const string Name = "Name";
		public const string Manufacturer = "Manufacturer";
		public const string MaxClockSpeed = "MaxClockSpeed";
		public const string SMBIOSBIOSVersion = "SMBIOSBIOSVersion";
		public const string IdentificationCode = "IdentificationCode";
		public const string SerialNumber = "SerialNumber";
		public const string Model = "Model";
		public const string DriverVersion = "DriverVersion";
		public const string Signature = "Signature";
		public const string TotalHeads = "TotalHeads";
		public const string DeviceID = "DeviceID";
		public const string PNPDeviceID = "PNPDeviceID";
		public const string AddressWidth = "AddressWidth";
		public const string InterfaceType = "InterfaceType";
		public const string MacAddress = "MacAddress";
		public const string Caption = "Caption";
		public const string OSArchitecture = "OSArchitecture";
		public const string UUID = "UUID";

		/// <summary>
		/// Short keys of the dictionary AllInfo2 builds; each must be unique among the keys it
		/// uses.
		/// </summary>
		public const string BIOS_KEY = "bios";
		public const string CPU_KEY = "cpu";
		public const string HARD_DISK_KEY = "hd";
		public const string VIDEO_CONTROLLER_KEY = "vc";
		public const string MOTHERBOARD_KEY = "mb";
		public const string SOUND_KEY = "sound";
		public const string BATTERY_KEY = "battery";
		public const string USB_KEY = "usb";
		public const string ADDRESS_WIDTH_KEY = "aw";
		/// <summary>
		/// Matched with StartsWith against trimmed, upper-cased text, so these must stay upper-case
		/// to match at all.
		/// </summary>
		public const string IDE_INTERFACE_TYPE = "IDE";
		public const string SCSI_INTERFACE_TYPE = "SCSI";
	}
}
