using System.Collections.Generic;
using Garlario.At.DocumentManagement;
using System;
using System.Windows.Forms;

namespace Garlario.At.Communication.Port {
    /// <summary>
    /// The simulator interface contains all information for the simulation part. 
    /// </summary>
    public interface ISimulator {

        #region Public Methods

        /// <summary>
        /// Identifies which simulated device this simulator represents.
        /// </summary>
        string DeviceIdentifier { get; }

        /// <summary>
        /// Passes in the product name that the simulator should use.
        /// </summary>
        void SetProductNameTranslation(string productName);

        /// <summary>
        /// Returns the path of the file that stores this simulator's settings.
        /// </summary>
        string GetSimulatorFilename();

        #endregion

        #region Public Properties

        /// <summary>
        /// Get the serial port parameter to open the port in case of a [hardware] port
        /// </summary>
        string Port { get; }

        /// <summary>
        /// Get the serial port configuration to open the port in case of a [hardware] port
        /// </summary>
        string PortParameter { get; }

        /// <summary>
        /// Type of port as a simulated instrument located on
        /// </summary>
        string PortType { get; }

        /// <summary>
        /// Provides the port description shown for the simulated port, in the same way as
        /// IPort.PortDescription.
        /// </summary>
        string PortDescription { get; }


        /// <summary>
        /// Returns the serial number that the simulated instrument reports.
        /// </summary>
        string SerialNumber { get; }

        /// <summary>
        /// Returns the instrument type that the simulated instrument reports.
        /// </summary>
        string InstrumentType { get; }
        #endregion

        #region Such

        /// <summary>
        /// Returns the master file that the simulator works from.
        /// </summary>
        GarlarioFile GetMasterfile();
        
        /// <summary>
        /// Returns the version of the master file.
        /// </summary>
        string GetMasterfileVersion();

        /// <summary>
        /// When this is true, the configuration should not be written back.
        /// </summary>
        bool ReadOnly { get; }

        /// <summary>
        /// If the PortType = "simSerial" this data will be transfered to the receiving buffer in raw form
        /// </summary>
        /// <param name="buffer">Data to pass to the simulation</param>
        /// <returns></returns>
        int OnDataIn(byte[] buffer, int offset, int count);

        /// <summary>
        /// Open the simulation 
        /// </summary>
        void Open(SimulatorDevice oDevice);

        /// <summary>
        /// Close the simulation
        /// </summary>
        void Close();

        /// <summary>
        /// Loads the simulator settings into the given model.
        /// </summary>
        void ReadConfiguration(SimulatorModel oModel);

        /// <summary>
        /// Stores the settings from the given model.
        /// </summary>
        void WriteConfiguration(SimulatorModel oModel);

        /// <summary>
        /// Applies key and value settings to the simulator.
        /// </summary>
        void SetSimulatorConfiguration(Dictionary<string, string> simSettings);
        #endregion
    }
}
