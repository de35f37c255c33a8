using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

namespace Garlario.At.Instrument
{
    /// <summary>
    /// Helper class to store instrument driver assemblies and create entry class instances.
    /// </summary>
    public class InstrumentDriver
    {
        private Assembly m_AssemblyDLL;
        private string m_sPath;
        private object m_DriverInstance;
        private string m_sName;
        private string m_sVendor;
        private string m_sType;
        private string m_sEntryClass;
        private Type m_aType;

        public InstrumentDriver()
        {
        }

        /// <summary>
        /// Represents a handle to loaded module attribute.
        /// </summary>
        public Assembly AssemblyDLL
        {
            get { return m_AssemblyDLL; }
        }

        /// <summary>
        /// Path to the loaded instrument driver DLL.
        /// </summary>
        public string AssemblyPath
        {
            get { return m_sPath; }
        }


        /// <summary>
        /// Instrument name as given by the Instrument driver.
        /// </summary>
        public string Name
        {
             get { return m_sName; }
        }

        /// <summary>
        /// Instrument type name as given by the Instrument driver.
        /// </summary>
        public string Type
        {
            get { return m_sType; }
        }


        /// <summary>
        /// Loads the given instrument driver assembly as stores the instrument driver attribute members.
        /// </summary>
        /// <param name="sPath">Path to the instrument driver assembly.</param>
        /// <returns><b>true</b> when DLL has been successfully loaded.</returns>
        public bool LoadAssemblyDLL(string sPath)
        {
            // Get path and name of the instrument driver assembly 
            Assembly InstrumentAssembly = Assembly.GetAssembly(GetType());
            // The path given is taken relative to the folder of the assembly holding this class,
            // not to the working directory, so drivers must sit next to it.
            m_sPath = Path.Combine(Path.GetDirectoryName(InstrumentAssembly.Location), sPath);

            // Load instrument driver DLL       
            if (File.Exists(m_sPath))
            {
                m_AssemblyDLL = Assembly.LoadFrom(m_sPath);
            }
            else { return false; }

            // Get instrument driver information
            InstrumentDriverAttribute[] driver = (InstrumentDriverAttribute[])AssemblyDLL.GetCustomAttributes(typeof(InstrumentDriverAttribute), false);
            // Exactly one InstrumentDriverAttribute is required; none or several throw here rather
            // than returning false, and a DLL that fails this check stays loaded in the process.
            if (driver.Length != 1)
            {
                throw(new NotImplementedException("Instrument driver attributes not implemented."));
            }

            m_sName = driver[0].Name;
            m_sVendor = driver[0].Vendor;
            m_sType = driver[0].Type;
            m_sEntryClass = driver[0].EntryClass;
            // GetType returns null when the entry class name is not found; the driver still counts
            // as loaded, and CreateInstance fails later instead.
            m_aType = AssemblyDLL.GetType(driver[0].EntryClass);

            // LoadFrom throws rather than returning null, so this is true whenever the code gets
            // this far.
            return (m_AssemblyDLL != null);
        }

        /// <summary>
        /// Returns a handle to the instrument driver entry class instance, creating it when not already done so.
        /// </summary>
        /// <param name="args">Parameters passed to the entry class constructor.</param>
        /// <returns>Handle to instrument driver entry class or <b>null</b> when fails.</returns>
        public object GetInstance(params object[] args)
        {
            // The first arguments passed decide the cached instance; later calls return it and
            // ignore their arguments.
            if (m_DriverInstance == null)
            {
                m_DriverInstance = CreateInstance(args);
            }
            return m_DriverInstance;
        }

        /// <summary>
        /// Creates a new instance of the instrument driver entry class and returns a handle to it.
        /// </summary>
        /// <param name="args">Parameters passed to the entry class constructor.</param>
        /// <returns>Handle to instrument driver entry class or <b>null</b> when fails.</returns>
        public object CreateInstance(params object[] args)
        {
            // The argument list must match a public constructor of the entry class, otherwise
            // Activator throws instead of returning null.
            return Activator.CreateInstance(m_aType, args);
        }
    }


    /// <summary>
    /// Helper class to store instrument driver assemblies and create entry class instances.
    /// </summary>
    public class InstrumentDriverList : List<InstrumentDriver>
    {
        /// <summary>
        /// Returns a handle to a loaded instrument driver assembly. 
        /// The assembly is loaded when not already done so.
        /// </summary>
        /// <param name="sPath">Path to instrument driver DLL</param>
        /// <returns>Handle to instrument driver DLL</returns>
        public Assembly GetInstrumentDriver(string sPath)
        {
            // Any failure while loading, including the missing attribute exception, is turned into
            // a null result and the driver is not added.
            try
            {
                // Search in driver list
                for (int index = 0; index < Count; index++)
                {
                    // Matches on the full path built by LoadAssemblyDLL, so a caller must pass
                    // the same relative path each time or the same DLL is loaded and listed again.
                    if (this[index].AssemblyPath == Path.Combine(Path.GetDirectoryName(Assembly.GetAssembly(typeof(InstrumentDriver)).Location), sPath))
                    {
                        return this[index].AssemblyDLL;
                    }
                }

                // No module loaded. Create new instance
                InstrumentDriver driver = new InstrumentDriver();
                if (driver.LoadAssemblyDLL(sPath))
                {
                    Add(driver);
                    return driver.AssemblyDLL;
                }
                else { return null; }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Creates a new instrument driver entry class instance for the given instrument.
        /// </summary>
        /// <param name="sType">Instrument type, or empty for any type</param>
        /// <param name="sName">Instrument name</param>
        /// <param name="args">Parameter required for creating new instrument instance</param>
        /// <returns>Handle to the new instrument driver instance or <b>null</b> when not found</returns>
        public object CreateInstance(string sType, string sName, params object[] args)
        {
            // Search in driver list
            for (int index = 0; index < Count; index++)
            {
                // Names are compared ignoring case; a driver with no name, or a null sName, throws
                // here.
                if (this[index].Name.ToUpper() == sName.ToUpper())
                {
                    // An empty sType matches any driver; otherwise the type only has to contain
                    // sType, so "Scope" also matches "DigitalScope". The first match in list order
                    // wins.
                    if ((sType.Length == 0) || (this[index].Type != null && this[index].Type.Contains(sType)))
                    {
                        // Each call creates a new instance and leaves the cached one from
                        // GetInstance alone.
                        return this[index].CreateInstance(args);
                    }
                }
            }
            return null;
        }
    }
}
