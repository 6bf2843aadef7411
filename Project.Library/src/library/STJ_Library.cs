/*
 * Loads a whole library file into memory and serves typed reads from it. Open asks the native
 * decryption library whether the file is encrypted. If it is, Open decrypts through a handle,
 * pulls the plain bytes with kernel32 ReadFile and then closes the native side. Otherwise it reads
 * the file directly. Either way the bytes land in one MemoryStream that the seek, Close and typed
 * reads work on, so Open must succeed before those calls. ReadByte, ReadWord, ReadLong and
 * ReadDouble throw when the stream runs out, while ReadBytes and the string readers return
 * whatever is left.
 */
using System;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Project.library
{
    public class STJ_Library
    {
        /// <summary>
        /// Used only while Open reads an unencrypted file, and closed as soon as its bytes are
        /// copied.
        /// </summary>
        FileStream fileStream = null;
        /// <summary>
        /// Holds the file's full plain content. Once it is set, later Open calls reuse it instead
        /// of loading again.
        /// </summary>
        MemoryStream memoryStream = null;

        /// <summary>
        /// Native handle returned by STJ_Decrypt. ReadBytesFromFile reads through it, and Open
        /// treats -1 as a failed decrypt.
        /// </summary>
        nint Handle;

        string Filename = "";

        /// <summary>
        /// Set by Open to tell callers whether the loaded file went through the decryption path.
        /// </summary>
        public bool IsEncrypted = false;

        [DllImport("libDecryptLibrary.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        static extern int stjIsEncryptedLibrary(nint libraryName);

        [DllImport("libDecryptLibrary.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        static extern int stjIsEncryptedLibraryEx(nint libraryName, ref int daysValid, nint comment);

        [DllImport("libDecryptLibrary.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        static extern nint stjDecryptLibrary(nint libraryName);

        [DllImport("libDecryptLibrary.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode, ExactSpelling = true)]
        static extern void stjCloseLibrary(nint libraryName);

        [DllImport("libDecryptLibrary.dll", SetLastError = true, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Auto, ExactSpelling = true)]
        static extern nint stjGetLastError();


        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool ReadFile(nint hFile, nint bytes, UInt32 nNumberOfBytesToRead, out UInt32 lpNumberOfBytesRead, nint lpOverlapped);


        [DllImport("Kernel32.dll", EntryPoint = "SetFilePointer", SetLastError = true, CharSet = CharSet.Auto)]
        static extern int SetFilePointer(
              nint handle,// handle to file
              UInt32 lDistanceToMove,// bytes to move pointer
              out int lpDistanceToMoveHigh,// bytes to move pointer
              UInt32 dwMoveMethod  // starting point
              );

        /// <summary>
        /// Returns true only when the native check returns exactly 1. A missing file, any other
        /// return value or an exception from the call gives false. The path is passed as a pointer
        /// to an ANSI copy.
        /// </summary>
        static bool STJ_IsEncrypted(string filename)
        {
            if (File.Exists(filename) == false)
                return false;

            nint fn = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(filename);
            try
            {
                int ret = stjIsEncryptedLibrary(fn);

                if (ret == 1)
                    return true;
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Works like STJ_IsEncrypted but also returns the days the library stays valid and a
        /// comment. The native call writes the comment into an 80-byte buffer. Both outputs are set
        /// even when the result is false, and they stay 0 and empty when the file does not exist.
        /// </summary>
        static bool STJ_IsEncryptedEx(string filename, out int daysLeft, out string comment)
        {
            daysLeft = 0;
            comment = "";
            if (File.Exists(filename) == false)
                return false;

            nint fn = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(filename);
            int a = 0;

            nint mem = Marshal.AllocHGlobal(80);
            int ret = stjIsEncryptedLibraryEx(fn, ref a, mem);

            daysLeft = a;
            comment = Marshal.PtrToStringAnsi(mem);
            Marshal.FreeHGlobal(mem);

            if (ret == 1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns the native handle used to read the decrypted content, or IntPtr.Zero when the
        /// file does not exist.
        /// </summary>
        static nint STJ_Decrypt(string filename)
        {
            if (File.Exists(filename) == false)
                return IntPtr.Zero;

            nint fn = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(filename);

            nint handle = stjDecryptLibrary(fn);

            return handle;
        }

        /// <summary>
        /// Releases the native decryption state for the file. Open calls this once the decrypted
        /// bytes have been copied into memory.
        /// </summary>
        static void STJ_Close(string filename)
        {
            if (File.Exists(filename) == false)
                return;

            nint fn = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(filename);
            stjCloseLibrary(fn);
        }

        /// <summary>
        /// Returns true once the file's plain bytes are in memory and the stream sits at position
        /// 0.
        /// </summary>
        internal bool Open(string filename)
        {
            if (File.Exists(filename) == false)
                return false;

            // When data is already loaded, the call only rewinds, whatever filename is passed, so
            // each instance holds a single file.
            if (memoryStream != null)
            {
                memoryStream.Position = 0;
                return true;
            }
           

            Filename = filename;

            // A name containing "new" skips the encryption check and is read as plain bytes.
            if (filename.Contains("new") == false && STJ_IsEncrypted(filename) == true)
            {
                IsEncrypted = true;

                Handle = STJ_Decrypt(filename);
                // Open treats any handle other than -1 as a successful decrypt.
                if (Handle != (IntPtr)(-1))
                {
                    // The length on disk is the byte count requested from the decrypted handle.
                    // ReadBytesFromFile returns only as many bytes as ReadFile delivered, and null
                    // if it delivered none.
                    FileStream fs = File.OpenRead(filename);
                    int length = (int)fs.Length;
                    fs.Close();

                    var data = ReadBytesFromFile(length);
                    if (data == null)
                        return false;

                    memoryStream = new MemoryStream(data);

                    // The native state is released only after the copy, because ReadBytesFromFile
                    // reads through Handle.
                    STJ_Close(Filename);
                    return true;
                }

                return false;
            }


            // On the plain path, the whole file is read in one call into a buffer of its exact
            // length.
            IsEncrypted = false;
            fileStream = File.OpenRead(filename);
            byte[] data0 = new byte[fileStream.Length];
            fileStream.Read(data0, 0, (int)fileStream.Length);

            memoryStream = new MemoryStream(data0);

            fileStream.Close();
            return true;
        }

        /// <summary>
        /// Keeps the data in memory and only rewinds, so a later Open on this instance returns at
        /// once.
        /// </summary>
        internal void Close()
        {
            memoryStream.Position = 0;
        }

        /// <summary>
        /// Returns false when the stream rejects the position, for example a value above
        /// int.MaxValue. A position past the end is accepted, and later reads then return no bytes.
        /// </summary>
        internal bool SetFilePosition(UInt32 position)
        {
            try
            {
                memoryStream.Position = position;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Reads byte by byte and stops early at the end of the stream. The result can be shorter
        /// than asked for, or empty at the end, but is never null. Any exception ends the read and
        /// returns the bytes gathered so far.
        /// </summary>
        internal byte[] ReadBytes(int nNumberOfBytesToRead)
        {
            List<byte> list = new List<byte>();
            try
            {
                for (int i = 0; i < nNumberOfBytesToRead; i++)
                {
                    int a = memoryStream.ReadByte();
                    if (a < 0)
                        break;
                    list.Add((byte)a);
                }
            }
            catch
            {

            }

            return list.ToArray();
        }

        /// <summary>
        /// Copies up to the requested count from the decrypted handle through unmanaged memory.
        /// Returns null when no bytes arrive, and otherwise an array sized to the bytes actually
        /// read.
        /// </summary>
        internal byte[] ReadBytesFromFile(int nNumberOfBytesToRead)
        {
            nint mem = Marshal.AllocHGlobal(nNumberOfBytesToRead);

            UInt32 nlpNumberOfBytesRead = 0;

            bool ret = ReadFile(Handle, mem, (UInt32)nNumberOfBytesToRead, out nlpNumberOfBytesRead, IntPtr.Zero);

            if (nlpNumberOfBytesRead == 0)
            {
                Marshal.FreeHGlobal(mem);
                return null;
            }

            byte[] data = new byte[(int)nlpNumberOfBytesRead];
            Marshal.Copy(mem, data, 0, (int)nlpNumberOfBytesRead);

            Marshal.FreeHGlobal(mem);

            return data;
        }

        /// <summary>
        /// Throws when fewer bytes remain than needed. SpectrumFile.Open and ReadSpectrum catch
        /// this to detect data that ends too early.
        /// </summary>
        internal byte ReadByte()
        {
            byte[] data = ReadBytes(1);

            if (data == null || data.Length < 1)
                throw new Exception();

            return data[0];
        }

        internal UInt16 ReadWord()
        {
            byte[] data = ReadBytes(2);

            if (data == null || data.Length < 2)
                throw new Exception();

            // BitConverter follows the machine's byte order, which is little-endian on Windows and
            // matches BinaryWriter's output in SpectrumFile.
            return BitConverter.ToUInt16(data, 0);
        }

        internal UInt32 ReadLong()
        {
            byte[] data = ReadBytes(4);

            if (data == null || data.Length < 4)
                throw new Exception();

            return BitConverter.ToUInt32(data, 0);
        }

        internal double ReadDouble()
        {
            byte[] data = ReadBytes(8);

            if (data == null || data.Length < 8)
                throw new Exception();

            return (double)BitConverter.ToDouble(data, 0);
        }

        /// <summary>
        /// The argument counts bytes, not characters, and the bytes are decoded as UTF-16, so 256
        /// bytes give at most 128 characters. NUL characters are removed, so any padding shortens
        /// the result.
        /// </summary>
        internal string ReadString(int nNumberOfCharsToRead)
        {
            byte[] data = ReadBytes(nNumberOfCharsToRead);

            if (data == null)
                return null;

            Encoding encode = Encoding.Unicode;
            string dt = encode.GetString(data, 0, data.Length);

            return dt.Replace("\0", "");
        }

        /// <summary>
        /// Reads 256-byte chunks until a chunk yields something other than 128 characters after NUL
        /// removal. For example, a 140-character name reads as 128 characters, then as 12
        /// characters plus padding, which ends the loop. A chunk cut short at the end of the stream
        /// also ends it.
        /// </summary>
        internal string ReadString()
        {
            string st = "";
            int length = 0;
            do
            {
                string str = ReadString(256);
                if (str != null)
                {
                    length = str.Length;
                    st += str;
                }
            } while (length == 128);

            return st;
        }

        /// <summary>
        /// Returns the native library's last error message, decoded from an ANSI string pointer.
        /// </summary>
        internal string GetLastError()
        {
            return Marshal.PtrToStringAnsi(stjGetLastError());
        }

        /// <summary>
        /// Marshals a struct to bytes using its marshaled layout, so ByValTStr strings become
        /// fixed-size buffers. The array length is Marshal.SizeOf of the value.
        /// </summary>
        internal static byte[] CopyToByteArray(object Source)
        {
            int size = Marshal.SizeOf(Source);
            byte[] arr = new byte[size];

            nint ptr = Marshal.AllocHGlobal(size);

            Marshal.StructureToPtr(Source, ptr, true);
            Marshal.Copy(ptr, arr, 0, size);
            Marshal.FreeHGlobal(ptr);
            return arr;
        }
    }
}
