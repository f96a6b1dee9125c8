/*
 * Report keeps a byte buffer together with the length recorded when the buffer was last set.
 * InputReport fills that buffer through SetData and then calls its ProcessData hook.
 * SpecifiedInputReport uses the hook to keep a reference to the received bytes and exposes them as
 * Data. OutputReport allocates a zero-filled buffer sized by the device's OutputReportLength, and
 * SpecifiedOutputReport adds nothing to that.
 */
using System;
using System.Windows.Forms;
using Microsoft.Win32.SafeHandles;

namespace UsbLibrary
{
    public abstract class Report
    {
        byte[] m_arrBuffer;
        int m_nLength;   /* in bytes */

        public Report(HIDDevice oDev)
        {
        }

        /// <summary>
        /// This is the only place m_nLength is assigned, so BufferLength reports the length from
        /// the last SetBuffer call. Assigning through the Buffer setter leaves that length
        /// unchanged.
        /// </summary>
        protected void SetBuffer(byte[] arrBytes)
        {
            m_arrBuffer = arrBytes;
            m_nLength = m_arrBuffer.Length;
        }

        public byte[] Buffer
        {
            get
            {
                return m_arrBuffer;
            }
            set
            {
                m_arrBuffer = value;
            }
        }

        public int BufferLength
        {
            get
            {
                return m_nLength;
            }
        }


    }



    public abstract class InputReport : Report
    {
        public InputReport(HIDDevice oDev)
            : base(oDev)
        {
        }


        public abstract void ProcessData();

        /// <summary>
        /// The buffer is stored before ProcessData runs, so an override reads the new bytes through
        /// Buffer.
        /// </summary>
        public void SetData(byte[] arrData)
        {
            SetBuffer(arrData);
            ProcessData();
        }

    }
    public class SpecifiedInputReport : InputReport
    {
        public SpecifiedInputReport(HIDDevice oDev)
            : base(oDev)
        {
        }


        public override void ProcessData()
        {
            // This keeps a reference to the same array that Buffer holds, so Data shows whatever
            // that array contains.
            arrData = Buffer;
        }

        public byte[] Data
        {
            get
            {
                return arrData;
            }
        }

        private byte[] arrData;

    }

    public abstract class OutputReport : Report
    {
        public OutputReport(HIDDevice oDev)
            : base(oDev)
        {
            // A device whose OutputReportLength is 65 gets a 65-byte buffer with every byte zero.
            SetBuffer(new byte[oDev.OutputReportLength]);
        }
    }

    public class SpecifiedOutputReport : OutputReport
    {
        public SpecifiedOutputReport(HIDDevice oDev)
            : base(oDev)
        {
        }
    }

}
