/*
 * Tests against an attached device that a report sent through a UsbHidPort comes back unchanged,
 * with a handler that stores the bytes and signals an event the test thread waits on.
 */
using System.Threading;
using UsbLibrary;
using Xunit;

namespace UpgradeFirmware.Tests
{
    public class UsbHidPortTests
    {
        [Fact]
        public void ReportsTravelBothWaysThroughThePort()
        {
            UsbHidPort usb = new UsbHidPort();
            usb.VendorId = 0x0483;
            usb.ProductId = 0x5750;
            byte[] received = null;
            // Starts unsignalled, so the later WaitOne blocks until the data handler has run.
            ManualResetEvent arrived = new ManualResetEvent(false);
            usb.OnDataRecieved += delegate(object sender, DataRecievedEventArgs args)
            {
                received = args.data;
                arrived.Set();
            };
            Assert.True(usb.CheckDevicePresent());
            // The bootloader echoes a start-update report whole.
            byte[] report = new byte[65];
            report[1] = 1;
            for (int i = 2; i < report.Length; i++)
            {
                report[i] = (byte)(i * 7);
            }
            usb.SpecifiedDevice.SendData(report);
            // Returns false after five seconds without a report, so the test fails instead of
            // hanging.
            Assert.True(arrived.WaitOne(5000));
            Assert.Equal(report, received);
        }
    }
}
