/*
 * Handles the license: LicenseStore saves a license string under a per-user registry key and
 * validates it when loading. Validation goes through LicenseKeyValidator.DecodeLicense. It splits
 * the license into a key half and a machine half, parses each half into words with KeyParser,
 * combines each word pair through BinaryAdder, and produces both a key text and a machine code. A
 * license passes only when that machine code equals MachineId.GetMachineId() on the current
 * computer. HasKeyFormat separately checks key text shaped as dash-separated groups of seven
 * letters or digits.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Dalronia.Xml2PDF.Workstation.Licensing
{
    internal static class BinaryAdder
    {
        /// <summary>
        /// Each of the 32 bit positions goes through AddBits on its own, and the result at position
        /// i is written to bit i of both sum and carry.
        /// </summary>
        public static void AddWithCarry(uint left, uint right, ref uint sum, ref uint carry)
        {
            int bitCount = 32;
            System.Collections.BitArray leftBits = ToBitArray(left);
            System.Collections.BitArray rightBits = ToBitArray(right);
            System.Collections.BitArray sumBits = new System.Collections.BitArray(bitCount);
            System.Collections.BitArray carryBits = new System.Collections.BitArray(bitCount);

            for (int i = 0; i < bitCount; i++)
            {
                bool sumBit = false;
                bool carryBit = false;
                AddBits(leftBits.Get(i), rightBits.Get(i), ref sumBit, ref carryBit);
                sumBits.Set(i, sumBit);
                carryBits.Set(i, carryBit);
            }

            // BitArray.CopyTo packs bit i into bit i of the int, so casting to uint gives back the
            // same bit pattern.
            int[] words = new int[2];
            sumBits.CopyTo(words, 0);
            carryBits.CopyTo(words, 1);
            sum = (uint)words[0];
            carry = (uint)words[1];
        }

        /// <summary>
        /// The four if blocks cover the four input combinations, and exactly one matches, so both
        /// outputs are always assigned.
        /// </summary>
        private static void AddBits(bool left, bool right, ref bool sum, ref bool carry)
        {
            if (!left && !right)
            {
                sum = true;
                carry = false;
            }
            if (!left)
            {
                if (right)
                {
                    sum = true;
                    carry = true;
                }
            }
            if (left && !right)
            {
                sum = false;
                carry = true;
            }
            if (left)
            {
                if (right)
                {
                    sum = false;
                    carry = false;
                }
            }
        }

        /// <summary>
        /// Fills bits least significant first: for example, 5 (binary 101) sets bits 0 and 2.
        /// </summary>
        private static System.Collections.BitArray ToBitArray(uint number)
        {
            uint value = number;
            int remaining = 32;
            int i = 0;
            System.Collections.BitArray bits = new System.Collections.BitArray(remaining);

            while (remaining > 0)
            {
                bits.Set(i++, (value & 1) == 1);
                value >>= 1;
                remaining--;
            }

            return bits;
        }

        private static uint FromBitArray(System.Collections.BitArray bits)
        {
            int[] words = new int[1];
            bits.CopyTo(words, 0);
            return (uint)words[0];
        }
    }

    internal static class LicenseStore
    {
        private const string LicenseValueName = "License";
        /// <summary>
        /// The registry key path is built from the application's company and product names, under
        /// HKEY_CURRENT_USER.
        /// </summary>
        private static string RegistryPath
        {
            get
            {
                return "Software\\" +
                    System.Windows.Forms.Application.CompanyName +
                    "\\" + System.Windows.Forms.Application.ProductName;
            }
        }

        public static void SaveLicense(string license)
        {
            Microsoft.Win32.RegistryKey key =
                Microsoft.Win32.Registry.CurrentUser;

            // CreateSubKey opens the key for writing, creating it if needed; an existing License
            // value is overwritten.
            key = key.CreateSubKey(RegistryPath);
            key.SetValue(LicenseValueName, license);
            key.Close();
        }

        /// <summary>
        /// Reports only whether a valid license is stored and discards the decoded key.
        /// </summary>
        public static bool TryLoadLicense()
        {
            string key = string.Empty;
            return TryLoadLicense(ref key);
        }

        public static bool TryLoadLicense(ref string licenseKey)
        {
            Microsoft.Win32.RegistryKey key =
                Microsoft.Win32.Registry.CurrentUser;

            key = key.OpenSubKey(RegistryPath);

            // A missing registry key means no license, not an error.
            if (key == null)
            {
                return false;
            }

            object value = key.GetValue(LicenseValueName, null);

            // A value stored with a non-string registry type is treated as absent.
            if (value == null || !(value is string))
            {
                return false;
            }

            string license = value as string;
            return TryValidateLicense(license, ref licenseKey);
        }

        public static bool TryValidateLicense(string license, ref string licenseKey)
        {
            string decodedKey = string.Empty;
            string machineCode = string.Empty;

            // Any exception during decoding, such as Substring on a string that is too short,
            // makes the license invalid instead of propagating.
            try
            {
                LicenseKeyValidator.DecodeLicense(license, ref decodedKey, ref machineCode);
            }
            catch (System.Exception)
            {
                return false;
            }

            // licenseKey is assigned only on success; on failure the caller's value is left as it
            // was.
            if (machineCode == MachineId.GetMachineId())
            {
                licenseKey = decodedKey;
                return true;
            }

            return false;
        }
    }

    internal static class MachineId
    {
        /// <summary>
        /// Uses the first interface in GetAllNetworkInterfaces order that is up, is not loopback
        /// and has a non-empty physical address; returns empty when none qualifies.
        /// </summary>
        public static string GetMachineId()
        {
            System.Net.NetworkInformation.NetworkInterface[] networkInterfaces =
                System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();

            foreach (System.Net.NetworkInformation.NetworkInterface networkInterface in networkInterfaces)
            {
                if (networkInterface.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up &&
                    networkInterface.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback &&
                    (!string.IsNullOrEmpty(networkInterface.GetPhysicalAddress().ToString())))
                {
                    System.Text.StringBuilder builder = new System.Text.StringBuilder();
                    string address = networkInterface.GetPhysicalAddress().ToString();

                    for (int i = 0; i < address.Length; i++)
                    {
                        char c = address[i];
                        // Keeps letters and digits only, dropping any separators from the address
                        // text.
                        if (char.IsLetterOrDigit(c))
                        {
                            builder.Append(c);
                        }
                    }

                    return builder.ToString();
                }
            }

            return string.Empty;
        }
    }

    internal static class LicenseKeyValidator
    {
        private const ushort XorMask = 0x11;
        private const int KeyGroupCount = 0x06;

        public static string ComputeMachineCode()
        {
            string machineId = MachineId.GetMachineId();
            System.Text.StringBuilder builder = new
                System.Text.StringBuilder();

            // Each character is XORed with the mask and written as a decimal number padded to at
            // least three digits, so a 12-character id gives 36 digits.
            foreach (char c in machineId)
            {
                int code = c ^ XorMask;
                string digits = code.ToString().PadLeft(3, '0');
                builder.Append(digits);
            }

            return builder.ToString();
        }

        public static bool IsValidKey(string licenseKey)
        {
            return HasKeyFormat(licenseKey, KeyGroupCount);
        }

        public static bool IsValidLongKey(string licenseKey)
        {
            return HasKeyFormat(licenseKey, (int)(KeyGroupCount * 2));
        }

        /// <summary>
        /// Splits on '-' and needs exactly groupCount groups of seven letters or digits; six groups
        /// make 6 × 7 + 5 dashes = 47 characters.
        /// </summary>
        private static bool HasKeyFormat(string text, int groupCount)
        {
            string[] groups = text.Split('-');
            if (groups.Length != groupCount) { return false; }

            foreach (string group in groups)
            {
                if (group.Length != 7) { return false; }

                foreach (char c in group)
                {
                    if (!char.IsLetterOrDigit(c)) { return false; }
                }
            }
            return true;
        }

        public static void DecodeLicense(string license, ref string licenseKey, ref string machineCode)
        {
            System.Text.StringBuilder keyBuilder =
                new System.Text.StringBuilder();

            System.Text.StringBuilder machineBuilder =
                new System.Text.StringBuilder();

            // 6 × 8 − 1 = 47 is the length of six seven-character groups joined by five dashes.
            int halfLength = KeyGroupCount * 8 - 1;

            string keyPart = license.Substring(0, halfLength);
            // The machine half starts at 48, skipping one separator character, so the license must
            // be at least 95 characters long.
            string machinePart = license.Substring(halfLength + 1, halfLength);

            uint[] keyWords = KeyParser.Parse(keyPart);
            uint[] machineWords = KeyParser.Parse(machinePart);

            KeyParser.KeyEncoder encoder = new KeyParser.KeyEncoder();

            // Pair i of key and machine words yields key group i from the sum and two or more hex
            // characters of the machine code from the carry.
            for (int i = 0; i < KeyGroupCount; i++)
            {
                uint keyWord = keyWords[i];
                uint machineWord = machineWords[i];
                uint sum = 0;
                uint carry = 0;

                BinaryAdder.AddWithCarry(keyWord, machineWord, ref sum, ref carry);
                keyBuilder.Append(encoder.Encode(sum));

                // Dashes go between groups only, never after the last one.
                if (i < KeyGroupCount - 1)
                {
                    keyBuilder.Append("-");
                }

                // {0:X} writes uppercase hex padded to at least two digits; a carry above 0xFF
                // adds more digits, so the machine code's length depends on the carries.
                machineBuilder.Append(string.Format("{0:X}", carry).PadLeft(2, '0'));
            }

            licenseKey = keyBuilder.ToString();
            machineCode = machineBuilder.ToString();
        }
    }
}
