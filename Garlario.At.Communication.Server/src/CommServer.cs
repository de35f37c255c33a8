using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Diagnostics;
using System.IO;
using Garlario.At.Communication.Common;
using Garlario.At.Communication.Port;

namespace Garlario.At.Communication
{
    public class CommServer
    {
        #region private members

        private readonly List<IPort> portList = new List<IPort>();

        #endregion

        #region public

        /// <summary>
        /// Initializes a new instance of the <see cref="CommServer"/> class.
        /// </summary>
        public CommServer()
        {
			// Load the relevant Port implementations, factory-style
			portList.Add(new USB());
			portList.Add(new IPPort());
			portList.AddRange(LoadPorts(new[]{ "RS232"}));
			portList.Add( SimulatorPort.LoadSimulators("*"));
        }

        /// <summary>
        /// Will search and check all the communication DLL's if they are
        /// valid and add them to the list.
        /// </summary>
        private IPort[] LoadPorts(string[] sFilters)
        {
            // If sFilters is null, throw a CommunicationException
            if (sFilters == null)
            {
                throw new CommunicationException("sFilters must not be null",new ArgumentNullException());
            }

            try
            {
                // Get the directory from which the assembly was loaded
			    Assembly oEcoms = Assembly.GetExecutingAssembly();
                String sPath = Path.GetDirectoryName(oEcoms.Location);
                // Open a list with all the matching files arround                
                List<string> aoDrivers = new List<string>();
      
                foreach (string sFilter in sFilters)
                {
                    foreach (String sPortDriver in Directory.GetFiles(sPath, "Garlario.At.Communication.Port." + sFilter + ".dll"))
                        if (!aoDrivers.Contains(sPortDriver))
                            aoDrivers.Add(sPortDriver);
                }
                
                // We are going to cache each port driver shortly after we load it
                List<IPort> oPortList = new List<IPort>();
                
                // Go through all our collected port drivers
                foreach (String sPortDriver in aoDrivers)
                {
                    try
                    {
                        // Load it if it's a driver
                        IPort oPort = LoadPort(sPortDriver);
                        if (oPort != null)
                            oPortList.Add(oPort);
                    }
                    catch (Exception ex)
                    {
#if DEBUG
						Debug.Assert(false, ex.ToString());
#endif
                    }
                }            

                // Return Portavailable
                return oPortList.ToArray();
            }
            catch (Exception ex)
            {
#if DEBUG
                Debug.Assert(false, ex.ToString());
#endif
            }
            return new IPort[0];
        }

        /// <summary>
        /// Loads a port driver from disk and tries to create it as a class
        /// This is a variation of the strategy design pattern. 
        /// This class load the port assemblies and tries to create an
        /// instance of the entry class.
        /// </summary>
        /// <param name="sFilename">path of the port driver assembly</param>
        private IPort LoadPort(String sFilename)
        {
            // Load the assembly 
            Assembly oPort = Assembly.LoadFrom(sFilename);

            // There must be one and only one port driver attribute per port driver
            PortDriverAttribute[] aoPortAttr = (PortDriverAttribute[])oPort.GetCustomAttributes(typeof(PortDriverAttribute), false);
            if (aoPortAttr.Length != 1)
                throw new NotImplementedException("Port driver attributes not implemented");
            
            String sEntryClass = aoPortAttr[0].EntryClass;

            // Retrieve the type of the Entry Class
            Type oEntryClass = oPort.GetType(sEntryClass, false);
            if (oEntryClass != null)
            {
                // Create Port Object 
                return Activator.CreateInstance(oEntryClass) as IPort;                
            }

		    return null;
		}

        /// <summary>
        /// Gets the ports.
        /// </summary>
        /// <value>The ports.</value>
        public List<IPort> Ports
        {
            get { return portList; }
        }

        /// <summary>
        /// lists all possible ports.
        /// </summary>
        /// <returns>Array of communication ports</returns>
        public string[] GetPortNames()
        {
            ArrayList names = new ArrayList();

            for (int n=0; n<portList.Count; n++)
            {
                foreach (string s in portList[n].PortNames)
                {
                    names.Add(s);
                }
            }

            string[] strings = null;

            if (names.Count > 0)
            {
                strings = new string[names.Count];
                names.CopyTo(strings);
            }

            return strings;
        }

        /// <summary>
        /// lists all possible port types.
        /// </summary>
        /// <returns>Array of communication port types</returns>
        public string[] GetPortTypes()
        {
            string[] types = null;

            if (portList.Count > 0)
            {
                types = new string[portList.Count];

                for (int n=0; n<portList.Count; n++)
                {
                    if (portList[n] != null)
                    {
                        types[n] = portList[n].PortType;
                    }
                }
            }

            return types;
        }

        /// <summary>
        /// returns the specified port if available.
        /// </summary>
        /// <returns>Communication port</returns>
        /// <exception cref="IndexOutOfRangeException">if specified port type not found</exception>
        public IPort GetPort(string portType)
        {
            IPort port = null;

            for (int n = 0; n < portList.Count; n++)
            {
                if (portList[n].PortType == portType)
                {
                    port = portList[n];
                    break;
                }
            }

            if (port == null)
            {
                throw new IndexOutOfRangeException("Specified Port not available.");
            }

            return port;
        }

        /// <summary>
        /// Creates the port.
        /// </summary>
        /// <param name="portType">Type of the port.</param>
        /// <param name="portName">Name of the port.</param>
        /// <param name="portParam">The port param.</param>
        /// <returns></returns>
        /// <exception cref="IndexOutOfRangeException">Thrown if not available</exception>
        public IPortCom CreatePort(string portType, string portName, string portParam)
        {
            IPort port = null;
            IPortCom pc = null;

            for (int n = 0; n < portList.Count; n++)
            {
                if (portList[n].PortType == portType)
                {
                    port = portList[n];
                    pc = port.CreatePort(portName, portParam);
                    break;
                }
            }

            if (pc == null)
            {
                throw new IndexOutOfRangeException("Specified Port creation failed.");
            }

            return pc;
        }

        #endregion
    }
}
