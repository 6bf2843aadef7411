/*
 * Checks that waiting for a status value on a ReadOnlySetting with a token that is already
 * cancelled gives a cancelled wait. The setting reads through a fixed strategy that claims it can
 * wait and accepts every registration, so the cancellation comes from the token alone.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading;
using TorleTo.Interop.PI;
using TorleTo.SensingDevices;
using Xunit;

namespace PeldaRa.Tests.TorleTo
{
    /// <summary>Waiting on a read-only camera setting for a status value, with a cancellation token.</summary>
    public class StatusNotificationTests
    {
        /// <summary>
        /// Fixed answers: the value 0, read-only access, a status wait that returns false, and
        /// notification calls that always return true.
        /// </summary>
        sealed class StatusStrategy : IReadStrategy<int>
        {
            public int GetTypedValue() => 0;
            public bool CanWaitForStatus => true;
            public ReadOnlyCollection<int> StatusPurview => null;
            public bool WaitForStatus(int valueToWaitFor, int timeMilliseconds) => false;
            public int EstimateTimeForStatus(int valueToWaitFor) => 0;
            public bool RegisterForStatusNotification(int valueForNotification, Delegate callbackToRegister) => true;
            public bool CancelStatusNotification(int valueForNotification, Delegate callbackThatWasRegistered) => true;
            public global::TorleTo.SensingDevices.ValueAccess GetAccess() => global::TorleTo.SensingDevices.ValueAccess.ReadOnly;
            public SettingDynamics GetSettingDynamics() => default(SettingDynamics);
            public bool GetIsRelevant(Delegate methodAddress) => true;
        }

        [Fact]
        public void AWaitWithAnAlreadyCancelledTokenIsCancelled()
        {
            var status = new ReadOnlySetting<int>(0, ParameterName.InternalShutterStatus, "Status", new StatusStrategy(), null);

            // new CancellationToken(true) is cancelled from the start, so the wait must not depend
            // on the status value 2 ever arriving.
            var wait = status.RegisterForStatusNotification(2, new CancellationToken(true));

            Assert.True(wait.IsCanceled);
        }
    }
}
