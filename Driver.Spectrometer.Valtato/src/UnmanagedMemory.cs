/*
 * Tracks blocks allocated with Marshal.AllocHGlobal so they can be released together by FreeAll,
 * either when called directly or from the finalizer when the object is collected.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Driver.Spectrometer.Valtato
{
    public class UnmanagedMemory
    {
        /// <summary>
        /// Every pointer handed out by Allocate is added here; FreeAll frees the entries and then
        /// empties the list, so a later FreeAll does not free them again.
        /// </summary>
        public List<IntPtr> MemoryList = new List<IntPtr>();

        //destructor called by finalizer
        ~UnmanagedMemory()
        {
            FreeAll();
        }

        /// <summary>
        /// If allocation fails, the exception is swallowed and IntPtr.Zero is returned without
        /// being recorded.
        /// </summary>
        public IntPtr Allocate(int size)
        {
            try
            {
                IntPtr variable = Marshal.AllocHGlobal(size);
                MemoryList.Add(variable);

                return variable;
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
                // If one free throws, the remaining pointers are skipped, but the list is still
                // cleared below.
                foreach (IntPtr pointer in MemoryList)
                    Marshal.FreeHGlobal(pointer);
            }
            catch
            {
            }

            MemoryList.Clear();
        }
    }
}
