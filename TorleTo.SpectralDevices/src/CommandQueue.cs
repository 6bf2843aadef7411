using System;
using System.Collections.Generic;
using System.Threading;

using TorleTo.SupportServices.Logging;

namespace TorleTo.SpectralDevices
{
    /// <summary>
    /// Runs queued commands one at a time, in the order they were added, on its own background
    /// thread. Each command runs while CommandLock is held, so direct hardware calls that take the
    /// same lock never overlap a queued command.
    /// </summary>
    internal sealed class CommandQueue
    {
        private readonly object commandLock = new object();
        private readonly List<Command> pending = new List<Command>();

        internal CommandQueue()
        {
            new Thread(Run) { IsBackground = true, Name = "SpectralDevices.CommandQueue" }.Start();
        }

        /// <summary>Held while a command runs.</summary>
        internal object CommandLock
        {
            get { return commandLock; }
        }

        internal void AddCommand(Command command)
        {
            if (command == null) { throw new ArgumentNullException("command"); }
            lock (pending)
            {
                pending.Add(command);
                Monitor.Pulse(pending);
            }
        }

        /// <summary>
        /// Removes a command that has not started yet and marks it cancelled. Throws
        /// InvalidOperationException when the command is no longer queued.
        /// </summary>
        internal bool Cancel(Command command)
        {
            lock (pending)
            {
                if (!pending.Remove(command))
                {
                    throw new InvalidOperationException("The command is no longer in the command queue.");
                }
                command.Cancelled = true;
                return true;
            }
        }

        private void Run()
        {
            while (true)
            {
                Command next;
                lock (pending)
                {
                    while (pending.Count == 0) { Monitor.Wait(pending); }
                    next = pending[0];
                    pending.RemoveAt(0);
                }
                lock (commandLock)
                {
                    try
                    {
                        next.Run();
                    }
                    catch (Exception e)
                    {
                        Logger.ReportException("A queued spectral device command failed.", e);
                    }
                }
            }
        }
    }
}
