/*
 * Presents an ISimulator as a port. Bytes written go to the simulator's OnDataIn, and reads are
 * served from the port's queue through ReadQueue. Detection builds a DeviceOnPort from the
 * simulator's identifier string, tags its parameters with sim=true and attaches subtype and
 * stacker lists read from the simulator definition file. Open resolves a model index from a
 * SUBTYPE parameter and loads that model's configuration into the simulator; Close stores it back
 * and clears the index. CheckSimulatorFile runs before the file is loaded for model lists, reads
 * and writes, so a missing or outdated file is first replaced with the simulator's master file.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;         // For showing MessageBox in Simulator !
using Garlario.At.Common;
using Garlario.At.DocumentManagement;
using Garlario.At.FileManagement;
using Garlario.At.Win32;

namespace Garlario.At.Communication.Port
{
    /// <summary>
    /// Type    : Extends in Class 
    /// Summary : A helper class, which extends a Port with simulator-specific functions.
    /// </summary>
    public class SimulatorDevice : PortCommon, IPortCom, IPort
    {
        // Members
        ISimulator m_oSimulator;
        /// <summary>
        /// Logger tagged "SIM", used for failures while locating, loading or saving the simulator
        /// definition file.
        /// </summary>
        protected CommunicationLogging m_oLogging = new CommunicationLogging("SIM");
        /// <summary>
        /// Index into the definition file's model list for the open session; -1 means no model is
        /// chosen. Open sets it, Close writes that model back and resets it, and the read and write
        /// helpers return at once while it is negative.
        /// </summary>
        private int m_iCurrentModel = -1;

        #region Public MEMBERS

        // Public function
        public SimulatorDevice(ISimulator oSimulator)
            : base()
        {
            // Port identity is copied from the simulator into the base fields; the port and
            // parameter lists each hold only this simulator's single entry.
            m_oSimulator = oSimulator;
            m_sPortDescription = m_oSimulator.PortDescription;
            m_sPortType = m_oSimulator.PortType;
            this.m_Ports = new string[] { m_oSimulator.Port };
            this.m_Params = new string[] { m_oSimulator.PortParameter };
        }

        public ISimulator SimulatorInterface
        {
            get
            {
                return m_oSimulator;
            }
        }

        /// <summary>
        /// Hands bytes written to the port straight to the simulator and returns its count; Write
        /// goes through here.
        /// </summary>
        public Int32 OnDataIn(byte[] buffer, Int32 offset, Int32 count)
        {
            return m_oSimulator.OnDataIn(buffer, offset, count);
        }


        /// <summary>
        /// Reads are answered from the port's queue via ReadQueue, not by calling the simulator;
        /// Read goes through here.
        /// </summary>
        public Int32 OnDataOut(ref byte[] buffer, Int32 offset, Int32 count)
        {
            return ReadQueue(ref buffer, offset, count);
        }

        #endregion

#region Interfaces

        public override IPortCom CreatePort(string portName, string portParams)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// Treats the simulator's identifier string, ASCII-encoded, as the instrument's answer and
        /// lets the validator judge it. Only a valid answer replaces device with a filled
        /// DeviceOnPort and returns true; otherwise device is left as passed in.
        /// </summary>
        public bool GetDeviceOnPort(IDetectionValidator validator, ref DeviceOnPort device)
        {
            ASCIIEncoding ascii = new ASCIIEncoding();
            byte[] instrReturn = ascii.GetBytes(this.m_oSimulator.DeviceIdentifier);

            string instrumentName = "";
            string instrumentAlias = "";
            if (validator.IsDeviceIDValid(instrReturn, ref instrumentName, ref instrumentAlias))
            {
                device = new DeviceOnPort();
                device.m_sPort = this.m_oSimulator.Port;
                device.m_sPortParams = m_oSimulator.PortParameter;

                // Appends sim=true as one more '@'-separated pair: "9600" becomes "9600@sim=true",
                // and a null or empty parameter string gives just "sim=true".
                if (!String.IsNullOrEmpty(device.m_sPortParams))  // can that really happen??
                    device.m_sPortParams += "@";

                device.m_sPortParams += "sim=true";
                device.m_aInstrumentReturn = instrReturn;
                device.m_sInstrumentName = instrumentName;
                device.m_sInstrumentAlias = instrumentAlias;
                device.m_sInstrumentSerial = this.m_oSimulator.SerialNumber;
                device.m_sInstrumentType = this.m_oSimulator.InstrumentType;
                // Both lists come from the simulator definition file and are null when it cannot
                // be loaded; GetModelList also brings the file up to date first.
                device.m_sSubTypes = GetModelList();
                device.m_sBuiltInStacker = GetBuiltInStackerEntrys();
                validator.GetDriverInfo(ref device.m_sDriver, ref device.m_sDriverParam);
                return true;
            }

            return false;
        }


        /// <summary>
        /// Returns the model descriptions as subtype names in file order, so a name's position
        /// equals the model index Open uses. Returns null when the simulator has no file name, when
        /// loading throws, or when the file is absent or holds no GarlarioSimulatorDefinition.
        /// </summary>
        private string[] GetModelList()
        {
            CheckSimulatorFile(false);
            GarlarioFile doc = null; 
            try
            {
                string sAMRSimFileName = m_oSimulator.GetSimulatorFilename();

                if (!String.IsNullOrEmpty(sAMRSimFileName))
                {
                    if (File.Exists(sAMRSimFileName))
                        doc = FileHandling.Load(sAMRSimFileName);
                }
                else
                    return null;
            }
            catch (Exception oException)
            {

                m_oLogging.Error("Getting the Simulator Model Master File failed!");
                Debug.WriteLine("ANHA: Getting the Simulator Model Master File failed!");
                Debug.WriteLine(oException.Message);
                Debug.WriteLine(oException.StackTrace);
                return null;
            }

            GarlarioSimulatorDefinition garlarioSimulatorDefinition =
                doc != null ? doc.DocumentContent as GarlarioSimulatorDefinition : null;
            if (garlarioSimulatorDefinition == null)
            {
                m_oLogging.Error("Invalid Garlario Simulator Configuration File!");
                return null;
            }

            // Create a list of all models / subtypes:
            List<string> modelList = new List<string>(garlarioSimulatorDefinition.ModelList.Count);
            foreach (SimulatorModel model in garlarioSimulatorDefinition.ModelList)
            {
                // Spaces and commas become underscores and letters are upper-cased, e.g. "Model 1,
                // fast" becomes "MODEL_1__FAST"; Open compares SUBTYPE values against these exact
                // strings.
                modelList.Add(model.Description.Replace(" ", "_").Replace(",", "_").ToUpper());
            }

            return modelList.ToArray();
        }

        /// <summary>
        /// Lists one "STACKER=YES|MODEL=&lt;name&gt;" entry per model whose simulated functions
        /// include STACKER, with the name normalised as in GetModelList. It returns null in the
        /// same cases as GetModelList, but does not call CheckSimulatorFile itself.
        /// </summary>
        private string[] GetBuiltInStackerEntrys()
        {
            GarlarioFile doc = null;
            try
            {
                string sAMRSimFileName = m_oSimulator.GetSimulatorFilename();

                if (!String.IsNullOrEmpty(sAMRSimFileName))
                {
                    if (File.Exists(sAMRSimFileName))
                        doc = FileHandling.Load(sAMRSimFileName);
                }
                else
                    return null;
            }
            catch (Exception oException)
            {

                m_oLogging.Error("Getting the Simulator Model Master File failed!");
                Debug.WriteLine(oException.ToString());
                return null;
            }

            GarlarioSimulatorDefinition garlarioSimulatorDefinition =
                doc != null ? doc.DocumentContent as GarlarioSimulatorDefinition : null;
            if (garlarioSimulatorDefinition == null)
            {
                m_oLogging.Error("Invalid Garlario Simulator Configuration File!");
                Debug.WriteLine("Invalid Garlario Simulator Configuration File!");
                return null;
            }

            // Create a list of all models / subtypes:
            List<string> entryList = new List<string>(garlarioSimulatorDefinition.ModelList.Count);
            int i = 0;
            foreach (SimulatorModel model in garlarioSimulatorDefinition.ModelList)
            {
                // Get simulated functions:
                FunctionList f = new FunctionList();
                List<string> simFunctions = model.Functions;
                // A model's functions can be spread over several strings; all are merged into one
                // FunctionList before the STACKER check.
                foreach (string simFunList in simFunctions)
                {
                    f.AppendFunctions(simFunList);
                }
                
                if (f.IsAvailable("STACKER"))
                    entryList.Add("STACKER=YES|MODEL=" + model.Description.Replace(" ", "_").Replace(",", "_").ToUpper());

                i++;
            }

            return entryList.ToArray();
        }
        
          
        
        /// <summary>
        /// Keeps the simulator file in line with the master file supplied by the simulator. Nothing
        /// happens if the simulator reports no master version. A missing file is written from the
        /// master; an existing one is replaced when its version differs, cannot be read, or
        /// bDiscardOld is set. Errors are logged and swallowed, so callers carry on with whatever
        /// file is on disk.
        /// </summary>
        private void CheckSimulatorFile(bool bDiscardOld)
        {
            string sAMRSimFileName = this.m_oSimulator.GetSimulatorFilename();

            try
            {
                string sAMRSimFileVersion = this.m_oSimulator.GetMasterfileVersion();

                if (!String.IsNullOrEmpty(sAMRSimFileVersion))
                {
                    // Simulator file missing write master file from installation
                    if (!File.Exists(sAMRSimFileName))
                    {
                        FileHandling.Save(this.m_oSimulator.GetMasterfile(), sAMRSimFileName);
                    }
                    else
                    {
                        // Check Master File Version
                        string sCurrentSimFileVersion = "";
                        if (!bDiscardOld)
                        {
                            try
                            {
                                // An unreadable version is treated like an outdated one, so the
                                // file is moved aside and rewritten.
                                sCurrentSimFileVersion = FileHandling.GetFileVersion(sAMRSimFileName);
                            }
                            catch
                            {
                                bDiscardOld = true;
                            }
                        }

                        if (bDiscardOld || (sAMRSimFileVersion != sCurrentSimFileVersion))
                        {
                            // The old file keeps its version as extension: "sim.xml" at version
                            // 1.2 with master 1.3 becomes "sim.xml.1.2". When no version was read
                            // or it is empty, including every call with bDiscardOld set, the copy
                            // is "sim.xml.old".
                            string sNewExt = "old";
                            if (!String.IsNullOrEmpty(sCurrentSimFileVersion))
                                sNewExt = sCurrentSimFileVersion;

                            string sCopyFileName = sAMRSimFileName + "." + sNewExt;

                            // File.Move throws if the target exists, so an earlier copy with the
                            // same name is deleted first.
                            if (File.Exists(sCopyFileName))
                                File.Delete(sCopyFileName);

                            // rename file
                            File.Move(sAMRSimFileName, sCopyFileName);

                            // write new file
                            FileHandling.Save(this.m_oSimulator.GetMasterfile(), sAMRSimFileName);
                        }
                    }
                }
            }
            catch (Exception oException)
            {
                m_oLogging.Error("Loading the Simulator Master File failed! (CheckMasterFile)");
                m_oLogging.Error(oException.Message);
                Debug.WriteLine("ANHA: Loading the Simulator Master File failed!");
            }
        }

        
        /// <summary>
        /// Matches when the port name is identical and the given parameter string contains the
        /// simulator's parameter as a substring, e.g. "9600@sim=true" matches a simulator parameter
        /// of "9600".
        /// </summary>
        public bool Equals(string sPort, string sPortParam)
        {
            return this.m_oSimulator.Port == sPort
                && sPortParam.Contains(this.m_oSimulator.PortParameter);
        }

        /// <summary>
        /// Opens a communication session for use.
        /// </summary>
        /// <param name="portName">
        /// Name of the port. e.g. "COM1"
        /// </param>
        /// <param name="portParams">
        /// Parameters for communication initialisation base on Win32 COM port module system.
        /// </param>
        public void Open(string portName, string portParams)
        {
            // Only the simulator's own port can be opened; any other name throws
            // ArgumentException.
            if (portName != this.m_oSimulator.Port)
            {
                throw new ArgumentException();
            }

            bool bLoadSimulationFile = false;
            string[] models = this.GetModelList();
            if (models != null) // Check Argument combination with models list, set model index
            {
                // The index is resolved only when none is held; reopening without Close keeps the
                // earlier model and skips reloading its configuration.
                if (m_iCurrentModel < 0)
                {
                    List<string> model_list = new List<string>(models);
                    if (model_list != null)
                    {
                        // Parameters are '@'-separated pairs split at the first '=', so
                        // "SUBTYPE=MODEL_1@sim=true" yields key SUBTYPE with value MODEL_1; pieces
                        // without '=' are skipped.
                        string[] parameterpairs = portParams.Split('@');
                        foreach (string parameterpair in parameterpairs)
                        {
                            string[] parameter = parameterpair.Split(new char[] { '=' }, 2);
                            if (parameter.Length < 2) continue;

                            if (parameter[0] == "SUBTYPE")
                            {
                                bLoadSimulationFile = true; // Load Simulation File
                                this.m_iCurrentModel = model_list.IndexOf(parameter[1]);
                                // A SUBTYPE name not in the list gives IndexOf -1, which is raised
                                // to model 0.
                                this.m_iCurrentModel = Math.Max(0, m_iCurrentModel);
                                break;
                            }
                        }
                    }
                }
                // don't know the entry, use default!
                if (m_iCurrentModel < 0)
                {
                    // Without a SUBTYPE parameter the first model is chosen and its configuration
                    // is still loaded.
                    bLoadSimulationFile = true;
                    this.m_iCurrentModel = 0;
                }
            }
            // If GetModelList returned null while no index was held, the index stays -1, so
            // nothing is loaded here and Close writes nothing.
            if (bLoadSimulationFile && this.m_iCurrentModel >= 0)
            {
                try
                {
                    m_oLogging.Info("AMRSimPort.cs - Open(): Load AMRSim.xml file");
                    this.ReadConfigurationDataFile();
                }
                catch (Exception)
                {
                    // A failed load makes CheckSimulatorFile(true) move the current file aside and
                    // write the master file; the exception is not rethrown and the port still
                    // opens.
                    m_oLogging.Warn("AMRSimPort.cs - Open(): Load AMRSim.xml failed. Generate default file");
                    CheckSimulatorFile(true);
                }
            }
            
            // The port is marked open before the simulator's Open is called with this device.
            m_bIsOpen = true;
            this.m_oSimulator.Open(this);
        }

        /// <summary>
        /// Close communication session and releases port.
        /// </summary>
        public void Close()
        {
            // The simulator is closed before its configuration is written back, and the index is
            // cleared afterwards so the next Open resolves SUBTYPE again.
            this.m_oSimulator.Close();

            if (m_iCurrentModel >= 0)
            {
                this.WriteConfigurationDataFile();

                this.m_iCurrentModel = -1;
            }
            m_bIsOpen = false;
        }

        /// <summary>
        /// Loads the file and passes the model at the current index to the simulator; an index past
        /// the end of the list reads nothing. An entry that is not a SimulatorModel raises
        /// InvalidDataException, which triggers another version check. Every failure is rethrown as
        /// CommunicationException with key ERR_READING_CONFIG_FILE, which Open catches.
        /// </summary>
        private void ReadConfigurationDataFile()
        {
            if (this.m_iCurrentModel < 0) return;

            m_oLogging.Info("Read Configuration Data File");

            CheckSimulatorFile(false);

            string sAMRSimFileName = this.m_oSimulator.GetSimulatorFilename();

            try
            {
                GarlarioFile doc = FileHandling.Load(sAMRSimFileName);
                GarlarioSimulatorDefinition garlarioSimulatorDefinition =
                    doc.DocumentContent as GarlarioSimulatorDefinition;
                if (garlarioSimulatorDefinition == null)
                {
                    Debug.Assert(false, "Invalid GarlarioSimulatorDefinition");
                }

                if (garlarioSimulatorDefinition.ModelList.Count > this.m_iCurrentModel)
                {
                    SimulatorModel simulatorModel =
                        garlarioSimulatorDefinition.ModelList[m_iCurrentModel] as SimulatorModel;

                    if (simulatorModel == null)
                        throw new InvalidDataException();

                    this.m_oSimulator.ReadConfiguration(simulatorModel);
                }
            }
            catch (InvalidDataException oInvalidDataException)
            {
                m_oLogging.Warn("Invalid Simulation File detected. The system make a backup of the file and writes a new with default values !");
                CheckSimulatorFile(false);
                throw new Common.CommunicationException("ERR_READING_CONFIG_FILE", oInvalidDataException);
            }
            catch (Exception oException)
            {
                throw new Common.CommunicationException("ERR_READING_CONFIG_FILE", oException);
            }
        }

        /// <summary>
        /// Lets the simulator fill the model at the current index and saves the file, unless the
        /// simulator is ReadOnly, in which case nothing is saved. Failures are rethrown as
        /// CommunicationException with key ERR_WRITE_SIMULATION_CONFIG_FILE.
        /// </summary>
        private void WriteConfigurationDataFile()
        {
            if (this.m_iCurrentModel < 0) return ;

            m_oLogging.Info("Write Configuration Data File");

            string sAMRSimFileName = this.m_oSimulator.GetSimulatorFilename();

            CheckSimulatorFile(false);

            try
            {
                GarlarioFile doc = FileHandling.Load(sAMRSimFileName);
                GarlarioSimulatorDefinition garlarioSimulatorDefinition =
                    doc.DocumentContent as GarlarioSimulatorDefinition;
                if (garlarioSimulatorDefinition == null)
                {
                    Debug.Assert(false, "Invalid GarlarioSimulatorDefinition");
                }

                if (!this.m_oSimulator.ReadOnly)
                {
                    SimulatorModel simulatorModel = null;
                    if (garlarioSimulatorDefinition.ModelList.Count > m_iCurrentModel)
                        simulatorModel = garlarioSimulatorDefinition.ModelList[m_iCurrentModel] as SimulatorModel;

                    // A missing entry, or one that is not a SimulatorModel, is replaced by a new
                    // model for the simulator to fill.
                    if (simulatorModel == null)
                        simulatorModel = new SimulatorModel();

                    this.m_oSimulator.WriteConfiguration(simulatorModel);

                    // An index beyond the list appends the model with a name built from the index,
                    // e.g. "Model 3"; otherwise the stored description is copied over, so the
                    // subtype name that GetModelList reports stays the same.
                    if( garlarioSimulatorDefinition.ModelList.Count <= m_iCurrentModel )
                    {
                        // add name to new simulated model
                        simulatorModel.Description = "Model " + m_iCurrentModel;
                        garlarioSimulatorDefinition.ModelList.Add(simulatorModel);
                    }
                    else
                    {
                        // take simulated model name from list
                        simulatorModel.Description =
                            ((SimulatorModel)garlarioSimulatorDefinition.ModelList[m_iCurrentModel]).Description;
                        garlarioSimulatorDefinition.ModelList[m_iCurrentModel] = simulatorModel;
                    }


                    // Write configuration File...
                    FileHandling.Save(doc, sAMRSimFileName);

                    Folder.GiveEveryoneFullControl(sAMRSimFileName, true);
                }
            }
            catch (Exception oException)
            {
                throw new Common.CommunicationException("ERR_WRITE_SIMULATION_CONFIG_FILE", oException);
            }
        }

        /// <summary>
        /// Write the specified buffer to the port.
        /// </summary>
        /// <param name="buffer">
        /// The byte array to write.
        /// </param>
        /// <param name="offset">
        /// An <see cref="System.Int32" /> that holds the zero-based byte offset
        /// in buffer at which to begin writing bytes to the port.
        /// </param>
        /// <param name="count">
        /// An <see cref="System.Int32" /> that holds the number of bytes to write.
        /// </param>
        /// <returns>
        /// An <see cref="System.Int32" /> of written bytes count bytes
        /// written to port. Should be equals to count param.
        /// </returns>
        public Int32 Write(byte[] buffer, Int32 offset, Int32 count)
        {
            // Bytes go directly to the simulator through OnDataIn; nothing is buffered on this
            // side.
            return this.OnDataIn(buffer, offset, count);
        }

        /// <summary>
        /// Read a array of bytes from the port.
        /// </summary>
        /// <param name="buffer">
        /// A referenced byte array to fill with read data.
        /// </param>
        /// <param name="offset">
        /// An <see cref="System.Int32" /> that holds the zero-based byte offset
        /// in <paramref name="buffer"/> at which to begin writing bytes read.
        /// </param>
        /// <param name="count">
        /// An <see cref="System.Int32" /> holding the maximum numbers of bytes to read.
        /// </param>
        /// <returns>
        /// An <see cref="System.Int32"/> as number of bytes read. Should be
        /// less or equal to count param.
        /// </returns>
        public Int32 Read(ref byte[] buffer, Int32 offset, Int32 count)
        {
            // Data comes from the port's queue via OnDataOut, so a read returns only what has been
            // queued so far.
            return this.OnDataOut(ref buffer, offset, count);
        }

        /// <summary>
        /// This function shows the port configuration dialog. All return
        /// values exept IPort.PORTCMD_OK should be evaluated. All parameters
        /// should be set to current parameters.
        /// </summary>
        public DialogResult ShowSetupDialog()
        {
            // Shows an informational message box and returns its result; no port settings are read
            // or changed.
            return MessageBox.Show("This function should implement the Simulation SetupDialog.");
        }

        #endregion
    }

} //namespace;
