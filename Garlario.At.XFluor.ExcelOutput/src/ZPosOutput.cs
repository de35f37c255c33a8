using System;
using System.Collections.Generic;

using Garlario.At.Common;
using Garlario.At.Common.Results;

namespace Garlario.At.XFluor.ExcelOutput
{
    /// <summary>
    /// Outputclass for ZPosOptimisation</summary>
    public class ZPosOutput : IMeasurementDataOutput
    {
        #region private fields
        /// <summary>
        /// Set through OutputBlocked but never read by this class, so blocking does not stop the
        /// handlers from being called.
        /// </summary>
        private bool m_bBlocked;
        private bool m_bIsMonochromator;
        /// <summary>
        /// Label id taken from the last ZOptimizationStart or ZOptimizationScanStart call and
        /// passed to the cell-changed handler.
        /// </summary>
        private int m_nLabelID;

        private IMeasurementDataProvider m_objProvider;

        private ZPosCellChangedType m_fctnCellChanged;
        private ZPosOutputStartedType m_fctnOutputStarted;
        private ZPosOutputStoppedType m_fctnOutputStopped;
        private ZPosScanStartedType m_fctnScanStarted;
        private ZPosScanStoppedType m_fctnScanStopped;
        #endregion

        #region public propertys
        #region IMeasurementDataOutput members
        /// <summary>defines if the output is blocked or not</summary>
        public bool OutputBlocked
        {
            get { return m_bBlocked; }
            set { m_bBlocked = value; }
        }

        /// <summary>
        /// switch rowwise mode on or off. This switch is called from the provider before output beginns</summary>
        public bool Rowwise
        {
            // Rowwise always reads false and ignores writes, so a provider that switches to
            // rowwise mode still gets columnwise behaviour here.
            get { return false; /* The class allways handles data columnwise */}
            set { }
        }
        #endregion

        /// <summary>
        /// flag that gives information if the outputclass is initialised for a monochromator.</summary>
        public bool IsMonochromator
        {
            get { return m_bIsMonochromator; }
            set { m_bIsMonochromator = value; }
        }

        /// <summary>
        /// delegat handler that will be called if the ouput started</summary>
        public ZPosOutputStartedType OutputStartedHandler
        {
            get { return m_fctnOutputStarted; }
            set { m_fctnOutputStarted = value; }
        }

        /// <summary>
        /// delegat handler that will be called if the output stopped</summary>
        public ZPosOutputStoppedType OutputStoppedHandler
        {
            get { return m_fctnOutputStopped; }
            set { m_fctnOutputStopped = value; }
        }

        /// <summary>
        /// delegat handler that will be called if the data in a cell changed</summary>
        public ZPosCellChangedType CellChangedHandler
        {
            get { return m_fctnCellChanged; }
            set { m_fctnCellChanged = value; }
        }

        /// <summary>
        /// delegat handler that will be called if the a zposscan started</summary>
        public ZPosScanStartedType ScanStartedHandler
        {
            get { return m_fctnScanStarted; }
            set { m_fctnScanStarted = value; }
        }

        /// <summary>
        /// delegat handler that will be called if the a zposscan stopped</summary>
        public ZPosScanStoppedType ScanStoppedHandler
        {
            get { return m_fctnScanStopped; }
            set { m_fctnScanStopped = value; }
        }
        #endregion

        #region constructor
        /// <summary>
        /// instanciate a new ZPOS oupput</summary>
        public ZPosOutput()
        {
        }
        #endregion

        #region private members
        /// <summary>
        /// Well taken from ZOptimizationStart; until that call it stays empty, and the scan events
        /// pass that empty string to the handlers.
        /// </summary>
        private string m_strWell = "";
        #endregion

        #region public methods
        #region IMeasurementDataOutput members

        /// <summary>
        /// this method is called from the provider when an action ends</summary>
        public int ActionEnd()
        {
            return 0;
        }

