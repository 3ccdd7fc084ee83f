/*
 * Returns the physical address of the first network interface that is up, isn't a loopback and
 * reports a non-empty address, taking the interfaces in the order the system lists them. Only the
 * letters and digits of the address text are kept, and an empty string is returned when no
 * interface qualifies.
 */
using System;
using System.Text;
using System.Security.Principal;

using Dalronia.Collections;
using Dalronia.Xml;

namespace Dalronia.Xml2PDF.Workstation2009.Hardware
{
    /// <summary>
    /// Reads the physical address of the first active network adapter.
    /// </summary>
    internal static class MacAddressHelper
    {
        public static string GetMacAddress()
        {
            System.Net.NetworkInformation.NetworkInterface[] interfaces = System.Net.NetworkInformation.NetworkInterface.GetAllNetworkInterfaces();
            foreach (System.Net.NetworkInformation.NetworkInterface networkInterface in interfaces)
            {
                if (networkInterface.OperationalStatus == System.Net.NetworkInformation.OperationalStatus.Up && networkInterface.NetworkInterfaceType != System.Net.NetworkInformation.NetworkInterfaceType.Loopback && !String.IsNullOrEmpty(networkInterface.GetPhysicalAddress().ToString()))
                {
                    System.Text.StringBuilder builder = new System.Text.StringBuilder();
                    String address = networkInterface.GetPhysicalAddress().ToString();
                    // Keeping only letters and digits drops any separators, so a text like
                    // "00-1A-2B" would become "001A2B".
                    for (int index = 0; index < address.Length; index++)
                    {
                        char character = address[index];
                        if (Char.IsLetterOrDigit(character))
                            builder.Append(character);
                    }
                    return builder.ToString();

                }
            }
            return String.Empty;
        }
    }

}
