/*
 * Holds one output notification: a message type plus whichever payload its constructor was given,
 * which is a section, a cell, an index, or an index and sub-index. Every field the chosen
 * constructor does not set keeps its default. Any field can still be changed later through its
 * property. The int constants give the numeric codes, and the enum members take their values from
 * them, so a type and its code can be converted back and forth with a cast.
 */
using System;
using Garlario.At.Common.Results;

namespace Garlario.At.XFluor.ExcelOutput
{
    internal class ExcelOutputMessage
    {
        /// <summary>
        /// The enum members below are defined from these constants. For example, EXCELOUT_VALUE is
        /// CELL, so (int)EXCELOUT_VALUE is 3.
        /// </summary>
        public const int STARTSEC   = 1;
        public const int ENDSEC     = 2;
        public const int CELL       = 3;
        public const int WARNING    = 4;
        public const int ERROR		= 5;
        public const int STARTCYCLE = 6;
        public const int GAIN       = 7;
        public const int CYCLE_TEMP = 8;
        public const int CYCLE_TIME = 9;
        public const int STARTACT   = 10;
        public const int ENDACT     = 11;
        public const int WELLTEMP	= 12;
        public const int GFACTOR	= 13;
        public const int INFO		= 14;
        public const int CONTSEC	= 15;
        public const int ZPOSITION	= 16;
        public const int MIRROR     = 17;
        public const int BARCODE    = 18;
        public const int CELL_START = 19; // Kinetic All Cells start time

        /// <summary>
        /// The message types by name; each has the value of the constant above.
        /// </summary>
        public enum ExcelOutputMessageTypes
        {
            EXCELOUT_SECTIONSTART = STARTSEC,
            EXCELOUT_SECTIONEND = ENDSEC,
            EXCELOUT_VALUE = CELL,
            EXCELOUT_WARNING = WARNING,
            EXCELOUT_ERROR = ERROR,
            EXCELOUT_CYCLESTART = STARTCYCLE,
            EXCELOUT_GAINSET = GAIN,
            EXCELOUT_CYCLETEMPCHANGED = CYCLE_TEMP,
            EXCELOUT_CYCLETIMECHANGED = CYCLE_TIME,
            EXCELOUT_ACTIONSTART = STARTACT,
            EXCELOUT_ACTIONEND = ENDACT,
            EXCELOUT_WELLTEMPERATURE = WELLTEMP,
            EXCELOUT_GFACTOR = GFACTOR,
            EXCELOUT_INFO = INFO,
            EXCELOUT_SECTIONCONTINUE = CONTSEC,
            EXCELOUT_ZPOSITIONSET = ZPOSITION,
            EXCELOUT_MIRRORSET = MIRROR,
            EXCELOUT_BARCODESET = BARCODE
        }

        /// <summary>
        /// Fields not set by the constructor that was used stay at their defaults: null for section
        /// and cell, 0 for index and subindex. A message built with a cell therefore has Section
        /// null and Index 0.
        /// </summary>
        private ExcelOutputMessageTypes messagetype;
        private int index;
        private int subindex;
		private IMeasurementSection section;
		private IMeasurementCell cell;

		public ExcelOutputMessageTypes MessageType
		{
			get{return messagetype;}
			set{messagetype = value;}
		}

		public IMeasurementSection Section
		{
			get{return section;}
			set{section = value;}
		}

		public IMeasurementCell Cell
		{
			get{return cell;}
			set{cell = value;}
		}

		public int Index
		{
			get{return index;}
			set{index = value;}
		}

		public int SubIndex
		{
			get{return subindex;}
			set{subindex = value;}
		}

		public ExcelOutputMessage(ExcelOutputMessageTypes type)
		{
			messagetype = type;

		}
		public ExcelOutputMessage(ExcelOutputMessageTypes type, IMeasurementCell cell)
		{
			messagetype = type;
			this.cell = cell;
		}
		public ExcelOutputMessage(ExcelOutputMessageTypes type,IMeasurementSection section)
		{
			messagetype = type;
			this.section = section;

		}


		/// <summary>
		/// Stores only the type and the index, so SubIndex stays 0.
		/// </summary>
		public ExcelOutputMessage(ExcelOutputMessageTypes type, int index)
		{
			messagetype = type;
			this.index = index;

		}

		/// <summary>
		/// The only constructor that sets SubIndex. For example, EXCELOUT_CYCLETEMPCHANGED with 2
		/// and 1 gives Index 2 and SubIndex 1, with Section and Cell null.
		/// </summary>
		public ExcelOutputMessage(ExcelOutputMessageTypes type, int index, int nSubIndex)
		{
			messagetype = type;
			this.index = index;
			this.subindex = nSubIndex;

		}
    }
}