        /// <summary>
        /// this method is called from the provider when an action starts</summary>
        public int ActionStart(IMeasurementSection section)
        {
            return 0;
        }

        /// <summary>
        /// add an error message to the output</summary>
        public void AddError(string sError)
        {
        }

        /// <summary>
        /// add an info message to the output</summary>
        public void AddInfo(string sError)
        {
        }

        /// <summary>
        /// add a warning message to the output</summary>
        public void AddWarning(string sError)
        {
        }

        /// <summary>
        /// this method is called from the provider when the data of a Cell is got from the device</summary>
        public int CellChanged(IMeasurementCell cell)
        {
            // Only cuvette data is forwarded, and only when a cell-changed handler is set; every
            // other cell is dropped without a callback.
            if ((null != m_fctnCellChanged) && (cell.DataMeaning == DataTypeMeaning.CuvetteData))
            {
                object[] metadatas = cell.GetMetaData();
                if (null != metadatas)
                {
                    // A cell can carry several metadata objects. Each Dictionary<string,int> with
                    // a ZPOSITION key raises one callback, so one cell can fire the handler more
                    // than once.
                    foreach (object metadata in metadatas)
                    {
                        Dictionary<string, int> zposmetadatas = metadata as Dictionary<string, int>;
                        if (null != zposmetadatas)
                        {
                            int nZPosition = 0;
                            if (zposmetadatas.TryGetValue("ZPOSITION", out nZPosition))
                            {
                                // The handler gets the mean value of the cell, not the single
                                // reads.
                                double dbRFU = cell.GetMeanValue();
                                string strWell = cell.GetWellIdentifier();

                                // The label id passed here is the stored one, not one read from
                                // the cell, so it depends on the start calls coming before the
                                // cell data.
                                m_fctnCellChanged(m_nLabelID, strWell, nZPosition, dbRFU);
                            }
                        }
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// this method is called from the provider when the start timemark for a cell is changed</summary>
        public int CellStartTimeChanged(uint row, uint col, DateTime oTime)
        {
            return 0;
        }

        /// <summary>
        /// this method is called from the provider to close all open sessions. After calling that method the object is frozen
        /// and can never be reactivated.</summary>
        public void Close()
        {
        }

        /// <summary>
        /// this method is called from the provider when a cylce starts</summary>
        public int CycleStart(uint cyclenr)
        {
            return 0;
        }

        /// <summary>
        /// this method is called from the provider when the start timemark for a cycle is changed</summary>
        public int CycleStartTimeChanged(uint cyclenr, int nSubSection)
        {
            return 0;
        }

        /// <summary>
        /// this method is called from the provider when the temperature for a cycle is changed</summary>
        public int CycleTemperatureChanged(uint cyclenr, int nSubSection)
        {
            return 0;
        }

        /// <summary>
        /// this method is called from the provider when an error is raised</summary>
        public int Error(int errindex)
        {
            return 0;
        }

        /// <summary>
        /// returns the provider from the outputclass</summary>
        public IMeasurementDataProvider GetProvider()
        {
            // Null until SetProvider is called, because Init does not store the provider it is
            // given.
            return m_objProvider;
        }

        /// <summary>
        /// returns the Queuelength if asynchronous output is used</summary>
        public int GetQueueLength()
        {
            return 0;
        }

        /// <summary>
        /// this method is called from the provider when an info is raised</summary>
        public int Info(int infoindex)
        {
            return 0;
        }

        /// <summary>
        /// this method is called from the provider and initializes the outputclass</summary>
        public void Init(IMeasurementDataProvider provider)
        {
        }

        /// <summary>
        /// this method is called from the provider when a cuvette section continues in a new column</summary>
        public int SectionCuvetteContinue()
        {
            return 0;
        }

        /// <summary>
        /// this method is called from the provider when a cuvette section ends</summary>
        public int SectionCuvetteEnd()
        {
            return 0;
        }

        /// <summary>
        /// this method is called from the provider when a cuvette section starts</summary>
        public int SectionCuvetteStart(IMeasurementSection section)
        {
            return 0;
        }

        /// <summary>
        /// this method is called from the provider when a section ends</summary>
        public int SectionEnd()
        {
            return 0;
        }

        /// <summary>
        /// this method is called from the provider when a section starts</summary>
        public int SectionStart(IMeasurementSection section)
        {
            return 0;
        }

        /// <summary>
        /// this method is called from the provider when the gain for a specific label id is changed</summary>
        public int SetGainValue(int nGain, int nLabel)
        {
            return 0;
        }

        /// <summary>
        /// this method is called from the provider when the gfactor for a specific label id is changed</summary>
        public int SetGFactorValue(double fGFactor, int nLabel)
        {
            return 0;
        }

        /// <summary>
        /// delegate method that sets the provider for the outputclass</summary>
        public void SetProvider(IMeasurementDataProvider provider)
        {
            m_objProvider = provider;
        }

        /// <summary>
        /// this method is called from the provider when the zposition for a specific label id is changed</summary>
        public int SetZPositionValue(int nZPosition, int nLabel)
        {
            return 0;
        }

        /// <summary>
        /// this method is called from the provider when the mirror for a specific label id is changed</summary>
        public int SetMirrorValue(string sMirrorValue, int nLabel)
        {
            return 0;
        }

        /// <summary>
        /// this method is a command from the uplayer to start the output engine, output may go and machine may move</summary>
        public void StartOutput()
        {
            if (null != m_fctnOutputStarted)
            {
                m_fctnOutputStarted();
            }
        }

        /// <summary>
        /// this method is a command from the uplayer to stop the output engine</summary>
        public void StopOutput()
        {
            if (null != m_fctnOutputStopped)
            {
                m_fctnOutputStopped();
            }
        }

        /// <summary>
        /// this method is called from the provider when a warning is raised</summary>
        public int Warning(int warningindex)
        {
            return 0;
        }

        /// <summary>
        /// this method is called from the provider when the temperature of a cell is changed</summary>
        public int WellTemperatureChanged(IMeasurementCell cell)
        {
            return 0;
        }

        /// <summary>
        /// this method is called from the provider when the barcode is changed</summary>
        public int SetBarcode(string sBarcode, string sFrom)
        {
            return 0;
        }

        /// <summary>
        /// this method is called from the provider when a z-optimization for a well starts</summary>
        public int ZOptimizationStart(int nLabelID, string strWell)
        {
            // Stores the well for the scan events that follow; a new call replaces the well for
            // any scan that is still running.
            m_nLabelID = nLabelID;
            m_strWell = strWell;
            return 0;
        }

        /// <summary>
        /// this method is called from the provider when a z-position scan starts</summary>
        public int ZOptimizationScanStart(int nLabelID, int nFromZPos, int nToZPos, int nSteps)
        {
            // Updates the label id before the handler runs, so CellChanged calls for this scan
            // report this label.
            m_nLabelID = nLabelID;

            if ((null != m_fctnScanStarted))
            {
                m_fctnScanStarted(m_nLabelID, m_strWell, nFromZPos, nToZPos, nSteps);
            }
            return 0;
        }

        /// <summary>
        /// this method is called from the provider when a z-position scan ends</summary>
        public int ZOptimizationScanEnd(int nLabelID)
        {
            if (null != m_fctnScanStopped)
            {
                // Uses the label id passed in here, while the well is the stored one from
                // ZOptimizationStart.
                m_fctnScanStopped(nLabelID, m_strWell);
            }
            return 0;
        }

        /// <summary>
        /// set the current plate settings of the output object</summary>
        public void SetOutputSettings(ref PlateSettings oPlateSettings, IMeasurementSection oSection)
        {
        }

        /// <summary>
        /// get the actual plate settings of the output object</summary>
        public void GetOutputSettings(ref PlateSettings oPlateSettings)
        {
        }
        #endregion
        #endregion
    }

}
