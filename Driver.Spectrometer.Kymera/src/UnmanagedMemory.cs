/*
 * Keeps a list of unmanaged buffers obtained from Marshal.AllocHGlobal so they can be released
 * together by FreeAll, which the finalizer also calls. Allocate returns IntPtr.Zero instead of
 * throwing when allocation fails.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Driver.Spectrometer.Kymera
{
    public class UnmanagedMemory
    {
        public List<IntPtr> MemoryList = new List<IntPtr>();
        ~UnmanagedMemory()
        {
            FreeAll();
        }

        public IntPtr Allocate(int size)
        {
            try
            {
                IntPtr pointer = Marshal.AllocHGlobal(size);
                MemoryList.Add(pointer);
                return pointer;
            }
            catch
            {

            }
            return IntPtr.Zero;
        }

        public void FreeAll()
        {
            try
            {
                foreach (IntPtr ptr in MemoryList)
                    Marshal.FreeHGlobal(ptr);
            }
            catch
            {

            }
            // Emptying the list means a later FreeAll, such as the finalizer's after an explicit
            // call, finds nothing and frees no pointer twice.
            MemoryList.Clear();
        }
    }

}
