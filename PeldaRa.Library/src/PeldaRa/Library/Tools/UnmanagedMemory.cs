/*
 * Tracks blocks from Marshal.AllocHGlobal so they can all be released together, by FreeAll or at
 * the latest by the finalizer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace PeldaRa.Library.Tools
{
	public class UnmanagedMemory
    {
        public List<IntPtr> MemoryList = new List<IntPtr>();

		~UnmanagedMemory()
        {
            FreeAll();
        }

        /// <summary>
        /// A failed allocation returns IntPtr.Zero and is not tracked.
        /// </summary>
        public IntPtr Allocate(int size)
		{
            try
            {
                IntPtr ptr = Marshal.AllocHGlobal(size);
                MemoryList.Add(ptr);
                return ptr;
            }
            catch
            {
                return IntPtr.Zero;
            }
		}

        public void FreeAll()
        {
            try
            {
                foreach (IntPtr ptr in MemoryList)
                    Marshal.FreeHGlobal(ptr);
            }
            catch { }

            // Clearing the list after freeing keeps a second FreeAll from freeing the same
            // pointers again.
            MemoryList.Clear();
        }
    }
}
