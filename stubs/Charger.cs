// Stand-in for the charger's bootloader, off Windows, where no charger is plugged in. It sits on
// the far side of a pseudo-terminal and answers the reports that FormLoader sends, as the real
// bootloader does: boot version 13, the start of an update, block starts, the code itself, the
// result of summing what it stored, and leaving (it closes its side) to start the application.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace UsbLibrary
{
    internal class Charger
    {
        public const int ReportLength = 65;

        private readonly int m_nFd;
        private readonly byte[] m_arrImage = new byte[512 * 1024];
        private uint m_nLength;
        private uint m_nCheckSum;
        private int m_nBlockOffset;
        private int m_nBlockSize;
        private int m_nBlockStored;

        private Charger(int nFd)
        {
            m_nFd = nFd;
        }

        /// <summary>
        /// Opens a pseudo-terminal, starts a new bootloader on its raw far side and returns the
        /// near side.
        /// </summary>
        public static FileStream Connect()
        {
            FileStream oHost = new FileStream("/dev/ptmx", FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite);
            int nHost = oHost.SafeFileHandle.DangerousGetHandle().ToInt32();
            if (grantpt(nHost) != 0 || unlockpt(nHost) != 0)
            {
                throw new IOException("Cannot open a pseudo-terminal");
            }
            int nFd = open(Marshal.PtrToStringAnsi(ptsname(nHost)), O_RDWR | O_NOCTTY);
            byte[] arrTermios = new byte[256];
            tcgetattr(nFd, arrTermios);
            cfmakeraw(arrTermios);
            tcsetattr(nFd, 0, arrTermios);
            Thread oThread = new Thread(new Charger(nFd).Run);
            oThread.IsBackground = true;
            oThread.Start();
            return oHost;
        }

        private void Run()
        {
            byte[] arrReport = new byte[ReportLength];
            while (ReadReport(arrReport))
            {
                byte[] arrAnswer = new byte[ReportLength];
                switch (arrReport[1])
                {
                    case 0x00:
                        arrAnswer[2] = 13;
                        arrAnswer[3] = arrAnswer[4] = arrAnswer[5] = 0x55;
                        break;
                    case 0x01:
                        m_nLength = BigEndian(arrReport, 2);
                        m_nCheckSum = BigEndian(arrReport, 6);
                        Array.Copy(arrReport, arrAnswer, ReportLength);
                        break;
                    case 0x02:
                        m_nBlockOffset = (int)BigEndian(arrReport, 2);
                        m_nBlockSize = (arrReport[6] << 8) | arrReport[7];
                        m_nBlockStored = 0;
                        Array.Copy(arrReport, arrAnswer, 8);
                        arrAnswer[8] = 1;
                        break;
                    case 0x03:
                        for (int i = 2; i < ReportLength && m_nBlockStored < m_nBlockSize; i++)
                        {
                            m_arrImage[m_nBlockOffset + m_nBlockStored++] = arrReport[i];
                        }
                        continue;
                    case 0x04:
                        uint nSum = 0;
                        for (int i = 0; i < m_nLength; i++)
                        {
                            nSum += m_arrImage[i];
                        }
                        arrAnswer[1] = 0x04;
                        arrAnswer[2] = (byte)(nSum == m_nCheckSum ? 1 : 0);
                        break;
                    case 0x05:
                        close(m_nFd);
                        return;
                    default:
                        continue;
                }
                write(m_nFd, arrAnswer, new IntPtr(ReportLength));
            }
            close(m_nFd);
        }

        /// <summary>
        /// Reads one whole report, however the pseudo-terminal splits it; false once the near side
        /// is closed.
        /// </summary>
        private bool ReadReport(byte[] arrReport)
        {
            byte[] arrPart = new byte[ReportLength];
            for (int nRead = 0; nRead < ReportLength; )
            {
                int n = read(m_nFd, arrPart, new IntPtr(ReportLength - nRead)).ToInt32();
                if (n <= 0)
                {
                    return false;
                }
                Array.Copy(arrPart, 0, arrReport, nRead, n);
                nRead += n;
            }
            return true;
        }

        private static uint BigEndian(byte[] arrBytes, int nStart)
        {
            return (uint)(arrBytes[nStart] << 24 | arrBytes[nStart + 1] << 16 | arrBytes[nStart + 2] << 8 | arrBytes[nStart + 3]);
        }

        private const int O_RDWR = 2;
        private const int O_NOCTTY = 0x100;

        [DllImport("libc", SetLastError = true)]
        private static extern int grantpt(int fd);

        [DllImport("libc", SetLastError = true)]
        private static extern int unlockpt(int fd);

        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr ptsname(int fd);

        [DllImport("libc", SetLastError = true)]
        private static extern int open(string path, int flags);

        [DllImport("libc", SetLastError = true)]
        private static extern int tcgetattr(int fd, byte[] termios);

        [DllImport("libc")]
        private static extern void cfmakeraw(byte[] termios);

        [DllImport("libc", SetLastError = true)]
        private static extern int tcsetattr(int fd, int optional_actions, byte[] termios);

        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr read(int fd, byte[] buf, IntPtr count);

        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr write(int fd, byte[] buf, IntPtr count);

        [DllImport("libc", SetLastError = true)]
        private static extern int close(int fd);
    }
}
