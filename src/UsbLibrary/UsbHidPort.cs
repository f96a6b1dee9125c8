using System;

namespace UsbLibrary
{
    /// <summary>
    /// Watches for the HID device with VendorId and ProductId: it tells of devices plugged in and
    /// out through the window messages handed to ParseMessages, and of the specified device found
    /// or lost through CheckDevicePresent and the device's own failed reads.
    /// </summary>
    public class UsbHidPort
    {
        private int product_id;
        private int vendor_id;
        private SpecifiedDevice specified_device;

        public event EventHandler OnSpecifiedDeviceArrived;
        public event EventHandler OnSpecifiedDeviceRemoved;
        public event EventHandler OnDeviceArrived;
        public event EventHandler OnDeviceRemoved;
        public event EventHandler OnDataSend;
        public event DataRecievedEventHandler OnDataRecieved;

        public int ProductId
        {
            get { return product_id; }
            set { product_id = value; }
        }

        public int VendorId
        {
            get { return vendor_id; }
            set { vendor_id = value; }
        }

        public SpecifiedDevice SpecifiedDevice
        {
            get { return specified_device; }
        }

        /// <summary>
        /// Registers the window for HID device notifications, then looks for the device.
        /// </summary>
        public void RegisterHandle(IntPtr Handle)
        {
            Win32Usb.DeviceBroadcastInterface oInterface = new Win32Usb.DeviceBroadcastInterface();
            oInterface.Size = System.Runtime.InteropServices.Marshal.SizeOf(oInterface);
            oInterface.DeviceType = Win32Usb.DEVTYP_DEVICEINTERFACE;
            Win32Usb.HidD_GetHidGuid(out oInterface.ClassGuid);
            Win32Usb.RegisterDeviceNotification(Handle, ref oInterface, Win32Usb.DEVICE_NOTIFY_WINDOW_HANDLE);
            CheckDevicePresent();
        }

        public void ParseMessages(int Msg, IntPtr WParam)
        {
            if (Msg != Win32Usb.WM_DEVICECHANGE)
            {
                return;
            }
            switch (WParam.ToInt32())
            {
                case Win32Usb.DEVICE_ARRIVAL:
                    if (OnDeviceArrived != null)
                    {
                        OnDeviceArrived(this, EventArgs.Empty);
                    }
                    break;
                case Win32Usb.DEVICE_REMOVECOMPLETE:
                    if (OnDeviceRemoved != null)
                    {
                        OnDeviceRemoved(this, EventArgs.Empty);
                    }
                    CheckDevicePresent();
                    break;
            }
        }

        /// <summary>
        /// Opens the device when it is newly present and forgets it when it is gone; returns
        /// whether it is there.
        /// </summary>
        public bool CheckDevicePresent()
        {
            if (specified_device != null)
            {
                if (HIDDevice.FindDevicePath(vendor_id, product_id) == null)
                {
                    specified_device.OnDeviceRemoved -= SpecifiedDeviceGone;
                    specified_device.Dispose();
                    SpecifiedDeviceGone(specified_device, EventArgs.Empty);
                }
                return specified_device != null;
            }
            specified_device = SpecifiedDevice.FindSpecifiedDevice(vendor_id, product_id);
            if (specified_device != null)
            {
                specified_device.DataRecieved += delegate(object sender, DataRecievedEventArgs args)
                {
                    if (OnDataRecieved != null)
                    {
                        OnDataRecieved(sender, args);
                    }
                };
                specified_device.DataSend += delegate(object sender, EventArgs e)
                {
                    if (OnDataSend != null)
                    {
                        OnDataSend(sender, e);
                    }
                };
                specified_device.OnDeviceRemoved += SpecifiedDeviceGone;
                if (OnSpecifiedDeviceArrived != null)
                {
                    OnSpecifiedDeviceArrived(this, EventArgs.Empty);
                }
            }
            return specified_device != null;
        }

        private void SpecifiedDeviceGone(object sender, EventArgs e)
        {
            specified_device = null;
            if (OnSpecifiedDeviceRemoved != null)
            {
                OnSpecifiedDeviceRemoved(this, EventArgs.Empty);
            }
        }
    }
}
