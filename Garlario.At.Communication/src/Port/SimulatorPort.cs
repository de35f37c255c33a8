/*
 * Exposes a set of simulator plug-ins as one port: each ISimulator is wrapped in a
 * SimulatorDevice, and its port name and parameter are stored at the same index. LoadSimulators
 * finds and instantiates plug-in assemblies beside the executing assembly, CreatePort opens the
 * device matching a name and parameter pair, and GetDevicesOnPort asks every device to check
 * itself against each detection validator. The port reports type SIM and serves as its own
 * device-detection provider.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

namespace Garlario.At.Communication.Port
{
	/// <summary>  Summary description for SimulatorPort.
	/// </summary>
    public class SimulatorPort : PortCommon, IPortDeviceDetection
    {
        private List<SimulatorDevice> m_oDevices = new List<SimulatorDevice>();
        /// <summary>
        /// The arrays are sized to the simulator count and filled in the same order as m_oDevices,
        /// so index i in PortNames and PortParams describes the i-th device; an empty array gives a
        /// port with no devices.
        /// </summary>
        public SimulatorPort(ISimulator[] simulators)
			: base()
		{

			m_Ports =  new string[simulators.Length];
			m_Params =  new string[simulators.Length];
            m_sPortDescription = "Simulator Port";
			int index = 0;
			foreach (ISimulator simulator in simulators)
			{
			    m_oDevices.Add(new SimulatorDevice(simulator));
				m_Ports[index] = simulator.Port;
				m_Params[index++] = simulator.PortParameter;
			}
            m_sPortType = "SIM";
		}

        /// <summary>
        /// Looks next to the executing assembly for files named
        /// Garlario.At.Communication.Sim.&lt;filter&gt;.dll; a null or empty filter matches all. For
        /// example, "Scale" matches Garlario.At.Communication.Sim.Scale.dll. Any failure gives an
        /// empty port, never null.
        /// </summary>
        public static SimulatorPort LoadSimulators(string sFilter)
        {
            try
            {
                if (string.IsNullOrEmpty(sFilter))
                {
                    sFilter = "*";
                }
                Assembly assembly = Assembly.GetExecutingAssembly();
                string executingPath = Path.GetDirectoryName(assembly.Location);
                string[] filter = Directory.GetFiles(executingPath,"Garlario.At.Communication.Sim." + sFilter + ".dll");
                List<ISimulator> simulators = new List<ISimulator>();
                foreach (string entry in filter)
                {
                    // Per-file try: a DLL that fails to load or lacks the attribute is written to
                    // debug output and skipped, and the remaining files are still tried.
                    try
                    {
                        ISimulator simulator = LoadSimulator(entry);
                        if (simulator != null)
                        {
                            simulators.Add(simulator);
                        }
                    }
                    catch (Exception exc)
                    {
                        // Catch any found simulator; do not break enumeration
                        System.Diagnostics.Debug.WriteLine(exc.Message);
                        System.Diagnostics.Debug.WriteLine(exc.StackTrace);
                    }
                }
                return new SimulatorPort(simulators.ToArray());
            }
            catch (Exception exc)
            {
                System.Diagnostics.Debug.WriteLine(exc.Message);
                System.Diagnostics.Debug.WriteLine(exc.StackTrace);
            }
            // Reached only when the outer try failed, for example on a directory lookup error; the
            // caller still gets a port, just with no devices.
            return new SimulatorPort(new ISimulator[0]);
        }

        private static ISimulator LoadSimulator(string sSimDll)
        {
            Assembly assembly = Assembly.LoadFrom(sSimDll);
            // Exactly one PortDriverAttribute is required; none or several throw, which
            // LoadSimulators catches and logs.
            object[] attributes = assembly.GetCustomAttributes(typeof(PortDriverAttribute), false);
            if (attributes.Length != 1)
            {
                throw new NotImplementedException("Simulator driver attributes not implemented");
            }
            string sEntryClass = ((PortDriverAttribute)attributes[0]).EntryClass;
            // With throwOnError false an unknown class name gives null, and the as cast gives null
            // for a type that is not an ISimulator; either way LoadSimulators skips the file.
            Type entryType = assembly.GetType(sEntryClass, false);
            if (entryType != null)
            {
                return Activator.CreateInstance(entryType) as ISimulator;
            }
            return null;
        }

        /// <summary>
        /// The first device whose Equals matches both name and parameters is opened and returned;
        /// with no match the result is null rather than an exception.
        /// </summary>
        public override IPortCom CreatePort(string portName, string portParams)
        {
            foreach (SimulatorDevice simDevice in m_oDevices)
            {
                if (simDevice.Equals(portName, portParams))
                {
                    simDevice.Open(portName, portParams);
                    return simDevice;
                }
            }
            return null;
        }

        public override IPortDeviceDetection GetPortDeviceDetection()
        {
            return this;
        }

        #region IPortDeviceDetection Members

        /// <summary>
        /// Nested loops test every validator against every device, so a device matching two
        /// validators appears twice, grouped by validator order; an empty validator list gives an
        /// empty array. Each hit is stamped with this port's type, SIM.
        /// </summary>
        public DeviceOnPort[] GetDevicesOnPort(DetectionValidatorList validatorList)
        {
            List<DeviceOnPort> deviceOnPortList = new List<DeviceOnPort>();


            foreach (IDetectionValidator validator in validatorList)
            {
                foreach (SimulatorDevice simDevice in m_oDevices)
                {
                    DeviceOnPort deviceOnPort = new DeviceOnPort();
                    if (simDevice.GetDeviceOnPort(validator, ref deviceOnPort))
                    {
                        deviceOnPort.m_sPortType = this.PortType;
                        deviceOnPortList.Add(deviceOnPort);
                    }
                }
            }
            return deviceOnPortList.ToArray();
        }
        #endregion
    }
}
