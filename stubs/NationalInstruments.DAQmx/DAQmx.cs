// Stand-in for the NI-DAQmx .NET library (NationalInstruments.DAQmx): no DAQ device is attached, so the system lists no devices and no channel can be created or read.
using System;

namespace NationalInstruments.DAQmx
{
    public enum AITerminalConfiguration { Default }

    public enum AIVoltageUnits { Volts }

    public enum AICurrentUnits { Amps }

    public class DaqSystem
    {
        public static DaqSystem Local { get; } = new DaqSystem();

        /// <summary>IDs of the attached devices: none.</summary>
        public string[] Devices => new string[0];

        public Device LoadDevice(string deviceName)
        {
            throw NoDevice(deviceName);
        }

        internal static Exception NoDevice(string name)
        {
            return new InvalidOperationException("DAQmx device or channel '" + name + "' not found.");
        }
    }

    public class Device
    {
        private Device() { }

        public string ProductType { get; }

        public long SerialNumber { get; }

        public string[] AIPhysicalChannels { get; }
    }

    public class Task : IDisposable
    {
        public Task()
        {
            Stream = new DaqStream();
        }

        /// <summary>Releases the task; the stand-in holds no device resources.</summary>
        public void Dispose() { }

        public AIChannelCollection AIChannels { get; } = new AIChannelCollection();

        public DaqStream Stream { get; }
    }

    public class AIChannel { }

    public class AIChannelCollection
    {
        public AIChannel CreateVoltageChannel(string physicalChannelName, string nameToAssignChannel, AITerminalConfiguration terminalConfiguration, double minimumValue, double maximumValue, AIVoltageUnits units)
        {
            throw DaqSystem.NoDevice(physicalChannelName);
        }

        public AIChannel CreateCurrentChannel(string physicalChannelName, string nameToAssignChannel, AITerminalConfiguration terminalConfiguration, double minimumValue, double maximumValue, double shuntResistorValue, AICurrentUnits units)
        {
            throw DaqSystem.NoDevice(physicalChannelName);
        }
    }

    public class DaqStream { }

    public class AnalogMultiChannelReader
    {
        public AnalogMultiChannelReader(DaqStream stream) { }

        /// <summary>The task holds no channel, so there is nothing to read.</summary>
        public double[] ReadSingleSample()
        {
            throw new InvalidOperationException("The DAQmx task has no channels to read.");
        }
    }
}
