/*
 * Records each unmanaged block it allocates so one FreeAll call releases them together; the
 * finalizer also calls FreeAll.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DetectorZenvaLia
{
    public class UnmanagedMemory
    {
        public List<IntPtr> MemoryList = new List<IntPtr>();

        public UnmanagedMemory() { }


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
                // On failure the caller gets IntPtr.Zero and nothing is added to the list.
                return IntPtr.Zero;
            }

        }

        public void FreeAll()
        {
            try
            {
                foreach (IntPtr pointer in MemoryList)
                    Marshal.FreeHGlobal(pointer);
            }
            catch { }

            // Emptying the list keeps a later FreeAll, such as the finalizer's, from freeing
            // blocks twice.
            MemoryList.Clear();
        }
    }
}
