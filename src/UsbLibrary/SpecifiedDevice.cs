using System;

namespace UsbLibrary
{
    public class DataRecievedEventArgs : EventArgs
    {
        public readonly byte[] data;

        public DataRecievedEventArgs(byte[] data)
        {
            this.data = data;
        }
    }

    public delegate void DataRecievedEventHandler(object sender, DataRecievedEventArgs args);

    /// <summary>
    /// The device that the port looks for: every report read is raised as DataRecieved, every
    /// report written as DataSend.
    /// </summary>
    public class SpecifiedDevice : HIDDevice
    {
        public event DataRecievedEventHandler DataRecieved;
        public event EventHandler DataSend;

        public override InputReport CreateInputReport()
        {
            return new SpecifiedInputReport(this);
        }

        /// <summary>
        /// Opens the device with the vendor and product id; null when none is present.
        /// </summary>
        public static SpecifiedDevice FindSpecifiedDevice(int vendor_id, int product_id)
        {
            string strPath = FindDevicePath(vendor_id, product_id);
            if (strPath == null)
            {
                return null;
            }
            SpecifiedDevice oDevice = new SpecifiedDevice();
            oDevice.Initialise(strPath);
            return oDevice;
        }

        /// <summary>
        /// Writes the bytes as one output report of the device's output length.
        /// </summary>
        public void SendData(byte[] data)
        {
            SpecifiedOutputReport oReport = new SpecifiedOutputReport(this);
            Array.Copy(data, oReport.Buffer, Math.Min(data.Length, oReport.BufferLength));
            Write(oReport);
            if (DataSend != null)
            {
                DataSend(this, EventArgs.Empty);
            }
        }

        protected override void HandleDataReceived(InputReport oInRep)
        {
            if (DataRecieved != null)
            {
                DataRecieved(this, new DataRecievedEventArgs(((SpecifiedInputReport)oInRep).Data));
            }
        }
    }
}
