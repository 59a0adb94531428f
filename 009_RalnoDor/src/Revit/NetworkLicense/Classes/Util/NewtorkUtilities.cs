/*
 * Collects MAC addresses of local adapters and of a license server reached through a network share
 * path, and tests whether a usable network link exists. Local MACs come from NetworkInterface and
 * are formatted as uppercase hex pairs joined by dashes. That is the same shape
 * BitConverter.ToString gives the server MAC, so the two can be compared as strings. A server MAC
 * is found by taking the host name from a share path, resolving it through DNS and sending an ARP
 * request to each address in turn. Failures in the path-based methods are shown to the user in a
 * localized message box.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Ac.Mui;

namespace RalnoDor.Revit.NetworkLicense.Classes.Util
{
    public static class NewtorkUtilities
    {
        /// <summary>
        /// Win32 ARP request that fills pMacAddr with the hardware address for DestIP; PhyAddrLen
        /// is passed in as the buffer size.
        /// </summary>
        [DllImport("iphlpapi.dll", EntryPoint = "SendARP", ExactSpelling = true)]
        public static extern int SendARP(int DestIP, int SrcIP, [Out] byte[] pMacAddr, ref int PhyAddrLen);

        /// <summary>
        /// Only adapters whose OperationalStatus equals status are included. Adapters with an empty
        /// physical address, and adapters that throw, are skipped, so the list can be empty.
        /// </summary>
        public static List<string> GetAllLocalMACs(OperationalStatus status)
        {
            var retVal = new List<string>();
            try
            {
                foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
                {
                    try
                    {
                        if (nic.OperationalStatus == status)
                        {
                            var str = "";
                            var macs = nic.GetPhysicalAddress().GetAddressBytes();
                            if (macs.Length > 0)
                            {
                                for (var i = 0; i < macs.Length; i++)
                                {
                                    str += macs[i].ToString("X2");

                                    // No dash after the last byte, e.g. bytes 0A 1B 2C 3D 4E 5F
                                    // become "0A-1B-2C-3D-4E-5F".
                                    if (i != macs.Length - 1)
                                    {
                                        str += "-";
                                    }
                                }
                                retVal.Add(str);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            catch
            {
            }
            return retVal;
        }

        public static string GetSeverMAC(IPAddress ipAddress)
        {
            string retVal = null;
            try
            {
                byte[] mac = new byte[6];
                int len = mac.Length;
                // IPAddress.Address throws for IPv6 addresses, which lands in the catch and
                // returns null.
                SendARP((int)ipAddress.Address, 0, mac, ref len);

                retVal = System.BitConverter.ToString(mac, 0, 6);
            }
            catch
            { }
            return retVal;
        }

        public static string GetServerMACFromLanSharePath(string fullSharePath, out string hostName)
        {
            var retVal = "";
            hostName = "";
            try
            {
                // Both slash kinds are split on and empty pieces dropped, so \\fileserver\licenses
                // and //fileserver/licenses both yield the host name fileserver.
                var splitted = fullSharePath.Split(new string[] { "/", "\\" }, StringSplitOptions.RemoveEmptyEntries);
                if (splitted.Length > 0)
                {
                    hostName = splitted[0];

                    var hostEntery = Dns.GetHostEntry(hostName);
                    if (hostEntery.AddressList.Length > 0)
                    {
                        // Stops at the first address whose lookup returns a non-blank string; only
                        // an exception in GetSeverMAC, which yields null, moves on to the next
                        // address.
                        foreach (var address in hostEntery.AddressList)
                        {
                            retVal = GetSeverMAC(address);
                            if (retVal != null && !string.IsNullOrWhiteSpace(retVal))
                            {
                                break;
                            }
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                // hostName may already hold the parsed name when DNS resolution fails; the return
                // value stays empty.
                MessageBox.Show(string.Format(Localization.GetString("messageUnexpectedErrorDuringConnectionToHost"), ex.Message), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            return retVal;
        }

        /// <summary>
        /// Same host-name extraction as above, without any DNS or ARP call; a null path raises in
        /// Split, shows the error box and leaves hostName empty.
        /// </summary>
        public static void GetHostNameFromLanSharePath(string fullSharePath, out string hostName)
        {
            hostName = "";
            try
            {
                var splitted = fullSharePath.Split(new string[] { "/", "\\" }, StringSplitOptions.RemoveEmptyEntries);
                if (splitted.Length > 0)
                {
                    hostName = splitted[0];
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(Localization.GetString("messageUnexpectedErrorDuringConnectionToHost"), ex.Message), CurrentComponent.Component.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public static bool IsNetworkAvailable()
        {
            // Threshold of 1,000,000 bits per second, the unit of NetworkInterface.Speed.
            return IsNetworkAvailable(1000000);
        }

        /// <summary>
        /// Needs the OS to report connectivity, then at least one adapter that is up, is not
        /// loopback or tunnel, is at least minimumSpeed fast, and has no "virtual" in its name or
        /// description in any letter case.
        /// </summary>
        public static bool IsNetworkAvailable(long minimumSpeed)
        {
            if (!NetworkInterface.GetIsNetworkAvailable())
            {
                return false;
            }

            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                // discard because of standard reasons
                if ((nic.OperationalStatus != OperationalStatus.Up) ||
                    (nic.NetworkInterfaceType == NetworkInterfaceType.Loopback) ||
                    (nic.NetworkInterfaceType == NetworkInterfaceType.Tunnel))
                {
                    continue;
                }

                // this allow to filter modems, serial, etc.
                if (nic.Speed < minimumSpeed)   // 1 Mb
                {
                    continue;
                }

                // discard virtual cards (virtual box, virtual pc, etc.)
                if ((nic.Description.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) >= 0) ||
                    (nic.Name.IndexOf("virtual", StringComparison.OrdinalIgnoreCase) >= 0))
                {
                    continue;
                }

                return true;
            }

            return false;
        }
    }
}
