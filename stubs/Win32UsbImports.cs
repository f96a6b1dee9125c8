// Stand-in for src/UsbLibrary/Win32UsbImports.cs, compiled instead of it off Windows, where there
// is neither Windows' HID API nor the charger. It lists one HID device, the charger
// (vid_0483&pid_5750, 65-byte reports), and opens it as a pseudo-terminal whose other side is
// the bootloader stand-in in Charger.cs.
using System;
using System.Collections.Generic;
using System.IO;

namespace UsbLibrary
{
    public static partial class Win32Usb
    {
        private const string ChargerPath = @"\\?\hid#vid_0483&pid_5750#stand-in#{4d1e55b2-f16f-11cf-88cb-001111000030}";
        private static readonly Dictionary<IntPtr, FileStream> Opened = new Dictionary<IntPtr, FileStream>();

        public static void HidD_GetHidGuid(out Guid gHid)
        {
            gHid = new Guid("4d1e55b2-f16f-11cf-88cb-001111000030");
        }

        public static bool HidD_GetPreparsedData(IntPtr hFile, out IntPtr lpData)
        {
            lpData = hFile;
            return Opened.ContainsKey(hFile);
        }

        public static bool HidD_FreePreparsedData(IntPtr pData)
        {
            return true;
        }

        public static int HidP_GetCaps(IntPtr lpData, out HidCaps oCaps)
        {
            oCaps = new HidCaps();
            oCaps.InputReportByteLength = Charger.ReportLength;
            oCaps.OutputReportByteLength = Charger.ReportLength;
            return 0x00110000;
        }

        public static IntPtr SetupDiGetClassDevs(ref Guid gClass, string strEnumerator, IntPtr hParent, uint nFlags)
        {
            return new IntPtr(1);
        }

        public static bool SetupDiEnumDeviceInterfaces(IntPtr lpDeviceInfoSet, uint nDeviceInfoData, ref Guid gClass, uint nIndex, ref DeviceInterfaceData oInterfaceData)
        {
            oInterfaceData.InterfaceClassGuid = gClass;
            return nIndex == 0;
        }

        public static bool SetupDiGetDeviceInterfaceDetail(IntPtr lpDeviceInfoSet, ref DeviceInterfaceData oInterfaceData, ref DeviceInterfaceDetailData oDetailData, uint nDeviceInterfaceDetailDataSize, ref uint nRequiredSize, IntPtr lpDeviceInfoData)
        {
            oDetailData.DevicePath = ChargerPath;
            return true;
        }

        public static int SetupDiDestroyDeviceInfoList(IntPtr lpInfoSet)
        {
            return 1;
        }

        /// <summary>
        /// Opens the charger: a new bootloader on one side of a pseudo-terminal, the returned
        /// handle on the other.
        /// </summary>
        public static IntPtr CreateFile(string strName, uint nAccess, uint nShareMode, IntPtr lpSecurity, uint nCreationFlags, uint nAttributes, IntPtr lpTemplate)
        {
            if (strName != ChargerPath)
            {
                return InvalidHandleValue;
            }
            FileStream oHost = Charger.Connect();
            IntPtr hFile = oHost.SafeFileHandle.DangerousGetHandle();
            lock (Opened)
            {
                Opened[hFile] = oHost;
            }
            return hFile;
        }

        public static int CloseHandle(IntPtr hFile)
        {
            lock (Opened)
            {
                Opened[hFile].Close();
                Opened.Remove(hFile);
            }
            return 1;
        }

        public static IntPtr RegisterDeviceNotification(IntPtr hwnd, ref DeviceBroadcastInterface oInterface, uint nFlags)
        {
            return new IntPtr(1);
        }
    }
}
