/*
 * Validates, normalizes and generates activation keys against the alphabet from StringTable.wtg().
 * GenerateDeviceKey hashes app identifiers together with the device hash from Chat.DeviceInfo and
 * turns the hash into a key with ActivationKey.GenerateKey. It then appends a normalized suffix
 * built from AuthorId, GetCheckCharacter and SmsParserNumber. ApiResponse uses IsValidKey12 to
 * decide whether a server-sent key goes to activation.
 */
using App.Controls;
using Chat;
using Dialogs;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;

namespace App.Navigation
{
    static class DeviceInfo
    { 
        public const string Win32_Processor = "Win32_Processor";
        public const string UniqueId = "UniqueId";
        public const string ProcessorId = "ProcessorId";
        public const string Name = "Name";
        public const string Manufacturer = "Manufacturer";
        public const string MaxClockSpeed = "MaxClockSpeed";

        public const string SMBIOSBIOSVersion = "SMBIOSBIOSVersion";

        public const string IdentificationCode = "IdentificationCode";
        public const string SerialNumber = "SerialNumber";
        public const string Win32_BaseBoard = "Win32_BaseBoard";
        public const string Model = "Model";

        public const string Win32_VideoController = "Win32_VideoController";
        public const string DriverVersion = "DriverVersion";
        public const string Win32_DiskDrive = "Win32_DiskDrive";
        public const string Signature = "Signature";
        public const string TotalHeads = "TotalHeads";

        public const string CodeAlphabet = "23456789ABCDEFGHJKLMNPQRSTUVWXYZ";

        public const string Win32_BIOS = "Win32_BIOS";

        public const string Win32_USBController = "Win32_USBController";
        public const string DeviceId = "DeviceId";

        public const string BiosPrefix = "bios";
        public const string CpuPrefix = "cpu";
        public const string DiskPrefix = "hd";
        public const string VideoPrefix = "vc";
        public const string BoardPrefix = "mb";
        public const string RamPrefix = "ram";
        public const string UsbPrefix = "usb";

        public const int KeyLength = 12;

        public const int ShortKeyLength = 10;

        /// <summary>
        /// Valid only if non-empty, exactly 12 characters, and made only of characters in
        /// StringTable.wtg(). String.Contains(char) compares ordinally, so case matters.
        /// </summary>
        public static bool IsValidKey12(string val)
        {
            if(string.IsNullOrEmpty(val))
            {
                return false;
            }
            if(val.Length != 12)
            {
                return false;
            }
            foreach (var ch in val)
            {
                if (!StringTable.wtg().Contains(ch))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same rules as IsValidKey12, with a length of ShortKeyLength, 10.
        /// </summary>
        public static bool IsValidKey10(string val)
        {
            if (string.IsNullOrEmpty(val))
            {
                return false;
            }
            if (val.Length != ShortKeyLength)
            {
                return false;
            }
            foreach (var ch in val)
            {
                if (!StringTable.wtg().Contains(ch))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Uppercases the input, keeps alphabet characters and replaces each other character, so
        /// the output is as long as the input; a null val throws at ToUpper.
        /// </summary>
        public static string NormalizeKey(string val)
        {
            val = val.ToUpper();
            string result = StringTable.GetString3();
            int charLength = StringTable.wtg().Length;
            foreach (var ch in val)
            {
                if(StringTable.wtg().Contains(ch)) 
                {
                    result = result + ch;
                } else
                {
                    // For a digit missing from the alphabet, '0' gives index 0 and '1' gives index
                    // 1. A character below '0' gives a negative remainder in C#, and the index
                    // lookup then throws.
                    int index = ((ch - '0') % charLength);
                    result = result + StringTable.wtg()[index];
                }
            }
            return result;
        } 

        /// <summary>
        /// Maps the last character of AppState.RegistryFolderName through a fixed ten-entry table
        /// of StringTable values. A character not in the table gives StringTable.GetString17(), and
        /// an empty RegistryFolderName makes Substring throw.
        /// </summary>
        public static string GetCheckCharacter()
        {
            Dictionary<string, string> map = new Dictionary<string, string>();
            map[StringTable.GetString11()] = StringTable.GetString17();
            map[StringTable.GetString14()] = StringTable.GetString21();
            map[StringTable.GetString17()] = StringTable.GetString13();
            map[StringTable.GetString21()] = StringTable.GetString16();
            map[StringTable.GetString13()] = StringTable.GetString20();
            map[StringTable.GetString16()] = StringTable.GetString12();
            map[StringTable.GetString20()] = StringTable.GetString15();
            map[StringTable.GetString12()] = StringTable.GetString19();
            map[StringTable.GetString15()] = StringTable.ssa();
            map[StringTable.GetString19()] = StringTable.srr();
            string lastLicenseChar = AppState.RegistryFolderName.Substring(AppState.RegistryFolderName.Length - 1);
            if(!map.ContainsKey(lastLicenseChar))
            {
                return StringTable.GetString17();
            }
            return map[lastLicenseChar];
        }

        public static string GenerateDeviceKey()
        {
            // If the device hash and KeyStore.ife() are both empty, a random 12-character id is
            // used, so the key then differs on each call.
            string deviceID = Chat.DeviceInfo.GetInstance().DeviceHash + KeyStore.ife();
            if (deviceID.Length == 0)
            {
                deviceID = EnumerableExtensions.RandomString(12);
            }
            string crypted = Hasher.eoe(AppState.BaseUrl + AppState.RegistryFolderName + deviceID + AppState.AuthorId);
            // Drops the first two characters of the generated key before appending the suffix.
            // AuthorId needs at least three characters and SmsParserNumber at least one, or
            // Substring throws.
            return (ActivationKey.GenerateKey(crypted.ToUpper()).Substring(2) + NormalizeKey(AppState.AuthorId.Substring(0, 3) + GetCheckCharacter() + AppState.SmsParserNumber.Substring(0, 1)));
        }

        /// <summary>
        /// Returns true only when Chat.DeviceInfo has a non-empty DeviceHash; any exception while
        /// reading it gives false.
        /// </summary>
        public static bool HasUserName()
        {
            try
            {
                bool hd = !string.IsNullOrEmpty(Chat.DeviceInfo.GetInstance().DeviceHash);
                return hd;
            }
            catch (Exception)
            {
                
            }
            return false;
        }
    }
}
