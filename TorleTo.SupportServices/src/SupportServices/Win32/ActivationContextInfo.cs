/*
 * Captures the calling thread's Win32 activation context through kernel32, reads its root manifest
 * path, and can activate that context on another thread. GetCurrentActivationContextInfo takes the
 * context handle and queries its detailed information twice, once to learn the buffer size and
 * once to fill the buffer. Apply activates the held handle and returns an object whose Dispose
 * deactivates it using the cookie from that activation. The finalizer releases the handle once the
 * instance is collected.
 */
using System;
using System.Runtime.InteropServices;

namespace TorleTo.SupportServices.Win32
{
    /// <summary>
    /// The Win32 activation context active on a thread when it was captured, which can be
    /// activated again on another thread.
    /// </summary>
    public sealed class ActivationContextInfo
    {
        /// <summary>
        /// Information class that asks QueryActCtxW for the detailed block holding the root
        /// manifest path.
        /// </summary>
        const int ActivationContextDetailedInformation = 2;

        readonly IntPtr handle_;

        ActivationContextInfo(IntPtr handle, string rootManifestPath)
        {
            handle_ = handle;
            RootManifestPath = rootManifestPath;
        }

        ~ActivationContextInfo()
        {
            // A zero handle, held when no context was active, has nothing to release.
            if (handle_ != IntPtr.Zero) { ReleaseActCtx(handle_); }
        }

        /// <summary>The manifest that defines the context, or null when none is active.</summary>
        public string RootManifestPath { get; private set; }

        public static ActivationContextInfo GetCurrentActivationContextInfo()
        {
            IntPtr handle;
            // A failed call or no active context gives an instance with a zero handle and a null
            // path.
            if (!GetCurrentActCtx(out handle) || handle == IntPtr.Zero)
            {
                return new ActivationContextInfo(IntPtr.Zero, null);
            }

            string path = null;
            IntPtr needed;
            // Sizing call: with no buffer it only writes the required byte count into needed, and
            // its return value is not checked.
            QueryActCtxW(0, handle, IntPtr.Zero, ActivationContextDetailedInformation, IntPtr.Zero, IntPtr.Zero, out needed);
            if (needed != IntPtr.Zero)
            {
                IntPtr buffer = Marshal.AllocHGlobal(needed);
                try
                {
                    if (QueryActCtxW(0, handle, IntPtr.Zero, ActivationContextDetailedInformation, buffer, needed, out needed))
                    {
                        // lpRootManifestPath follows nine DWORD fields, aligned to the pointer size.
                        int offset = (9 * 4 + IntPtr.Size - 1) / IntPtr.Size * IntPtr.Size;
                        // The offset is 40 with 8-byte pointers ((36 + 7) / 8 * 8) and 36 with
                        // 4-byte ones; the string is copied out before the finally frees the
                        // buffer.
                        path = Marshal.PtrToStringUni(Marshal.ReadIntPtr(buffer, offset));
                    }
                }
                finally
                {
                    Marshal.FreeHGlobal(buffer);
                }
            }
            return new ActivationContextInfo(handle, path);
        }

        /// <summary>Activates this context on the calling thread until the result is disposed.</summary>
        public IDisposable Apply()
        {
            IntPtr cookie;
            if (!ActivateActCtx(handle_, out cookie))
            {
                // The parameterless Win32Exception picks up the last Win32 error, which
                // SetLastError = true preserves for this call.
                throw new System.ComponentModel.Win32Exception();
            }
            // Activation contexts are stacked per thread, so the result should be disposed on the
            // thread that called Apply.
            return new Activation(cookie);
        }

        sealed class Activation : IDisposable
        {
            IntPtr cookie_;

            public Activation(IntPtr cookie)
            {
                cookie_ = cookie;
            }

            public void Dispose()
            {
                // A zeroed cookie marks a finished activation, so a second Dispose does nothing.
                if (cookie_ == IntPtr.Zero) { return; }
                DeactivateActCtx(0, cookie_);
                cookie_ = IntPtr.Zero;
            }
        }

        /// <summary>
        /// The handle this returns holds a reference that the finalizer gives back through
        /// ReleaseActCtx.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool GetCurrentActCtx(out IntPtr handle);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool QueryActCtxW(int flags, IntPtr handle, IntPtr subInstance, int infoClass, IntPtr buffer, IntPtr bufferSize, out IntPtr written);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool ActivateActCtx(IntPtr handle, out IntPtr cookie);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool DeactivateActCtx(int flags, IntPtr cookie);

        [DllImport("kernel32.dll")]
        static extern void ReleaseActCtx(IntPtr handle);
    }
}
