/*
 * Implements IMeasurementDataOutput without producing any output. Each notification method ignores
 * its arguments and returns 0. The getters report false or null. Every setter discards its value
 * except the one behind IsMonochromator. It can stand wherever a measurement expects an output
 * object, while nothing is written anywhere.
 */
using System;

using Garlario.At.Win32;
using Garlario.At.Common.Results;

namespace Garlario.At.XFluor.ExcelOutput
{
	public class DummyOutput : IMeasurementDataOutput
	{
        bool m_bIsMonochromator;
		/// <summary>
		/// Always reads false, because the setter throws the value away, so setting it to true has
		/// no effect.
		/// </summary>
		public bool OutputBlocked
		{
			get{return false;}
			set{}
		}

		/// <summary>
		/// Like OutputBlocked, this always reads false whatever is assigned.
		/// </summary>
		public bool Rowwise
		{
			get{return false;}
			set{}
		}

        /// <summary>
        /// The only property that keeps what is assigned to it. It is backed by m_bIsMonochromator
        /// and reads false until set.
        /// </summary>
        public bool IsMonochromator
        {
            get { return m_bIsMonochromator; }
            set { m_bIsMonochromator = value; }
        }
		#region IMeasurementDataOutput Members

		/// <summary>
		/// Returns null even after SetProvider or Init, because neither of them stores the provider
		/// it is given.
		/// </summary>
		public IMeasurementDataProvider GetProvider()
		{
			return null;
		}

		public void SetProvider(IMeasurementDataProvider provider)
		{
		}

		public void Init(IMeasurementDataProvider provider)
		{
		}

		public void StartOutput() 
		{
		}

		public void StopOutput()
		{
		}
		
		public void Close() 
		{
		}

		/// <summary>
		/// The section, action, cycle and cell notifications that follow all return 0 without
		/// reading their arguments.
		/// </summary>
		public int SectionStart(IMeasurementSection section)
		{
			return 0;
		}

        public int SectionCuvetteStart(IMeasurementSection section)
        {
            return 0;
        }

		public int SectionEnd()
		{
			return 0;
		}

        public int SectionCuvetteEnd()
        {
            return 0;
        }

        public int SectionCuvetteContinue()
        {
            return 0;
        }

		public int ActionStart(IMeasurementSection section)
		{
			return 0;
		}

		public int ActionEnd()
		{
			return 0;
		}

		public int CycleStart(uint cyclenr)
		{
			return 0;
		}
		
		public int CycleTemperatureChanged(uint cyclenr, int nSubSection)
		{
			return 0;
		}

		public int CycleStartTimeChanged(uint cyclenr, int nSubSection)
		{
			return 0;
		}

		public int CellChanged(IMeasurementCell cell)
		{
			return 0;
		}

        public int CellStartTimeChanged(uint row, uint col, DateTime oTime)
        {
            return 0;
        }

        public int WellTemperatureChanged(IMeasurementCell cell)
        {
            return 0;
        }

		public int Error(int errindex)
		{
			return 0;
		}

		public int Warning(int warningindex)
		{
			return 0;
		}
		public int Info(int infoindex)
		{
			return 0;
		}

		public void AddError(String sError)
		{
		}

		public void AddWarning(String sWarning)
		{   
		}

		public void AddInfo(String sInfo)
		{
		}
		#endregion


    #region IMeasurementDataOutput Members


        public int SetGainValue(int nGain, int nLabel)
        {
            return 0;
        }

        public int SetZPositionValue(int nZPosValue, int nLabel)
        {
            return 0;
        }

        public int SetGFactorValue(double fGFactor, int nLabel)
        {
            return 0;
        }

        public int SetMirrorValue(String sMirrorValue, int nLabel)
        {
            return 0;
        }

        public int SetBarcode(String sBarcode, string sFrom)
        {
            return 0;
        }

        /// <summary>
        /// Reports an empty queue at all times, since nothing is ever queued here.
        /// </summary>
        public int GetQueueLength()
        {
            return 0;
        }

        public int ZOptimizationStart(int nLabel, String strWell)
        {
            return 0;
        }

        public int ZOptimizationScanStart(int nLabel, int nFromZPos, int nToZPos, int nSteps)
        {
            return 0;
        }

        public int ZOptimizationScanEnd(int nLabel)
        {
            return 0;
        }

        /// <summary>
        /// Leaves the ref PlateSettings untouched, and so does GetOutputSettings below. A caller
        /// gets back exactly the settings it passed in.
        /// </summary>
        public void SetOutputSettings(ref PlateSettings oPlateSettings, IMeasurementSection oSection)
        {
        }

        public void GetOutputSettings(ref PlateSettings oPlateSettings)
        {
        }
        #endregion
    }
}
