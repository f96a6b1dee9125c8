using System;
using System.IO;
using Microsoft.Win32.SafeHandles;

namespace UsbLibrary
{
    /// <summary>
    /// A HID device found by vendor and product id and opened for reading and writing reports.
    /// Reports are read asynchronously; each one is handed through the InputReport that the
    /// subclass makes. When a read fails because the device is gone, the device closes itself
    /// and raises OnDeviceRemoved, off the UI thread.
    /// </summary>
    public abstract class HIDDevice : IDisposable
    {
        /// <summary>
        /// The output report length of the device opened last; 0 until one is opened.
        /// </summary>
        public static int OutputLength = 0;

        public event EventHandler OnDeviceRemoved;

        private FileStream m_oFile;
        private IntPtr m_hHandle;
        private int m_nInputReportLength;
        private int m_nOutputReportLength;

        public int InputReportLength
        {
            get
            {
                return m_nInputReportLength;
            }
        }

        public int OutputReportLength
        {
            get
            {
                return m_nOutputReportLength;
            }
        }

        /// <summary>
        /// Looks through the present HID devices for one whose path names the vendor and product
        /// id; returns its path, or null when there is none.
        /// </summary>
        public static string FindDevicePath(int nVid, int nPid)
        {
            string strSearch = string.Format("vid_{0:x4}&pid_{1:x4}", nVid, nPid);
            Guid gHid;
            Win32Usb.HidD_GetHidGuid(out gHid);
            IntPtr hInfoSet = Win32Usb.SetupDiGetClassDevs(ref gHid, null, IntPtr.Zero, Win32Usb.DIGCF_DEVICEINTERFACE | Win32Usb.DIGCF_PRESENT);
            try
            {
                Win32Usb.DeviceInterfaceData oInterface = new Win32Usb.DeviceInterfaceData();
                oInterface.Size = System.Runtime.InteropServices.Marshal.SizeOf(oInterface);
                for (uint nIndex = 0; Win32Usb.SetupDiEnumDeviceInterfaces(hInfoSet, 0, ref gHid, nIndex, ref oInterface); nIndex++)
                {
                    Win32Usb.DeviceInterfaceDetailData oDetail = new Win32Usb.DeviceInterfaceDetailData();
                    oDetail.Size = IntPtr.Size == 8 ? 8 : 6;
                    uint nRequiredSize = 0;
                    if (Win32Usb.SetupDiGetDeviceInterfaceDetail(hInfoSet, ref oInterface, ref oDetail, 256, ref nRequiredSize, IntPtr.Zero)
                        && oDetail.DevicePath.ToLower().Contains(strSearch))
                    {
                        return oDetail.DevicePath;
                    }
                }
            }
            finally
            {
                Win32Usb.SetupDiDestroyDeviceInfoList(hInfoSet);
            }
            return null;
        }

        /// <summary>
        /// Opens the device at the path, takes its report lengths from its capabilities and starts
        /// reading.
        /// </summary>
        protected void Initialise(string strPath)
        {
            m_hHandle = Win32Usb.CreateFile(strPath, Win32Usb.GENERIC_READ | Win32Usb.GENERIC_WRITE, 0, IntPtr.Zero, Win32Usb.OPEN_EXISTING, Win32Usb.FILE_FLAG_OVERLAPPED, IntPtr.Zero);
            if (m_hHandle == Win32Usb.InvalidHandleValue)
            {
                throw new IOException("Cannot open " + strPath);
            }
            IntPtr lpData;
            if (Win32Usb.HidD_GetPreparsedData(m_hHandle, out lpData))
            {
                Win32Usb.HidCaps oCaps;
                Win32Usb.HidP_GetCaps(lpData, out oCaps);
                m_nInputReportLength = oCaps.InputReportByteLength;
                m_nOutputReportLength = oCaps.OutputReportByteLength;
                OutputLength = m_nOutputReportLength;
                Win32Usb.HidD_FreePreparsedData(lpData);
            }
            m_oFile = new FileStream(new SafeFileHandle(m_hHandle, false), FileAccess.Read | FileAccess.Write, m_nInputReportLength, true);
            BeginAsyncRead();
        }

        private void BeginAsyncRead()
        {
            byte[] arrInputReport = new byte[m_nInputReportLength];
            m_oFile.BeginRead(arrInputReport, 0, m_nInputReportLength, new AsyncCallback(ReadCompleted), arrInputReport);
        }

        private void ReadCompleted(IAsyncResult iResult)
        {
            byte[] arrBuff = (byte[])iResult.AsyncState;
            try
            {
                m_oFile.EndRead(iResult);
                InputReport oInRep = CreateInputReport();
                oInRep.SetData(arrBuff);
                HandleDataReceived(oInRep);
                BeginAsyncRead();
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                Dispose();
                if (OnDeviceRemoved != null)
                {
                    OnDeviceRemoved(this, EventArgs.Empty);
                }
            }
        }

        protected void Write(OutputReport oOutRep)
        {
            m_oFile.Write(oOutRep.Buffer, 0, oOutRep.BufferLength);
        }

        public abstract InputReport CreateInputReport();

        protected virtual void HandleDataReceived(InputReport oInRep)
        {
        }

        public void Dispose()
        {
            if (m_oFile != null)
            {
                m_oFile.Close();
            }
            if (m_hHandle != IntPtr.Zero)
            {
                Win32Usb.CloseHandle(m_hHandle);
                m_hHandle = IntPtr.Zero;
            }
        }
    }
}
