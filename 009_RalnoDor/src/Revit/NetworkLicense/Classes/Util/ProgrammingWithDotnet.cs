/*
 * Gathers MAC addresses from other machines by three routes: a direct ARP request, the system ping
 * and arp tools, and an SNMP walk. MacAddressResolver sends one ARP request for an IPv4 address
 * and shows any failure in a message box. MacAddressLookup.GetClientMac pings the address so the
 * local ARP cache can hold it, then reads the entry back from arp -a output. GetRemoteMAC
 * repeatedly sends hand-built SNMPv1 get-next requests through SNMP.SendRequest and reads each
 * reply's value at fixed byte offsets. It then uses getnextMIB to continue from the returned OID
 * until the walk leaves the starting subtree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace RalnoDor.Revit.NetworkLicense.Classes.Util
{
    public static class MacAddressResolver
    {
        [DllImport("Iphlpapi.dll", EntryPoint = "SendARP")]
        internal static extern int SendArp(int destIpAddress, int srcIpAddress, [Out] Byte[] macAddress, ref Int32 macAddressLength);

        public static System.Net.NetworkInformation.PhysicalAddress GetMACFromNetworkComputer(IPAddress ipAddress)
        {
            try
            {
                // The throw is caught below, so a non-IPv4 address shows this message and returns
                // null.
                if (ipAddress.AddressFamily != AddressFamily.InterNetwork)
                    throw new ArgumentException("The remote system only supports IPv4 addresses");

                int destIpAddress = ConvertIPToInt32(ipAddress);
                int srcIpAddress = ConvertIPToInt32(ipAddress);

                var macAddress = new byte[6];
                int macAddressLength = macAddress.Length;
                // A nonzero result is turned into a Win32Exception, which the catch shows in a
                // message box before returning null.
                if (SendArp(destIpAddress, srcIpAddress, macAddress, ref macAddressLength) != 0)
                    throw new Win32Exception(Marshal.GetLastWin32Error());

                return new System.Net.NetworkInformation.PhysicalAddress(macAddress);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// BitConverter.ToInt32 reads the four address bytes in array order, so the int's bytes in
        /// memory keep the address's octet order.
        /// </summary>
        private static int ConvertIPToInt32(IPAddress apAddress)
        {
            var lbFourOctetsOfAnAddress = apAddress.GetAddressBytes();
            return BitConverter.ToInt32(lbFourOctetsOfAnAddress, 0);
        }
    }

    public class MacAddressLookup
    {
        /// <summary>
        /// Get Remote MAC Address
        /// Send request to specified address over the network
        /// Enable SNMP Service
        /// </summary>
        public static List<string> GetRemoteMAC(string host, string community)
        {
            var retVal = new List<string>();
            try
            {
                int a;
                int b0;
                int str;
                int str1;
                string o;
                SNMP obj = new SNMP();
                // The walk starts at this OID and continues only while returned OIDs begin with
                // it.
                string mib = "1.3.6.1.2.1.17.4.3.1.1";

                int a1 = mib.Length;
                byte[] result = new byte[1024];

                o = mib;
                while (true)
                {
                    result = obj.SendRequest("getnext", host, community, o);
                    // Offsets assume a reply with single-byte lengths and a three-byte request-id
                    // element. With community length a = 6, result[29] is the OID length b0,
                    // result[31 + b0] is the value length, and the value bytes start at 32 + b0.
                    a = Convert.ToInt16(result[6]);
                    b0 = Convert.ToInt16(result[23 + a]);
                    str1 = Convert.ToInt16(result[25 + a + b0]);
                    str = 26 + a + b0;
                    // Formats the value bytes as dash-separated hex, so six bytes give a
                    // 17-character MAC.
                    var mac = BitConverter.ToString(result, str, str1);
                    o = obj.getnextMIB(result);
                    // A returned OID outside the starting subtree ends the walk. A reply too short
                    // for Substring or the fixed offsets throws, and the catch returns what was
                    // collected so far.
                    if (!(o.Substring(0, a1) == mib))
                        break;
                    else
                    {
                        Console.WriteLine("{0} = {1}", o, mac);
                        retVal.Add(mac);
                    }
                }
            }
            catch
            { }
            return retVal;
        }

        public static string GetClientMac(string IPAddress)
        {
            string strClientMac = string.Empty;
            //Usage of an ARP -A
            try
            {
                System.Net.IPAddress parsedAddress;
                if (!System.Net.IPAddress.TryParse(IPAddress, out parsedAddress))
                {
                    return strClientMac;
                }
                // The normalized text is what gets searched for in the arp output below.
                IPAddress = parsedAddress.ToString();

                // The ping output is not read; running ping first gives the system a chance to put
                // the address in its ARP cache before arp -a is queried.
                ProcessStartInfo objProcessStartInfo = new ProcessStartInfo("ping", IPAddress);
                objProcessStartInfo.CreateNoWindow = true;
                objProcessStartInfo.RedirectStandardInput = false;
                objProcessStartInfo.RedirectStandardOutput = false;
                objProcessStartInfo.Arguments = IPAddress;
                objProcessStartInfo.UseShellExecute = false;
                Process objProcess = Process.Start(objProcessStartInfo);
                objProcess.WaitForExit();
                objProcessStartInfo = new ProcessStartInfo("arp", "-a " + IPAddress);
                objProcessStartInfo.CreateNoWindow = false;
                objProcessStartInfo.RedirectStandardInput = false;
                objProcessStartInfo.RedirectStandardOutput = true;
                objProcessStartInfo.Arguments = "-a " + IPAddress;
                objProcessStartInfo.UseShellExecute = false;
                objProcess = Process.Start(objProcessStartInfo);
                string outPut = string.Empty;
                while (!objProcess.StandardOutput.EndOfStream)
                {
                    outPut += objProcess.StandardOutput.ReadLine();
                }
                objProcess.WaitForExit();
                // Output lines are joined and stripped of spaces, so the entry becomes the IP
                // immediately followed by the MAC. The 17 characters after the IP are then a
                // dashed six-byte MAC such as 00-1a-2b-3c-4d-5e.
                outPut = outPut.Replace(" ", "");
                strClientMac = outPut.Substring(outPut.IndexOf(IPAddress) + IPAddress.Length, 17);
            }
            catch (Exception)
            {
            }
            // An unparsable address or any exception returns an empty string.
            return strClientMac.ToUpper();
        }
    }

    /// <summary>
    ///	SNMP Class allows network management applications to the SNMP get functions.
    /// </summary>
    public class SNMP
    {
        /// <summary>
        ///  Constructor for SNMP Class
        /// </summary>

        public SNMP() { }

        /// <summary>
        /// 	Get function for SNMP makes request and listens for reply on port 161
        /// </summary>
        /// <param name="request">Type of request</param>
        /// <param name="host">IP Address of the host</param>
        /// <param name="community">Community String in clear text</param>
        /// <param name="mibstring">Management Information Base in string form</param>
        /// <returns>SNMP reply-data as an byte-array</returns>
        public byte[] SendRequest(string request, string host, string community, string mibstring)
        {
            // Builds an SNMPv1 message in BER form by hand. Every length field is a single byte,
            // so Convert.ToByte throws OverflowException if a length passes 255, for instance with
            // a very long community string.
            byte[] packet = new byte[1024];
            byte[] mib = new byte[1024];
            int packetlength;
            int complength = community.Length;
            string[] stringarray = mibstring.Split('.');
            int miblength = stringarray.Length;
            int mibpos = 0;					//position in mib
            int o;
            // Values up to 127 take one byte; larger ones take two base-128 bytes with the high
            // bit set on the first, e.g. 200 becomes 129, 72, and miblength grows by one for each
            // extra byte. A component above 16383 would need a first byte over 255 and throws.
            for (int i = 0; i < stringarray.Length; i++)
            {
                o = Convert.ToInt16(stringarray[i]);
                if (o > 127)
                {
                    mib[mibpos] = Convert.ToByte(128 + o / 128);
                    mib[mibpos + 1] = Convert.ToByte(o - (o / 128 * 128));
                    mibpos += 2;
                    miblength++;
                }
                else
                {
                    mib[mibpos] = Convert.ToByte(o);
                    mibpos += 1;
                }
            }
            // Total bytes sent: for community "public" and the default 11-component OID, 29 + 6 +
            // 11 - 1 = 45. The OID body is miblength - 1 bytes because its first two components
            // are packed into the single byte 43 (40 * 1 + 3).
            packetlength = 29 + complength + miblength - 1;

            //----------- Header of SNMP -------
            int pos = 0;		//position in packet
            // 48 is the SEQUENCE tag; the message length excludes this tag and its length byte.
            // The next three bytes are INTEGER 0, the SNMPv1 version.
            packet[pos++] = 48;
            packet[pos++] = Convert.ToByte(packetlength - 2);
            packet[pos++] = 2;
            packet[pos++] = 1;
            packet[pos++] = 0;
            packet[pos++] = 4;
            packet[pos++] = Convert.ToByte(complength);
            byte[] comm = System.Text.Encoding.ASCII.GetBytes(community);
            for (int i = 0; i < comm.Length; i++)
            {
                packet[pos++] = comm[i];
            }
            // Tag 160 is GetRequest; any other request string, including "getnext", sends tag 161,
            // GetNextRequest.
            if (request == "get")
                packet[pos++] = 160;
            else
                packet[pos++] = 161;

            // PDU length is 20 bytes of fixed fields plus the OID body, which gives 30 for the
            // default OID.
            packet[pos++] = Convert.ToByte(20 + miblength - 1);
            packet[pos++] = 2;
            packet[pos++] = 4;   //integer of 4 byte
            packet[pos++] = 0;	 //request id
            packet[pos++] = 0;	 //request id
            packet[pos++] = 0;	 //request id
            packet[pos++] = 1;	 //request id
            packet[pos++] = 2;	 //no error
            packet[pos++] = 1;	 //no error
            packet[pos++] = 0;	 //no error
            packet[pos++] = 2;	 //non repeaters
            packet[pos++] = 1;	 //non repeaters
            packet[pos++] = 0;	 //non repeaters
            packet[pos++] = 48;  //header of variable bindings
            packet[pos++] = Convert.ToByte(6 + miblength - 1);
            packet[pos++] = 48;  //again header
            packet[pos++] = Convert.ToByte(6 + miblength - 1 - 2);
            packet[pos++] = 6;   // object identifier
            packet[pos++] = Convert.ToByte(miblength - 1);
            packet[pos++] = 43;
            // mib[0] and mib[1] hold the leading 1 and 3 and are skipped, since 43 already encodes
            // them.
            for (int i = 2; i < miblength; i++)
            {
                packet[pos++] = Convert.ToByte(mib[i]);
            }
            packet[pos++] = 5;   //-- null object value
            packet[pos++] = 0;

            //----- send message on udp socket 161 ----
            Socket snmp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            // Replies wait at most 5000 ms. A timeout or other receive error sets packet[0] to 255
            // as the failure marker; otherwise the reply overwrites the request bytes in the same
            // 1024-byte buffer.
            snmp.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveTimeout, 5000);
            // Uses the first resolved address of host; DNS and send errors are not caught in this
            // method.
            IPEndPoint iep = new IPEndPoint(Dns.Resolve(host).AddressList[0], 161);
            EndPoint ep = (EndPoint)iep;
            snmp.SendTo(packet, packetlength, SocketFlags.None, ep);

            //--- listen for reply on that socket ---
            try
            {
                snmp.ReceiveFrom(packet, ref ep);	//reply-packet in packet[]
            }
            catch (SocketException)
            {
                packet[0] = 255;
            }
            return packet;
        }

        /// <summary>
        /// getnextMIB changes next value to mib
        /// </summary>
        /// <param name="mibin">MIB-value as byte-array</param>
        /// <returns>string containing MIB</returns>
        public string getnextMIB(byte[] mibin)
        {
            // Rebuilds a dotted OID from a reply using the same fixed offsets as GetRemoteMAC.
            // Starting from 6 + community length + 17, it reads the OID length, skips the length
            // byte and the 43 that stands for "1.3", and decodes the rest.
            string mibout = "1.3";
            int pos = mibin[6];
            int poid = 6 + pos + 17;
            int length = mibin[poid] - 1;
            poid += 2;
            int o;
            for (int i = poid; i < poid + length; i++)
            {
                o = Convert.ToInt16(mibin[i]);
                // A byte above 128 is combined with the next byte as o / 128 * 128 plus that byte,
                // and both are consumed, so 129 followed by 72 gives 200, matching SendRequest's
                // encoding.
                if (o > 128)
                {
                    o = (o / 128) * 128 + Convert.ToInt16(mibin[i + 1]);
                    i++;
                }
                mibout += "." + o;
            }
            return mibout;
        }
    }
}
