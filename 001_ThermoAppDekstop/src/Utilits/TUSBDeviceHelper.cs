/*
 * Uses WMI queries over Win32_PnPEntity and Win32_SerialPort to link COM ports with device names.
 * A serial port and a device entity are matched when GetUSBDeviceIDParts gives them equal VID, PID
 * and instance prefix. Each lookup runs both queries afresh and searches one list inside the
 * other, so every call reflects the devices attached at that moment.
 */
using System;
using System.Collections.Generic;
using System.Management;

namespace ThermoAppDekstop.Utilits
{
    public class TUSBDeviceHelper
    {
        /// <summary>
        /// Splits a Windows device instance ID of the form USB\VID_x&amp;PID_y\instance. Any other
        /// ID comes back whole in MI, with PID and VID null, so it matches only itself.
        /// </summary>
        public static void GetUSBDeviceIDParts(string DeviceID, out string PID, out string VID, out string MI)
        {
            PID = null;
            VID = null;
            MI = null;

            string[] splitted;
            try
            {
                // A null DeviceID throws here; the catch returns with all three parts null.
                splitted = DeviceID.Split('\\');
            }
            catch
            {
                return;
            }

            // Not USB device
            if (splitted.Length != 3 || splitted[0] != "USB")
            {
                MI = DeviceID;
                return;
            }

            // Each &-separated field of the hardware part is kept whole, including its prefix. For
            // example, "VID_1111&PID_2222" gives VID "VID_1111" and PID "PID_2222".
            var ids = splitted[1].Split('&');
            {
                foreach (var id in ids)
                {
                    if (id.Contains("PID"))
                    {
                        PID = id;
                    }

                    if (id.Contains("VID"))
                    {
                        VID = id;
                    }
                }
            }


            // The instance part keeps every &-separated field but the last, each followed by "&".
            // For example, "7&1A2B&0&1" gives "7&1A2B&0&", and an instance with no '&' gives "".
            // Two IDs that differ only in their last field therefore match.
            var mis = splitted[2].Split('&');
            MI = "";
            for (int i = 0; i < mis.Length - 1; i++)
            {
                MI += mis[i] + "&";
            }
        }

        public static ManagementObjectCollection GetSerialPortList()
        {
            return new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_SerialPort").Get();
        }

        public static ManagementObjectCollection GetPnPEntityList()
        {
            return new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_PnPEntity").Get();
        }

        /// <summary>
        /// Maps each serial port's DeviceID, such as a COM name, to the Name of the first device
        /// entity whose ID parts match. Ports with no match are left out, and Dictionary.Add throws
        /// if two ports share a DeviceID.
        /// </summary>
        public static Dictionary<string, string> GetDevicesAndPorts()
        {
            Dictionary<string, string> result = new();

            var PnPEntities = GetPnPEntityList();
            var SerialPorts = GetSerialPortList();

            foreach (var s in SerialPorts)
            {

                // Non-USB ports carry their full device ID in MI, so they match only their own
                // entity.
                GetUSBDeviceIDParts(s.Properties["PNPDeviceID"].Value.ToString(), out string sPID, out string sVID, out string sMI);

                foreach (var p in PnPEntities)
                {
                    // Entities with no Name are skipped, because the name is the value stored in
                    // the result.
                    if (p.Properties["Name"].Value != null)
                    {
                        GetUSBDeviceIDParts(p.Properties["DeviceID"].Value.ToString(), out string pPID, out string pVID, out string pMI);

                        if (pPID == sPID && pVID == sVID && pMI == sMI)
                        {
                            result.Add(s.Properties["DeviceID"].Value.ToString(), p.Properties["Name"].Value.ToString());
                            break;
                        }
                    }
                }
            }
            return result;

        }

        /// <summary>
        /// Finds the first device whose Name contains DeviceName (case-sensitive substring), then
        /// returns the DeviceID of the first serial port with the same ID parts. It returns "" when
        /// nothing matches, and stops scanning once a port is found.
        /// </summary>
        public static string GetCOMPortByDeviceName(string DeviceName)
        {
            string portByName = "";

            var PnPEntities = GetPnPEntityList();
            var SerialPorts = GetSerialPortList();

            foreach (var p in PnPEntities)
            {
                if (!string.IsNullOrEmpty(portByName))
                {
                    break;
                }

                if (p.Properties["Name"].Value != null && p.Properties["Name"].Value.ToString().Contains(DeviceName))
                {
                    GetUSBDeviceIDParts(p.Properties["DeviceID"].Value.ToString(), out string pPID, out string pVID, out string pMI);

                    foreach (var s in SerialPorts)
                    {
                        GetUSBDeviceIDParts(s.Properties["PNPDeviceID"].Value.ToString(), out string sPID, out string sVID, out string sMI);

                        if (pPID == sPID && pVID == sVID && pMI == sMI && s.Properties["DeviceID"].Value != null)
                        {
                            portByName = s.Properties["DeviceID"].Value.ToString();
                            break;
                        }
                    }
                }

            }

            return portByName;
        }

        /// <summary>
        /// Finds the serial port whose DeviceID equals COMPort exactly, then returns the Name of
        /// the first device entity with matching ID parts and a non-null Name. It returns "" when
        /// there is no such port or entity.
        /// </summary>
        public static string GetDeviceNameByCOMPort(string COMPort)
        {
            string nameByPort = "";

            var PnPEntities = GetPnPEntityList();
            var SerialPorts = GetSerialPortList();

            foreach (var s in SerialPorts)
            {
                if (!string.IsNullOrEmpty(nameByPort))
                {
                    break;
                }

                if (s.Properties["DeviceID"].Value != null && s.Properties["DeviceID"].Value.ToString() == COMPort)
                {
                    GetUSBDeviceIDParts(s.Properties["PNPDeviceID"].Value.ToString(), out string sPID, out string sVID, out string sMI);

                    foreach (var p in PnPEntities)
                    {
                        // Unlike GetDevicesAndPorts, the entity's Name is checked only after its
                        // ID is split, so it is read for every entity.
                        GetUSBDeviceIDParts(p.Properties["DeviceID"].Value.ToString(), out string pPID, out string pVID, out string pMI);

                        if (pPID == sPID && pVID == sVID && pMI == sMI && p.Properties["Name"].Value != null)
                        {
                            nameByPort = p.Properties["Name"].Value.ToString();
                            break;
                        }
                    }
                }

            }

            return nameByPort;
        }
    }
}
