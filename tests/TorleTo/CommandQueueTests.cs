/*
 * Runs ActionProperty values through a shared CommandQueue whose results are reported through a
 * SynchronizingDispatcher. Each action delegate plays the device: it gets the requested value in
 * p[0], may change it, and returns true with error 0. The cancel tests hold the first command
 * inside its action with a gate, so that a second command stays queued behind it.
 */
using System;
using System.Threading;
using TorleTo.SpectralDevices;
using TorleTo.SupportServices.Threading;
using Xunit;

namespace PeldaRa.Tests.TorleTo
{
    /// <summary>The command queue of TorleTo.SpectralDevices and the action properties that set device values through it.</summary>
    public sealed class CommandQueueTests : IDisposable
    {
        readonly CommandQueue queue = new CommandQueue();
        readonly SynchronizingDispatcher dispatcher = new SynchronizingDispatcher("CommandQueueTests");

        public void Dispose()
        {
            dispatcher.Dispose();
        }

        [Fact]
        public void ABlockingSetKeepsTheValueTheDeviceReports()
        {
            // The device stops at 6, as a filter wheel with six positions would.
            var position = new ActionProperty<int>(queue, (out int error, object[] p) => { error = 0; p[0] = Math.Min((int)p[0], 6); return true; }, 1, dispatcher);

            // The action lowers the requested 9 to 6 in p[0], and the blocking set is expected to
            // keep that 6, not 9.
            position.ActionValue = 9;

            Assert.Equal(6, position.ActionValue);
            Assert.False(position.IsBusy);
        }

        [Fact]
        public void AnAsynchronousSetReportsItsCompletion()
        {
            var position = new ActionProperty<int>(queue, (out int error, object[] p) => { error = 0; return true; }, 1, dispatcher);
            var completed = new ManualResetEventSlim();
            SetActionValueCompletedEventArgs<int> result = null;
            position.SetActionValueCompleted += (s, e) => { result = e; completed.Set(); };

            position.SetActionValueAsync(4);

            Assert.True(completed.Wait(5000));
            Assert.False(result.Cancelled);
            Assert.Equal(4, result.ActionValue);
            Assert.Equal(4, position.ActionValue);
        }

        [Fact]
        public void AQueuedCommandCanBeCancelledUntilItStarts()
        {
            var gate = new ManualResetEventSlim();
            var started = new ManualResetEventSlim();
            var slow = new ActionProperty<int>(queue, (out int error, object[] p) => { started.Set(); gate.Wait(); error = 0; return true; }, 0, dispatcher);
            var ran = false;
            var waiting = new ActionProperty<int>(queue, (out int error, object[] p) => { ran = true; error = 0; return true; }, 0, dispatcher);

            slow.SetActionValueAsync(1);
            waiting.SetActionValueAsync(2);
            // Waiting until the slow action runs makes sure the cancels below find one command
            // already started and one still queued.
            Assert.True(started.Wait(5000));

            Assert.True(waiting.Cancel());
            Assert.Throws<InvalidOperationException>(() => slow.Cancel());

            gate.Set();
            var last = new ActionProperty<int>(queue, (out int error, object[] p) => { error = 0; return true; }, 0, dispatcher);
            // This blocking set returns only after the queue reaches it, so by then the cancelled
            // command has had its turn. ran staying false and the value staying 0 show that it was
            // skipped.
            last.ActionValue = 3;
            Assert.False(ran);
            Assert.Equal(0, waiting.ActionValue);
            Assert.False(waiting.IsBusy);
        }

        [Fact]
        public void CancellingAQueuedBlockingSetReleasesItsCaller()
        {
            var gate = new ManualResetEventSlim();
            var started = new ManualResetEventSlim();
            var slow = new ActionProperty<int>(queue, (out int error, object[] p) => { started.Set(); gate.Wait(); error = 0; return true; }, 0, dispatcher);
            var waiting = new ActionProperty<int>(queue, (out int error, object[] p) => { error = 0; return true; }, 0, dispatcher);
            slow.SetActionValueAsync(1);
            Assert.True(started.Wait(5000));
            var caller = new Thread(() => waiting.ActionValue = 2) { IsBackground = true };
            caller.Start();
            // The caller queues its command behind the running one and waits.
            Thread.Sleep(200);

            try
            {
                // Cancel is expected to end the blocked caller's wait within the 5 second join,
                // leaving the initial value 0.
                Assert.True(waiting.Cancel());
                Assert.True(caller.Join(5000));
                Assert.Equal(0, waiting.ActionValue);
            }
            finally
            {
                // Releasing the gate in finally lets the slow action return even when an assert
                // fails, so the queue and dispatcher are not left blocked.
                gate.Set();
            }
        }
    }
}
