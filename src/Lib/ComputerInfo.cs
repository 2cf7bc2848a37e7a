/*
 * Reads hardware and operating-system details through WMI and turns them into strings. The two
 * Fetcher overloads do all querying: each opens a WMI class, walks its instances and returns the
 * first instance's non-empty value, either of one property or of several joined by a separator.
 * The named accessors just pick a class and properties from ComputerInfoParameter, the Clean
 * methods reshape one accessor's result, and AllInfo2 gathers eight results into a dictionary.
 * Nothing is cached, so every call runs fresh queries, and the fetchers turn failures into empty
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text.RegularExpressions;

namespace  Lib
{
	public class ComputerInfo
	{
	    /// <summary>
	    /// Returns the first instance's trimmed value of wmiProperty, skipping instances that lack
	    /// the property, hold null or give an empty string after trimming. A blank class or
	    /// property name returns empty at once. An error on one instance skips only that instance;
	    /// any other error ends in an empty result.
	    /// </summary>
	    public static string Fetcher(string wmiClass, string wmiProperty)
	    {
	        if (string.IsNullOrWhiteSpace(wmiClass) || string.IsNullOrWhiteSpace(wmiProperty))
	            return string.Empty;

	        try
	        {
	            using (var managementClass = new ManagementClass(wmiClass))
	            {
	                using (var managementObjects = managementClass.GetInstances())
	                {
	                    if (managementObjects == null)
	                        return string.Empty;

	                    foreach (ManagementObject managementObject in managementObjects)
	                    {
	                        try
	                        {
	                            if (managementObject == null)
	                                continue;
	                            // Names are compared with ==, so the match is case-sensitive;
	                            // checking first avoids indexing a property the instance does not
	                            // have.
	                            if (!managementObject.Properties.Cast<PropertyData>()
	                                    .Any(p => p.Name == wmiProperty))
	                                continue;
	                            var value = managementObject[wmiProperty];
	                            if (value == null)
	                                continue;
	                            var result = value.ToString()?.Trim();
	                            if (!string.IsNullOrEmpty(result))
	                                return result;
	                        }
	                        catch
	                        {
	                            // ignore this instance and continue
	                        }
	                    }
	                }
	            }
	        }
	        catch
	        {
	            // fallback silently
	        }

	        return string.Empty;
	    }

	    /// <summary>
	    /// For each instance, joins the trimmed values of the listed properties in order, adding
	    /// separator only once the result is non-empty; blank names, missing properties and null
	    /// values are skipped. The first instance whose joined text is non-empty wins. For example,
	    /// values "A" and "B" give "A B" with separator " " and "AB" with the default empty
	    /// separator.
	    /// </summary>
	    public static string Fetcher(string wmiClass, string[] wmiProperties, string separator = "")
	    {
	        if (string.IsNullOrWhiteSpace(wmiClass) || wmiProperties == null || wmiProperties.Length == 0)
	            return string.Empty;

	        try
	        {
	            using (var managementClass = new ManagementClass(wmiClass))
	            {
	                using (var managementObjects = managementClass.GetInstances())
	                {
	                    if (managementObjects == null)
	                        return string.Empty;

	                    foreach (ManagementObject managementObject in managementObjects)
	                    {
	                        // Declared outside the try, so if reading one property throws, the
	                        // parts joined before it are still returned when non-empty.
	                        string result = string.Empty;

	                        try
	                        {
	                            if (managementObject == null)
	                                continue;

	                            foreach (string prop in wmiProperties)
	                            {
	                                if (string.IsNullOrWhiteSpace(prop))
	                                    continue;
	                                if (!managementObject.Properties.Cast<PropertyData>()
	                                        .Any(p => p.Name == prop))
	                                    continue;

	                                var value = managementObject[prop];
	                                if (value != null)
	                                {
	                                    if (result.Length > 0)
	                                        result += separator;
	                                    result += value.ToString()?.Trim();
	                                }
	                            }
	                        }
	                        catch
	                        {
	                            // ignore this instance and continue
	                        }

	                        if (!string.IsNullOrEmpty(result))
	                            return result;
	                    }
	                }
	            }
	        }
	        catch
	        {
	            // fallback silently
	        }

	        return string.Empty;
	    }

	    public static string MotherBoard()
		{
			return Fetcher(ComputerInfoParameter.Win32_BaseBoard, ComputerInfoParameter.Manufacturer);
		}

		public static string Bios()
		{
			// The empty separator runs the manufacturer straight into the version text, and
			// CleanBios searches that combined string.
			return Fetcher(ComputerInfoParameter.Win32_BIOS, new[]{ComputerInfoParameter.Manufacturer, ComputerInfoParameter.SMBIOSBIOSVersion},string.Empty);
		}

		public static string ProcessorId()
		{
			return Fetcher(ComputerInfoParameter.Win32_Processor, ComputerInfoParameter.ProcessorId);
		}

		public static string ProcessorFull()
		{
			return Fetcher(ComputerInfoParameter.Win32_Processor, new[]{ComputerInfoParameter.Name, ComputerInfoParameter.ProcessorId});
		}

		public static string DiskDrive()
		{
			return Fetcher(ComputerInfoParameter.Win32_DiskDrive, ComputerInfoParameter.Manufacturer);
		}

		public static string MacAddress()
		{
			return Fetcher(ComputerInfoParameter.Win32_NetworkAdapterConfiguration, ComputerInfoParameter.MacAddress);
		}

		public static string OSVersion()
		{
			return Fetcher(ComputerInfoParameter.Win32_OperatingSystem, new[]{ComputerInfoParameter.Caption, ComputerInfoParameter.OSArchitecture}, " ");
		}

		public static string SystemUuid()
		{
			return Fetcher(ComputerInfoParameter.Win32_ComputerSystemProduct, ComputerInfoParameter.UUID);
		}
		public static string VideoController()
		{
			return Fetcher(ComputerInfoParameter.Win32_VideoController, new[]{ComputerInfoParameter.Name},string.Empty);
		}
		public static string USBController()
		{
			return Fetcher(ComputerInfoParameter.Win32_USBController, new[]{ComputerInfoParameter.Name},string.Empty);
		}
		public static string SoundDevice()
		{
			return Fetcher(ComputerInfoParameter.Win32_SoundDevice, new[]{ComputerInfoParameter.Name},string.Empty);
		}
		
		public static string Battery()
		{
			return Fetcher(ComputerInfoParameter.Win32_Battery, new[]{ComputerInfoParameter.Name},string.Empty);
		}

		public static string AddressWidth()
		{
			return Fetcher(ComputerInfoParameter.Win32_Processor, ComputerInfoParameter.AddressWidth);
		}
		

		public static string CleanBios()
		{
			string bios = Bios();
			
			if (string.IsNullOrEmpty(bios))
			{
				bios = string.Empty;
			}
			else
			{
				// Keeps the whole match, including the word Ver, so text containing "Ver 1.23"
				// becomes "VER 1.23" after the ToUpper below; without a match the full text is
				// only upper-cased.
				Match m = Regex.Match(bios, @"Ver\s+(\d+\.\d+)", RegexOptions.IgnoreCase);
				
				if (m.Success)
				{
					bios = m.Value;
				}
			}

			return bios.ToUpper();
		}

		public static string CleanProcessor()
		{
			var p = ProcessorFull();
			
			if (string.IsNullOrEmpty(p))
			{
				return string.Empty;
			}
			
			p = p.Trim();
			
			// Strings of 20 characters or fewer come back whole; longer ones lose their last 17
			// characters, so a 40-character string keeps its first 23.
			if (p.Length < 21)
			{
				return p;
			}
			
			
			var l = p.Length;
			return p.Substring(0, l - 17);
		}

		public static string CleanDiskDrive()
		{
			string dd = DiskDrive();

			if (string.IsNullOrEmpty(dd))
			{
				return string.Empty;
			}

			// The prefix test runs on trimmed, upper-cased text, while the regex runs on the
			// untrimmed original with IgnoreCase; text starting with neither prefix is returned
			// unchanged.
			if (dd.Trim().ToUpper().StartsWith(ComputerInfoParameter.IDE_INTERFACE_TYPE))
			{
				// Captures the text between the first "Drive" plus whitespace and the last "IDE
				// Interface" on that line, since .* is greedy; without a match dd stays as read.
				Match m = Regex.Match(dd, @"Drive\s+(.*)IDE Interface", RegexOptions.IgnoreCase);
				
				if (m.Success)
				{
					dd = m.Groups[1].Value;
					if (dd.Contains(Environment.NewLine))
					{
						string[] arr = dd.Split(new string[]{Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries);
						
						if (arr.Length > 1)
						{
							dd = arr[1];
						}
					}
				}
			}
			else if (dd.Trim().ToUpper().StartsWith(ComputerInfoParameter.SCSI_INTERFACE_TYPE))
			{
				Match m = Regex.Match(dd, @"Drive\s+(.*)SCSI Disk Device", RegexOptions.IgnoreCase);
				
				if (m.Success)
				{
					dd = m.Groups[1].Value;
					
					if (dd.Contains(Environment.NewLine))
					{
						string[] arr = dd.Split(new string[]{Environment.NewLine}, StringSplitOptions.RemoveEmptyEntries);
						
						if (arr.Length > 1)
						{
							dd = arr[1];
						}
					}
				}
			}
			return dd;
		}

		/// <summary>
		/// Runs one fetch per key in the order listed, each its own WMI query; values are raw, not
		/// passed through the Clean methods, and an empty string marks a value that could not be
		/// read. The keys must stay distinct, because a repeated key makes the collection
		/// initializer throw.
		/// </summary>
		public static Dictionary<string, string> AllInfo2()
		{
			return new Dictionary<string, string>{
				{ ComputerInfoParameter.MOTHERBOARD_KEY,MotherBoard()},
				{ ComputerInfoParameter.BIOS_KEY, Bios()},
				{ ComputerInfoParameter.CPU_KEY, ProcessorFull()},
				{ ComputerInfoParameter.HARD_DISK_KEY, DiskDrive()},
				{ ComputerInfoParameter.VIDEO_CONTROLLER_KEY, VideoController()},
				{ ComputerInfoParameter.USB_KEY, USBController()},
				{ ComputerInfoParameter.SOUND_KEY, SoundDevice()},
				{ ComputerInfoParameter.ADDRESS_WIDTH_KEY, AddressWidth()}
			};
		}

		
	}
}
