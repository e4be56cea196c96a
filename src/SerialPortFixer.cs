/*
 * Opens the named port directly through kernel32, reads its Dcb structure, clears the bit named by
 * AbortOnErrorFlag in Flags, and writes the structure back. Every failure throws, with the Win32
 * error code inside a Win32Exception, and the using block closes the handle on every path.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Tormera.Communications
{
    /// <summary>
    /// Clears the comm driver's abort-on-error flag of a port, which some USB serial drivers leave
    /// set, so that a line error does not abort every later read and write.
    /// </summary>
    internal static class SerialPortFixer
    {
        private const uint GenericReadWrite = 0xC0000000;
        private const uint OpenExisting = 3;
        private const uint AbortOnErrorFlag = 0x4000;

        public static void Execute(string portName)
        {
            // The \\.\ prefix names the device, and share mode 0 asks for exclusive access, so a
            // port already held by another handle cannot be opened.
            using (var handle = CreateFile(@"\\.\" + portName, GenericReadWrite, 0, IntPtr.Zero, OpenExisting, 0, IntPtr.Zero))
            {
                if (handle.IsInvalid) throw new IOException("Cannot open " + portName, new Win32Exception(Marshal.GetLastWin32Error()));

                // GetCommState expects Length to be set to the structure's size before the call.
                var dcb = new Dcb { Length = (uint)Marshal.SizeOf(typeof(Dcb)) };
                if (!GetCommState(handle, ref dcb)) throw new Win32Exception(Marshal.GetLastWin32Error());
                // Only that one bit changes; every other setting is written back exactly as it was
                // read.
                dcb.Flags &= ~AbortOnErrorFlag;
                if (!SetCommState(handle, ref dcb)) throw new Win32Exception(Marshal.GetLastWin32Error());
            }
        }

        /// <summary>
        /// Sequential layout keeps the fields in native order; the flag bits all live in the single
        /// uint Flags.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Dcb
        {
            public uint Length;
            public uint BaudRate;
            public uint Flags;
            public ushort Reserved;
            public ushort XonLimit;
            public ushort XoffLimit;
            public byte ByteSize;
            public byte Parity;
            public byte StopBits;
            public byte XonChar;
            public byte XoffChar;
            public byte ErrorChar;
            public byte EofChar;
            public byte EventChar;
            public ushort Reserved1;
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern SafeFileHandle CreateFile(string fileName, uint access, uint shareMode, IntPtr security, uint creation, uint flags, IntPtr template);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetCommState(SafeFileHandle handle, ref Dcb dcb);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetCommState(SafeFileHandle handle, ref Dcb dcb);
    }
}
