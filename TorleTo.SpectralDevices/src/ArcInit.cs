/*
 * Wraps the Arc interop initialization object and runs driver initialization as soon as it is
 * constructed. Every driver call holds the command queue's lock, so initialization and searches
 * cannot overlap queued commands. Device searches also hold a named mutex, taken before that lock,
 * which keeps scans from overlapping across processes on the machine.
 */
using System;
using System.Threading;

namespace TorleTo.SpectralDevices
{
    class ArcInit
    {
        private TorleTo.Interop.Arc.Initialization MonoInit;

        private CommandQueue cmdQueue;

        /// <summary>
        /// This is the same lock object the command queue exposes as CommandLock, so holding it
        /// blocks queued commands.
        /// </summary>
        private volatile object QueueLock;

        public ArcInit(TorleTo.Interop.Arc.Initialization MonoInit, ref CommandQueue CmdQueue)
        {
            cmdQueue = CmdQueue;
            this.MonoInit = MonoInit;

            QueueLock = cmdQueue.CommandLock;

            // Initialization runs inside the constructor, so a driver exception escapes from
            // construction and the boolean result is discarded.
            ExecuteInitialize();
        }

        
        internal bool ExecuteInitialize()
        {
            bool success = false;

            try
            {
                lock (this.QueueLock)
                {
                    success = this.MonoInit.Initialize();
                }
            }
            catch (Exception)
            {
                throw;
            }

            return success;
        }

        /// <summary>
        /// A named mutex is system-wide, so two processes using this class cannot scan for devices
        /// at the same time.
        /// </summary>
        private Mutex devScanMutex = new Mutex(false, "SpectralDevScanningMutex");
        
        public bool ExecuteSearchForLightSourceDevices(TorleTo.Interop.Arc.LightSourceDevice.Communication ArcSourceCom, out string serials, out int errorCode)
        {
            bool success = false;

            int NumOfDevices=0;

            errorCode = 0;

            serials = "";
            System.Text.StringBuilder serialsBuilder = new System.Text.StringBuilder();

            try
            {
                // The mutex is taken before the command lock in both search methods; keeping that
                // order avoids a lock-order deadlock between them.
                devScanMutex.WaitOne();
                lock (this.QueueLock)
                {
                    success = ArcSourceCom.FindLightSourceDevices(out NumOfDevices, serialsBuilder, out errorCode);
                    // On failure the serials output stays an empty string.
                    if (success)
                        serials = serialsBuilder.ToString();
                }
            }
            catch (TimeoutException)
            {

            }
            catch (Exception)
            {

                throw;
            }
            finally
            {
                devScanMutex.ReleaseMutex();
            }

            // Finding devices while reporting an error is treated as fatal; for example 2 devices
            // with errorCode 5 throws, while 0 devices with errorCode 5 just returns the success
            // flag.
            if (NumOfDevices > 0 && errorCode != 0)
            {
                throw new InvalidProgramException("FindLightSourceDevices errorCode " + errorCode);
            }

            return success;
        }
        
        private bool ExecuteSearchForInstruments(out int NumOfInst)
        {
            bool success = false;

            NumOfInst = 0;

            try
            {
                devScanMutex.WaitOne();

                lock (this.QueueLock)
                {
                    success = this.MonoInit.SearchForInstruments(out NumOfInst);
                }
            }
            catch (TimeoutException)
            {
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                devScanMutex.ReleaseMutex();
            }

            return success;
        }

        /// <summary>
        /// Every read runs a new hardware search and yields 0 if the search fails or times out.
        /// </summary>
        public int NumberOfInstruments
        {
            get
            {
                int NumOfInst = 0;
                ExecuteSearchForInstruments(out NumOfInst);
                return NumOfInst;
            }
        }


    }

}
