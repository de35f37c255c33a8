/*
 * Builds, from one measurement stored in a reader document, everything a result view asks about
 * that measurement section: the parameter rows, the labels (data sections) with their names and
 * counts, the measured plate or cuvette range, and the display settings. The constructor records
 * plate geometry, the document and the reader definitions, and IsCuvette, S3 and F50 must also be
 * set before MeasurementData is assigned. Assigning MeasurementData runs DeterminePlateRange,
 * DetermineCuvetteRange and DetermineMeasParams in that order. DetermineMeasParams picks a handler
 * by measurement type and walks kinetics, wells, injection readings, well kinetics and readings;
 * each level appends to the shared parameter list, label list, label names, label increments and
 * label counter, and may switch Mode, View and m_nHeaderCount. The interface getters then answer
 * from this accumulated state; many of them go through CurrentLabel, so they need at least one
 * label and a valid CurrentLabelNr.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using Garlario.At.Common.Results;
using Garlario.At.Common;
using System.Diagnostics;
using Garlario.At.DocumentManagement;
using Garlario.At.XFluor.Core;
using Garlario.At.Measurement.Grid;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.Instrument.Common.Stacker;
using Garlario.At.Common.Dialogs;

namespace Garlario.At.XFluor.Connect
{
    /// <summary>
    /// Implementierung des ReaderMeasurementSection-Interfaces
    /// </summary>
    public class MeasurementSectionImpl : IMeasurementSection, IDisposable
    {
        /// <summary>
        /// private member MeasurementData
        /// </summary>
        private MeasurementData m_oMeasurementData = null;

        /// <summary>
        /// private member MeasurementParamList
        /// </summary>
        private MeasurementParams m_oMeasParamList  = null;

        /// <summary>
        /// settings of the transformSet display-routine
        /// </summary>
        private MeasurementSectionSettings m_oSettings;

        /// <summary>
        /// private member Rows
        /// </summary>
        private uint m_nRows = 0;
        /// <summary>
        /// private member Cols
        /// </summary>
        private uint m_nCols = 0;

        /// <summary>
        /// private member HeaderCount
        /// </summary>
        private uint m_nHeaderCount = 0;

        /// <summary>
        /// private member Labels
        /// </summary>
        private uint m_nLabels = 0;

        /// <summary>
        /// private member TickStart
        /// </summary>
        private int  m_nTickStart = 0;

        /// <summary>
        /// private member LabelIncrements
        /// </summary>
        private ArrayList m_oLabelIncrements = null;

        /// <summary>
        /// private member LabelNames
        /// </summary>
        private ArrayList m_oLabelNames = null;


        /// <summary>
        /// private member LabelList
        /// </summary>
        private List<Label> m_oLabels = null;

        /// <summary>
        /// private member m_oActionList
        /// </summary>
        private List<ActionItem> m_oActionItems = null;

        /// <summary>
        /// private member GarlarioFile
        /// </summary>
        private GarlarioFile               m_oGarlarioFile;

        /// <summary>
        /// private member Definitions
        /// </summary>
        private GarlarioReaderDefinition   m_oDefinitions;

        /// <summary>
        /// TopLeft of the measured range
        /// </summary>
        private string                  m_sTopLeft;

        /// <summary>
        /// Bottom right of the measured range
        /// </summary>
        private string                  m_sRightBottom;

        /// <summary>
        /// name of measured range
        /// </summary>
        private string                  m_sSelectedRange;

        /// <summary>
        /// TopLeft of the cuvette measured range
        /// </summary>
        private string                  m_sCuvetteTopLeft;

        /// <summary>
        /// Bottom right of the cuvette measured range
        /// </summary>
        private string                  m_sCuvetteRightBottom;

        /// <summary>
        ///  the cycle time of the measurement
        /// </summary>
        private int                     m_nCycleTime;

        /// <summary>
        /// index of the current label
        /// </summary>
        uint                            m_nCurrentLabel;

        /// <summary>
        /// has inner kinetic
        /// </summary>
        private bool                    m_bInnerKinetic;

        /// <summary>
        /// is abs with reference
        /// </summary>
        private bool                    m_bAbsWithRef;

        /// <summary>
        /// has heating
        /// </summary>
        private bool                    m_bHasHeating;

        /// <summary>
        /// is running in flash-simulator mode
        /// </summary>
        private bool                    m_bSimulation;

        /// <summary>
        /// is well-kinetic measurement
        /// </summary>
        private bool                    m_bWellKinetic;

        /// <summary>
        /// number of well-kinetics
        /// </summary>
        private int                     m_nNrWellKinetics;

        /// <summary>
        /// Well footprint taken from the plate definition. DetermineMultipleReadsParams copies it
        /// onto labels, and GetMRWSizes passes it to the multiple-reads grid iterator to list the
        /// possible pattern sizes. It stays 0 when the constructor gets no plate definition.
        /// </summary>
        private int                     m_nWellBaseDimensionX;
        private int                     m_nWellBaseDimensionY;
        /// <summary>
        /// Well top shape from the plate definition, Flat by default. GetMRWSizes maps Flat to a
        /// round well and Rounded or Hyper to a square well; any other shape makes it throw.
        /// </summary>
        private PlateWellTopShape          m_ePlateWellTopShape = PlateWellTopShape.Flat;

        /// <summary>
        /// number of points per well for multiple reads
        /// </summary>
        private int                     m_nMultipleReadsPerWellPoints;

        /// <summary>
        /// is cuvette measurement
        /// </summary>
        private bool                    m_bIsCuvette;

        /// <summary>
        /// is cuvette blank measurement
        /// </summary>
        private bool                    m_bIsCuvetteBlankMeasurement;

        /// <summary>
        /// has cuvette blanks
        /// </summary>
        private bool                    m_bHasCuvetteBlanks;

        /// <summary>
        /// is fluo polarization measurement
        /// </summary>
        private bool                    m_bIsFPMeasurement;

        /// <summary>
        /// fp g-factor references
        /// </summary>
        PlateRange                      m_oGFactorReferences;

        /// <summary>
        /// fp g-factor blanks
        /// </summary>
        PlateRange                      m_oGFactorBlanks;

        /// <summary>
        /// fp measurement blanks
        /// </summary>
        PlateRange                      m_oMeasBlanks;

        /// <summary>
        /// is fp plate-wise measurement
        /// </summary>
        private bool                    m_bFPPlateWise;

        /// <summary>
        /// is luminescence dual color measurement
        /// </summary>
        private bool                    m_bIsLumiDualColourMeasurement;

        /// <summary>
        /// is time kinetic
        /// </summary>
        private bool                    m_bTimeKinetic;

        /// <summary>
        /// kinetic duration
        /// </summary>
        private TimeSpan                m_oKineticDuration = TimeSpan.Zero;

        /// <summary>
        /// Is S3 
        /// </summary>
        private bool m_bS3;

        /// <summary>
        /// Is F50 
        /// </summary>
        private bool m_bF50;

        /// <summary>
        /// IsExtendedDynamicRange
        /// </summary>
        private bool m_bIsExtendedDynamicRange = false;
        /// <summary>
        /// Becomes true in DetermineFluReadingParams once any reading label uses extended dynamic
        /// range gain, and stays true for the rest of the build. GetLabelToken and GetName then
        /// give extended dynamic range tokens and names. The copy constructor carries it over.
        /// </summary>
        public bool IsExtendedDynamicRange
        {
            get { return m_bIsExtendedDynamicRange; }
            set { m_bIsExtendedDynamicRange = value; }
        }

        /// <summary>
        /// constructor
        /// </summary>
        public MeasurementSectionImpl( GarlarioPlateDefinition oPlateDef, GarlarioFile oGarlarioFile, GarlarioReaderDefinition oDefinitions, 
            bool bHasHeating, bool bSimulation )
        {
            // Without a plate definition, rows, columns and well dimensions stay 0 and the top
            // shape stays Flat. GetRowCount, GetColCount and the whole-plate fallback range in
            // DeterminePlateRange all depend on these counts.
            if (oPlateDef!=null)
            {
                // The counts are cast to uint. The setter of MeasurementData compares the
                // zero-based bottom-right of the measured range with rows - 1 and cols - 1 to
                // decide whether the whole plate was read.
                m_nRows = (uint)oPlateDef.RectangleBaseDimensions.NROfRows;
                m_nCols = (uint)oPlateDef.RectangleBaseDimensions.NROfColumns;
                m_nWellBaseDimensionX = oPlateDef.WellBaseDimensions.X;
                m_nWellBaseDimensionY = oPlateDef.WellBaseDimensions.Y;
                m_ePlateWellTopShape = oPlateDef.WellBaseDimensions.TopShape;
            }
            // The collections start empty so that every Determine* method can append without null
            // checks. dispose walks m_oLabels, and the copy constructor copies all four
            // collections.
            m_oLabelIncrements      = new ArrayList();
            m_oLabelNames           = new ArrayList();
            m_oLabels               = new List<Label>();
            m_oActionItems           = new List<ActionItem>();
            m_oMeasParamList        = new MeasurementParams();

            // Starting display settings: Lines mode, cycle kinetic with mean intensity, cycles 1
            // to 1, no rotation, value display, up-down sorting and numeric view. The Determine*
            // methods then override Mode and View: Laser, Emission or F3d mode, and Lines or
            // Chains view, depending on what the measurement contains.
            m_oSettings = new MeasurementSectionSettings();
            
            //default values
            m_oSettings.Mode        = MeasurementSectionSettings.Modes.Lines;
            m_oSettings.Kinetic     = MeasurementSectionSettings.Kinetics.Cycle;
            m_oSettings.DisplayCycle= MeasurementSectionSettings.DisplayCycles.MeanIntensity;
            m_oSettings.DisplayTime = MeasurementSectionSettings.DisplayTimes.TimePerMeasurement;
            m_oSettings.FromCycle   = 1;
            m_oSettings.ToCycle     = 1;
            m_oSettings.Rotation    = MeasurementSectionSettings.Rotations.None;
            m_oSettings.Show        = MeasurementSectionSettings.Shows.Value;
            m_oSettings.Sorting     = MeasurementSectionSettings.Sortings.UpDown;
            m_oSettings.View        = MeasurementSectionSettings.Views.Numeric;

            // Heating decides whether the GetTemperature overloads return a value or "--".
            // Simulation makes the MeasurementData setter add a demo-data warning row.
            m_bHasHeating = bHasHeating;
            m_bSimulation = bSimulation;

            // Document and reader definitions are kept for later. The MeasurementData setter reads
            // the measurement tree from the document, and the filter, bandwidth and mirror lookups
            // read the definitions. m_oMeasurementData stays null until MeasurementData is
            // assigned.
            m_oGarlarioFile   = oGarlarioFile;
            m_oDefinitions = oDefinitions;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        /// <param name="oTemplate">object to copy</param>
        public MeasurementSectionImpl( MeasurementSectionImpl oTemplate )
        {
            // Copies a fully built section. The collections become new list objects, but they hold
            // the same Label, ActionItem, warning, error and well data objects as the template, so
            // changing one of those elements shows in both sections.
            m_nRows                         = oTemplate.m_nRows;
            m_nCols                         = oTemplate.m_nCols;
            m_nWellBaseDimensionX           = oTemplate.m_nWellBaseDimensionX;
            m_nWellBaseDimensionY           = oTemplate.m_nWellBaseDimensionY;
            m_ePlateWellTopShape            = oTemplate.m_ePlateWellTopShape;
            m_sSelectedRange                = oTemplate.m_sSelectedRange;
            m_oLabelIncrements              = new ArrayList( oTemplate.m_oLabelIncrements );
            m_oLabelNames                   = new ArrayList( oTemplate.m_oLabelNames );
            m_oLabels                       = new List<Label>( oTemplate.m_oLabels );
            m_oActionItems                  = new List<ActionItem>( oTemplate.m_oActionItems );
            // The parameter list is cloned through its own Clone. Parameters added to the copy
            // later do not show up in the template.
            m_oMeasParamList                = oTemplate.m_oMeasParamList.Clone() as MeasurementParams;

            // Settings are rebuilt field by field. Unlike the constructor, this also copies
            // ExtendedValue, so the copy shows the same view as the template at the moment of
            // copying.
            m_oSettings                     = new MeasurementSectionSettings();
            m_oSettings.DisplayCycle        = oTemplate.m_oSettings.DisplayCycle;
            m_oSettings.DisplayTime         = oTemplate.m_oSettings.DisplayTime;
            m_oSettings.ExtendedValue       = oTemplate.m_oSettings.ExtendedValue;
            m_oSettings.FromCycle           = oTemplate.m_oSettings.FromCycle;
            m_oSettings.Kinetic             = oTemplate.m_oSettings.Kinetic;
            m_oSettings.Mode                = oTemplate.m_oSettings.Mode;
            m_oSettings.Rotation            = oTemplate.m_oSettings.Rotation;
            m_oSettings.Show                = oTemplate.m_oSettings.Show;
            m_oSettings.Sorting             = oTemplate.m_oSettings.Sorting;
            m_oSettings.ToCycle             = oTemplate.m_oSettings.ToCycle;
            m_oSettings.View                = oTemplate.m_oSettings.View;

            // The template must already have MeasurementData assigned; with a null
            // m_oMeasurementData this line throws. The new data object is built from the
            // template's Guid, and the Guid is assigned again just below.
            m_oMeasurementData              = new MeasurementData(oTemplate.m_oMeasurementData.Guid);
            m_oMeasurementData.Cycles       = oTemplate.m_oMeasurementData.Cycles;
            // Start and end times are rebuilt from their tick counts. DateTime(long) gives Kind
            // Unspecified, so only the tick value carries over.
            m_oMeasurementData.EndTime      = new DateTime( oTemplate.m_oMeasurementData.EndTime.Ticks );
            m_oMeasurementData.Guid         = oTemplate.m_oMeasurementData.Guid;
            m_oMeasurementData.ID           = oTemplate.m_oMeasurementData.ID;
            m_oMeasurementData.Label        = oTemplate.m_oMeasurementData.Label;
            m_oMeasurementData.Number       = oTemplate.m_oMeasurementData.Number;
            m_oMeasurementData.SequenceNumber = oTemplate.m_oMeasurementData.SequenceNumber;
            m_oMeasurementData.StartTime    = new DateTime( oTemplate.m_oMeasurementData.StartTime.Ticks );
            m_oMeasurementData.Temperature  = oTemplate.m_oMeasurementData.Temperature;
            m_oMeasurementData.Unit         = oTemplate.m_oMeasurementData.Unit;
            // Measurement parameters are cloned. Warnings, errors and well data get new lists that
            // share their elements with the template.
            m_oMeasurementData.MeasParams   = oTemplate.m_oMeasurementData.MeasParams.Clone() as MeasurementParams;
            m_oMeasurementData.Warnings     = new ArrayList( oTemplate.m_oMeasurementData.Warnings );
            m_oMeasurementData.Errors       = new ArrayList(oTemplate.m_oMeasurementData.Errors);
            m_oMeasurementData.WellData     = new List<Garlario.At.Common.Results.WellData>(oTemplate.m_oMeasurementData.WellData);

            // Measurement flags are copied one by one. Each flag decides later output, for example
            // reference labels, cuvette handling, the F50/S3 variants and time kinetics.
            m_bAbsWithRef                   = oTemplate.m_bAbsWithRef;
            m_bFPPlateWise                  = oTemplate.m_bFPPlateWise;
            m_bHasCuvetteBlanks             = oTemplate.m_bHasCuvetteBlanks;
            m_bHasHeating                   = oTemplate.m_bHasHeating;
            m_bIsCuvette                    = oTemplate.m_bIsCuvette;
            m_bIsCuvetteBlankMeasurement    = oTemplate.m_bIsCuvetteBlankMeasurement;
            m_bIsExtendedDynamicRange       = oTemplate.m_bIsExtendedDynamicRange;
            m_bIsFPMeasurement              = oTemplate.m_bIsFPMeasurement;
            m_bIsLumiDualColourMeasurement  = oTemplate.m_bIsLumiDualColourMeasurement;
            m_bS3                           = oTemplate.m_bS3;
            m_bF50                          = oTemplate.m_bF50;
            m_bSimulation                   = oTemplate.m_bSimulation;
            m_bTimeKinetic                  = oTemplate.m_bTimeKinetic;
            m_bWellKinetic                  = oTemplate.m_bWellKinetic;

            m_nCurrentLabel                 = oTemplate.m_nCurrentLabel;
            m_nCycleTime                    = oTemplate.m_nCycleTime;
            m_nHeaderCount                  = oTemplate.m_nHeaderCount;
            m_nLabels                       = oTemplate.m_nLabels;
            m_nMultipleReadsPerWellPoints   = oTemplate.m_nMultipleReadsPerWellPoints;
            m_nNrWellKinetics               = oTemplate.m_nNrWellKinetics;
            m_nTickStart                    = oTemplate.m_nTickStart;
            // Definitions, document and the stored g-factor and blank ranges are shared by
            // reference with the template, not duplicated.
            m_oDefinitions                  = oTemplate.m_oDefinitions;
            m_oGFactorBlanks                = oTemplate.m_oGFactorBlanks;
            m_oGFactorReferences            = oTemplate.m_oGFactorReferences;
            m_oKineticDuration              = oTemplate.m_oKineticDuration;
            m_oMeasBlanks                   = oTemplate.m_oMeasBlanks;
            m_oGarlarioFile                    = oTemplate.m_oGarlarioFile;

            m_sCuvetteRightBottom           = oTemplate.m_sCuvetteRightBottom;
            m_sCuvetteTopLeft               = oTemplate.m_sCuvetteTopLeft;
            m_sRightBottom                  = oTemplate.m_sRightBottom;
            m_sTopLeft                      = oTemplate.m_sTopLeft;
        }

        /// <summary>
        /// destructor
        /// </summary>
        ~MeasurementSectionImpl()
        {
            // The finalizer passes false, so dispose does nothing for labels on this path. Labels
            // are disposed only through an explicit Dispose call.
            dispose( false );
        }

        /// <summary>
        /// Dispose
        /// </summary>
        /// <returns></returns>
        public void Dispose()
        {
            // Disposes and clears every label. Then finalization is suppressed, because the
            // finalizer path would have nothing left to do.
            dispose( true );
            GC.SuppressFinalize( this );
        }

        /// <summary>
        /// dispose according to the "dispose-pattern"
        /// </summary>
        /// <param name="bDispose"></param>
        public void dispose( bool bDispose )
        {
            // Any exception thrown while disposing labels is caught and dropped, so Dispose
            // returns normally even if a label fails to dispose.
            try
            {
                if (bDispose)
                {
                    // Only runs for an explicit Dispose. Each label is disposed in list order, and
                    // the list is then cleared, so a second Dispose finds nothing to dispose.
                    foreach (Label oLabel in m_oLabels)
                    {
                        oLabel.Dispose();
                    }
                    m_oLabels.Clear();
                }
            }
            catch
            {
            }
        }
        
        /// <summary>
        /// Accessor for MeasurementData
        /// </summary>
        public MeasurementData MeasurementData
        {
            get 
            { 
                // Returns null until the setter has run. GetStartTime, GetEndTime, GetUnit,
                // GetWarning, GetError, MeasurementID and GetNumberOfCycles all dereference this
                // value.
                return m_oMeasurementData; 
            }

            set
            { 
                // Setting the data rebuilds all parameters and labels from the stored measurement
                // definition. The object must hold m_oGarlarioFile, and the value must not be null.
                m_oMeasurementData = value;
                
                // The field is assigned before the Determine calls because the kinetic handlers
                // write Cycles into it, and every new Label asks GetNumberOfCycles, which reads
                // it. Nothing is cleared beforehand, so assigning a second time appends a second
                // set of parameters and labels.
                DeterminePlateRange( m_oGarlarioFile, m_oMeasurementData.ID );
                // Cuvette range lookup reads the first action of the document content, so the
                // document must hold at least one action.
                DetermineCuvetteRange( m_oGarlarioFile, m_oMeasurementData.ID );
                // The measurement ID selects the object in the document whose type picks the
                // parameter handler. The plate range found above decides the part-of-plate row
                // below.
                DetermineMeasParams( m_oGarlarioFile, m_oMeasurementData.ID );

                // calculate the part of plate from m_sTopLeft & m_sRightBottom
                int nMinX = 0, nMinY = 0;
                // Coordinates are zero-based. The first value is compared with the row count and
                // the second with the column count.
                int nMaxX = 0, nMaxY = 0;
                // Parses the bounding-box corners set by DeterminePlateRange. For a whole 8 x 12
                // plate the corners give 0,0 and 7,11, which equal rows - 1 and cols - 1, so no
                // part-of-plate row is added unless the range is split.
                GridPositionName.AlphaNumericStringToNumerics( m_sTopLeft, GridBasedTo.ZeroBased, ref nMinX, ref nMinY );
                GridPositionName.AlphaNumericStringToNumerics( m_sRightBottom, GridBasedTo.ZeroBased, ref nMaxX, ref nMaxY );
                
                // if range is not the whole plate, add corresponding param
                if (nMinX != 0 || nMinY != 0 || nMaxX != (uint)( m_nRows - 1 ) || nMaxY != (uint)( m_nCols - 1 ))
                {
                    // The stored range text is made readable: "|" becomes "; ", and ':' and '~'
                    // become '-'. For example "A1:B6|C1~D3" is shown as "A1-B6; C1-D3".
                    MeasurementParam partOfPlate = new MeasurementParam(ParamLocalization.PART_OF_PLATE, m_sSelectedRange.Replace("|", "; ").Replace(':', '-').Replace('~', '-'), "");
                    m_oMeasParamList.AddParam(partOfPlate);
                }
                else
                {   // even if whole plate, but split range, add corresponding param
                    // Several ranges can together span the whole plate, for example top half plus
                    // bottom half. Their bounding box then matches the plate, so the '|' separator
                    // is checked to still show the part-of-plate row.
                    string[] sRanges = m_sSelectedRange.Split(new char[] { '|' });
                    if (sRanges != null && sRanges.Length > 1)
                    {
                        MeasurementParam partOfPlate = new MeasurementParam(ParamLocalization.PART_OF_PLATE, m_sSelectedRange.Replace("|", "; ").Replace(':', '-').Replace('~', '-'), "");
                        m_oMeasParamList.AddParam(partOfPlate);
                    }
                }
                // In simulation mode a warning row with key "Warning" is appended after all
                // measurement parameters.
                if (m_bSimulation)
                {
                    MeasurementParam simulation = new MeasurementParam(ParamLocalization.WARNING + ":", ParamLocalization.DEMODATA, "", "Warning");
                    m_oMeasParamList.AddParam(simulation);
                }
            }
        }

        /// <summary>
        /// Accessor for settings
        /// </summary>
        public MeasurementSectionSettings ResultSettings
        {
            get 
            {
                // Returns the live settings object, the same one as GetSettings. Changing it
                // changes how this section is displayed.
                return m_oSettings;
            }
        }

        /// <summary>
        /// Accessor for labels 
        /// </summary>
        public uint Labels
        {
            // Running label counter kept by the Determine* methods. It can differ from
            // LabelList.Count. An extended dynamic range reading label adds 3 here, and its
            // reading adds one label per reading label plus two overlay labels to the list.
            // Cuvette blank and diff labels are added to the list without being counted, and
            // cuvette reference wells subtract one.
            get { return m_nLabels; }
        }

        /// <summary>
        /// Live list of the labels built so far. Callers see later additions, and Dispose disposes
        /// and clears these labels.
        /// </summary>
        public List<Label> LabelList
        {
            get { return m_oLabels; }
        }

        /// <summary>
        /// Accessor for current label
        /// </summary>
        public uint CurrentLabelNr
        {
            // The getter returns the converted index into m_oLabels, not the reading index that
            // was set.
            get { return m_nCurrentLabel; }
            // Turns a reading index into a label index by adding, for each earlier reading, its
            // label increment minus one. For increments [2, 1, 3], setting 2 gives an offset of
            // (2-1)+(1-1)=1, so the result is 3: the first label of the third reading. Earlier
            // readings with no increment recorded add nothing.
            set { 
                    m_nCurrentLabel = value;
                    int nOffset = 0;
                    for (int i=0; i<m_nCurrentLabel; i++)
                    {
                        if ( i < m_oLabelIncrements.Count )
                        {
                            nOffset += ((int)m_oLabelIncrements[ i ] - 1);
                        }
                    }
                    m_nCurrentLabel = (uint)(m_nCurrentLabel + nOffset);
                }
        }

        /// <summary>
        /// Accessor for Label LimitNumber 
        /// </summary>
        public int LabelCounterUpperLimit
        {
            // Adds up the increments of readings 0 through m_nCurrentLabel inclusive, skipping
            // positions that have no increment. Note that m_nCurrentLabel is the converted label
            // index. For increments [2, 1, 3] and a current label of 3, positions 0 to 2 add up to
            // 6 and position 3 adds nothing, so the result is 6.
            get 
            {
                int nNuLabels = 0;
                for( int i=0; i <= m_nCurrentLabel; i++ )
                {
                    if ( i < m_oLabelIncrements.Count )
                    {
                        nNuLabels += (int)m_oLabelIncrements[ i ];
                    }
                }
                return nNuLabels;
            }
        }

        /// <summary>
        /// Accessor for current label
        /// </summary>
        public Label CurrentLabel
        {
            get
            {
                // Indexes the label list with the converted index. With no labels, or an index
                // past the end, this throws ArgumentOutOfRangeException. GetLabelToken, GetName,
                // GetWellName, GetCellHeaderCount and GetCellHeader all rely on it.
                return m_oLabels[ (int)m_nCurrentLabel ];
            }
        }

        /// <summary>
        /// Accessor for TickStart
        /// </summary>
        public int TickStart
        {
            // Only stored and returned here.
            get { return m_nTickStart; }
            set { m_nTickStart = value;}
        }

        /// <summary>
        /// Accessor for cycleTime
        /// </summary>
        public int CycleTime
        {
            // Set from outside. Both GetTime overloads return it whatever cycle or label they are
            // given.
            get { return m_nCycleTime; }
            set { m_nCycleTime = value; }
        }

        /// <summary>
        /// Accessor for InnerKinetic
        /// </summary>
        public bool InnerKinetic
        {
            // Set to true by the handlers whenever a kinetic or well kinetic is found inside a
            // measurement. It is never reset to false within one build.
            get { return m_bInnerKinetic; }
            set { m_bInnerKinetic = value; }
        }

        /// <summary>
        /// Accessor for WellKinetic
        /// </summary>
        public bool WellKinetic
        {
            // Set to true by DetermineWellKineticParams.
            get { return m_bWellKinetic; }
            set { m_bWellKinetic = value; }
        }

        public int MeasurementID
        {
            // Needs MeasurementData to be assigned.
            get { return m_oMeasurementData.ID; }
        }

        /// <summary>
        /// Live list of document action IDs, each with a mode tag. Fluorescence and polarization
        /// readings add one per reading. Measurements inside a top-level kinetic add their own IDs,
        /// and other kinetic actions add entries tagged with PARAM_ACTION.
        /// </summary>
        public List<ActionItem> ActionItems
        {
            get { return m_oActionItems; }
        }

        /// <summary>
        /// Incremented only for well kinetics that sit inside an injection reading. Well kinetics
        /// placed directly in a well do not change it.
        /// </summary>
        public int NrWellKinetics
        {
            get { return m_nNrWellKinetics; }
            set { m_nNrWellKinetics = value; }
        }

        /// <summary>
        /// Set by DetermineMultipleReadsParams when a label reads more than one point per well with
        /// a non-optimal pattern.
        /// </summary>
        public int MultipleReadsPerWellPoints
        {
            get { return m_nMultipleReadsPerWellPoints; }
            set { m_nMultipleReadsPerWellPoints = value; }
        }

        /// <summary>
        /// No code here sets it. It must be set before MeasurementData is assigned, because
        /// DetermineMeasParams passes it to the absorbance and kinetic handlers and uses it to
        /// force Lines view. GetRange, GetRowCount and GetColCount also check it.
        /// </summary>
        public bool IsCuvette
        {
            get { return m_bIsCuvette; }
            set { m_bIsCuvette = value; }
        }

        /// <summary>
        /// Set when an absorbance measurement has type "CUVETTE.BLANK". It must be known before the
        /// absorbance wells are handled, because the cuvette header row and the blank/diff labels
        /// depend on it.
        /// </summary>
        public bool IsCuvetteBlankMeasurement
        {
            get { return m_bIsCuvetteBlankMeasurement; }
            set { m_bIsCuvetteBlankMeasurement = value; }
        }

        /// <summary>
        /// Taken from an APPLY_BLANKING entry in the absorbance custom data. When it is true, and
        /// the measurement is neither a blank measurement nor a reference measurement, extra Blank
        /// and Diff labels are added.
        /// </summary>
        public bool HasCuvetteBlanks
        {
            get { return m_bHasCuvetteBlanks; }
            set { m_bHasCuvetteBlanks = value; }
        }

        /// <summary>
        /// Set to true by DeterminePolarizationParams.
        /// </summary>
        public bool IsFPMeasurement
        {
            get { return m_bIsFPMeasurement; }
            set { m_bIsFPMeasurement = value; }
        }

        /// <summary>
        /// Combined with OR across every luminescence measurement seen, so one dual-colour
        /// measurement sets it for the whole section.
        /// </summary>
        public bool IsLumiDualColourMeasurement
        {
            get { return m_bIsLumiDualColourMeasurement; }
            set { m_bIsLumiDualColourMeasurement = value; }
        }

        /// <summary>
        /// Reflects the last kinetic or well kinetic handled, because each one overwrites it. While
        /// it is true, GetNumberOfCycles returns 0.
        /// </summary>
        public bool IsTimeKinetic
        {
            get { return m_bTimeKinetic; }
        }

        /// <summary>
        /// Duration of the last duration-based kinetic handled. It is reset to zero when a
        /// cycle-count kinetic is handled after it.
        /// </summary>
        public TimeSpan KineticDuration
        {
            get { return m_oKineticDuration; }
        }

        /// <summary>
        /// Read during the build: fluorescence intensity readings add a flash frequency row, and
        /// polarization readings leave out the integration time. It must therefore be set before
        /// MeasurementData is assigned.
        /// </summary>
        public bool S3
        {
            get { return m_bS3; }
            set { m_bS3 = value; }
        }

        /// <summary>
        /// Read during the build: absorbance readings then skip bandwidth rows, use the real-reads
        /// caption for the number of reads, and leave out the settle time. It must be set before
        /// MeasurementData is assigned.
        /// </summary>
        public bool F50
        {
            get { return m_bF50; }
            set { m_bF50 = value; }
        }

        /// <summary>
        /// private method    determineMeasurementSettings
        /// </summary>
        private void DetermineMeasParams( GarlarioFile oGarlarioFile, int nID )
        {
            // Looks up the measurement object by its document ID. The type tests that follow are
            // independent ifs, so every handler whose type matches runs.
            object oReadingType = oGarlarioFile.GetObjectById( nID );

            MeasurementLuminescence oLumi = oReadingType as MeasurementLuminescence;
            if (oLumi != null)
            {
                DetermineLuminescenceParams( oLumi );
            }

            MeasurementFluoInt oFluo = oReadingType as MeasurementFluoInt;
            if (oFluo != null)
            {
                DetermineFluorescenceParams( oFluo );
            }

            MeasurementAbsorbance oAbs = oReadingType as MeasurementAbsorbance;
            if (oAbs != null)
            {
                // An absorbance whose Type is "CUVETTE.BLANK" is marked as a blank measurement
                // before its wells are handled, so the cuvette header row can say so.
                if ( oAbs.Type == "CUVETTE.BLANK" )
                {
                    IsCuvetteBlankMeasurement = true;
                }
                // The externally set IsCuvette flag decides cuvette handling for a plain
                // absorbance measurement.
                DetermineAbsorbanceParams( oAbs, IsCuvette );
            }

            MeasurementFluoPol oFluoPol = oReadingType as MeasurementFluoPol;
            if (oFluoPol != null)
            {
                DeterminePolarizationParams( oFluoPol );
            }

            MeasurementKinetic oKinetic = oReadingType as MeasurementKinetic;
            if ( oKinetic != null )
            {
                // A kinetic at top level uses the overload without an enclosing measurement. Each
                // measurement inside it is then handled as if it were top level.
                DetermineKineticParams( oKinetic, IsCuvette );
            }
            
            MeasurementCuvetteManualCycle oCuvManualCycle = oReadingType as MeasurementCuvetteManualCycle;
            if ( oCuvManualCycle != null )
            {
                // Manual cuvette cycles always switch to Lines view.
                DetermineCuvetteManualCycleParams(oCuvManualCycle);
                m_oSettings.View = MeasurementSectionSettings.Views.Lines;
            }

            // Cuvette sections are forced to Lines view after all handlers have run. This
            // overrides, for example, the Chains view a multiple-reads label may have set.
            if (IsCuvette)
            {
                m_oSettings.View = MeasurementSectionSettings.Views.Lines;
            }
        }

        /// <summary>
        /// Walks cuvette cycle, then cuvette ranges, then their actions. Every absorbance found
        /// there is handled as a cuvette measurement whatever IsCuvette says, and every kinetic
        /// found there is handled with cuvette set as well.
        /// </summary>
        private void DetermineCuvetteManualCycleParams(MeasurementCuvetteManualCycle oCuvManualCycle)
        {
            for (int nActions = 0; nActions < oCuvManualCycle.Actions.Count; nActions++)
            {
                // Children that are not cuvette cycles are skipped.
                CycleCuvette cycleCuvette = oCuvManualCycle.Actions[nActions] as CycleCuvette;
                if (cycleCuvette != null)
                {
                    for (int nSampleAction = 0; nSampleAction < cycleCuvette.Actions.Count; nSampleAction++)
                    {
                        CuvetteRange cuvetteRange = cycleCuvette.Actions[nSampleAction] as CuvetteRange;
                        if (cuvetteRange != null)
                        {
                            foreach (object oSampleRangeAction in cuvetteRange.Actions)
                            {
                                MeasurementAbsorbance oAbs = oSampleRangeAction as MeasurementAbsorbance;
                                if (oAbs != null)
                                {
                                    if (oAbs.Type == "CUVETTE.BLANK")
                                    {
                                        IsCuvetteBlankMeasurement = true;
                                    }
                                    // True is passed for cuvette, so mode is decided by label
                                    // count and the blank/diff labels are added when blanking is
                                    // on.
                                    DetermineAbsorbanceParams(oAbs, true);
                                }

                                MeasurementKinetic oKinetic = oSampleRangeAction as MeasurementKinetic;
                                if (oKinetic != null)
                                {
                                    DetermineKineticParams(oKinetic, true);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// private method    DetermineLuminescenceParams
        /// </summary>
        private void DetermineLuminescenceParams( MeasurementLuminescence oLumi )
        {
            // Dual-colour luminescence changes how filter and integration rows are named and
            // numbers labels 1, 2 and so on.
            m_bIsLumiDualColourMeasurement = oLumi.DualColor || m_bIsLumiDualColourMeasurement;

            // Measurement actions may hold kinetics and wells, and both kinds are handled in
            // document order.
            foreach (object oRangeMeasurement in oLumi.MeasurementActions)
            {
                MeasurementKinetic oKinetic = oRangeMeasurement as MeasurementKinetic;
                if (oKinetic != null)
                {
                    m_bInnerKinetic = true;
                    // A kinetic nested in a measurement uses the overload that carries the
                    // measurement. Readings under it are then routed back to the luminescence
                    // reading handler.
                    DetermineKineticParams(oKinetic, oLumi, false);
                }

                Well oWell = oRangeMeasurement as Well;
                if (oWell != null)
                {
                    DetermineLumiWellParams( oWell, oLumi );
                }
            }
        }

        /// <summary>
        /// private method DetermineLumiWellParams
        /// </summary>
        /// <param name="oWell">MeasurementWell</param>
        private void DetermineLumiWellParams( Well oWell, MeasurementLuminescence oLumi )
        {
            // Adds one luminescence mode row per well handled.
            MeasurementParam oModeParam =  new MeasurementParam( ParamLocalization.MODE, ParamLocalization.PARAM_LUMI , "", "LumiMode" );
            m_oMeasParamList.AddParam( oModeParam );


            // Counts every reading label under the well, including those in well kinetics and
            // injection readings. When the count is above 1, parameter captions get the label name
            // as a prefix.
            int nReadingLabels = GetReadingLabels(oWell);

            foreach (object o in oWell.Actions)
            {
                MeasurementWellKinetic oWellKinetic = o as MeasurementWellKinetic;
                if (oWellKinetic != null)
                {
                    m_bInnerKinetic = true;
                    // Well kinetics placed directly in the well set the inner-kinetic flag but do
                    // not change the well-kinetic counter.
                    DetermineWellKineticParams(oWellKinetic, oLumi, nReadingLabels, false);
                }

                MeasurementReading oReading = o as MeasurementReading;
                if (oReading != null)
                {
                    // Readings directly in the well are handled with the well-wide label count, so
                    // their captions get a prefix whenever the well has more than one label in
                    // total.
                    DetermineLumiReadingParams(oReading, oLumi.DualColor, nReadingLabels);
                }

                InjectionReading oInjectionReading = o as InjectionReading;
                if (oInjectionReading != null)
                {
                    foreach (object oO in oInjectionReading.Actions)
                    {
                        MeasurementWellKinetic oWellKineticSubItem = oO as MeasurementWellKinetic;
                        if (oWellKineticSubItem != null)
                        {
                            m_bInnerKinetic = true;
                            // Only well kinetics inside injection readings are counted in
                            // NrWellKinetics.
                            m_nNrWellKinetics += 1;
                            DetermineWellKineticParams(oWellKineticSubItem, oLumi, nReadingLabels, false);
                        }

                        MeasurementReading oReadingSubItem = oO as MeasurementReading;
                        if (oReadingSubItem != null)
                        {
                            DetermineLumiReadingParams(oReadingSubItem, oLumi.DualColor, nReadingLabels);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Counts reading labels for a kinetic. It only looks at wells found inside range
        /// measurements directly under the kinetic. Wells placed directly in the kinetic's own
        /// action list add nothing.
        /// </summary>
        private int GetReadingLabels(MeasurementKinetic oKinetic)
        {
            int iTotalLabels = 0;
            foreach (object o in oKinetic.Actions)
            {
                // Non-range-measurement actions, such as conditions, are skipped.
                RangeMeasurement oMasurement = o as RangeMeasurement;
                if (oMasurement != null)
                {
                    foreach (object oM in oMasurement.Actions)
                    {
                        Well oWell = oM as Well;
                        if (oWell != null)
                        {
                            iTotalLabels += GetReadingLabels(oWell);
                        }
                    }
                }
            }
            return iTotalLabels;
        }

        /// <summary>
        /// Counts reading labels under a well. Readings count directly, and well kinetics and
        /// injection readings are searched one level down. For a well holding a reading with 2
        /// labels and an injection reading with a 1-label reading, the result is 3.
        /// </summary>
        private int GetReadingLabels(Well oWell)
        {
            int iTotalLabels = 0;
            foreach (object o in oWell.Actions)
            {
                MeasurementWellKinetic oWellKinetic = o as MeasurementWellKinetic;
                if (oWellKinetic != null)
                {
                    // Recursion into the well kinetic overload, which looks at readings and
                    // injection readings inside it.
                    iTotalLabels += GetReadingLabels(oWellKinetic);
                }

                MeasurementReading oReading = o as MeasurementReading;
                if (oReading != null)
                {
                   iTotalLabels += GetReadingLabels(oReading);
                }

                // Inside an injection reading both readings and well kinetics are counted.
                InjectionReading oInjectionReading = o as InjectionReading;
                if (oInjectionReading != null)
                {
                    foreach (object oO in oInjectionReading.Actions)
                    {
                        MeasurementReading oReadingSubItem = oO as MeasurementReading;
                        if (oReadingSubItem != null)
                        {
                            iTotalLabels += GetReadingLabels(oReadingSubItem);
                        }

                        MeasurementWellKinetic oWellKineticSubItem = oO as MeasurementWellKinetic;
                        if (oWellKineticSubItem != null)
                        {
                            iTotalLabels += GetReadingLabels(oWellKineticSubItem);
                        }

                    }
                }
            }
            return iTotalLabels;
        }

        /// <summary>
        /// Counts labels of readings placed directly in the well kinetic or inside its injection
        /// readings. Well kinetics nested inside an injection reading are not searched here.
        /// </summary>
        private int GetReadingLabels(MeasurementWellKinetic oWellKinetic)
        {
            int iTotalLabels = 0;
            foreach (object o in oWellKinetic.Actions)
            {
                MeasurementReading oReading = o as MeasurementReading;
                if (oReading != null)
                {
                    iTotalLabels += GetReadingLabels(oReading);
                }

                // Readings inside an injection reading count the same as direct ones.
                InjectionReading oInjectionReading = o as InjectionReading;
                if (oInjectionReading != null)
                {
                    foreach (object oO in oInjectionReading.Actions)
                    {
                        MeasurementReading oReadingSubItem = oO as MeasurementReading;
                        if (oReadingSubItem != null)
                        {
                            iTotalLabels += GetReadingLabels(oReadingSubItem);
                        }
                    }
                }
            }
            return iTotalLabels;
        }

        /// <summary>
        /// Counts by enumerating, so the result equals the number of reading labels in the reading,
        /// 0 when there are none.
        /// </summary>
        private int GetReadingLabels(MeasurementReading oReading)
        {
            int iTotalLabels = 0;
            // The loop variable is not used; each entry adds 1.
            foreach (ReadingLabel readingLabel in oReading.ReadingLabels)
            {
                iTotalLabels += 1;
            }
            return iTotalLabels;
        }

        /// <summary>
        /// private method   determineLumiReadingParams
        /// </summary>
        /// <param name="oReading">MeasurementReading</param>
        /// <param name="bDualColor">dual color measurement</param>
        /// <param name="nLabels">number of reading labels</param>
        private void DetermineLumiReadingParams(MeasurementReading oReading, bool bDualColor, int nLabels)
        {
            // Luminescence reading handler. The label counter and names are updated first, then
            // one label is built per reading label together with its filter and integration rows.
            // A single settle time row follows at the end, and this reading's label increment is
            // recorded last.
            MeasurementParam oMeasParam = null;
            MeasurementParam oSettleParam = null;

            // Counter and name list grow by one per reading label, in document order.
            foreach (ReadingLabel readingLabel in oReading.ReadingLabels)
            {
                m_nLabels++;
                m_oLabelNames.Add(readingLabel.Name);
            }

            {
                // One-based position of the label within this reading. It numbers dual-colour
                // filters and limits the settle time to the first label.
                int iIdLabel = 0;
                foreach (ReadingLabel oReadingLabel in oReading.ReadingLabels)
                {
                    iIdLabel++;
                    // The cycle count comes from GetNumberOfCycles, so kinetic parameters, and
                    // with them Cycles and the time-kinetic flag, must be handled before readings,
                    // as the kinetic handlers do.
                    Label oLabel = new Label(oReadingLabel.Name, new WellDataPresentationLum(), GetNumberOfCycles());
                    oLabel.MeasMode = "LUM";
                    oLabel.ScanType = oReadingLabel.ScanType;
                    // Dual-colour labels are numbered 1, 2 and so on in the order of the reading
                    // labels.
                    if (bDualColor)
                    {
                        oLabel.MultiColorLabelNr = iIdLabel;
                    }

                    // Settle time is read from the first label only. Integer division by 1000
                    // truncates, so a delay of 2500 shows as 2 with the ms unit.
                    if (iIdLabel <= 1)
                    {
                        int nReadDelay = oReadingLabel.Timing.ReadDelay;
                        nReadDelay /= 1000;
                        oSettleParam = new MeasurementParam(ParamLocalization.SETTLE_TIME, nReadDelay.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_MS);
                    }

                    // readings
                    string sReadingAddName = "";
                    // Captions get a "name: " prefix only when the well holds more than one
                    // reading label.
                    if (nLabels > 1)
                    {
                        sReadingAddName = oReadingLabel.Name + ": ";
                    }

                    //EM filter
                    ReadingFilter oEmFilter = oReadingLabel.EmFilter;

                    string sLumiEmFilterName = "";
                    // Filter names come from the "LUM.FIXED" luminescence definition. When that
                    // entry is null, the filter name stays empty.
                    MeasurementLuminescenceDef oLumiDef = (MeasurementLuminescenceDef)m_oDefinitions.MeasurementLuminescenceDefCol.DefCollection["LUM.FIXED"];
                    if (oLumiDef != null)
                    {
                        sLumiEmFilterName = DetermineLumiFilterName(oLumiDef, oEmFilter);
                    }

                    // Dual-colour readings use the filter caption; single-colour readings call the
                    // same row attenuation.
                    string sFilterName = ParamLocalization.FILTER;
                    if (!bDualColor)
                    {
                        sFilterName = ParamLocalization.ATTENUATION;
                    }
                    string sFilterDisplayName = "";
                    string sFilterDisplayNameEx = "";
                    string sKeyKey = "";
                    // Dual-colour captions are "<filter> <n>". Only the first one gets the key
                    // "Filter 1", and the others get an empty key.
                    if (bDualColor)
                    {
                        sFilterDisplayNameEx = " " + iIdLabel.ToString(NumberFormatInfo.InvariantInfo);
                        sFilterDisplayName = sFilterName + sFilterDisplayNameEx;
                        if (iIdLabel == 1)
                        {
                            sKeyKey = "Filter 1";
                        }
                    }
                    else
                    {
                        sFilterDisplayName = sReadingAddName + sFilterName;
                    }
                    // One filter row per label. The value is the definition's filter name matched
                    // by usage, wavelength and bandwidth.
                    oMeasParam = new MeasurementParam(sFilterDisplayName, sLumiEmFilterName, "", sKeyKey);
                    m_oMeasParamList.AddParam(oMeasParam);

                    // When the label's emission filter matches an AUTOMATIC entry, a legend row
                    // naming the optical density filter is appended.
                    if (IsLumiAutomaticAttenuation(oLumiDef, oEmFilter))
                    {
                        ListLumiAutomaticAttenuationLegend(oLumiDef);
                    }

                    // INTEGRATION TIME
                    if (bDualColor)
                    {
                        // Dual-colour integration captions reuse the " <n>" suffix built for the
                        // filter caption, giving the integration caption followed by the label
                        // number.
                        sFilterDisplayNameEx = ParamLocalization.INTEGRATION_TIME + " " + sFilterDisplayNameEx;
                    }
                    else
                    {
                        sFilterDisplayNameEx = sReadingAddName + ParamLocalization.INTEGRATION_TIME;
                    }

                    // Integration time is divided by 1000 with truncation, so 1500 shows as 1 with
                    // the ms unit.
                    int nIntTime = oReadingLabel.Timing.IntegrationTime;
                    nIntTime /= 1000;
                    oMeasParam = new MeasurementParam(sFilterDisplayNameEx, nIntTime.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_MS);
                    m_oMeasParamList.AddParam(oMeasParam);

                    // The label is appended after its parameter rows, in the same order as its
                    // name was added above.
                    m_oLabels.Add(oLabel);
                }

                // The settle time row is added once per reading, after all per-label rows.
                m_oMeasParamList.AddParam( oSettleParam );
                // Records how many labels this reading produced. CurrentLabelNr and
                // LabelCounterUpperLimit turn reading indices into label indices with these
                // increments.
                m_oLabelIncrements.Add( iIdLabel );
            }
        }

        /// <summary>
        /// Finds the emission filter's display name by looking for the first definition index whose
        /// usage, wavelength and bandwidth all equal the reading's filter. It returns that index's
        /// name, or an empty string when nothing matches. If the wavelength or bandwidth text of a
        /// filter whose usage matches is not an integer, a "filter (...) not found" text is
        /// returned instead.
        /// </summary>
        private string DetermineLumiFilterName(MeasurementLuminescenceDef oLumiDefs, ReadingFilter oFilter)
        {
            string sEmFilterName = "";

            // The four arrays are treated as parallel, one entry per filter position. Each lookup
            // checks the array length before indexing.
            int[] arWavelengths = oLumiDefs.FilterDef.GetWavelengthRange("EM").ToArray();
            int[] arBandwidths = oLumiDefs.FilterDef.GetBandwidthRange("EM").ToArray();
            string[] arUsages = oLumiDefs.FilterDef.GetWavelengthUsage("EM").ToArray();
            string[] arFilterNames = oLumiDefs.FilterDef.GetWavelengthName("EM").ToArray();

            try
            {
                // Wavelength and bandwidth text are parsed only for positions whose usage matches,
                // so a filter with non-numeric text but no usage match never reaches the parse.
                for (int i = 0; i < arUsages.Length; i++)
                {
                    if (arUsages[i] == oFilter.Usage)
                    {
                        if (arWavelengths.Length > i)
                        {
                            // Int32.Parse with the current culture. Non-integer text raises
                            // FormatException, which is handled below.
                            int iWL = Int32.Parse(oFilter.Wavelength);
                            if (arWavelengths[i] == iWL)
                            { // check also Bandwidth
                                if (arBandwidths.Length > i)
                                {
                                    int iBand = Int32.Parse(oFilter.Bandwidth);
                                    if (arBandwidths[i] == iBand)
                                    {
                                        if (arFilterNames.Length > i)
                                        {
                                            sEmFilterName = arFilterNames[i];
                                        }
                                        // Stops at the first full match even when that position
                                        // has no name, leaving the result empty.
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (FormatException)
            {
                // Describes the filter by usage, wavelength and bandwidth in the row value so that
                // the lookup failure is visible in the output.
                sEmFilterName = ParamLocalization.FILTER + " (" + oFilter.Usage + ", " + oFilter.Wavelength + ", " + oFilter.Bandwidth + ") " + ParamLocalization.NOT_FOUND + "!";
            }

            return sEmFilterName;
        }

        /// <summary>
        /// determines whether the specified filter is an automatic attenuation-filter
        /// </summary>
        /// <param name="oLumiDefs"></param>
        /// <param name="oFilter"></param>
        /// <returns></returns>
        private bool IsLumiAutomaticAttenuation(MeasurementLuminescenceDef oLumiDefs, ReadingFilter oFilter)
        {
            // Same matching as DetermineLumiFilterName. The result is true only when a definition
            // position fully matches, has a name, and the filter's usage is "AUTOMATIC". A parse
            // failure gives false.
            bool bIsAutomatic = false;

            int[] arWavelengths = oLumiDefs.FilterDef.GetWavelengthRange("EM").ToArray();
            int[] arBandwidths = oLumiDefs.FilterDef.GetBandwidthRange("EM").ToArray();
            string[] arUsages = oLumiDefs.FilterDef.GetWavelengthUsage("EM").ToArray();
            string[] arFilterNames = oLumiDefs.FilterDef.GetWavelengthName("EM").ToArray();

            try
            {
                for (int i = 0; i < arUsages.Length; i++)
                {
                    if (arUsages[i] == oFilter.Usage)
                    {
                        if (arWavelengths.Length > i)
                        {
                            int iWL = Int32.Parse(oFilter.Wavelength);
                            if (arWavelengths[i] == iWL)
                            { // check also Bandwidth
                                if (arBandwidths.Length > i)
                                {
                                    int iBand = Int32.Parse(oFilter.Bandwidth);
                                    if (arBandwidths[i] == iBand)
                                    {
                                        if (arFilterNames.Length > i)
                                        {
                                            // Usage equality is already established here, so this
                                            // only tests whether the filter's usage text is
                                            // "AUTOMATIC".
                                            bIsAutomatic = oFilter.Usage == "AUTOMATIC";
                                        }
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (FormatException)
            {
            }

            // Stays false when no definition position matches.
            return bIsAutomatic;
        }

        /// <summary>
        /// creates a measParam for the attenuation legend, if an automatic attenuation-filter was found.
        /// </summary>
        /// <param name="oLumiDefs"></param>
        private void ListLumiAutomaticAttenuationLegend(MeasurementLuminescenceDef oLumiDefs)
        {
            // Default name used when the definition has no "OD" filter, or when the names and
            // usages arrays differ in length.
            string sOdColorName = "1OD"; // default optical density filter name

            if (oLumiDefs != null)
            {
                string[] arFilterNames = oLumiDefs.FilterDef.GetWavelengthName("EM").ToArray();
                string[] arFilterUsages = oLumiDefs.FilterDef.GetWavelengthUsage("EM").ToArray();
                // Names and usages are only paired when both arrays have the same length.
                if (arFilterNames.Length == arFilterUsages.Length)
                {
                    for (int i = 0; i < arFilterNames.Length; i++)
                    {
                        // When several filters have usage "OD", the last one wins.
                        if (arFilterUsages[i] == "OD")
                        {
                            sOdColorName = arFilterNames[i];
                        }
                    }
                }
            }

            // The localized caption is formatted with the optical density filter name. The row has
            // no value or unit, and the key "Legend_Lumi_Auto_Att".
            string sColorAttenuation = string.Format(ParamLocalization.COLOR_ATTENUATION, sOdColorName);
            MeasurementParam oMeasParam = new MeasurementParam(sColorAttenuation, "", "", "Legend_Lumi_Auto_Att");
            m_oMeasParamList.AddParam(oMeasParam);

        }

        /// <summary>
        /// private method   determineAbsorbanceParams
        /// </summary>
        /// <param name="oAbs">absorbance measurement</param>
        /// <param name="bCuvette">cuvette measurement</param>
        private void DetermineAbsorbanceParams( MeasurementAbsorbance oAbs, bool bCuvette )
        {
            // Absorbance handler. A first pass counts wells and reads blanking. More than one well
            // marks a measurement-plus-reference setup. A second pass handles kinetics and wells
            // in document order.
            m_bAbsWithRef = false;
            int nCtr = 0;       // loopcounter
            
            // check for absorbance with reference
            foreach ( object oObject in oAbs.MeasurementActions )
            {
                // Only wells are counted to decide whether there is a reference.
                Well oWell = oObject as Well;
                if (oWell != null)
                {
                    nCtr++;
                }

                // A custom data entry may switch blanking on or off. Its APPLY_BLANKING value is
                // cast to bool, so it must hold a bool.
                CustomData oCustomData = oObject as CustomData;
                if (oCustomData != null)
                {
                    if (oCustomData.Data.ContainsKey("APPLY_BLANKING"))
                    {
                        m_bHasCuvetteBlanks = (bool)oCustomData.Data["APPLY_BLANKING"];
                    }
                }
            }

            // Two or more wells means the first well is the measurement and later wells are the
            // reference, which changes captions, read rows and the extra Diff label.
            if( nCtr > 1 )
            {
                // alloc absorbance wlring label
                m_bAbsWithRef = true;
            }
            
            // determine the parameters
            nCtr = 0;
            // In this pass the counter increases for every action, not only wells. A well's
            // position number therefore counts kinetics and custom data before it: in [CustomData,
            // Well, Well] the wells get 2 and 3.
            foreach( object oObject in oAbs.MeasurementActions )
            {
                nCtr++;
                MeasurementKinetic oKinetic = oObject as MeasurementKinetic;
                if (oKinetic != null)
                {
                    m_bInnerKinetic = true;
                    // An inner kinetic routes its readings back to the absorbance reading handler
                    // with reference off and position 0.
                    DetermineKineticParams(oKinetic, oAbs, bCuvette);
                }

                Well oWell = oObject as Well;
                if (oWell != null)
                {
                    // Passes the reference flag and the well's position so that the first well
                    // gets the mode and measurement wavelength rows, and later wells get reference
                    // rows.
                    DetermineAbsWellParams(oWell, oAbs, m_bAbsWithRef, nCtr, bCuvette);
                }
            }
        }

        /// <summary>
        /// private method DetermineAbsWellParams
        /// </summary>
        /// <param name="oWell">MeasurementWell</param>
        private void DetermineAbsWellParams( Well oWell, MeasurementAbsorbance oAbs, bool bAbsWithRef, int nLoopCounter, bool bCuvette)
        {
            //show mode only in first section
            if ( !bAbsWithRef || (bAbsWithRef && nLoopCounter == 1) )
            {
                // The display suffix is empty, so the row shows only the absorbance mode text with
                // key "Mode".
                string sDisplay = "";
                MeasurementParam oModeParam = new MeasurementParam( ParamLocalization.MODE, ParamLocalization.PARAM_ABSO + sDisplay, "", "Mode" );
                m_oMeasParamList.AddParam( oModeParam );
            }

            // The cuvette row is added for the well at position 1 only. Its value says blank
            // measurement when IsCuvetteBlankMeasurement was already set.
            if (bCuvette)
            {
                if (bCuvette && nLoopCounter == 1)
                {
                    string sDisplay = "";
                    // look for marker, whether it is a cuvette-blank-measurement
                    if (IsCuvetteBlankMeasurement)
                    {
                        sDisplay = ParamLocalization.BLANK_MEASUREMENT;
                    }
                    
                    // The caption is the cuvette text, and the value is empty unless it is a blank
                    // measurement.
                    MeasurementParam oModeParam = new MeasurementParam(ParamLocalization.PARAM_CUVETTE, sDisplay, "");
                    m_oMeasParamList.AddParam(oModeParam);
                }
            }
            
            // Total reading labels in the well. It decides caption prefixes and, for cuvettes,
            // Lines or Laser mode.
            int nReadingLabels = GetReadingLabels(oWell);

            foreach (object oObject in oWell.Actions)
            {
                MeasurementWellKinetic oWellKinetic = oObject as MeasurementWellKinetic;
                if (oWellKinetic != null)
                {
                    m_bInnerKinetic = true;
                    // Well kinetics under an absorbance well pass on the cuvette flag.
                    DetermineWellKineticParams(oWellKinetic, oAbs, nReadingLabels, bCuvette);
                }

                MeasurementReading oReading = oObject as MeasurementReading;
                if (oReading != null)
                {
                    DetermineAbsReadingParams(oReading, bAbsWithRef, nLoopCounter, nReadingLabels, bCuvette);
                }

                InjectionReading oInjectionReading = oObject as InjectionReading;
                if (oInjectionReading != null)
                {
                    foreach (object oO in oInjectionReading.Actions)
                    {
                        MeasurementWellKinetic oWellKineticSubItem = oO as MeasurementWellKinetic;
                        if (oWellKineticSubItem != null)
                        {
                            m_bInnerKinetic = true;
                            // Only well kinetics found inside injection readings are counted.
                            m_nNrWellKinetics += 1;
                            DetermineWellKineticParams(oWellKineticSubItem, oAbs, nReadingLabels, bCuvette);
                        }

                        MeasurementReading oReadingSubItem = oO as MeasurementReading;
                        if (oReadingSubItem != null)
                        {
                            DetermineAbsReadingParams(oReadingSubItem, bAbsWithRef, nLoopCounter, nReadingLabels, bCuvette);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies plate and beam settings onto a multiple-reads label. When the label reads more
        /// than one point per well with a non-optimal pattern, it switches the section to Chains
        /// view and adds pattern and border rows. An optimal pattern adds a single optimal-read row
        /// instead.
        /// </summary>
        private void DetermineMultipleReadsParams(MeasurementReading oReading, Label oLabel)
        {
            // The label uses these dimensions together with beam size and pattern to work out its
            // read points. MultipleReadsPerWellPoints is read from the label below.
            oLabel.WellBaseDimensionX = m_nWellBaseDimensionX;
            oLabel.WellBaseDimensionY = m_nWellBaseDimensionY;
            oLabel.WellTopShape = m_ePlateWellTopShape;
            oLabel.BeamGridSize = oReading.BeamGridSize;
            // Pattern and edge distance are set only when the beam diameter is positive. Otherwise
            // the label keeps its own defaults.
            if (oReading.BeamDiameter > 0)
            {
                oLabel.BeamDiameter = oReading.BeamDiameter;
                // Converts the grid type to the pattern enum by name, so both enums must share
                // member names, or Enum.Parse throws.
                oLabel.MultipleReadsPattern = (MultipleReadsGridPattern)Enum.Parse( typeof( MultipleReadsGridPattern ), oReading.BeamGridType.ToString() );
                int iBorder =  0;
                // A numeric edge distance is used as given, parsed with the invariant culture.
                if (int.TryParse(oReading.BeamEdgeDistance, out iBorder))
                {
                    oLabel.EdgeDistance = Int32.Parse(oReading.BeamEdgeDistance, NumberFormatInfo.InvariantInfo);
                }
                else
                {
                    // A non-numeric edge distance must name a BeamEdgeDistance member, matched
                    // without regard to case, or Enum.Parse throws.
                    BeamEdgeDistance oBorderTyp = (BeamEdgeDistance)Enum.Parse(typeof(BeamEdgeDistance), oReading.BeamEdgeDistance, true);
                    switch( oBorderTyp )
                    {
                        // Every named edge distance ends up as half the beam diameter. A diameter
                        // of 700 gives 350.
                        case BeamEdgeDistance.Automatic:
                            // take same as default
                            oLabel.EdgeDistance = oReading.BeamDiameter / 2;
                            break;
                        default:
                            oLabel.EdgeDistance = oReading.BeamDiameter / 2;
                            break;
                    }
                }
            }
	 
	        // The points count comes from the label after the settings above were applied. Optimal
	        // patterns are handled separately below.
	        if (oLabel.MultipleReadsPerWellPoints > 1
		        && oLabel.MultipleReadsPattern != MultipleReadsGridPattern.Optimal ) // IQ optimum
	        {
		        // Header count becomes the number of points. In Chains view, GetCellHeaderCount
		        // adds two more columns for mean and standard deviation.
		        m_nMultipleReadsPerWellPoints = oLabel.MultipleReadsPerWellPoints;
		        m_nHeaderCount = (uint)oLabel.MultipleReadsPerWellPoints;

                // Chains view makes GetCellHeader return mean, standard deviation, then one "x;y"
                // header per point.
                m_oSettings.View = MeasurementSectionSettings.Views.Chains;

                // Grid types not listed below leave the pattern text empty.
                string sPattern = "";
                switch (oReading.BeamGridType)
                {
                    case BeamGridType.Circle:
                        sPattern = ParamLocalization.MRPW_CIRCLE;
                        break;
                    case BeamGridType.FilledCircle:
                        sPattern = ParamLocalization.MRPW_FILLED_CYCLE;
                        break;
                    case BeamGridType.FilledSquare:
                        sPattern = ParamLocalization.MRPW_FILLED_SQUARE;
                        break;
                    case BeamGridType.Single:
                        sPattern = ParamLocalization.MRPW_SINGLE;
                        break;
                    case BeamGridType.Square:
                        sPattern = ParamLocalization.MRPW_SQUARE;
                        break;
                    case BeamGridType.XLine:
                        sPattern = ParamLocalization.MRPW_XLINE;
                        break;
                    case BeamGridType.XYLine:
                        sPattern = ParamLocalization.MRPW_XYLINE;
                        break;
                    case BeamGridType.YLine:
                        sPattern = ParamLocalization.MRPW_YLINE;
                        break;
                }

                // The caption reads "<MRPW> (<pattern>)".
                string sName = ParamLocalization.MRPW;
                string sDisplay = string.Format("{0} ({1})", sName, sPattern);

                // Picks the size text whose number before the first 'x' equals the beam grid size.
                // For an entry "3x3" and a grid size of 3, "3x3" is shown. It stays empty when
                // nothing matches.
                string[] arySizes = GetMRWSizes(oReading, oLabel);
                string sDisplayVal = "";
                foreach (string sSize in arySizes)
                {
                    // The part before 'x' must be an integer, or Int32.Parse throws.
                    string[] sSizeNumeric = sSize.Split('x');
                    string sSizeStr = sSizeNumeric[0].Trim();
                    int nint = Int32.Parse(sSizeStr);
                    // The first matching entry is used.
                    if (nint == oReading.BeamGridSize)
                    {
                        sDisplayVal = sSize;
                        break;
                    }
                }
                MeasurementParam oMeasParam1 = new MeasurementParam(sDisplay, sDisplayVal, "");
                m_oMeasParamList.AddParam(oMeasParam1);

                // Second row: caption "<MRPW> (<border>)", with the edge distance in micrometres
                // as its value.
                string sBorder = ParamLocalization.BORDER;
                sDisplay = string.Format("{0} ({1})", sName, sBorder);
                // An enum name such as Automatic shows the edge distance set for it above.
                int distance;
                if (!Int32.TryParse(oReading.BeamEdgeDistance, out distance))
                {
                    distance = oLabel.EdgeDistance;
                }
                // The distance is converted to float only to format it with the invariant culture.
                // 350 shows as "350".
                float fBorder = distance;
                MeasurementParam oMeasParam2 = new MeasurementParam(sDisplay, fBorder.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_MICROMETER);
                m_oMeasParamList.AddParam(oMeasParam2);
	        }

            // An optimal pattern adds one row holding just the localized optimal-read text.
            if (oLabel.MultipleReadsPattern == MultipleReadsGridPattern.Optimal) // IQ optimum
            {
                MeasurementParam oParam2 = new MeasurementParam(ParamLocalization.OptimalRead);
                m_oMeasParamList.AddParam(oParam2);
            }
        }

        private string[] GetMRWSizes(MeasurementReading oReading, Label oLabel)
        {
            // Round is the start value. Every shape listed below overrides it, and unknown shapes
            // throw.
            MultipleReadsWell oWell = MultipleReadsWell.Round;
            // Flat tops give a round well grid, and rounded or hyper tops give a square one.
            switch (oLabel.WellTopShape)
            {
                case PlateWellTopShape.Flat:
                    oWell = MultipleReadsWell.Round;
                    break;
                case PlateWellTopShape.Rounded:
                case PlateWellTopShape.Hyper:
                    oWell = MultipleReadsWell.Square;
                    break;
                default:
                    // Unknown top shapes stop the whole build with an ApplicationException.
                    throw new ApplicationException(ParamLocalization.UNKNOWN_WELL_TOP_SHAPE);
            }
            // The beam grid size is passed for both the x and y step, with automatic overlapping.
            MultipleReadsPerWellGridIterator oMrwI = new MultipleReadsPerWellGridIterator(
                oWell,
                m_nWellBaseDimensionX,
                m_nWellBaseDimensionY,
                oLabel.BeamGridSize,
                oLabel.BeamGridSize,
                MultipleReadsGridOverlapping.Automatic);
            // Returns one text per possible pattern size. DetermineMultipleReadsParams picks the
            // entry whose leading number equals the grid size.
            string[] arySizes = oMrwI.GetPatternSizes(oLabel.MultipleReadsPattern);
            return arySizes;
        }
        
        /// <summary>
        /// Returns the positions in sUsages that equal sMeasMode, in order. The first pass sizes
        /// the array and the second fills it. For ["ABS", "FI", "ABS"] and "ABS" the result is [0,
        /// 2]; with no match the array is empty.
        /// </summary>
        private int[] DetermineMeasurementIndices(string[] sUsages, string sMeasMode)
        {
            int lenghtIndices = 0;
            // Counting first lets the result be a fixed-size array.
            for (int i = 0; i < sUsages.Length; i++)
            {
                if (sUsages[i] == sMeasMode)
                {
                    lenghtIndices++;
                }
            }
            int[] indices = new int[lenghtIndices];

            int counter = 0;
            // Same test as above, so every slot gets filled.
            for (int i = 0; i < sUsages.Length; i++)
            {
                if (sUsages[i] == sMeasMode)
                {
                    indices[counter++] = i;
                }
            }
            return indices;
        }

        /// <summary>
        /// Picks the '|'-separated parts of s at the given positions and joins them again with '|'.
        /// For "a|b|c" and [0, 2] the result is "a|c". Positions past the last part are skipped.
        /// </summary>
        private string DetermineMeasurementRanges(int[] nIndices, string s)
        {
            string r = "";
            string sString = s;
            // Range text holds one part per filter position, separated by '|'.
            string[] sRanges = sString.Split('|');
            for (int i = 0; i < nIndices.Length; i++)
            {
                // Skips positions the range text does not cover.
                if (sRanges.Length > nIndices[i])
                {
                    if (r.Length > 0)
                    {
                        r += "|";
                    }
                    r += sRanges[nIndices[i]];
                }
            }
            return r;
        }

        /// <summary>
        /// Adds one bandwidth row per absorbance wavelength range from the "ABS.FIXED" excitation
        /// filter definition. Only filter positions with usage "ABS" are kept. With more than one
        /// range, each caption is numbered.
        /// </summary>
        private void DetermineAbsBandwithParams()
        {
            // to retrieve, if measurement is in range-mode, and thus multiple bandwith are returned, counter needs to be taken

            MeasurementAbsorbanceDef oFilter = (MeasurementAbsorbanceDef)m_oDefinitions.MeasurementAbsorbanceDefCol.DefCollection["ABS.FIXED"];
            string[] sName = oFilter.FilterDef.GetWavelengthName("EX").ToArray();
            string[] sUsage = oFilter.FilterDef.GetWavelengthUsage("EX").ToArray();
            int[] nWavelength = oFilter.FilterDef.GetWavelengthRange("EX").ToArray();

            int[] nBandwith = oFilter.FilterDef.GetBandwidthRange("EX").ToArray();
            // Positions of filters used for absorbance. They select the matching wavelength and
            // bandwidth range parts.
            int[] idcs = DetermineMeasurementIndices(sUsage, "ABS");

            //Wavelengths
            string sRanges = DetermineMeasurementRanges(idcs, oFilter.FilterDef.WavelengthRange["EX"]);
            // Keeps only the wavelength ranges at the absorbance positions.
            NumRangeCollection oWlRngs = new NumRangeCollection(sRanges);

            // Keeps the bandwidth ranges at the same positions, so entry i of both collections
            // belongs to the same filter.
            string sB = DetermineMeasurementRanges(idcs, oFilter.FilterDef.BandwidthRange["EX"]);
            NumRangeCollection oBdD = new NumRangeCollection(sB);
            // A counter of 1 numbers the captions "(range 1)", "(range 2)" and so on when there
            // are several ranges. A counter of -1 leaves a single range without a number.
            int counter = oWlRngs.Count > 1 ? 1 : -1;
            for (int i = 0; i < oWlRngs.Count; i++)
            {
                NumRange oWL = oWlRngs[i];
                // Needs at least as many bandwidth ranges as wavelength ranges.
                NumRange oBD = oBdD[i];

                string nRng = "";
                // The localized range text is used as a format string with the counter.
                if (counter > 0)
                {
                    nRng = string.Format(" (" + ParamLocalization.RANGE + ")", counter);
                }

                // Stored values are tenths: minimum 2300, maximum 10000 and bandwidth 50 show as
                // "230...1000: 5" followed by the nanometre unit.
                string sAbsBandwith = string.Format("{0}...{1}: {2}" + ParamLocalization.PARAM_NANOMETER, oWL.Min / 10, oWL.Max / 10, oBD.Min / (decimal)10.0);
                MeasurementParam oMeasParam = new MeasurementParam(ParamLocalization.BANDWIDTH + nRng, sAbsBandwith);
                m_oMeasParamList.AddParam(oMeasParam);

                // The counter advances only in numbered mode.
                if (counter > 0)
                {
                    counter++;
                }
            }
        }

        /// <summary>
        /// private method   determines Number of reads
        /// </summary>
        /// <param name="oReading">MeasurementReading</param>
        private void DetermineAbsReadingParams( MeasurementReading oReading, bool bAbsWithRef, int nLoopCounter, int nLabels, bool bCuvette )
        {
            // the mode needs to be set for cuvette measurements
            if (bCuvette)
            {
                // In cuvette mode, more than one reading label in the well gives Lines mode, and a
                // single label gives Laser mode.
                if (nLabels > 1)
                {
                    m_oSettings.Mode = MeasurementSectionSettings.Modes.Lines;
                }
                else
                {
                    m_oSettings.Mode = MeasurementSectionSettings.Modes.Laser;
                }
            }

            // Counter and names first, one per reading label.
            foreach ( ReadingLabel readingLabel in oReading.ReadingLabels )
            {
                m_nLabels++;
                m_oLabelNames.Add( readingLabel.Name );
            }

            // For cuvettes, wells after the first reduce the counter by one.
            if (bCuvette && nLoopCounter > 1)
            {
                m_nLabels--;
            }

            foreach ( ReadingLabel readingLabel in oReading.ReadingLabels )
            {
                //create a new section
                Label oLabel = new Label( readingLabel.Name, new WellDataPresentationAbs(), GetNumberOfCycles() );
                // Absorbance labels carry the reference flag and cuvette flag. GetLabelToken,
                // GetName and GetCellHeader read them.
                oLabel.MeasMode = "ABS";
                oLabel.AbsWithReference = bAbsWithRef;
                oLabel.ScanType = readingLabel.ScanType;
                oLabel.Cuvette = bCuvette;

                // Multiple reads per well set the label geometry and may switch to Chains view.
                if (readingLabel.ScanType == ScanMode.Multiple)
                {
                    DetermineMultipleReadsParams(oReading, oLabel);
                }

                // readings
                double dWavelength = 0;

                string sReadingAddName = "";
                // Captions get the label name as prefix only when the well has more than one
                // reading label.
                if (nLabels > 1)
                {
                    sReadingAddName = readingLabel.Name + ": ";
                }

                // A wavelength text holding one value gives a single wavelength, and more than one
                // value means a scan.
                NumRange oWlRng = new NumRange(readingLabel.ExFilter.Wavelength);
                // Single wavelength in tenths: "4050" shows as 405 nm.
                if (oWlRng.Count == 1)
                {
                    // The text must be an integer, or Int32.Parse throws.
                    dWavelength = Int32.Parse(readingLabel.ExFilter.Wavelength);
                    dWavelength /= 10;
                    if (!bAbsWithRef)
                    {
                        MeasurementParam oWavelength = new MeasurementParam(sReadingAddName + ParamLocalization.PARAM_WAVELENGTH, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                        m_oMeasParamList.AddParam(oWavelength);
                    }
                    else
                    {
                        // With a reference, the first well gives the measurement wavelength and
                        // later wells give the reference wavelength. Neither gets a name prefix.
                        if (nLoopCounter == 1)
                        {
                            MeasurementParam oWavelength = new MeasurementParam(ParamLocalization.MEAS_WAVELENGTH, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                            m_oMeasParamList.AddParam(oWavelength);
                        }
                        else
                        {
                            MeasurementParam oWavelength = new MeasurementParam(ParamLocalization.REF_WAVELENGTH, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                            m_oMeasParamList.AddParam(oWavelength);
                        }
                    }
                }
                else
                {
                    // A scan stores the range on the label and switches to Emission mode. The
                    // header count becomes the label's number of excitation scan points.
                    oLabel.RangeExFilter = oWlRng;
                    // Runs after RangeExFilter is set, because it reads the label's ScanPointsEx.
                    SetScanModeAbsorbance(oLabel);
                    dWavelength = oWlRng.Min;
                    dWavelength /= 10;
                    MeasurementParam oWavelength1 = new MeasurementParam(sReadingAddName + ParamLocalization.WAVELENGTH_START, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam( oWavelength1 );
                    dWavelength = oWlRng.Max;
                    dWavelength /= 10;
                    MeasurementParam oWavelength2 = new MeasurementParam(sReadingAddName + ParamLocalization.WAVELENGTH_END, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam( oWavelength2 );
                    dWavelength = oWlRng.Step;
                    dWavelength /= 10;
                    MeasurementParam oWavelength3 = new MeasurementParam(sReadingAddName + ParamLocalization.WAVELENGTH_STEP_SIZE, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam( oWavelength3 );

                    // Number of scan points, shown as it is and not divided by 10.
                    dWavelength = oLabel.ScanPointsEx;
                    MeasurementParam oWavelength4 = new MeasurementParam(sReadingAddName + ParamLocalization.WAVELENGTH_SCAN_NUMBER, dWavelength.ToString(NumberFormatInfo.InvariantInfo), "");
                    m_oMeasParamList.AddParam( oWavelength4 );
                }

                //Bandwidth
                if (!F50 && oWlRng.Count == 1)
                {
                    // A single bandwidth value in tenths: "90" shows as 9 nm. It is parsed as
                    // double with the current culture.
                    NumRange oBdRng = new NumRange(readingLabel.ExFilter.Bandwidth);
                    if (oBdRng.Count == 1)
                    {
                        dWavelength = Double.Parse(readingLabel.ExFilter.Bandwidth);
                        dWavelength /= 10;
                        MeasurementParam oBandwidth = new MeasurementParam(sReadingAddName + ParamLocalization.BANDWIDTH, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                        m_oMeasParamList.AddParam(oBandwidth);
                    }
                }
                else if (!F50)
                {
                    // Scans, when not F50, list the definition's bandwidth per absorbance range
                    // instead of the label's own value.
                    DetermineAbsBandwithParams();
                }

                //Attenuation
                NumRange oAttRng = new NumRange(readingLabel.ExFilter.Attenuation);
                // Single-valued attenuation above 0 adds a "yes" row. A value of 0 adds nothing.
                if (oAttRng.Count == 1)
                {
                    dWavelength = Int32.Parse(readingLabel.ExFilter.Attenuation);
                    // The text must be an integer, or Int32.Parse throws.
                    if (dWavelength > 0)
                    {
                        MeasurementParam oParam = new MeasurementParam(sReadingAddName + ParamLocalization.EXCITATION_ATTENUATION, ParamLocalization.YES, "");
                        m_oMeasParamList.AddParam(oParam);
                    }
                }
                
                //NOREADS  and Settle time
                //reference
                if (!bAbsWithRef || (bAbsWithRef && nLoopCounter > 1))
                {
                    // Reads are stored on the label and listed for plain measurements and for
                    // reference wells. The measurement well of a reference pair gets neither row.
                    int nReads = (int)readingLabel.Settings.Number;
                    oLabel.NrOfReads = nReads;
                    string sName = ParamLocalization.NR_OF_READS;
                    // F50 shows the real-reads caption instead of the number of reads.
                    if (F50)
                    {
                        sName = ParamLocalization.NR_OF_REAL_READS;
                    }
                    MeasurementParam oMeasParam = new MeasurementParam(sReadingAddName + sName, nReads.ToString(NumberFormatInfo.InvariantInfo), "");
                    m_oMeasParamList.AddParam(oMeasParam);

                    // Settle time is divided by 1000 with truncation and left out for F50.
                    if (!F50)
                    {
                        int nReadDelay = readingLabel.Timing.ReadDelay;
                        nReadDelay /= 1000;
                        MeasurementParam oMeasParam1 = new MeasurementParam(sReadingAddName + ParamLocalization.SETTLE_TIME, nReadDelay.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_MS);
                        m_oMeasParamList.AddParam(oMeasParam1);
                    }
                }

                // The label is added after its rows, matching the order of the names added above.
                m_oLabels.Add( oLabel );
            }

            // The increment counts only the reading's own labels. The Blank and Diff labels added
            // below are not part of it.
            m_oLabelIncrements.Add( GetReadingLabels( oReading ) );

            //if in cuvette-mode, there are additional labels displayed and calculated
            if (HasCuvetteBlanks && !IsCuvetteBlankMeasurement && !bAbsWithRef)
            {
                //create a new section
                Label oLabel = new Label("Blank", new WellDataPresentationAbs(), GetNumberOfCycles());
                // With blanking on for a cuvette sample measurement without reference, a Blank and
                // a Diff label are added after the reading's labels. Both are added to the name
                // list, but the label counter is not increased.
                oLabel.MeasMode = "ABS";
                oLabel.AbsWithReference = bAbsWithRef;
                oLabel.Cuvette = bCuvette;
                m_oLabels.Add(oLabel);
                m_oLabelNames.Add( oLabel.Name );

                oLabel = new Label("Diff", new WellDataPresentationAbs(), GetNumberOfCycles());
                oLabel.MeasMode = "ABS";
                oLabel.AbsWithReference = bAbsWithRef;
                oLabel.Cuvette = bCuvette;
                m_oLabels.Add(oLabel);
                m_oLabelNames.Add( oLabel.Name );
            }

            // define an additional section for ABSWithReference
            if ( bAbsWithRef && nLoopCounter > 1 && !bCuvette)
            {
                //create a new section
                Label oLabel = new Label( "Diff", new WellDataPresentationAbs(), GetNumberOfCycles() );
                // For a plate reference measurement, each well after the first adds a Diff label
                // that is counted and named.
                oLabel.MeasMode = "ABS";
                oLabel.AbsWithReference = bAbsWithRef;
                oLabel.Cuvette = bCuvette;
                m_oLabels.Add( oLabel );
                m_oLabelNames.Add( oLabel.Name );
                // Unlike the cuvette Blank and Diff labels, this one raises the label counter.
                m_nLabels++;
            }
        }

        /// <summary>
        /// Set display options if absorbance scans are performed.
        /// EX-SCan: 
        ///         create new EXScan section with EX-table
        /// </summary>
        private void SetScanModeAbsorbance( Label oLabel )
        {
            // Absorbance scans use the wavelength table: Emission mode, with one header per
            // excitation scan point.
            m_oSettings.Mode = MeasurementSectionSettings.Modes.Emission;//use lamda table.... 
            m_nHeaderCount = (uint)oLabel.ScanPointsEx;
        }

        /// <summary>
        /// Set display options if fluorescence scans are performed.
        /// EX-SCan: 
        ///         create new EXScan section with EX-table
        /// </summary>
        private void SetScanModeFluorescenceEx( Label oLabel )
        {
            // Excitation scans also use Emission mode. GetCellHeader lists excitation wavelengths
            // when ScanPointsEx is positive.
            m_oSettings.Mode = MeasurementSectionSettings.Modes.Emission;//use lamda table.... 
            m_nHeaderCount = (uint)oLabel.ScanPointsEx;
        }

        /// <summary>
        /// Set display options if fluorescence 3d-scans are performed.
        /// </summary>
        private void SetScanMode3DScan( Label oLabel )
        {
            // 3D scans use F3d mode. The header count is the label's total scan points, and
            // GetCellHeader splits its index sign between emission and excitation.
            m_oSettings.Mode = MeasurementSectionSettings.Modes.F3d;//use intensity table.... 
            m_nHeaderCount = (uint)oLabel.ScanPoints;
        }

        /// <summary>
        /// Set display options if fluoresence-emission scans are performed
        /// </summary>
        /// <param name="oLabel"></param>
        private void SetScanModeFluorescenceEm( Label oLabel )
        {
            // Emission scans use Emission mode, with one header per emission scan point.
            m_oSettings.Mode = MeasurementSectionSettings.Modes.Emission;//use lamda table.... 
            m_nHeaderCount = (uint)oLabel.ScanPointsEm;
        }

        /// <summary>
        /// private method   determineFluorescenceParams
        /// </summary>
        /// <param name="oFluo">fluorescence intensity measurement</param>
        private void DetermineFluorescenceParams( MeasurementFluoInt oFluo )
        {
            // Kinetics and wells are handled in document order. A kinetic routes its readings back
            // to the fluorescence reading handler.
            foreach( object oObject in oFluo.MeasurementActions )
            {
                MeasurementKinetic oKinetic = oObject as MeasurementKinetic;
                if (oKinetic != null)
                {
                    m_bInnerKinetic = true;
                    DetermineKineticParams(oKinetic, oFluo, false);
                }

                Well oWell = oObject as Well;
                // Each well adds its own mode row and reading rows.
                if (oWell != null)
                {
                    DetermineFluWellParams(oWell, oFluo);
                }
            }
        }

        /// <summary>
        /// private method DetermineFluWellParams
        /// </summary>
        /// <param name="oWell">MeasurementWell</param>
        private void DetermineFluWellParams( Well oWell, MeasurementFluoInt oFluo )
        {
            string sDisplay = "";

            // Top or bottom reading adds its text to the mode row. Other reading modes leave the
            // suffix empty.
            switch (oFluo.ReadingMode)
            {
                case ReadingMode.Top:
                    sDisplay = ParamLocalization.FLUO_TOP_READING;
                    break;
                case ReadingMode.Bottom:
                    sDisplay = ParamLocalization.FLUO_BOTTOM_READING;
                    break;
            }

            // Mode row value: the fluorescence text, a space, then the reading position.
            MeasurementParam oModeParam = new MeasurementParam(ParamLocalization.MODE, ParamLocalization.PARAM_FLUO + " " + sDisplay, "", "Mode");
            m_oMeasParamList.AddParam(oModeParam);

            // Counts all reading labels in the well. Above 1, captions get a name prefix.
            int nReadingLabels = GetReadingLabels(oWell);

            foreach (object oObject in oWell.Actions)
            {
                MeasurementWellKinetic oWellKinetic = oObject as MeasurementWellKinetic;
                if (oWellKinetic != null)
                {
                    m_bInnerKinetic = true;
                    DetermineWellKineticParams( oWellKinetic, oFluo, nReadingLabels, false );
                }

                MeasurementReading oReading = oObject as MeasurementReading;
                if (oReading != null)
                {
                    // Reading mode is passed on so that the mirror row is only added for top
                    // readings.
                    DetermineFluReadingParams(oReading, nReadingLabels, oFluo.ReadingMode);
                }

                InjectionReading oInjectionReading = oObject as InjectionReading;
                if (oInjectionReading != null)
                {
                    foreach (object oO in oInjectionReading.Actions)
                    {
                        MeasurementWellKinetic oWellKineticSubItem = oO as MeasurementWellKinetic;
                        if (oWellKineticSubItem != null)
                        {
                            m_bInnerKinetic = true;
                            m_nNrWellKinetics += 1;
                            DetermineWellKineticParams(oWellKineticSubItem, oFluo, nReadingLabels, false);
                        }

                        MeasurementReading oReadingSubItem = oO as MeasurementReading;
                        if (oReadingSubItem != null)
                        {
                            DetermineFluReadingParams(oReadingSubItem, nReadingLabels, oFluo.ReadingMode);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lists the emission bandwidth for every wavelength range
        /// </summary>
        /// <param name="iSelectedEmBandwidth"></param>
        private void DetermineFluoEmBandwidthParams(int iSelectedEmBandwidth)
        {
            // to retrieve, if measurement is in range-mode, and thus multiple bandwith are returned, counter needs to be taken

            MeasurementFluoIntDef oFilter = null;
            // The top definition is preferred over the bottom one. When neither exists, no row is
            // added.
            if (m_oDefinitions.MeasurementFluoIntDefCol.DefCollection.ContainsKey("FI.TOP.FIXED"))
            {
                oFilter =
                    (MeasurementFluoIntDef)m_oDefinitions.MeasurementFluoIntDefCol.DefCollection["FI.TOP.FIXED"];
            }
            else if (m_oDefinitions.MeasurementFluoIntDefCol.DefCollection.ContainsKey("FI.BOTTOM.FIXED"))
            {
                oFilter =
                    (MeasurementFluoIntDef)m_oDefinitions.MeasurementFluoIntDefCol.DefCollection["FI.BOTTOM.FIXED"];
            }
            // Rows are added only when a definition was found.
            if (oFilter != null)
            {
                string[] sName = oFilter.FilterDef.GetWavelengthName("EM").ToArray();
                string[] sUsage = oFilter.FilterDef.GetWavelengthUsage("EM").ToArray();
                int[] nWavelength = oFilter.FilterDef.GetWavelengthRange("EM").ToArray();
                int[] nBandwith = oFilter.FilterDef.GetBandwidthRange("EM").ToArray();

                // Only filter positions with usage "FI" are kept.
                int[] idcs = DetermineMeasurementIndices(sUsage, "FI");

                string sRanges = DetermineMeasurementRanges(idcs, oFilter.FilterDef.WavelengthRange["EM"]);
                // One emission wavelength range per fluorescence filter position.
                NumRangeCollection oWl = new NumRangeCollection(sRanges);

                string sB = DetermineMeasurementRanges(idcs, oFilter.FilterDef.BandwidthRange["EM"]);
                NumRangeCollection oBd = new NumRangeCollection(sB);

                // calculate bandwith in nm
                int counter = oWl.Count > 1 ? 1 : -1;
                // One row per range. When there are several, captions are numbered from 1.
                for (int i = 0; i < oWl.Count; i++)
                {
                    NumRange oWlRange = oWl[i];
                    NumRange oBdRange = oBd[i];

                    // From the second range on, the selected bandwidth is doubled once and stays
                    // doubled. A selected 90 shows as 9 for the first range and 18 for the second
                    // and later ranges.
                    if (i == 1)
                        iSelectedEmBandwidth = iSelectedEmBandwidth * 2;

                    string nRng = "";
                    if (counter > 0)
                    {
                        nRng = string.Format(" (" + ParamLocalization.RANGE + ")", counter);
                    }

                    // Wavelength limits and bandwidth are tenths: a range of 3000 to 7000 with 90
                    // shows as "300...700: 9" followed by the nanometre unit.
                    string sFluoEmBandwith = string.Format("{0}...{1}: {2} " + ParamLocalization.PARAM_NANOMETER, oWlRange.Min / 10, (oWlRange.Max / 10), (decimal)iSelectedEmBandwidth / (decimal)10);
                    MeasurementParam oMeasParam = new MeasurementParam(ParamLocalization.FLUO_BANDWIDTH_EM + nRng, sFluoEmBandwith) ;
                    m_oMeasParamList.AddParam(oMeasParam);
                    if (counter > 0)
                    {
                        counter++;
                    }
                }
            }
        }

        /// <summary>
        /// Excitation counterpart of the emission bandwidth list. Same definition choice, same "FI"
        /// position filter, and the same doubling from the second range on, but the unit text here
        /// is a literal "nm".
        /// </summary>
        private void DetermineFluoExBandwithParams(int iSelectedEmBandwidth)
        {
            // to retrieve, if measurement is in range-mode, and thus multiple bandwith are returned, counter needs to be taken
            MeasurementFluoIntDef oFilter = null;
            // Top definition first, then bottom.
            if (m_oDefinitions.MeasurementFluoIntDefCol.DefCollection.ContainsKey("FI.TOP.FIXED"))
            {
                oFilter =
                    (MeasurementFluoIntDef)m_oDefinitions.MeasurementFluoIntDefCol.DefCollection["FI.TOP.FIXED"];
            }
            else if (m_oDefinitions.MeasurementFluoIntDefCol.DefCollection.ContainsKey("FI.BOTTOM.FIXED"))
            {
                oFilter =
                    (MeasurementFluoIntDef)m_oDefinitions.MeasurementFluoIntDefCol.DefCollection["FI.BOTTOM.FIXED"];
            }
            if (oFilter != null)
            {
                string[] sName = oFilter.FilterDef.GetWavelengthName("EX").ToArray();
                string[] sUsage = oFilter.FilterDef.GetWavelengthUsage("EX").ToArray();
                int[] nWavelength = oFilter.FilterDef.GetWavelengthRange("EX").ToArray();
                int[] nBandwith = oFilter.FilterDef.GetBandwidthRange("EX").ToArray();
                
                // Positions with usage "FI".
                int[] idcs = DetermineMeasurementIndices(sUsage, "FI");

                string sRanges = DetermineMeasurementRanges(idcs, oFilter.FilterDef.WavelengthRange["EX"]);
                NumRangeCollection oWl = new NumRangeCollection(sRanges);

                string sB = DetermineMeasurementRanges(idcs, oFilter.FilterDef.BandwidthRange["EX"]);
                NumRangeCollection oBd = new NumRangeCollection(sB);

                // calculate bandwith in nm
                int counter = oWl.Count > 1 ? 1 : -1;
                for (int i = 0; i < oWl.Count; i++)
                {
                    NumRange oWlRange = oWl[i];
                    NumRange oBdRange = oBd[i];

                    if (i == 1)
                        iSelectedEmBandwidth = iSelectedEmBandwidth * 2;

                    string nRng = "";
                    if (counter > 0)
                    {
                        nRng = string.Format(" (" + ParamLocalization.RANGE + ")", counter);
                    }

                    // Example: 2300 to 8500 with 90 gives "230...850: 9 nm".
                    string sFluoExBandwith = string.Format("{0}...{1}: {2} nm", oWlRange.Min / 10, (oWlRange.Max / 10), (decimal)iSelectedEmBandwidth / (decimal)10);
                    MeasurementParam oMeasParam = new MeasurementParam(ParamLocalization.FLUO_BANDWIDTH_EX + nRng, sFluoExBandwith);
                    m_oMeasParamList.AddParam(oMeasParam);
                    if (counter > 0)
                    {
                        counter++;
                    }
                }
            }
        }

        /// <summary>
        /// private method   determineFluReadingParams
        /// </summary>
        /// <param name="oReading">MeasurementReading</param>
        private void DetermineFluReadingParams( MeasurementReading oReading, int nLabels, ReadingMode oMode )
        {
            // Every fluorescence reading records its document ID with the "FI" tag.
            m_oActionItems.Add( new ActionItem( oReading.ID, "FI" ) );
            // Tells whether this reading had any extended dynamic range label. If so, two overlay
            // labels are added after the reading's labels.
            bool bExtendedDynamicRange = false;

            // Counter and names first. An extended dynamic range label takes three name slots
            // under the same name, and a normal label takes one.
            foreach ( ReadingLabel readingLabel in oReading.ReadingLabels )
            {
                // One extended dynamic range label adds 3 to the counter, while the label list
                // gets the label itself plus the two overlay labels below.
                if (readingLabel.Gain.Mode == Garlario.At.DocumentManagement.GainMode.ExtendedDynamicRange)
                {
                    m_oLabelNames.Add(string.Format(readingLabel.Name));
                    m_oLabelNames.Add(string.Format(readingLabel.Name));
                    m_oLabelNames.Add(string.Format(readingLabel.Name));
                    m_bIsExtendedDynamicRange = true;
                    bExtendedDynamicRange = true;
                    // Three slots, in token order: low, high and extended gain in GetLabelToken.
                    m_nLabels = m_nLabels + 3;
                }
                else
                {
                    // Normal label: one count, one name.
                    m_nLabels++;
                    m_oLabelNames.Add(readingLabel.Name);
                }
            }

            // Second pass builds one label per reading label, with all its parameter rows.
            foreach ( ReadingLabel readingLabel in oReading.ReadingLabels )
            {
         		//create a new section
                Label oLabel = new Label( readingLabel.Name, new WellDataPresentationFlu(), GetNumberOfCycles() );
                // FI mode makes GetCellHeader choose excitation or emission wavelength headers in
                // Emission mode.
                oLabel.MeasMode = "FI";
                oLabel.ScanType = readingLabel.ScanType;
                // Multiple reads set geometry, may switch to Chains view, and add pattern rows.
                if (readingLabel.ScanType == ScanMode.Multiple)
                {
                    DetermineMultipleReadsParams(oReading, oLabel);
                }

                // readings
                double dWavelength = 0;

                string sReadingAddName = "";
                // Captions get a name prefix only when the well has more than one reading label.
                if (nLabels > 1)
                {
                    sReadingAddName = readingLabel.Name + ": ";
                }

                // Single or scan excitation and emission give four cases: both single, emission
                // scan, excitation scan, or both scanned (3D).
                NumRange oWlRngEx = new NumRange(readingLabel.ExFilter.Wavelength);
                NumRange oWlRngEm = new NumRange(readingLabel.EmFilter.Wavelength);

                // Both single: excitation and emission wavelengths in tenths, so "4850" shows as
                // 485 nm.
                if (oWlRngEx.Count == 1 && oWlRngEm.Count == 1)
                {
                    dWavelength = Int32.Parse( readingLabel.ExFilter.Wavelength );
                    dWavelength /= 10;
                    MeasurementParam oWavelength1 = new MeasurementParam(sReadingAddName + ParamLocalization.EX_WAVELENGTH, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam( oWavelength1 );
                    dWavelength = Int32.Parse(readingLabel.EmFilter.Wavelength);
                    dWavelength /= 10;
                    MeasurementParam oWavelength2 = new MeasurementParam(sReadingAddName + ParamLocalization.EM_WAVELENGTH, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam( oWavelength2 );
                }
                else if (oWlRngEx.Count == 1 && oWlRngEm.Count > 1)
                {
                    // Emission scan: the range goes on the label and Emission mode is set. Start,
                    // end and step are divided by 10, the number of points is shown as is, and the
                    // fixed excitation wavelength is taken from the range minimum.
                    oLabel.RangeEmFilter = oWlRngEm;
                    SetScanModeFluorescenceEm( oLabel );
                    dWavelength = oWlRngEm.Min;
                    dWavelength /= 10;
                    MeasurementParam oWavelength1 = new MeasurementParam(sReadingAddName + ParamLocalization.EM_WAVELENGTH_START, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam( oWavelength1 );
                    dWavelength = oWlRngEm.Max;
                    dWavelength /= 10;
                    MeasurementParam oWavelength2 = new MeasurementParam(sReadingAddName + ParamLocalization.EM_WAVELENGTH_END, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam( oWavelength2 );
                    dWavelength = oWlRngEm.Step;
                    dWavelength /= 10;
                    MeasurementParam oWavelength3 = new MeasurementParam(sReadingAddName + ParamLocalization.EM_WAVELENGTH_STEP_SIZE, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam( oWavelength3 );

                    // Emission scan point count, not scaled.
                    dWavelength = oLabel.ScanPointsEm;
                    MeasurementParam oWavelength4 = new MeasurementParam(sReadingAddName + ParamLocalization.EM_WAVELENGTH_SCAN_NR, dWavelength.ToString(NumberFormatInfo.InvariantInfo), "");
                    m_oMeasParamList.AddParam( oWavelength4 );

                    dWavelength = oWlRngEx.Min;
                    dWavelength /= 10;
                    MeasurementParam oWavelenght5 = new MeasurementParam(sReadingAddName + ParamLocalization.EX_WAVELENGTH, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam( oWavelenght5 );
                }
                else if (oWlRngEm.Count == 1 && oWlRngEx.Count > 1)
                {
                    // Excitation scan: the mirror of the emission scan case, with the fixed
                    // emission wavelength taken from its range minimum.
                    oLabel.RangeExFilter = oWlRngEx;
                    SetScanModeFluorescenceEx( oLabel );
                    dWavelength = oWlRngEx.Min;
                    dWavelength /= 10;
                    MeasurementParam oWavelength1 = new MeasurementParam(sReadingAddName + ParamLocalization.EX_WAVELENGTH_START, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam( oWavelength1 );
                    dWavelength = oWlRngEx.Max;
                    dWavelength /= 10;
                    MeasurementParam oWavelength2 = new MeasurementParam(sReadingAddName + ParamLocalization.EX_WAVELENGTH_END, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam( oWavelength2 );
                    dWavelength = oWlRngEx.Step;
                    dWavelength /= 10;
                    MeasurementParam oWavelength3 = new MeasurementParam(sReadingAddName + ParamLocalization.EX_WAVELENGTH_STEP_SIZE, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam( oWavelength3 );

                    dWavelength = oLabel.ScanPointsEx;
                    MeasurementParam oWavelength4 = new MeasurementParam(sReadingAddName + ParamLocalization.EX_WAVELENGTH_SCAN_NR, dWavelength.ToString(NumberFormatInfo.InvariantInfo), "");
                    m_oMeasParamList.AddParam( oWavelength4 );

                    dWavelength = oWlRngEm.Min;
                    dWavelength /= 10;
                    MeasurementParam oWavelenght5 = new MeasurementParam(sReadingAddName + ParamLocalization.EM_WAVELENGTH, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam( oWavelenght5 );
                }
                else if (oWlRngEm.Count > 1 && oWlRngEx.Count > 1)
                {
                    // 3D scan: both ranges are stored and F3d mode is set. All six range rows and
                    // both point counts are added, emission first.
                    oLabel.RangeExFilter = oWlRngEx;
                    oLabel.RangeEmFilter = oWlRngEm;
                    // Called after both ranges are set, because the header count uses the label's
                    // total scan points.
                    SetScanMode3DScan(oLabel);
                    dWavelength = oWlRngEm.Min;
                    dWavelength /= 10;
                    MeasurementParam oWavelength1 = new MeasurementParam(sReadingAddName + ParamLocalization.EM_WAVELENGTH_START, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam(oWavelength1);
                    dWavelength = oWlRngEm.Max;
                    dWavelength /= 10;
                    MeasurementParam oWavelength2 = new MeasurementParam(sReadingAddName + ParamLocalization.EM_WAVELENGTH_END, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam(oWavelength2);
                    dWavelength = oWlRngEm.Step;
                    dWavelength /= 10;
                    MeasurementParam oWavelength3 = new MeasurementParam(sReadingAddName + ParamLocalization.EM_WAVELENGTH_STEP_SIZE, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam(oWavelength3);

                    // Emission point count for the 3D scan.
                    dWavelength = oLabel.ScanPointsEm;
                    MeasurementParam oWavelength4 = new MeasurementParam(sReadingAddName + ParamLocalization.EM_WAVELENGTH_SCAN_NR, dWavelength.ToString(NumberFormatInfo.InvariantInfo), "");
                    m_oMeasParamList.AddParam(oWavelength4);

                    dWavelength = oWlRngEx.Min;
                    dWavelength /= 10;
                    MeasurementParam oWavelength5 = new MeasurementParam(sReadingAddName + ParamLocalization.EX_WAVELENGTH_START, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam(oWavelength5);
                    dWavelength = oWlRngEx.Max;
                    dWavelength /= 10;
                    MeasurementParam oWavelength6 = new MeasurementParam(sReadingAddName + ParamLocalization.EX_WAVELENGTH_END, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam(oWavelength6);
                    dWavelength = oWlRngEx.Step;
                    dWavelength /= 10;
                    MeasurementParam oWavelength7 = new MeasurementParam(sReadingAddName + ParamLocalization.EX_WAVELENGTH_STEP_SIZE, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam(oWavelength7);

                    dWavelength = oLabel.ScanPointsEx;
                    MeasurementParam oWavelength8 = new MeasurementParam(sReadingAddName + ParamLocalization.EX_WAVELENGTH_SCAN_NR, dWavelength.ToString(NumberFormatInfo.InvariantInfo), "");
                    m_oMeasParamList.AddParam(oWavelength8);
                }

                //Bandwidth
                if (oWlRngEx.Count == 1 && oWlRngEm.Count == 1)
                {
                    // With single wavelengths, each single-valued bandwidth in tenths becomes a
                    // row: "200" shows as 20 nm.
                    NumRange oEXBdRng = new NumRange(readingLabel.ExFilter.Bandwidth);
                    if (oEXBdRng.Count == 1)
                    {
                        dWavelength = Double.Parse(readingLabel.ExFilter.Bandwidth);
                        dWavelength /= 10;
                        MeasurementParam oBandwidth = new MeasurementParam(sReadingAddName + ParamLocalization.EX_BANDWIDTH, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                        m_oMeasParamList.AddParam(oBandwidth);
                    }
                    NumRange oEMBdRng = new NumRange(readingLabel.EmFilter.Bandwidth);
                    if (oEMBdRng.Count == 1)
                    {
                        dWavelength = Double.Parse(readingLabel.EmFilter.Bandwidth);
                        dWavelength /= 10;
                        MeasurementParam oBandwidth = new MeasurementParam(sReadingAddName + ParamLocalization.EM_BANDWIDTH, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                        m_oMeasParamList.AddParam(oBandwidth);
                    }
                }
                else
                {
                    // Any scan lists the definition-wide bandwidths instead, using this label's
                    // selected bandwidths. Both bandwidth texts must be integers here.
                    DetermineFluoEmBandwidthParams(Int32.Parse(readingLabel.EmFilter.Bandwidth));
                    DetermineFluoExBandwithParams(Int32.Parse(readingLabel.ExFilter.Bandwidth));
                }

                //EX attenuation
                NumRange oEXAttRng = new NumRange(readingLabel.ExFilter.Attenuation);
                // A single excitation attenuation above 0 adds a "yes" row.
                if (oEXAttRng.Count == 1)
                {
                    dWavelength = Int32.Parse(readingLabel.ExFilter.Attenuation);
                    if (dWavelength > 0)
                    {
                        MeasurementParam oAttenuationEX = new MeasurementParam(sReadingAddName + ParamLocalization.EX_ATTENUATION, ParamLocalization.YES, "");
                        m_oMeasParamList.AddParam(oAttenuationEX);
                    }
                }

                //EM attenuation
                NumRange oEMAttRng = new NumRange(readingLabel.EmFilter.Attenuation);
                // Same rule for emission attenuation.
                if (oEMAttRng.Count == 1)
                {
                    dWavelength = Int32.Parse(readingLabel.EmFilter.Attenuation);
                    if (dWavelength > 0)
                    {
                        MeasurementParam oAttenuationEM = new MeasurementParam(sReadingAddName + ParamLocalization.EM_ATTENUATION, ParamLocalization.YES, "");
                        m_oMeasParamList.AddParam(oAttenuationEM);
                    }
                }

                //GAIN
                DetermineGain(readingLabel.Gain, sReadingAddName);

                //NOFLASHES  and Settle time
                int nFlashes = (int)readingLabel.Settings.Number;
                // Stored on the label before any multiplication, so the label keeps the per-point
                // flash count.
                oLabel.NrOfReads = nFlashes;
                string sTmpDisplayString = "";
                // For optimal reads the shown count is multiplied by the number of points: 5
                // points and 10 flashes show 50, with a unit text stating the per-point
                // equivalent.
                if (oLabel.MultipleReadsPattern == MultipleReadsGridPattern.Optimal) // IQ optimum
                {
                    sTmpDisplayString = string.Format(ParamLocalization.FlashEquavilantFlashes, oLabel.MultipleReadsPerWellPoints.ToString(NumberFormatInfo.InvariantInfo), nFlashes.ToString(NumberFormatInfo.InvariantInfo));
                    nFlashes *= oLabel.MultipleReadsPerWellPoints;
                }
                // The unit field carries the optimal-read explanation, or is empty otherwise.
                MeasurementParam oParam = new MeasurementParam(sReadingAddName + ParamLocalization.NR_OF_READS, nFlashes.ToString(NumberFormatInfo.InvariantInfo), sTmpDisplayString);
                m_oMeasParamList.AddParam(oParam);

                //FLASH FREQUENCY - only for S3
                if (S3)
                {
                    int nFrequency = 0;
                    // A rate of 2500 shows as 400 and any other rate as 100, with the Hz unit.
                    if (readingLabel.Settings.Rate == 2500)
                    {
                        nFrequency = 400;
                    }
                    else
                    {
                        nFrequency = 100;
                    }
                    MeasurementParam o0Param = new MeasurementParam(sReadingAddName + ParamLocalization.FLASH_FREQUENCY, nFrequency.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_HZ);
                    m_oMeasParamList.AddParam(o0Param);
                }

                //INTEGRATION TIME
                int nIntegration = readingLabel.Timing.IntegrationTime;
                // Integration time is shown unscaled with the microsecond unit.
                MeasurementParam oParam1 = new MeasurementParam(sReadingAddName + ParamLocalization.INTEGRATION_TIME, nIntegration.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_MICROSECOND);
                m_oMeasParamList.AddParam(oParam1);

                //LAG TIME
                int nLag = readingLabel.Timing.LagTime;
                // Lag time is shown unscaled with the microsecond unit.
                MeasurementParam o1Param = new MeasurementParam(sReadingAddName + ParamLocalization.LAG_TIME, nLag.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_MICROSECOND);
                m_oMeasParamList.AddParam(o1Param);

                //Settle time
                int nReadDelay = readingLabel.Timing.ReadDelay;
                // Settle time is divided by 1000 with truncation: 12500 shows as 12 with the ms
                // unit.
                nReadDelay /= 1000;
                MeasurementParam oMeasParam1 = new MeasurementParam(sReadingAddName + ParamLocalization.SETTLE_TIME, nReadDelay.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_MS);
                m_oMeasParamList.AddParam(oMeasParam1);

                //MIRROR
                MeasurementFluoIntDef oMirrorDefinition = null;
                if (m_oDefinitions.MeasurementFluoIntDefCol.DefCollection.ContainsKey("FI.TOP.FIXED"))
                {
                    oMirrorDefinition = (MeasurementFluoIntDef)m_oDefinitions.MeasurementFluoIntDefCol.DefCollection["FI.TOP.FIXED"];
                }
                else if (m_oDefinitions.MeasurementFluoIntDefCol.DefCollection.ContainsKey("FI.BOTTOM.FIXED"))
                {
                    oMirrorDefinition = (MeasurementFluoIntDef)m_oDefinitions.MeasurementFluoIntDefCol.DefCollection["FI.BOTTOM.FIXED"];
                }
                else
                {
                    // Neither definition key was found. Trace.Assert(false) reports the failure
                    // through the trace listeners, and no mirror row is added.
                    Trace.Assert(false, "Unable to get FluoDefCollection");
                }
                // The mirror row needs a definition and is added only for top readings.
                if (oMirrorDefinition != null)
                {
                    if (oMode == ReadingMode.Top)
                    {
                        DetermineMirror(readingLabel.Mirror, sReadingAddName, oMirrorDefinition.MirrorDef);
                    }
                }

                //Z-Position
                DetermineZPosition(readingLabel.ZPosition, sReadingAddName);

                // Label appended after all its rows.
                m_oLabels.Add( oLabel );
            }

            // The overlay labels for high and extended gain are added once per extended dynamic
            // range reading, after the reading labels.
            if (bExtendedDynamicRange)
            {
                //Create overlay labels
                Label oLabel = new Label(string.Format(ParamLocalization.EXTENDED_DYNAMIC_RANGE_HIGH_GAIN, ""), new WellDataPresentationFlu(), GetNumberOfCycles());
                // Overlay labels are added once per reading, after that reading's labels. Their
                // names come from the localized formats with an empty argument, and only the FI
                // mode is set.
                oLabel.MeasMode = "FI";
                m_oLabels.Add(oLabel);

                // Second overlay for extended gain, added right after the high gain overlay.
                oLabel = new Label(string.Format(ParamLocalization.EXTENDED_DYNAMIC_RANGE_EXTENDED_GAIN, ""), new WellDataPresentationFlu(), GetNumberOfCycles());
                oLabel.MeasMode = "FI";
                m_oLabels.Add(oLabel);
            }

            // The increment counts the reading's labels only; the overlay labels are not included.
            m_oLabelIncrements.Add(GetReadingLabels(oReading));
        }

        /// <summary>
        /// Adds the gain rows for one fluorescence intensity label according to the gain mode.
        /// Manual shows the value, optimal and calculated-from-well show only text, extended
        /// dynamic range adds low and high gain rows, and any other mode adds nothing.
        /// </summary>
        private void DetermineGain(ReadingGain oGain, string sLabelName)
        {
            // The gain number is used only in manual mode.
            int iGainValue = oGain.Gain;
            Garlario.At.DocumentManagement.GainMode eGainMode = oGain.Mode;
            string sDisplayString = "";
            MeasurementParam oGainParam;
            switch (eGainMode)
            {
                case Garlario.At.DocumentManagement.GainMode.Manual:
                    sDisplayString = ParamLocalization.MANUAL;
                    // A manual gain row gets the key "Gain" only when AutomaticGain is set;
                    // otherwise its key is null.
                    oGainParam = new MeasurementParam(sLabelName + ParamLocalization.GAIN, iGainValue.ToString(NumberFormatInfo.InvariantInfo), sDisplayString, oGain.AutomaticGain ? "Gain" : null);
                    m_oMeasParamList.AddParam(oGainParam);
                    break;
                // Optimal gain shows the target percentage in the unit field and leaves the value
                // empty.
                case Garlario.At.DocumentManagement.GainMode.Optimal:
                    sDisplayString = string.Format(ParamLocalization.OPTIMAL, oGain.OptimalGainPercentage);
                    oGainParam = new MeasurementParam(sLabelName + ParamLocalization.GAIN, "", sDisplayString, "Gain");
                    m_oMeasParamList.AddParam(oGainParam);
                    break;
                // Extended dynamic range adds two rows with the keys "Low_Gain" and "High_Gain"
                // and no value.
                case Garlario.At.DocumentManagement.GainMode.ExtendedDynamicRange:
                    sDisplayString = ParamLocalization.EXTENDED_DYNAMIC_RANGE;
                    MeasurementParam oLowGainParam = new MeasurementParam(sLabelName + ParamLocalization.LOW_GAIN, "", sDisplayString, "Low_Gain");
                    m_oMeasParamList.AddParam(oLowGainParam);
                    MeasurementParam oHighGainParam = new MeasurementParam(sLabelName + ParamLocalization.HIGH_GAIN, "", sDisplayString, "High_Gain");
                    m_oMeasParamList.AddParam(oHighGainParam);
                    break;
                case Garlario.At.DocumentManagement.GainMode.CalculatedFromWell:
                    // The first gain range must exist. Its range text and the percentage are
                    // formatted into the unit field.
                    sDisplayString = string.Format(ParamLocalization.CALCULATED_FROM_WELL_PERCENT, oGain.Ranges[0].Range, oGain.OptimalGainPercentage);
                    oGainParam = new MeasurementParam(sLabelName + ParamLocalization.GAIN, "", sDisplayString, "Gain");
                    m_oMeasParamList.AddParam(oGainParam);
                    break;
                // Other modes add no gain row.
                default:
                    break;
            }
           
        }

        /// <summary>
        /// Adds a mirror row when the reading's mirror type appears in the definition's allowed
        /// "TYPE" list. An AUTOMATIC mirror puts its friendly name in the caption and gets the key
        /// "Mirror"; any other mirror shows its friendly name as the value.
        /// </summary>
        private void DetermineMirror(ReadingMirror oMirror, string sLabelName, ReadingMirrorDef oMirrorDef)
        {
            // Stays null when the definition is null or has no "TYPE" entry, and then no row is
            // added.
            StringRange oMirrorRange = null;
            string sRange = null;
            if (oMirrorDef != null)
            {
                // The TYPE entry holds the list of allowed mirror names, which StringRange lets
                // this code enumerate.
                if (oMirrorDef.Ranges.TryGetValue("TYPE", out sRange))
                {
                    oMirrorRange = new StringRange(sRange);
                }
            }
            // Only mirror types listed in the definition produce a row.
            if (oMirrorRange != null)
            {
                // The first allowed name equal to the reading's mirror type is used, and the loop
                // stops.
                foreach (string sMirror in oMirrorRange)
                {
                    // Value of mirror got from results object
                    if (sMirror == oMirror.MirrorType)
                    {
                        // to display a string on different languages
                        string sDisplayValue = MeasurementParam.GetMirrorFriendlyName(sMirror);
                        // The literal "AUTOMATIC" decides between the caption form and the value
                        // form.
                        if (sMirror == "AUTOMATIC")
                        {
                            MeasurementParam oMirrorParam = new MeasurementParam(sLabelName + ParamLocalization.MIRROR + " (" + sDisplayValue + ")", "", "", "Mirror");
                            m_oMeasParamList.AddParam(oMirrorParam);
                        }
                        else
                        {
                            MeasurementParam oMirrorParam = new MeasurementParam(sLabelName + ParamLocalization.MIRROR, sDisplayValue);
                            m_oMeasParamList.AddParam(oMirrorParam);
                        }
                        // One row at most per reading label.
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Adds one z-position row with key "ZPos". Calculated and from-label modes put their
        /// source into the caption. Manual shows the position as the value. Automatic and other
        /// modes give a caption with empty parentheses and no value.
        /// </summary>
        private void DetermineZPosition(ReadingZPosition oZPosition, string sLabelName)
        {
            // A null z-position adds nothing.
            if (oZPosition != null)
            {
                string sDisplayString = "";
                string sControlMode = "";
                string sUnit = "";
                // The caption text, value and unit are chosen by mode.
                switch (oZPosition.Mode)
                {
                    // The first range must exist. Its text is appended to the calculated-from
                    // caption.
                    case ZPositionMode.CalculatedFrom:
                        sControlMode = ParamLocalization.CALCULATED_FROM + oZPosition.Ranges[0].Range;
                        sUnit = ParamLocalization.PARAM_MICROMETER;
                        break;
                    case ZPositionMode.FromLabel:
                        sControlMode = ParamLocalization.FROM_LABEL + oZPosition.RefName;
                        sUnit = ParamLocalization.PARAM_MICROMETER;
                        break;
                    // Only manual mode has a value, formatted with the current culture.
                    case ZPositionMode.Manual:
                        sControlMode = ParamLocalization.MANUAL;
                        sDisplayString = oZPosition.ZPosition.ToString();
                        sUnit = ParamLocalization.PARAM_MICROMETER;
                        break;
                    // Automatic leaves all three texts empty, so the caption ends in " ()" and the
                    // unit is empty.
                    case ZPositionMode.Automatic:
                        break;
                    default:
                        break;
                }
                // Caption pattern: "<prefix><z-position> (<mode text>)".
                MeasurementParam oZPosParam = new MeasurementParam(sLabelName + ParamLocalization.ZPOSITION + " (" + sControlMode + ")", sDisplayString, sUnit, "ZPos");
                m_oMeasParamList.AddParam(oZPosParam);
            }
        }

        /// <summary>
        /// private method   determinePolarizationParams
        /// </summary>
        /// <param name="oFluo">fluorescence polarization measurement</param>
        private void DeterminePolarizationParams( MeasurementFluoPol oFluo )
        {
            // Fluorescence polarization handler. It counts wells to decide plate-wise mode, then
            // handles kinetics and only the first well.
            m_bIsFPMeasurement = true;

            // Counts only wells.
            int nCtr = 0;
            foreach( object oObject in oFluo.MeasurementActions )
            {
                Well oWell = oObject as Well;
                if (oWell != null)
                {
                    nCtr++;
                }
            }

            // More than one well switches to plate-wise mode. DeterminePolarizationWellParams then
            // adds one to the label count, so captions get name prefixes.
            if( nCtr > 1)
            {
                m_bFPPlateWise = true;
            }
            else
            {
                m_bFPPlateWise = false;
            }

            // In this pass the counter counts wells only, so just the first well is handled.
            nCtr = 0;
            foreach( object oObject in oFluo.MeasurementActions )
            {
                MeasurementKinetic oKinetic = oObject as MeasurementKinetic;
                Well oWell = oObject as Well;

                // A kinetic adds its parameters and its own g-factor and blank ranges, and the
                // legend when any were found.
                if (oKinetic != null)
                {
                    m_bInnerKinetic = true;
                    DetermineKineticParams(oKinetic, oFluo, false);
                    DeterminePolarizationRanges(oKinetic);
                }
                else if (oWell != null)
                {
                    // Later wells are skipped, so their readings add no rows or labels.
                    if (nCtr <= 0)
                    {
                        DeterminePolarizationWellParams(oWell, oFluo);
                    }
                    nCtr++;
                }
            }
        }

        /// <summary>
        /// DetermineFPLabelNames
        /// </summary>
        /// <param name="oFluo">FluoPol Measurement</param>
        /// <returns>list of FP_Results</returns>
        private List<string> DetermineFPLabelNames( MeasurementFluoPol oFluo )
        {
            // Collects reading label names, in document order, from wells placed directly in the
            // measurement or inside a kinetic. DeterminePolarizationReadingParams uses the first
            // two names for the raw-data labels.
            List<string> oLabelNames = new List<string>();

            Well oWell = null;
            // The measurement is viewed as a range measurement to reach its actions.
            foreach( object oObject in ((RangeMeasurement)oFluo).MeasurementActions )
            {
                MeasurementKinetic kinetic = oObject as MeasurementKinetic;
                if (kinetic != null)
                {
                    foreach (object o in kinetic.Actions)
                    {
                        oWell = o as Well;
                        if( oWell != null )
                        {
                            DetermineFPLabelNames( oLabelNames, oWell );
                        }
                    }
                }

                // Direct wells are searched as well. Each well adds its names after any names
                // already collected.
                oWell = oObject as Well;
                if( oWell != null )
                {
                    DetermineFPLabelNames( oLabelNames, oWell );
                }
            }
            return oLabelNames;
        }

        /// <summary>
        /// DetermineFPLabelNames
        /// </summary>
        /// <param name="oLabelNames">list of labelnames, will be returned</param>
        /// <param name="oWell">actual well parameters to query</param>
        private void DetermineFPLabelNames( List<string> oLabelNames, Well oWell )
        {
            // Searches readings in well kinetics, direct readings and readings in injection
            // readings. Reading labels are found among each reading's actions.
            foreach( object o in oWell.Actions )
            {
                // Only readings directly in the well kinetic are searched, not those inside its
                // injection readings.
                MeasurementWellKinetic kinetic = o as MeasurementWellKinetic;
                if (kinetic != null)
                {
                    foreach (object oMeasurement in kinetic.Actions)
                    {
                        MeasurementReading oReading = oMeasurement as MeasurementReading;
                        if (oReading != null)
                        {
                            foreach (object o1 in oReading.Actions)
                            {
                                ReadingLabel oLabel = o1 as ReadingLabel;
                                if (oLabel != null)
                                {
                                    oLabelNames.Add(oLabel.Name);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A direct reading and an injection reading are mutually exclusive, because
                    // both casts are tried on the same object.
                    MeasurementReading oReading = o as MeasurementReading;
                    InjectionReading oInjectionReading = o as InjectionReading;
                    if (oReading != null)
                    {
                        foreach (object o1 in oReading.Actions)
                        {
                            ReadingLabel oLabel = o1 as ReadingLabel;
                            if (oLabel != null)
                            {
                                oLabelNames.Add(oLabel.Name);
                            }
                        }
                    }
                    else if (oInjectionReading != null)
                    {
                        foreach (object oO in oInjectionReading.Actions)
                        {
                            // Exact type check: objects of classes derived from MeasurementReading
                            // are skipped here.
                            if (oO.GetType() == typeof(MeasurementReading))
                            {
                                MeasurementReading oReadingSubItem = (MeasurementReading)oO;
                                foreach (object o1 in oReadingSubItem.Actions)
                                {
                                    ReadingLabel oLabel = o1 as ReadingLabel;
                                    if (oLabel != null)
                                    {
                                        oLabelNames.Add(oLabel.Name);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overload that also lists the legend rows.
        /// </summary>
        private void DeterminePolarizationWellParams(Well oWell, MeasurementFluoPol oFluo)
        {
            // Lists the legend as well, which is the usual case for a well handled directly.
            DeterminePolarizationWellParams(oWell, oFluo, true);
        }
        /// <summary>
        /// private method DeterminePolarizationWellParams
        /// </summary>
        /// <param name="oWell">MeasurementWell</param>
        private void DeterminePolarizationWellParams( Well oWell, MeasurementFluoPol oFluo, bool bListLegend )
        {
            // The display suffix is empty, so the row shows only the polarization text with key
            // "Mode".
            string sDisplay = "";

            MeasurementParam oModeParam =  new MeasurementParam( ParamLocalization.MODE, ParamLocalization.PARAM_FP + sDisplay, "", "Mode" );
            m_oMeasParamList.AddParam( oModeParam );

            // Counts the well's reading labels for caption prefixes.
            int nReadingLabels = GetReadingLabels(oWell);
            // Plate-wise mode adds one, so a single reading label still gets a name prefix.
            if (m_bFPPlateWise)
            {
                // extra section will be allocated
                nReadingLabels++;
            }

            foreach (object o in oWell.Actions)
            {
                MeasurementWellKinetic oWellKinetic = o as MeasurementWellKinetic;
                if (oWellKinetic != null)
                {
                    m_bInnerKinetic = true;
                    DetermineWellKineticParams(oWellKinetic, oFluo, nReadingLabels, false);
                }

                MeasurementReading oReading = o as MeasurementReading;
                if (oReading != null)
                {
                    // Label names for the raw-data labels are collected fresh from the whole
                    // measurement for each reading.
                    DeterminePolarizationReadingParams(oReading, nReadingLabels, DetermineFPLabelNames(oFluo));
                    // The legend flag from the caller is passed on. A kinetic's first well passes
                    // false, so the measurement-level legend is skipped there.
                    DeterminePolarizationRanges(oFluo, bListLegend);
                }

                InjectionReading oInjectionReading = o as InjectionReading;
                if (oInjectionReading != null)
                {
                    foreach (object oO in oInjectionReading.Actions)
                    {
                        MeasurementWellKinetic oWellKineticSubItem = oO as MeasurementWellKinetic;
                        if (oWellKineticSubItem != null)
                        {
                            m_bInnerKinetic = true;
                            m_nNrWellKinetics += 1;
                            DetermineWellKineticParams(oWellKineticSubItem, oFluo, nReadingLabels, false);
                        }

                        MeasurementReading oReadingSubItem = oO as MeasurementReading;
                        if (oReadingSubItem != null)
                        {
                            // Readings inside injection readings are handled the same way as
                            // direct ones.
                            DeterminePolarizationReadingParams(oReadingSubItem, nReadingLabels, DetermineFPLabelNames(oFluo));
                            // This overload always lists the legend.
                            DeterminePolarizationRanges(oFluo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Calculates the FP ranges and adds it to the m_oMeasParamList
        /// </summary>
        /// <param name="oFluo"></param>
        private void DeterminePolarizationRanges(MeasurementFluoPol oFluo)
        {
            // Lists both ranges and the legend.
            DeterminePolarizationRanges( oFluo, true );
        }

        /// <summary>
        /// Calculates the FP ranges and adds it to the m_oMeasParamList.
        /// Optional the legend-entries are also added.
        /// </summary>
        /// <param name="oFluo"></param>
        /// <param name="bListPolLegend">true, when legend-entries also shall be added</param>
        private void DeterminePolarizationRanges(MeasurementFluoPol oFluo, bool bListPolLegend)
        {
            // User and calibration time are read from the measurement's custom data and shown next
            // to a set g-factor.
            string sUser = null;
            // The cast reaches the measurement's generic action list.
            DateTime oDateTime = DetermineUserAndDateTime(((RangeMeasurement)oFluo).Actions, out sUser);

            // The returned flag is true when the g-factor has no value and is computed from
            // reference wells.
            bool bManualGFactor = DeterminePolarizationGFactorRanges(oFluo.GFactor, sUser, oDateTime);
            DetermineMeasurementBlankRanges(oFluo.Blanks);
            if (bListPolLegend)
            {
                // The flag is inverted: a g-factor computed from references passes false, and
                // ListPolarizationLegend then adds the reference and blank legend rows.
                ListPolarizationLegend(!bManualGFactor);
            }
        }

        /// <summary>
        /// Scans action entries of exact type CustomData. "CalculatedFrom" gives the user name and
        /// "CalculatedAt" gives the calibration time, converted to local time. Later entries
        /// overwrite earlier ones. DateTime.MinValue comes back when no time was found.
        /// </summary>
        private DateTime DetermineUserAndDateTime( IList iActionList, out string sUser )
        {
            sUser = null;
            DateTime oDateTime = DateTime.MinValue;
            // Every entry is checked, not just the first custom data block.
            foreach (object oActionItem in iActionList)
            {
                // Exact type match: classes derived from CustomData are skipped.
                if (oActionItem.GetType() == typeof(CustomData))
                {
                    CustomData oCD = oActionItem as CustomData;
                    foreach (string sKey in oCD.Data.Keys)
                    {
                        // The user name is read with an 'as string' cast, so a value that is not a
                        // string gives null.
                        if (sKey == "CalculatedFrom")
                        {
                            sUser = oCD.Data[sKey] as string;
                        }
                        else if (sKey == "CalculatedAt")
                        {
                            // The value must be a DateTime, or the cast throws.
                            oDateTime = (DateTime)oCD.Data[sKey];
                            // ToLocalTime treats an Unspecified Kind as UTC, so the shown date
                            // follows the local zone.
                            oDateTime = oDateTime.ToLocalTime();
                        }
                    }
                }
            }
            return oDateTime;
        }

        /// <summary>
        /// Calculates the FP ranges of a kinetic and adds it to the m_oMeasParamList.
        /// </summary>
        /// <param name="oKinetic"></param>
        private void DeterminePolarizationRanges(MeasurementKinetic oKinetic)
        {
            // Kinetic variant. The g-factor and blanks are found among the kinetic's own actions,
            // and the legend is added only when at least one of them is present.
            bool bListLegend = false;
            bool bManualGFactor = false; //Localized bool if gfactor is manual
            string sUser = null;
            // User and time come from the kinetic's custom data, not the measurement's.
            DateTime oDateTime = DetermineUserAndDateTime(oKinetic.Actions, out sUser);

            foreach (object oActionItem in oKinetic.Actions)
            {
                // Exact type checks for g-factor and blanks entries.
                if (oActionItem.GetType() == typeof(FluoPolGFactor))
                {
                    FluoPolGFactor oGFactor = oActionItem as FluoPolGFactor;
                    DeterminePolarizationGFactorRanges(oGFactor, sUser, oDateTime);
                    bListLegend = true;
                    // Here the manual flag comes from the g-factor's mode, not from whether it has
                    // a value.
                    if (oGFactor.Mode == GFactorMode.Manual)
                    {
                        bManualGFactor = true;
                    }
                }
                else if (oActionItem.GetType() == typeof(FluoPolBlanks))
                {
                    // Each blanks entry adds its ranges and asks for a legend.
                    DetermineMeasurementBlankRanges(oActionItem as FluoPolBlanks);
                    bListLegend = true;
                }
            }

            // Without g-factor or blanks, no legend header is added.
            if (bListLegend)
            {
                ListPolarizationLegend(bManualGFactor);
            }
        }

        /// <summary>
        /// Adds g-factor rows. Without a value, it adds reference ranges, reference polarization
        /// and blank ranges plus a "calculated" row with key "GFactor", and returns true. With a
        /// value, it shows the value with calibration date and user, or a manual note, and returns
        /// false. A null g-factor adds nothing and returns false.
        /// </summary>
        private bool DeterminePolarizationGFactorRanges(FluoPolGFactor oGFactor, string sUser, DateTime oDateTime)
        {
            string sFrom = "";
            string sTo = "";
            bool bManualGFactor = false;
            // A null g-factor leaves the stored ranges unchanged.
            if (oGFactor != null)
            {
                string sColName = ParamLocalization.GFACTOR;
                // No factor value means the factor is worked out from reference and blank wells.
                if (!oGFactor.Factor.HasValue)
                {
                    bManualGFactor = true;
                    // Each reference range becomes a row "top-left-bottom-right" using its
                    // bounding box. The last range stays stored for IsInGFactorReferenceRange.
                    if (oGFactor.References != null)
                    {
                        foreach (PlateRange sRange in oGFactor.References.Ranges)
                        {
                            // Overwritten on every range, so only the last range is kept for the
                            // range checks.
                            m_oGFactorReferences = sRange;
                            SplitRange(sRange, ref sFrom, ref sTo);
                            MeasurementParam gfRef = new MeasurementParam(ParamLocalization.GFACTOR_REFERENCE, sFrom + "-" + sTo, "");
                            m_oMeasParamList.AddParam(gfRef);
                        }
                    }

                    int nPolVal = oGFactor.PolarizationValue;
                    // A reference polarization of 0 or less adds no row. Positive values show with
                    // the mP unit.
                    if (nPolVal > 0)
                    {
                        MeasurementParam gfPol = new MeasurementParam(ParamLocalization.REFERENCE_VALUE, nPolVal.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_MP);
                        m_oMeasParamList.AddParam(gfPol);
                    }

                    if (oGFactor.Blanks != null)
                    {
                        foreach (PlateRange sRange in oGFactor.Blanks.Ranges)
                        {
                            m_oGFactorBlanks = sRange;
                            SplitRange(sRange, ref sFrom, ref sTo);
                            MeasurementParam gfBlank = new MeasurementParam(ParamLocalization.GFACTOR_BLANK, sFrom + "-" + sTo, "");
                            m_oMeasParamList.AddParam(gfBlank);
                        }
                    }

                    // Marks the factor as calculated, with no value.
                    string sTrimDisplay = ParamLocalization.CALCULATED;
                    MeasurementParam oGFactorParam = new MeasurementParam(sColName, "", sTrimDisplay, "GFactor");
                    m_oMeasParamList.AddParam(oGFactorParam);
                }
                else
                {
                    // A set factor: its value is shown with the invariant culture, so 1.05 shows
                    // as "1.05".
                    bManualGFactor = false;
                    double result = (double)oGFactor.Factor;
                    string strResult = result.ToString(NumberFormatInfo.InvariantInfo);
                    
                    string sTrimDisplay = "";
                    // A known calibration time gives "(<calibrated value>, <short date>" in the
                    // current culture. Without one, the text is the manual note.
                    if (oDateTime > DateTime.MinValue)
                    {
                        sTrimDisplay = sTrimDisplay + "(" + ParamLocalization.CALIBRATED_VALUE + ", ";
                        sTrimDisplay += oDateTime.ToShortDateString();
                    }
                    else
                    {
                        // No calibration date means the factor was entered by hand.
                        sTrimDisplay = sTrimDisplay + ParamLocalization.MANUAL;
                    }
                   
                    // A user name appends the "by user" text and a closing parenthesis.
                    if (!String.IsNullOrEmpty(sUser))
                    {
                        sTrimDisplay = sTrimDisplay + String.Format(ParamLocalization.BY_USER, sUser) + ")";
                    }

                    MeasurementParam oGFactorParam = new MeasurementParam(sColName, strResult, sTrimDisplay);
                    m_oMeasParamList.AddParam(oGFactorParam);
                }
            }
            // The caller passes this to the legend, inverted or not, depending on the overload.
            return bManualGFactor;
        }


        /// <summary>
        /// Adds one row per measurement blank range, using its bounding box. The last range stays
        /// stored for IsInMeasurementBlankRange. The result is true whenever a blanks object
        /// exists, even with no ranges.
        /// </summary>
        private bool DetermineMeasurementBlankRanges(FluoPolBlanks oBlanks)
        {
            string sFrom = "";
            string sTo = "";
            bool bBlanksFound = false;

            // Null blanks leave the stored range unchanged and return false.
            if (oBlanks != null)
            {
                // Set before the loop, so an empty range list still reports true.
                bBlanksFound = true;
                foreach (PlateRange sRange in oBlanks.Ranges)
                {
                    // The last range wins, as with the g-factor ranges.
                    m_oMeasBlanks = sRange;
                    SplitRange(sRange, ref sFrom, ref sTo);
                    MeasurementParam oMeasParam = new MeasurementParam(ParamLocalization.MEASUREMENT_BLANK, sFrom + "-" + sTo, "");
                    m_oMeasParamList.AddParam(oMeasParam);
                }
            }
            return bBlanksFound;
        }

        // is the specified column and row within the range of gfactor-references
        public bool IsInGFactorReferenceRange(int nRow, int nCol)
        {
            // Zero-based row and column are tested against the bounding box of the last stored
            // reference range. The result is false when none was stored.
            return ((m_oGFactorReferences != null) && IsInRange(m_oGFactorReferences, nRow, nCol));
        }

        // is the specified column and row within the range of gfactor-blanks
        public bool IsInGFactorBlankRange(int nRow, int nCol)
        {
            // Same test against the last stored g-factor blank range.
            return ((m_oGFactorBlanks != null) && IsInRange(m_oGFactorBlanks, nRow, nCol));
        }

        // is the specified column and row within the range of measurement-blanks
        public bool IsInMeasurementBlankRange(int nRow, int nCol)
        {
            // Same test against the last stored measurement blank range.
            return ((m_oMeasBlanks != null) && IsInRange(m_oMeasBlanks, nRow, nCol));
        }

        /// <summary>
        /// Inclusive bounding-box test. For a range "B2:C4", rows 1 to 2 and columns 1 to 3 are
        /// inside, so row 2, column 3 gives true and row 3, column 3 gives false.
        /// </summary>
        private bool IsInRange(PlateRange oRange, int nRow, int nCol)
        {
            string sTopLeft = "";
            string sBottomRight = "";

            // SplitRange reduces split ranges to one bounding box, so gaps between split parts
            // count as inside.
            SplitRange(oRange, ref sTopLeft, ref sBottomRight);
            int nTopRow = 0, nTopCol = 0;
            int nBottomRow = 0, nBottomCol = 0;

            // Parses back to zero-based indices, with the row first, matching nRow and nCol.
            GridPositionName.AlphaNumericStringToNumerics(sTopLeft, GridBasedTo.ZeroBased, ref nTopRow, ref nTopCol);
            GridPositionName.AlphaNumericStringToNumerics(sBottomRight, GridBasedTo.ZeroBased, ref nBottomRow, ref nBottomCol);

            // Both bounds are inclusive.
            if (nRow >= nTopRow &&
                nRow <= nBottomRow &&
                nCol >= nTopCol &&
                nCol <= nBottomCol)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds legend rows in a separate list headed by a legend row. They are added to the main
        /// list only when at least one entry follows the header.
        /// </summary>
        private void ListPolarizationLegend(bool manualGFactor)
        {
            // A separate list, so a lone header never reaches the output.
            MeasurementParams oMeasParamList = new MeasurementParams();

            // Header row with no value.
            MeasurementParam oLegendParam = new MeasurementParam(ParamLocalization.LEGEND, "", "");
            oMeasParamList.AddParam(oLegendParam);

            // Same range means measurement blanks and g-factor blanks use identical range text;
            // one combined legend row is used then.
            bool bSameRange = false;
            // Both ranges must exist to be compared.
            if ((m_oMeasBlanks != null) && (m_oGFactorBlanks != null))
            {
                bSameRange = (m_oMeasBlanks.Range == m_oGFactorBlanks.Range);
            }

            // When the g-factor is not manual, legend rows for the reference wells and for the
            // g-factor blanks, or the combined blank row, are added.
            if (!manualGFactor)
            {
                MeasurementParam oParam = new MeasurementParam(ParamLocalization.GFACTOR_COLOR_REFERENCE, "", "", "Legend_GFactor_Ref");
                oMeasParamList.AddParam(oParam);
                // Separate blank rows appear only when the two blank ranges differ.
                if (!bSameRange)
                {
                    oParam = new MeasurementParam(ParamLocalization.GFACTOR_COLOR_BLANK, "", "", "Legend_GFactor_Blank");
                    oMeasParamList.AddParam(oParam);
                }
                else
                {
                    oParam = new MeasurementParam(ParamLocalization.GFACTOR_COLOR_GFACTOR_MEAS_BLANK, "", "", "Legend_Meas_And_GFactor_Blank");
                    oMeasParamList.AddParam(oParam);
                }
            }
            // A measurement blank row is added unless it was already merged into the combined row.
            if (!bSameRange && m_oMeasBlanks != null)
            {
                MeasurementParam oParam1 = new MeasurementParam(ParamLocalization.GFACTOR_COLOR_MEAS_BLANK, "", "", "Legend_Meas_Blank");
                oMeasParamList.AddParam(oParam1);
            }

            // Count above 1 means something besides the header was added.
            if (oMeasParamList.ParamList.Count > 1)
            {
                m_oMeasParamList.AddParamRange(oMeasParamList);
            }
        }
        /// <summary>
        /// Overload that treats the g-factor as not manual, so reference rows appear.
        /// </summary>
        private void ListPolarizationLegend()
        {
            ListPolarizationLegend( false );
        }
        /// <summary>
        /// private method   DeterminePolarizationReadingParams
        /// </summary>
        /// <param name="oReading">MeasurementReading</param>
        private void DeterminePolarizationReadingParams( MeasurementReading oReading, int nLabels, List<string> oLabelNames )
        {
            // Every polarization reading records its document ID with the "FP" tag.
            m_oActionItems.Add( new ActionItem( oReading.ID, "FP" ) );

            // create a new section
            Label oFPLabel = GenerateFPLabel( "" );


            // Rows are built from the first reading label only; the loop ends after one pass. The
            // per-label Label built here is not added to the label list, but its scan settings
            // still set the section mode and header count.
            foreach( ReadingLabel oReadingLabel in oReading.ReadingLabels )
            {
                //create a new section
                Label oLabel = GenerateFPLabel( oReadingLabel.Name );
                // Scan type is copied onto the template FPLabel too, so every label cloned from it
                // carries it.
                oLabel.ScanType = oReadingLabel.ScanType;
                oFPLabel.ScanType = oReadingLabel.ScanType;
                // Multiple-read settings are applied to both the per-label label and the template.
                // Each call may add its pattern rows.
                if (oReadingLabel.ScanType == ScanMode.Multiple)
                {
                    DetermineMultipleReadsParams(oReading, oLabel);
                    DetermineMultipleReadsParams(oReading, oFPLabel);
                }

                // readings
                double dWavelength = 0;

                string sReadingAddName = "";
                // With plate-wise mode the label count already includes one extra, so prefixes
                // appear even for a single reading label.
                if( nLabels > 1 )
                {
                    sReadingAddName = oReadingLabel.Name + ": ";
                }

                // Single or scan excitation and emission; the cases are the same as for
                // fluorescence intensity except that there is no 3D branch.
                NumRange oWlRngEx = new NumRange(oReadingLabel.ExFilter.Wavelength);
                NumRange oWlRngEm = new NumRange(oReadingLabel.EmFilter.Wavelength);
                // Both single: wavelengths in tenths, "4850" shows as 485 nm.
                if (oWlRngEx.Count == 1 && oWlRngEm.Count == 1)
                {
                    dWavelength = Int32.Parse( oReadingLabel.ExFilter.Wavelength );
                    dWavelength /= 10;
                    MeasurementParam oWavelength1 = new MeasurementParam(sReadingAddName + ParamLocalization.EX_WAVELENGTH, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam(oWavelength1);
                    dWavelength = Int32.Parse( oReadingLabel.EmFilter.Wavelength );
                    dWavelength /= 10;
                    MeasurementParam oWavelength2 = new MeasurementParam(sReadingAddName + ParamLocalization.EM_WAVELENGTH, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam(oWavelength2);
                }
                else if (oWlRngEx.Count == 1 && oWlRngEm.Count > 1)
                {
                    oLabel.RangeEmFilter = oWlRngEm;
                    SetScanModeFluorescenceEm( oLabel );
                    dWavelength = oWlRngEm.Min;
                    dWavelength /= 10;
                    MeasurementParam oWavelength1 = new MeasurementParam(sReadingAddName + ParamLocalization.EM_WAVELENGTH_START, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam(oWavelength1);
                    dWavelength = oWlRngEm.Max;
                    dWavelength /= 10;
                    MeasurementParam oWavelength2 = new MeasurementParam(sReadingAddName + ParamLocalization.EM_WAVELENGTH_END, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam(oWavelength2);
                    dWavelength = oWlRngEm.Step;
                    dWavelength /= 10;
                    MeasurementParam oWavelength3 = new MeasurementParam(sReadingAddName + ParamLocalization.EM_WAVELENGTH_STEP_SIZE, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam(oWavelength3);

                    dWavelength = oLabel.ScanPointsEm;
                    MeasurementParam oWavelength4 = new MeasurementParam(sReadingAddName + ParamLocalization.EM_WAVELENGTH_SCAN_NR, dWavelength.ToString(NumberFormatInfo.InvariantInfo), "");
                    m_oMeasParamList.AddParam(oWavelength4);

                    dWavelength = oWlRngEx.Min;
                    dWavelength /= 10;
                    MeasurementParam oWavelength5 = new MeasurementParam(sReadingAddName + ParamLocalization.EX_WAVELENGTH, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam(oWavelength5);
                }
                else if (oWlRngEm.Count == 1 && oWlRngEx.Count > 1)
                {
                    oLabel.RangeExFilter = oWlRngEx;
                    SetScanModeFluorescenceEx( oLabel );
                    dWavelength = oWlRngEx.Min;
                    dWavelength /= 10;
                    MeasurementParam oWavelength1 = new MeasurementParam(sReadingAddName + ParamLocalization.EX_WAVELENGTH_START, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam(oWavelength1);
                    dWavelength = oWlRngEx.Max;
                    dWavelength /= 10;
                    MeasurementParam oWavelength2 = new MeasurementParam(sReadingAddName + ParamLocalization.EX_WAVELENGTH_END, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam(oWavelength2);
                    dWavelength = oWlRngEx.Step;
                    dWavelength /= 10;
                    MeasurementParam oWavelength3 = new MeasurementParam(sReadingAddName + ParamLocalization.EX_WAVELENGTH_STEP_SIZE, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam(oWavelength3);

                    dWavelength = oLabel.ScanPointsEx;
                    MeasurementParam oWavelength4 = new MeasurementParam(sReadingAddName + ParamLocalization.EX_WAVELENGTH_SCAN_NR, dWavelength.ToString(NumberFormatInfo.InvariantInfo), "");
                    m_oMeasParamList.AddParam(oWavelength4);

                    dWavelength = oWlRngEm.Min;
                    dWavelength /= 10;
                    MeasurementParam oWavelength5 = new MeasurementParam(sReadingAddName + ParamLocalization.EM_WAVELENGTH, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam(oWavelength5);
                }
                
                //Bandwidth
                NumRange oEXBdRng = new NumRange(oReadingLabel.ExFilter.Bandwidth);
                // Bandwidths are listed whenever they hold a single value, whatever the wavelength
                // case.
                if (oEXBdRng.Count == 1)
                {
                    dWavelength = Double.Parse(oReadingLabel.ExFilter.Bandwidth);
                    dWavelength /= 10;
                    MeasurementParam oBandwidth1 = new MeasurementParam(sReadingAddName + ParamLocalization.EX_BANDWIDTH, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam(oBandwidth1);
                }
                NumRange oEMBdRng = new NumRange(oReadingLabel.EmFilter.Bandwidth);
                if (oEMBdRng.Count == 1)
                {
                    dWavelength = Double.Parse(oReadingLabel.EmFilter.Bandwidth);
                    dWavelength /= 10;
                    MeasurementParam oBandwidth2 = new MeasurementParam(sReadingAddName + ParamLocalization.EM_BANDWIDTH, dWavelength.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_NANOMETER);
                    m_oMeasParamList.AddParam(oBandwidth2);
                }

                //EX attenuation
                NumRange oEXAttRng = new NumRange(oReadingLabel.ExFilter.Attenuation);
                if (oEXAttRng.Count == 1)
                {
                    dWavelength = Int32.Parse(oReadingLabel.ExFilter.Attenuation);
                    if (dWavelength > 0)
                    {
                        MeasurementParam oAttenutationEX = new MeasurementParam(sReadingAddName + ParamLocalization.EX_ATTENUATION, ParamLocalization.YES, "");
                        m_oMeasParamList.AddParam(oAttenutationEX);
                    }
                }

                //EM attenuation
                NumRange oEMAttRng = new NumRange(oReadingLabel.EmFilter.Attenuation);
                if (oEMAttRng.Count == 1)
                {
                    dWavelength = Int32.Parse(oReadingLabel.EmFilter.Attenuation);
                    if (dWavelength > 0)
                    {
                        MeasurementParam oAttenuationEM = new MeasurementParam(sReadingAddName + ParamLocalization.EM_ATTENUATION, ParamLocalization.YES, "");
                        m_oMeasParamList.AddParam(oAttenuationEM);
                    }
                }

                //GAIN
                int iGainValue = oReadingLabel.Gain.Gain;
                Garlario.At.DocumentManagement.GainMode eGainMode = oReadingLabel.Gain.Mode;
                string sDisplayString = "";
                MeasurementParam oGainParam;
                // Gain rows use the key "Gain" in every listed mode. There is no extended dynamic
                // range case, and other modes add nothing.
                switch (eGainMode)
                {
                    case Garlario.At.DocumentManagement.GainMode.Manual:
                        sDisplayString = ParamLocalization.MANUAL;
                        oGainParam = new MeasurementParam(sReadingAddName + ParamLocalization.GAIN, iGainValue.ToString(NumberFormatInfo.InvariantInfo), sDisplayString, "Gain");
                        m_oMeasParamList.AddParam(oGainParam);
                        break;
                    case Garlario.At.DocumentManagement.GainMode.Optimal:
                        sDisplayString = string.Format(ParamLocalization.OPTIMAL, oReadingLabel.Gain.OptimalGainPercentage);
                        oGainParam = new MeasurementParam(sReadingAddName + ParamLocalization.GAIN, "", sDisplayString, "Gain");
                        m_oMeasParamList.AddParam(oGainParam);
                        break;
                    case Garlario.At.DocumentManagement.GainMode.CalculatedFromWell:
                        sDisplayString = string.Format(ParamLocalization.CALCULATED_FROM_WELL_PERCENT, oReadingLabel.Gain.Ranges[0].Range, oReadingLabel.Gain.OptimalGainPercentage);
                        oGainParam = new MeasurementParam(sReadingAddName + ParamLocalization.GAIN, "", sDisplayString, "Gain");
                        m_oMeasParamList.AddParam(oGainParam);
                        break;
                    default:
                        break;
                }

                //NOREADS
                int nReads = (int)oReadingLabel.Settings.Number;
                // Stored on the per-label label, which is not kept. The labels that are kept come
                // from the template below.
                oLabel.NrOfReads = nReads;
                MeasurementParam oParam1 = new MeasurementParam(sReadingAddName + ParamLocalization.NR_OF_READS, nReads.ToString(NumberFormatInfo.InvariantInfo), "");
                m_oMeasParamList.AddParam(oParam1);

                //INTEGRATION TIME
                if (!S3)
                {
                    // Integration time is left out for S3 and shown unscaled with the microsecond
                    // unit otherwise.
                    int nIntegration = oReadingLabel.Timing.IntegrationTime;
                    MeasurementParam oParam2 = new MeasurementParam(sReadingAddName + ParamLocalization.INTEGRATION_TIME, nIntegration.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_MICROSECOND);
                    m_oMeasParamList.AddParam(oParam2);
                }

                //SETTLE TIME
                int nReadDelay = oReadingLabel.Timing.ReadDelay;
                nReadDelay /= 1000;
                MeasurementParam oMeasParam1 = new MeasurementParam(sReadingAddName + ParamLocalization.SETTLE_TIME, nReadDelay.ToString(NumberFormatInfo.InvariantInfo), ParamLocalization.PARAM_MS);
                m_oMeasParamList.AddParam(oMeasParam1);

                //MIRROR
                MeasurementFluoPolDef oMirrorDefinition = null;
                // Mirror rows come from the polarization definition collection, top first, and are
                // listed regardless of reading position.
                if (m_oDefinitions.MeasurementFluoPolDefCol.DefCollection.ContainsKey("FI.TOP.FIXED"))
                {
                    oMirrorDefinition = (MeasurementFluoPolDef)m_oDefinitions.MeasurementFluoPolDefCol.DefCollection["FI.TOP.FIXED"];
                }
                else if (m_oDefinitions.MeasurementFluoPolDefCol.DefCollection.ContainsKey("FI.BOTTOM.FIXED"))
                {
                    oMirrorDefinition = (MeasurementFluoPolDef)m_oDefinitions.MeasurementFluoPolDefCol.DefCollection["FI.BOTTOM.FIXED"];
                }
                else
                {
                    Trace.Assert(false, "Unable to get FluoPolDefCollection");
                }
                // With neither key present, the assert above fires and no mirror row is added.
                if (oMirrorDefinition != null)
                {
                    DetermineMirror(oReadingLabel.Mirror, sReadingAddName, oMirrorDefinition.MirrorDef);
                }

                //Z-Position
                DetermineZPosition(oReadingLabel.ZPosition, sReadingAddName);

                // the settings are listed only once
                break;
            }

            // Counts the labels added for this reading. It also becomes each label's one-based
            // LabelId.
            int nLabel = 0;
            // Each presentation setting that is on adds one label cloned from the template with
            // its own name, data type and ID, in a fixed order: polarization, anisotropy, total,
            // parallel, perpendicular, raw parallel, raw perpendicular.
            if (Garlario.At.XFluor.Core.XFluorSettings.ResultPresentationSettings.PolarShowPolarization)
            {
                nLabel++;
                oFPLabel.Name = ParamLocalization.POLARIZATION;
                oFPLabel.TypeInfo = DataTypeInfo.P_MP;
                oFPLabel.LabelId = nLabel;
                AddLabel( oFPLabel );
            }
            if (Garlario.At.XFluor.Core.XFluorSettings.ResultPresentationSettings.PolarShowAnisotropy)
            {
                nLabel++;
                oFPLabel.Name = ParamLocalization.ANISOTROPY;
                oFPLabel.TypeInfo = DataTypeInfo.R_MR;
                oFPLabel.LabelId = nLabel;
                AddLabel( oFPLabel );
            }
            if (Garlario.At.XFluor.Core.XFluorSettings.ResultPresentationSettings.PolarShowTotalIntensity)
            {
                nLabel++;
                oFPLabel.Name = ParamLocalization.TOTAL_INTENSITY;
                oFPLabel.TypeInfo = DataTypeInfo.IT_IMP;
                oFPLabel.LabelId = nLabel;
                AddLabel( oFPLabel );
            }
            if (Garlario.At.XFluor.Core.XFluorSettings.ResultPresentationSettings.PolarShowParallelIntensity)
            {
                nLabel++;
                oFPLabel.Name = ParamLocalization.INTENSITY_PARALLEL;
                oFPLabel.TypeInfo = DataTypeInfo.I_IPS;
                oFPLabel.LabelId = nLabel;
                AddLabel( oFPLabel );
            }
            if (Garlario.At.XFluor.Core.XFluorSettings.ResultPresentationSettings.PolarShowPerpendicularIntensity)
            {
                nLabel++;
                oFPLabel.Name = ParamLocalization.INTENSITY_PERPENDICULAR;
                oFPLabel.TypeInfo = DataTypeInfo.I_IPD;
                oFPLabel.LabelId = nLabel;
                AddLabel( oFPLabel );
            }
            // Raw parallel uses the first collected reading label name when there is one,
            // otherwise the localized default.
            if (Garlario.At.XFluor.Core.XFluorSettings.ResultPresentationSettings.PolarShowParallelRawData)
            {
                nLabel++;
                oFPLabel.Name = oLabelNames.Count > 0 ? oLabelNames[0] : ParamLocalization.RAWDATA_PARALLEL;
                oFPLabel.TypeInfo = DataTypeInfo.RD_RDIPS;
                oFPLabel.LabelId = nLabel;
                AddLabel( oFPLabel );
            }
            if (Garlario.At.XFluor.Core.XFluorSettings.ResultPresentationSettings.PolarShowPerpendicularRawData)
            {
                nLabel++;
                // Raw perpendicular uses the second collected name when there are at least two,
                // otherwise the localized default.
                oFPLabel.Name = oLabelNames.Count > 1 ? oLabelNames[1] : ParamLocalization.RAWDATA_PERPENDICULAR;
                oFPLabel.TypeInfo = DataTypeInfo.RD_RDIPD;
                oFPLabel.LabelId = nLabel;
                AddLabel( oFPLabel );
            }
            // put at least polarization, when no values are defined
            if( nLabel == 0 )
            {
                // With every setting off, a polarization label is still added, so the reading
                // produces at least one label.
                nLabel++;
                oFPLabel.Name = ParamLocalization.POLARIZATION;
                oFPLabel.TypeInfo = DataTypeInfo.P_MP;
                oFPLabel.LabelId = nLabel;
                AddLabel( oFPLabel );
            }
            // The increment equals the number of polarization labels added, which CurrentLabelNr
            // uses to map readings to labels.
            m_oLabelIncrements.Add( nLabel );
        }

        /// <summary>
        /// Label template with FP presentation and the current cycle count.
        /// DeterminePolarizationReadingParams changes its name and type before each AddLabel call.
        /// </summary>
        private Label GenerateFPLabel( string sName )
        {
            // The cycle count depends on time-kinetic state at the moment of creation.
            Label oLabel = new Label( sName, new WellDataPresentationFP(), GetNumberOfCycles() );
            oLabel.MeasMode = "FP";
            return oLabel;
        }

        /// <summary>
        /// Adds a new label built from the template, so the same template can be renamed and
        /// reused. Name, presentation object, mode, data type, ID and scan type are carried over;
        /// the presentation object is shared, not duplicated. Each call counts one label and adds
        /// its name.
        /// </summary>
        private void AddLabel( Label oLabel )
        {
            // Cycle count is read again here, not copied from the template.
            Label oClone = new Label( oLabel.Name, oLabel.WellDataPresentation, GetNumberOfCycles() );
            oClone.MeasMode = oLabel.MeasMode;
            oClone.TypeInfo = oLabel.TypeInfo;
            oClone.LabelId = oLabel.LabelId;
            oClone.ScanType = oLabel.ScanType;

            // Counter, name list and label list grow together, one entry each.
            m_nLabels++;
            m_oLabelNames.Add( oLabel.Name );
            m_oLabels.Add( oClone );
        }

        /// <summary>
        /// Well kinetic handler. It adds the well-kinetic header, a duration or cycle row and an
        /// interval row, and stores the cycle count. It then routes readings found directly, inside
        /// injection readings or inside conditions to the reading handler for the enclosing
        /// measurement's type.
        /// </summary>
        private void DetermineWellKineticParams( MeasurementWellKinetic oWellKinetic, RangeMeasurement oMeasurement, int nLabels, bool bCuvette )
        {
            // Marks the section as well kinetic. This flag is never reset within one build.
            m_bWellKinetic = true;
            MeasurementParam oParam = new MeasurementParam( ParamLocalization.WELL_KINETIC_MEAS, "", "" );
            m_oMeasParamList.AddParam( oParam );
            MeasurementParam oParam2;
            // A duration-based kinetic marks the section as time kinetic, so labels created after
            // this report 0 cycles. A cycle-based kinetic clears that state again.
            if( oWellKinetic.UseDuration )
            {
                oParam2 = new MeasurementParam( ParamLocalization.KINETIC_DURATION, FormatKineticDuration( oWellKinetic.Duration ), "" );
                m_bTimeKinetic     =  true;
                m_oKineticDuration = oWellKinetic.Duration;
            }
            else
            {
                oParam2 = new MeasurementParam( ParamLocalization.KINETIC_CYCLES, oWellKinetic.NrOfLoops.ToString( NumberFormatInfo.InvariantInfo ), "" );
                m_bTimeKinetic = false;
                m_oKineticDuration = TimeSpan.Zero;
            }
            m_oMeasParamList.AddParam( oParam2 );
            // Interval row: the kinetic's interval, or the minimal text when it is zero.
            TimeSpan oTS = oWellKinetic.TimeSpan;
            FormatKineticInterval( oTS, true );

            // Needs MeasurementData assigned. The loop count is stored even for duration kinetics,
            // where GetNumberOfCycles still reports 0.
            m_oMeasurementData.Cycles = oWellKinetic.NrOfLoops; 

            // Readings can appear in three places. Each one found is handled once, in document
            // order.
            foreach( object o in oWellKinetic.Actions )
            {
                // Readings inside an injection reading.
                InjectionReading oInjectionReading = o as InjectionReading;
                if( oInjectionReading != null )
                {
                    foreach( object oO in oInjectionReading.Actions )
                    {
                        MeasurementReading oMR = oO as MeasurementReading;
                        if (oMR != null)
                        {
                            DetermineWellKineticSubParams(oMR, oMeasurement, nLabels, bCuvette);
                        }
                    }
                }
                
                MeasurementReading oReading = o as MeasurementReading;
                if( oReading != null )
                {
                    DetermineWellKineticSubParams( oReading, oMeasurement, nLabels, bCuvette );
                }

                // Readings inside a condition block.
                Garlario.At.DocumentManagement.Condition oCondition = o as Garlario.At.DocumentManagement.Condition;
                if (oCondition != null)
                {
                    foreach (object oO in oCondition.Actions)
                    {
                        MeasurementReading oMR = oO as MeasurementReading;
                        if (oMR != null)
                        {
                            DetermineWellKineticSubParams(oMR, oMeasurement, nLabels, bCuvette);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Formats hours, minutes and seconds into the localized duration pattern. An hour and a
        /// half gives hours 1, minutes 30 and seconds 0.
        /// </summary>
        private string FormatKineticDuration(TimeSpan timeSpan)
        {
            // Uses the Hours, Minutes and Seconds components of the TimeSpan.
            return string.Format(ParamLocalization.KINETIC_DURATION_FORMAT, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        }

        /// <summary>
        /// Sends a reading to the handler for the measurement's exact type. Absorbance readings are
        /// handled without reference and with position 0, and polarization readings also list their
        /// ranges and legend.
        /// </summary>
        private void DetermineWellKineticSubParams(MeasurementReading oR, RangeMeasurement oMeasurement, int nLabels, bool bCuvette)
        {
            // Exact type checks: subclasses of these measurement types match none of the branches.
            if( oMeasurement.GetType() == typeof( MeasurementLuminescence ) )
            {
                DetermineLumiReadingParams( oR, ( (MeasurementLuminescence)oMeasurement ).DualColor, nLabels );
            }
            else if( oMeasurement.GetType() == typeof( MeasurementAbsorbance ) )
            {
                // Without reference and at position 0, reads and settle time are always listed and
                // no Diff label is added.
                DetermineAbsReadingParams( oR, false, 0, nLabels, bCuvette );
            }
            else if( oMeasurement.GetType() == typeof( MeasurementFluoInt ) )
            {
                MeasurementFluoInt oFluo = oMeasurement as MeasurementFluoInt;
                DetermineFluReadingParams( oR, nLabels, oFluo.ReadingMode );
            }
            else if( oMeasurement.GetType() == typeof( MeasurementFluoPol ) )
            {
                DeterminePolarizationReadingParams( oR, nLabels, DetermineFPLabelNames( oMeasurement as MeasurementFluoPol ) );
                DeterminePolarizationRanges((MeasurementFluoPol)oMeasurement);
            }
        }

        /// <summary>
        /// Top-level kinetic handler. It adds the kinetic header, a duration or cycle row and an
        /// interval row, and stores the cycle count. Each measurement inside is handled as a full
        /// measurement, conditions are expanded one level, and other actions are recorded as action
        /// items.
        /// </summary>
        private void DetermineKineticParams(MeasurementKinetic oKinetic, bool bCuvette)
        {
            // Header row with no value.
            MeasurementParam oMeasurementParam = new MeasurementParam(ParamLocalization.KINETIC_MEASUREMENT, "", "");
            m_oMeasParamList.AddParam(oMeasurementParam);
            MeasurementParam oParam;
            if (oKinetic.UseDuration)
            {
                oParam = new MeasurementParam(ParamLocalization.KINETIC_DURATION, FormatKineticDuration(oKinetic.Duration), "");
                m_bTimeKinetic = true;
                m_oKineticDuration = oKinetic.Duration;
            }
            else
            {
                oParam = new MeasurementParam(ParamLocalization.KINETIC_CYCLES, oKinetic.NrOfLoops.ToString(NumberFormatInfo.InvariantInfo), "");
                m_bTimeKinetic = false;
                m_oKineticDuration = TimeSpan.Zero;
            }
            m_oMeasParamList.AddParam(oParam);

            TimeSpan timeSpan = oKinetic.TimeSpan;
            // False marks this as a plate kinetic.
            FormatKineticInterval(timeSpan, false);

            // Stored before the inner measurements are handled, so their labels get this cycle
            // count.
            m_oMeasurementData.Cycles = oKinetic.NrOfLoops;

            // Actions are handled in document order.
            foreach (object o in oKinetic.Actions)
            {
                MeasurementLuminescence oLumi = o as MeasurementLuminescence;
                MeasurementFluoPol oFluoPol = o as MeasurementFluoPol;
                MeasurementFluoInt oFluo = o as MeasurementFluoInt;
                MeasurementAbsorbance oAbs = o as MeasurementAbsorbance;
                Garlario.At.DocumentManagement.Condition oCondi = o as Garlario.At.DocumentManagement.Condition;

                // Measurements of any of the four kinds are handled as full measurements.
                if (oLumi != null || oFluo != null || oAbs != null || oFluoPol != null)
                {
                    DetermineKineticDetailParam(o, bCuvette);
                }
                else if (oCondi != null)
                {   // process all the 'sub'-measurements
                    // Each child of a condition is tried as a measurement. Children of other kinds
                    // are ignored.
                    foreach (Object ob in oCondi.Actions)
                    {
                        DetermineKineticDetailParam(ob, bCuvette);
                    }
                }
                else
                {   // this is the case, when other actions then the readings are specified (position union tab, ...)
                    // Other document entries, such as moves, are recorded by ID with the action
                    // tag, so the list shows every step of the kinetic.
                    Garlario.At.DocumentManagement.Base oBase = o as Garlario.At.DocumentManagement.Base;
                    if (oBase != null)
                    {
                        // Entries that are not Base objects are not recorded.
                        m_oActionItems.Add(new ActionItem(oBase.ID, ParamLocalization.PARAM_ACTION));
                    }
                }

            }
        }

        /// <summary>
        /// Runs the full handler for a measurement found in a kinetic, then records its ID with the
        /// mode tag. Objects of other types are ignored.
        /// </summary>
        private void DetermineKineticDetailParam(Object o, bool bCuvette)
        {
            MeasurementLuminescence oLumi = o as MeasurementLuminescence;
            MeasurementFluoPol oFluoPol = o as MeasurementFluoPol;
            MeasurementFluoInt oFluo = o as MeasurementFluoInt;
            MeasurementAbsorbance oAbs = o as MeasurementAbsorbance;
            // Checked in fixed order: luminescence, fluorescence intensity, absorbance,
            // polarization. Only the first match runs.
            if (oLumi != null)
            {
                // The action item is added after the handler, so items from inside the measurement
                // come first.
                DetermineLuminescenceParams(oLumi);
                m_oActionItems.Add(new ActionItem(oLumi.ID, "LUM"));
            }
            else if (oFluo != null)
            {
                DetermineFluorescenceParams(oFluo);
                m_oActionItems.Add(new ActionItem(oFluo.ID, "FI"));
            }
            else if (oAbs != null)
            {
                DetermineAbsorbanceParams(oAbs, bCuvette);
                m_oActionItems.Add(new ActionItem(oAbs.ID, "ABS"));
            }
            else if (oFluoPol != null)
            {
                DeterminePolarizationParams(oFluoPol);
                m_oActionItems.Add(new ActionItem(oFluoPol.ID, "FP"));
            }
        }

        /// <summary>
        /// Handler for a kinetic inside a measurement. It adds the same rows as the top-level
        /// kinetic, then passes each child, and each child of a condition, to
        /// DetermineKineticSubParams with the enclosing measurement and its well position.
        /// </summary>
        private void DetermineKineticParams(MeasurementKinetic oKinetic, RangeMeasurement oMeasurement, bool bCuvette)
        {
            MeasurementParam oMeasurementParam = new MeasurementParam(ParamLocalization.KINETIC_MEASUREMENT, "", "");
            m_oMeasParamList.AddParam(oMeasurementParam);
            MeasurementParam oParam;
            if (oKinetic.UseDuration)
            {
                oParam = new MeasurementParam(ParamLocalization.KINETIC_DURATION, FormatKineticDuration(oKinetic.Duration), "");
                m_bTimeKinetic = true;
                m_oKineticDuration = oKinetic.Duration;
            }
            else
            {
                oParam = new MeasurementParam(ParamLocalization.KINETIC_CYCLES, oKinetic.NrOfLoops.ToString(NumberFormatInfo.InvariantInfo), "");
                m_bTimeKinetic = false;
                m_oKineticDuration = TimeSpan.Zero;
            }
            m_oMeasParamList.AddParam(oParam);

            TimeSpan timeSpan = oKinetic.TimeSpan;
            FormatKineticInterval(timeSpan, false);

            m_oMeasurementData.Cycles = oKinetic.NrOfLoops;

            // The label count covers wells under range measurements inside the kinetic and is used
            // for every caption prefix below.
            int nReadingLabels = GetReadingLabels(oKinetic);
            // Zero-based position of the current well among wells directly in the kinetic. It is
            // passed before it is increased, so the first well gets 0.
            int iWellCounter = 0;
            foreach (object o in oKinetic.Actions)
            {
                // Every child is offered. Conditions themselves are neither readings nor wells, so
                // nothing happens for them here.
                DetermineKineticSubParams(o, oMeasurement, nReadingLabels, bCuvette, iWellCounter);
                Garlario.At.DocumentManagement.Condition oCondi = o as Garlario.At.DocumentManagement.Condition;
                if (oCondi != null)
                {
                    // Wells inside each condition are counted separately, starting from 0.
                    int iCondCounter = 0;
                    foreach (object oActions in oCondi.Actions)
                    {
                        DetermineKineticSubParams(oActions, oMeasurement, nReadingLabels, bCuvette, iCondCounter);
                        // Only wells advance the condition counter.
                        if (oActions is Well)
                        {
                            iCondCounter++;
                        }
                    }
                }
                // Only wells advance the position, so only the first polarization well is handled.
                if (o is Well)
                {
                    iWellCounter++;
                }
            }
        }

        /// <summary>
        /// Routes a reading or a well found under a kinetic to the handler for the measurement's
        /// exact type. Absorbance runs without reference at position 0. Polarization readings also
        /// list ranges and legend, and only the polarization well at position 0 is handled, with
        /// its legend left out.
        /// </summary>
        private void DetermineKineticSubParams(object oR, RangeMeasurement oMeasurement, int nLabels, bool bCuvette, int nWellCount)
        {

            // Readings get the reading-level handlers with the kinetic-wide label count.
            if (oR is MeasurementReading)
            {
                if (oMeasurement.GetType() == typeof(MeasurementLuminescence))
                {
                    DetermineLumiReadingParams((MeasurementReading)oR, ((MeasurementLuminescence)oMeasurement).DualColor, nLabels);
                }
                else if (oMeasurement.GetType() == typeof(MeasurementAbsorbance))
                {
                    DetermineAbsReadingParams((MeasurementReading)oR, false, 0, nLabels, bCuvette);
                }
                else if (oMeasurement.GetType() == typeof(MeasurementFluoInt))
                {
                    MeasurementFluoInt oFluo = oMeasurement as MeasurementFluoInt;
                    DetermineFluReadingParams((MeasurementReading)oR, nLabels, oFluo.ReadingMode);
                }
                else if (oMeasurement.GetType() == typeof(MeasurementFluoPol))
                {
                    DeterminePolarizationReadingParams((MeasurementReading)oR, nLabels, DetermineFPLabelNames(oMeasurement as MeasurementFluoPol));
                    DeterminePolarizationRanges((MeasurementFluoPol)oMeasurement);
                }
            }
            else if (oR is Well)
            {
                // Wells get the well-level handlers, which recount their own labels.
                if (oMeasurement.GetType() == typeof(MeasurementLuminescence))
                {
                    DetermineLumiWellParams((Well)oR, (MeasurementLuminescence)oMeasurement);
                }
                else if (oMeasurement.GetType() == typeof(MeasurementAbsorbance))
                {
                    DetermineAbsWellParams((Well)oR, (MeasurementAbsorbance)oMeasurement, false, 0, bCuvette);
                }
                else if (oMeasurement.GetType() == typeof(MeasurementFluoInt))
                {
                    DetermineFluWellParams((Well)oR, (MeasurementFluoInt)oMeasurement);
                }
                else if (oMeasurement.GetType() == typeof(MeasurementFluoPol))
                {
                    // Only the first polarization well is handled. The legend is left out because
                    // the kinetic's own ranges handle it.
                    if (nWellCount <= 0)
                    {
                        DeterminePolarizationWellParams((Well)oR, (MeasurementFluoPol)oMeasurement, false);
                    }
                }
            }
        }

        ///=========================================================================
        /// <summary>
        /// Formats an interval TimeSpan to String and adds it as interval parameter.
        /// </summary>
        /// <param name="oTimeSpan">interval TimeSpan</param>
        /// <param name="bWellKinetic">flag</param>
        /// <returns></returns>
        private string FormatKineticInterval( TimeSpan oTimeSpan, bool bWellKinetic )
        {
        	// Formats the interval as "hh:mm:ss", plus ",t" with tenths of a second when those are
        	// not zero, and adds it as the interval row. A zero interval shows the minimal text.
        	// Example: 1 min 30.25 s gives "00:01:30,2".
        	string sDisplayString = ParamLocalization.MINIMAL;
        	
			// A zero tick count keeps the minimal text.
			if( oTimeSpan.Ticks != 0 )
			{
        		int iHours   = oTimeSpan.Hours;
        		int iMinutes = oTimeSpan.Minutes;
        		int iSeconds = oTimeSpan.Seconds;
        		// Tenths of a second: 250 ms gives 2, and anything under 100 ms gives 0, which
        		// adds no fraction.
        		int iHunSeconds = oTimeSpan.Milliseconds / 100;
					
				// Clears the minimal text before building the time.
				sDisplayString = "";
				sDisplayString += iHours.ToString( "00", NumberFormatInfo.CurrentInfo ) + ":";
				sDisplayString += iMinutes.ToString( "00", NumberFormatInfo.CurrentInfo )  + ":";
				sDisplayString += iSeconds.ToString( "00", NumberFormatInfo.CurrentInfo );
				//only display tenths of seconds if not 0
				if( iHunSeconds > 0 )
				{
					// The fraction is separated by a literal comma whatever the culture.
					sDisplayString += ",";
					sDisplayString += iHunSeconds.ToString( "0", NumberFormatInfo.CurrentInfo );
				}
			}
						
			// Row value is the formatted time, with no unit.
			MeasurementParam oParam1 = new MeasurementParam( ParamLocalization.INTERVAL_TIME, sDisplayString, "" );
            m_oMeasParamList.AddParam( oParam1 );
			return sDisplayString;
        }

        /// <summary>
        /// Implementation of the interface MeasurementSection
        /// Gets MeasurementSectionSettings
        /// </summary>
        /// <returns>MeasurementSectionSettings</returns>
        public MeasurementSectionSettings GetSettings()
        {
            // Same live object as ResultSettings.
            return m_oSettings;
        }

        /// <summary>
        /// Implementation of the interface MeasurementSection
        /// Gets StartTime
        /// </summary>
        /// <returns>DateTime</returns>
        public DateTime GetStartTime()
        {
            // Needs MeasurementData assigned.
            return m_oMeasurementData.StartTime;
        }

        /// <summary>
        /// Implementation of the interface MeasurementSection
        /// Gets EndTime
        /// </summary>
        /// <returns>DateTime</returns>
        public DateTime GetEndTime()
        {
            return m_oMeasurementData.EndTime;
        }

        /// <summary>
        /// Implementation of the interface MeasurementSection
        /// Gets the cycle time
        /// </summary>
        /// <param name="cycle">actual cycle </param>
        /// <returns>int</returns>
        public int GetTime( uint cycle  )
        {
            // The cycle argument does not change the result.
            return m_nCycleTime ;
        }

        public int GetTime(uint cycle, uint nLabel)
        {
            // Neither argument changes the result.
            return m_nCycleTime;
        }

        /// <summary>
        /// Implementation of the interface MeasurementSection
        /// Gets Labels
        /// </summary>
        /// <returns>int</returns>
        public int GetNumberOfLabels()
        {
            // Returns the label counter, which can differ from LabelList.Count; see Labels.
            return (int)m_nLabels;
        }

        /// <summary>
        /// Implementation of the interface MeasurementSection
        /// Gets LabelName
        /// </summary>
        /// <param name="labelid">labelnumber</param>
        /// <returns>string</returns>
        public string GetLabelName( int labelid )
        {
            // Index into the name list. An index outside the list throws
            // ArgumentOutOfRangeException.
            return (string)m_oLabelNames[ labelid ];
        }

        /// <summary>
        /// Interface method of the measurementsection interface
        /// </summary>
        /// <param name="labelid">labelid</param>
        /// <returns>(.MEASMODE.STRING)</returns>
        public string GetLabelToken(int labelid)
        {
            // The token is the current label's mode plus an optional suffix. The mode and
            // reference flag come from CurrentLabel, and the data type from the label at labelid.
            // Example: an extended dynamic range FI section with labelid 1 gives
            // "FI.EDR-HighGain".
            string sSuffix = CurrentLabel.MeasMode;

            
            // This code is used to 'calculate' the token from existing information.
            if (CurrentLabel.AbsWithReference) 
            {
                // Reference absorbance takes precedence over every other suffix.
                sSuffix += ".REF";
            }
            else if (m_oLabels[labelid].TypeInfo == DataTypeInfo.RD_RDIPS)
            {
                sSuffix += ".RAW_PARALLEL";
            }
            else if (m_oLabels[labelid].TypeInfo == DataTypeInfo.RD_RDIPD)
            {
                sSuffix += ".RAW_PERPENDICULAR";
            }
            else if (IsExtendedDynamicRange)
            {
                // Extended dynamic range uses positions 0, 1 and 2 for low, high and extended
                // gain. Other positions get no suffix.
                if (labelid == 0)
                {
                    sSuffix += ".EDR-LowGain";
                }
                else if (labelid == 1)
                {
                    sSuffix += ".EDR-HighGain";
                }
                else if (labelid == 2)
                {
                    sSuffix += ".EDR-ExtendedGain";
                }
            }
            // Plain mode, such as "ABS", when no rule applies.
            return sSuffix;
        }


        /// <summary>
        /// Implementation of the interface MeasurementSection
        /// Gets Name
        /// </summary>
        /// <returns>string</returns>
        public string GetName()
        {
            // Builds the section title from the label names and settings. It is empty when there
            // are no names.
            string sLabel = "";
            // Without names the title stays empty.
            if( m_oLabelNames.Count > 0 )
            {
                // Any mode other than Lines gives the label caption directly followed by the first
                // name.
                if (m_oSettings.Mode != MeasurementSectionSettings.Modes.Lines)
                {
                    sLabel = ParamLocalization.LABEL + (string)m_oLabelNames[ 0 ];
                }
                else
                {
                 	//Abs with Ref; show label wlngth.
                    if( m_bAbsWithRef )
                    {
                        // Reference absorbance: the label caption, a space and the first name.
                        sLabel = ParamLocalization.LABEL + " " + (string)m_oLabelNames[ 0 ];
                    }
                    //Fluo Polarization
                    else if( CurrentLabel.MeasMode == "FP" )
                    {
                        // Polarization sections have no title.
                        sLabel = "";
                    }
                    else
                    {
                        // Cuvette: the label counter followed by the plural label caption, for
                        // example "3 <labels>".
                        if (CurrentLabel.Cuvette)
                        {
                            sLabel = Labels.ToString(NumberFormatInfo.InvariantInfo) + " " + ParamLocalization.LABELS;
                        }
                        else if (IsExtendedDynamicRange)
                        {
                            // Extended dynamic range: the first name is cut at its last ':', so
                            // "Label1:Low" becomes "Label1". A name without ':' is kept whole.
                            string sLabel1 = m_oLabelNames[0].ToString();
                            // LastIndexOf gives -1 when there is no colon, which is replaced by
                            // the full length below.
                            int last = sLabel1.LastIndexOf(':');
                            if (last < 0)
                            {
                                last = sLabel1.Length;
                            }
                            sLabel1 = sLabel1.Substring(0, last);
                            sLabel = ParamLocalization.LABEL + " " + sLabel1;
                        }
                        else
                        {
                            // Otherwise the number of names followed by the plural caption.
                            sLabel = m_oLabelNames.Count.ToString(NumberFormatInfo.InvariantInfo) + " " + ParamLocalization.LABELS;
                        }
                    }
                }
            }
            
            return sLabel;
        }

        /// <summary>
        /// Implementation of the interface MeasurementSection
        /// Gets Unit
        /// </summary>
        /// <returns>string</returns>
        public string GetUnit()
        {
            // Needs MeasurementData assigned.
            return m_oMeasurementData.Unit;
        }

        public IMeasurementParamList MeasurementParamList
        {
            // Live list; callers see rows added later.
            get { return m_oMeasParamList; }
        }

        /// <summary>
        /// Implementation of the interface MeasurementSection
        /// Gets NumberOfParams
        /// </summary>
        /// <returns>int</returns>
        public int GetParameterCount()
        {
            // Row count, including legend, warning and part-of-plate rows.
            return m_oMeasParamList.ParamList.Count;
        }

        /// <summary>
        /// Implementation of the interface MeasurementSection
        /// Gets ParametersName
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>string</returns>
        public string GetParameterName( int index )
        {
            // Index into the parameter list; the entry must be a MeasurementParam.
            MeasurementParam oMeasPram = (MeasurementParam)m_oMeasParamList[index];
            return oMeasPram.Name;
        }

        /// <summary>
        /// Implementation of the interface MeasurementSection
        /// Gets Value of a specific Parameter
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>string</returns>
        public string GetParameterValue( int index )
        {
            MeasurementParam oMeasPram = (MeasurementParam)m_oMeasParamList[index];
            return oMeasPram.Value;
        }

        /// <summary>
        /// Implementation of the interface MeasurementSection
        /// Gets Unit of a specific parameter
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>string</returns>
        public string GetParameterUnit( int index )
        {
            MeasurementParam oMeasPram = (MeasurementParam)m_oMeasParamList[index];
            return oMeasPram.Unit;
        }
        /// <summary>
        /// Implementation of the interface MeasurementSection
        /// Gets Key of a specific parameter
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>string</returns>
        public string GetParameterKey( int index )
        {
            MeasurementParam oMeasPram = (MeasurementParam)m_oMeasParamList[index];
            return oMeasPram.Key;
        }

        /// <summary>
        /// Implementation of the interface MeasurementSection
        /// Gets Warning at index
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>string</returns>
        public string GetWarning( int index )
        {
            // Needs MeasurementData assigned, and each entry must be a string.
            string sWarning = (string)m_oMeasurementData.Warnings[ index ];
            return sWarning;
        }

        /// <summary>
        /// Get Error at specified index position
        /// </summary>
        /// <param name="index">index</param>
        /// <returns>string (error text)</returns>
        public string GetError(int index)
        {
            // Same rules as GetWarning, applied to the error list.
            string sError = (string)m_oMeasurementData.Errors[index];
            return sError;
        }

        /// <summary>
        /// Implementation of the interface MeasurementSection
        /// Gets Number of Cycles
        /// </summary>
        /// <returns>int</returns>
        public int GetNumberOfCycles()
        {
            // Time kinetics report 0 cycles. Every label built while a duration kinetic is active
            // therefore gets 0 cycles, and labels built after a cycle kinetic get the stored loop
            // count.
            if( m_bTimeKinetic == true )
            {
                // A duration kinetic is treated as having no fixed cycle count.
                return 0;
            }
            else
            {
                return m_oMeasurementData.Cycles;
            }
        }

        public int GetNumberOfLabelCycles( int labelID )
        {
            // Per-label cycle count. The index must be valid in LabelList.
            return (int)LabelList[labelID].NrOfCycles;
        }
        
        /// <summary>
        /// Comparer for PlateRanges
        /// </summary>
        /// <param name="oA"></param>
        /// <param name="oB"></param>
        /// <returns></returns>
        private int RangeComparer( PlateRange oA, PlateRange oB )
        {
            // Orders by ID from high to low, because the second range is compared with the first.
            return oB.ID.CompareTo( oA.ID );
        }

        public void DetermineRange( GarlarioFile oGarlarioFile, int nID )
        {
            // Public entry that only runs the plate range lookup.
            DeterminePlateRange( oGarlarioFile, nID );
        }

        /// <summary>
        /// Determines the Plateranges for a measurement
        /// </summary>
        /// <param name="oGarlarioFile"></param>
        /// <param name="nID"></param>
        public void DeterminePlateRange( GarlarioFile oGarlarioFile, int nID )
        {
            // Finds the plate range that contains the measurement. It collects plate ranges from
            // plate cycles in manual cycles of the document, and the first range holding an action
            // with the given ID wins. Its bounding box and text are stored. When no range matches,
            // the whole plate is assumed.
            List<PlateRange> oRanges = new List<PlateRange>();
            // The document content must be a GarlarioMeasurement; otherwise oMS is null and the
            // loop throws.
            GarlarioMeasurement oMS = oGarlarioFile.DocumentContent as GarlarioMeasurement;
            // Only manual cycles among the top-level actions are searched.
            for( int i=0; i<oMS.Actions.Count; i++ )
            {
                MeasurementManualCycle oAction = oMS.Actions[ i ] as MeasurementManualCycle;
                if( oAction != null )
                {
                    foreach (Object o in oAction.Actions)
                    {
                        CyclePlate oCP = o as CyclePlate;
                        if (oCP != null)
                        {
                            foreach (Object oActions in oCP.Actions)
                            {
                                PlateRange oPR = oActions as PlateRange;
                                if (oPR != null)
                                {
                                    oRanges.Add(oPR);
                                }
                            }
                        }
                    }
                }
            }

            // Tells whether a matching range was found.
            bool bFound = false;

            // Ranges are checked in document order, and the first match wins.
            foreach( PlateRange oRng in oRanges )
            {
                if( FindAction( oRng.Actions, nID ) )
                {
                    // Stores the bounding box corners. m_sSelectedRange keeps the full text for
                    // split ranges.
                    SplitRange( oRng, ref m_sTopLeft, ref m_sRightBottom );
                    m_sSelectedRange = oRng.Range;
                    bFound = true;
                    break;
                }
            }
            
            // we do not find the current measurement, we assume the whole plate is measured.....
            if( !bFound )
            {
                // Fallback: one-based names of the first well and of the last well at rows x cols,
                // joined with ':' as the selected range.
                m_sTopLeft     = GridPositionName.NumericsToAlphaNumericString( 1, 1, GridBasedTo.OneBased );
                m_sRightBottom = GridPositionName.NumericsToAlphaNumericString( (int)m_nRows, (int)m_nCols, GridBasedTo.OneBased );
                m_sSelectedRange = m_sTopLeft + ":" + m_sRightBottom;
            }
        }

        /// <summary>
        /// Determines the cuvette ranges
        /// </summary>
        /// <param name="oGarlarioFile"></param>
        /// <param name="nID"></param>
        public void DetermineCuvetteRange( GarlarioFile oGarlarioFile, int nID )
        {
            // Cuvette counterpart. It looks only at the first document action. The first cuvette
            // range found gives the top-left and bottom-right names; otherwise both default to the
            // first position.
            List<CuvetteRange> oRanges = new List<CuvetteRange>();
            GarlarioMeasurement oMS = oGarlarioFile.DocumentContent as GarlarioMeasurement;
            // Needs at least one action. A first action that is not a cuvette cycle leaves the
            // list empty.
            MeasurementCuvetteManualCycle oAction = oMS.Actions[0] as MeasurementCuvetteManualCycle;
            if (oAction != null)
            {
                foreach (Object o in oAction.Actions)
                {
                    CycleCuvette oCC = o as CycleCuvette;
                    if (oCC != null)
                    {
                        foreach (Object oActions in oCC.Actions)
                        {
                            CuvetteRange oPR = oActions as CuvetteRange;
                            if (oPR != null)
                            {
                                oRanges.Add(oPR);
                            }
                        }
                    }
                }
            }

            bool bFound = false;

            // The loop ends after its first pass, so only the first cuvette range is used.
            foreach (CuvetteRange oRng in oRanges)
            {
                    // Splits the range at '~' into its two ends.
                    SplitRange(oRng, ref m_sCuvetteTopLeft, ref m_sCuvetteRightBottom);
                    bFound = true;
                    break;
            }

            // no cuvette range found, we assume a single cuvette position
            if (!bFound)
            {
                // Fallback: a single cuvette position, used for both corners.
                m_sCuvetteTopLeft = GridPositionName.NumericsToAlphaNumericString(1, 1, GridBasedTo.OneBased);
                m_sCuvetteRightBottom = GridPositionName.NumericsToAlphaNumericString(1, 1, GridBasedTo.OneBased);
            }
        }

        private void SplitRange( PlateRange oRange, ref string sTopLeft, ref string sBottomRight )
        {
            // Reduces a plate range text to one bounding box. Each '|' part adds its first corner
            // and, when present, its second corner split at '~' or ':'. Example: "A1:B6|D3~F7"
            // covers rows 0 to 5 and columns 0 to 6, giving "A1" and "F7".
            string s = oRange.Range;

            //for multiple ranges, the xml returns the string in the format "A1|B2|C3". Every element is then an entity. 
            //within every element there can be another range in the format D3~F7:B4. Or stand alone, single well D3:D3 -> D3. therfore the "~" and ":"
            string[] sEntities = s.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

            // Minimums start at 100 and maximums at 0, so the first corner found sets them.
            int nXMin = 100;
            int nXMax = 0;
            int nYMin = 100;
            int nYMax = 0;


            // Every part widens the box. Gaps between parts end up inside it.
            foreach (string sReadingArea in sEntities)
            {
                // A part "D3~F7:B4" splits into three pieces. Only the first two widen the box.
                string[] sRanges = sReadingArea.Split(new char[] { '~', ':' });
                // Two or more pieces give two corners.
                if (sRanges.Length > 1)
                {
                    int nX = 0;
                    int nY = 0;
                    GridPositionName.AlphaNumericStringToNumerics(sRanges[0], GridBasedTo.ZeroBased, ref nX, ref nY);
                    nXMin = Math.Min(nXMin, nX);
                    nXMax = Math.Max(nXMax, nX);
                    nYMin = Math.Min(nYMin, nY);
                    nYMax = Math.Max(nYMax, nY);

                    // The same variables are reused for the second corner.
                    GridPositionName.AlphaNumericStringToNumerics(sRanges[1], GridBasedTo.ZeroBased, ref nX, ref nY);
                    nXMin = Math.Min(nXMin, nX);
                    nXMax = Math.Max(nXMax, nX);
                    nYMin = Math.Min(nYMin, nY);
                    nYMax = Math.Max(nYMax, nY);
                }
                else
                {
                    // A single well part such as "D3" widens the box by one point.
                    int nX1 = 0;
                    int nY1 = 0;
                    GridPositionName.AlphaNumericStringToNumerics(sRanges[0], GridBasedTo.ZeroBased, ref nX1, ref nY1);
                    nXMin = Math.Min(nXMin, nX1);
                    nXMax = Math.Max(nXMax, nX1);
                    nYMin = Math.Min(nYMin, nY1);
                    nYMax = Math.Max(nYMax, nY1);
                }
            }

            // Zero-based indices are turned back into well names for the callers.
            sTopLeft = GridPositionName.NumericsToAlphaNumericString(nXMin, nYMin, GridBasedTo.ZeroBased);
            sBottomRight = GridPositionName.NumericsToAlphaNumericString(nXMax, nYMax, GridBasedTo.ZeroBased);
        }

        private void SplitRange(CuvetteRange oRange, ref string sTopLeft, ref string sBottomRight)
        {
            // Cuvette ranges use only '~'. "1~4" gives "1" and "4", and a range without '~' gives
            // the same value for both ends.
            string s = oRange.Range;
            // No ':' handling here, unlike plate ranges.
            string[] sRanges = s.Split(new char[] { '~' });
            sTopLeft = sRanges[0];
            // A second part, when present, is the far end.
            if (sRanges.Length > 1)
            {
                sBottomRight = sRanges[1];
            }
            else
            {
                sBottomRight = sRanges[0];
            }
        }

        /// <summary>
        /// Check if action is in actions, does this by the unique module id !
        /// </summary>
        /// <param name="iList"></param>
        /// <param name="nID"></param>
        /// <returns></returns>
        private bool FindAction( IList iList, int nID )
        {
            // True when any entry's ID equals nID. A null list gives false. Every entry must be a
            // Base, because a non-Base entry makes the cast null and the ID read throws.
            if( iList != null )
            {
                foreach( object o in iList )
                {
                    // 'as' gives null for entries that are not Base.
                    Base oBase = o as Base;
                    // IDs are unique per module, so the first match decides.
                    if( oBase.ID == nID )
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Return String
        /// </summary>
        /// <returns>string</returns>
        public string GetRange()
        {
            //show placeholder in cyclemode
            if (IsCuvette)
            {
                // Cuvette sections return a fixed placeholder.
                string sR = "(0,0)-(0,0)";
                return sR;
            }

            // With both corners known, each '|' part is written as "(col,row)-(maxcol,maxrow)"
            // with zero-based indices, and the parts are joined by commas. For "A1:B6|D3" the
            // result is "(0,0)-(5,1),(2,3)-(2,3)".
            if (!String.IsNullOrEmpty(m_sTopLeft) && !String.IsNullOrEmpty(m_sRightBottom))
            {
                // Needs m_sSelectedRange to be set, which DeterminePlateRange does.
                string[] sReadingAreas = m_sSelectedRange.Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries);

                string s = "";

                foreach (string sReadingArea in sReadingAreas)
                {
                    // Splits a part at ':' or '~'. Only the first two pieces are used.
                    string[] sRanges = sReadingArea.Split(new char[] { ':', '~' });

                    //for a range which only has 1 well, e.g. A1:A1, the sRanges array only has 1 entry...field an additional entry.
                    if (sRanges.Length < 2)
                    {
                        // A single well is written as a range from the well to itself.
                        string[] sRan = { sRanges[0], sRanges[0] };
                        sRanges = sRan;
                    }

                    int x = 0;
                    int y = 0;

                    int maxx = 0;
                    int maxy = 0;

                    // Zero-based parse; the row comes first and the column second.
                    GridPositionName.AlphaNumericStringToNumerics( sRanges[ 0 ], GridBasedTo.ZeroBased, ref x, ref y );
                    GridPositionName.AlphaNumericStringToNumerics( sRanges[ 1 ], GridBasedTo.ZeroBased, ref maxx, ref maxy );

                    // The output puts the column first and the row second.
                    s = s + "(" + y.ToString( NumberFormatInfo.InvariantInfo ) + "," + x.ToString( NumberFormatInfo.InvariantInfo ) + ")-";
                    s = s + "(" + maxy.ToString( NumberFormatInfo.InvariantInfo ) + "," + maxx.ToString( NumberFormatInfo.InvariantInfo ) + ")";
                    s = s + ",";
                }
                // Removes the trailing comma left after the last part.
                return s.TrimEnd(new char[] { ',' } );
            }
            else
            {
                // Fallback uses the plate size as counts, not last indices: an 8 x 12 plate gives
                // "(0,0)-(12,8)".
                string s = "(0,0)-(";
                s += m_nCols.ToString( NumberFormatInfo.InvariantInfo );
                s += ",";
                s += m_nRows.ToString( NumberFormatInfo.InvariantInfo );
                s += ")";
                return s;
            }
        }

        /// <summary>
        /// Return Range in Garlario-Format
        /// </summary>
        /// <returns>string</returns>
        public string GetRangeGarlarioStyle()
        {
            // The stored range with '~' replaced by ':', so "A1~B6" gives "A1:B6". Needs the range
            // to be set.
            return m_sSelectedRange.Replace( '~', ':' );
        }

        /// <summary>
        /// Implentation of the interface MeasurementSection
        /// Gets Alphanumeric description of a cell position
        /// </summary>
        /// <param name="row">row</param>
        /// <param name="col">column</param>
        /// <returns></returns>
        public string GetLabel( int row, int col )
        {
            // One letter from 'A' onward plus the one-based column. Row 1, column 4 gives "B5".
            char c = 'A'; 
            c = (char)( c + row );
            // Builds the string from the character and the column number plus one.
            string s = "" + c  + "" + ( col + 1 );
            return s;
        }

        /// <summary>
        /// Implentation of the interface MeasurementSection
        /// Gets RowCount
        /// </summary>
        /// <returns>int</returns>
        public int GetRowCount()
        {
            // Cuvette sections have one row and one column.
            if (IsCuvette)
            {
                return 1;
            }
            else
            {
                return (int)m_nRows;
            }
        }

        /// <summary>
        /// Implentation of the interface MeasurementSection
        /// Gets ColCount
        /// </summary>
        /// <returns>int</returns>
        public int GetColCount()
        {
            // Same cuvette rule as GetRowCount.
            if (IsCuvette)
            {
                return 1;
            }
            else
            {
                return (int)m_nCols;
            }
        }

        /// <summary>
        /// Implentation of the interface MeasurementSection
        /// Gets WellName
        /// </summary>
        /// <param name="row">row</param>
        /// <param name="col">column</param>
        /// <returns>string</returns>
        public string GetWellName( uint row, uint col )
        {
            // Converts the zero-based row to one-based, then turns it into letters from the right.
            // A remainder of 0 stands for 'Z'. Row 0 gives "A", row 25 gives "Z", and row 26 gives
            // "AA". The column is appended one-based. Cuvette labels get an empty name.
            row++;

            string s = "";
            while( row > 0 )
            {
                // Remainder 1 to 25 maps to 'A' to 'Y', and 0 maps to 'Z' through the next line.
                uint rem = row % 26;
                
                // Makes 26 the value for 'Z'.
                if( rem == 0 ) rem = 26;

                s = Convert.ToChar( rem + 64) + s;

                // Exactly 26 stops here, so 26 gives a single 'Z'.
                if( row == 26 ) break;
                row /= 26;
            }
            // Column is appended one-based: column 0 gives "1".
            s = s + ( col + 1 ).ToString();
            // Needs a valid CurrentLabel. For cuvette labels the name built above is discarded.
            if (CurrentLabel.Cuvette)
            {
                s = "";
            }

            return s;
        }

        /// <summary>
        /// Implementation of the interface MeasurementSection
        /// Gets rowWellName
        /// </summary>
        /// <param name="row">row</param>
        /// <returns>string</returns>
        public string GetRowWellName( uint row )
        {
            string s = "";

            // Zero-based rows below 26 give one letter, "A" to "Z".
            if( row < 26 )
            {
                char symbol = (char)( 'A' + row );
                s += symbol.ToString();
            }
            else if( row < (26*26) )
            {
                // Two letters for rows 26 to 675: row 26 gives "AA", row 27 gives "AB", row 52
                // gives "BA".
                char symbolA = (char)( 'A' + ( row / 26 - 1 ) );
                char symbolB = (char)( 'A' + ( row % 26 ));
                s = symbolA.ToString() + symbolB.ToString();
            }
            else
            {
            	// Rows from 676 on give "???".
            	s += "???";
            }

            return s;
        }

        /// <summary>
        /// Implementation of the interface MeasurementSection
        /// Gets columnWellName
        /// </summary>
        /// <param name="col">column</param>
        /// <returns>string</returns>
        public string GetColumnWellName( uint col )
        {
            // Columns are shown one-based: 0 gives "1".
            string s = ( col + 1 ).ToString();

            return s;
        }

        /// <summary>
        /// Implementation of the interface MeasurementSection
        /// Gets CellHeaderCount
        /// </summary>
        /// <returns>int</returns>
        public int GetCellHeaderCount()
        {
            // Header count for the current label.
            Label oLabel = CurrentLabel;
            return GetCellHeaderCount(oLabel);
        }

        public int GetCellHeaderCount(int nLabelId)
        {
            // Header count for a label chosen by index. The index must be valid.
            Label oLabel = m_oLabels[nLabelId];
            return GetCellHeaderCount(oLabel);
        }

        public int GetCellHeaderCount(Label oLabel)
        {
            // Chains view with several points per well gives mean, standard deviation and one
            // header per point: 9 points give 11 headers.
            if (m_oSettings.View == MeasurementSectionSettings.Views.Chains && oLabel.MultipleReadsPerWellPoints > 1)
            {
                // Two extra columns for mean and standard deviation, in the order GetCellHeader
                // uses.
                return oLabel.MultipleReadsPerWellPoints + 2;
            }
            else
            {
                // Lines view outside wavelength scans uses one header per label in the list. This
                // branch reads CurrentLabel's reference flag, not the label passed in.
                if (m_oSettings.View == MeasurementSectionSettings.Views.Lines && m_oSettings.Mode != MeasurementSectionSettings.Modes.Emission)
                {
                    // Reference absorbance adds one header.
                    if (CurrentLabel.AbsWithReference)
                    {
                        return m_oLabels.Count + 1; //value, ref, diff
                    }
                    else
                    {
                        // Without reference, one header per label.
                        return m_oLabels.Count; //value, blank, diff
                    }

                }
                else
                {
                    // Other views use the header count set by the scan or multiple-reads handlers,
                    // 0 when none was set.
                    return (int)m_nHeaderCount;
                }
            }
        }

        /// <summary>
        /// Implementation of the interface MeasurementSection
        /// Gets CellHeader
        /// </summary>
        /// <param name="listindex">list-index</param>
        /// <returns>string</returns>
        public string GetCellHeader( int listindex )
        {
            // Header text for the current label.
            Label oLabel = CurrentLabel;
            return GetCellHeader(listindex, oLabel);
        }

        public string GetCellHeader(int listindex, int nLabelId)
        {
            // Header text for a label chosen by index. The index must be valid.
            Label oLabel = m_oLabels[nLabelId];
            return GetCellHeader(listindex, oLabel);
        }

        public string GetCellHeader(int listindex, Label oLabel)
        {
            // wavelength scans
            if( m_oSettings.Mode == MeasurementSectionSettings.Modes.Emission )
            {
                // In a wavelength scan, absorbance labels show excitation wavelengths.
                if( oLabel.MeasMode == "ABS" )
                {
                    return oLabel.WavelengthExAtIndex( listindex );
                }
                else if( oLabel.MeasMode == "FI" )
                {
                    // Fluorescence labels with excitation points show excitation wavelengths.
                    // Otherwise emission wavelengths are shown when there are emission points.
                    // With neither, the method ends with "?".
                    if (oLabel.ScanPointsEx > 0)
                    {
                        return oLabel.WavelengthExAtIndex(listindex);
                    }
                    else if (oLabel.ScanPointsEm > 0)
                    {
                        return oLabel.WavelengthEmAtIndex(listindex);
                    }
                }
            }
            else if ( m_oSettings.View == MeasurementSectionSettings.Views.Chains)
            {
                // Chains view: index 0 is the mean and index 1 the standard deviation.
                if ( listindex == 0 )
                {
                    return ParamLocalization.MEAN;
                }
                else if ( listindex == 1 )
                {
                    return ParamLocalization.STDEV;
                }
                else
                {
                    // Index 2 and above refer to points: index 2 is point 0.
                    int nPos = listindex - 2;
                    Label.MRWPoint mrwPoint = oLabel.MRWPointAtIndex( nPos );
                    // Point coordinates formatted as "x;y" with the invariant culture.
                    string s = mrwPoint.X.ToString( NumberFormatInfo.InvariantInfo ) + ";" + mrwPoint.Y.ToString( NumberFormatInfo.InvariantInfo );
                    return s;
                }
            }
            else if ( m_oSettings.View == MeasurementSectionSettings.Views.Lines )
            {
                // Lines view cycles through three captions by index modulo 3: value, reference,
                // difference with a reference, and value, blank, difference without one. Index 4
                // gives reference or blank. This branch reads CurrentLabel's reference flag.
                if ( CurrentLabel.AbsWithReference )
                {
                    // Every third index repeats the same caption.
                    int n = listindex % 3;
                    if ( n == 0 ) return ParamLocalization.VALUE;
                    if ( n == 1 ) return ParamLocalization.REF;
                    if ( n == 2 ) return ParamLocalization.DIFF;
                }
                else
                {
                    // Same cycle with a blank in place of the reference.
                    int n = listindex % 3;
                    if ( n == 0 ) return ParamLocalization.VALUE;
                    if ( n == 1 ) return ParamLocalization.BLANK;
                    if ( n == 2 ) return ParamLocalization.DIFF;
                }

            }		
	        else if ( m_oSettings.Mode == MeasurementSectionSettings.Modes.F3d )
	        {
                // positive indices are emission, negative indices excitation wavelengths
                if( listindex >= 0 )
		        {
                    // 3D scans: index 0 and above give emission wavelengths.
                    return oLabel.WavelengthEmAtIndex( listindex );
		        }
                // Negative indices give excitation wavelengths: -1 gives excitation index 0 and -3
                // gives index 2.
                listindex = -listindex;
                listindex--;
                return oLabel.WavelengthExAtIndex( listindex );
	        }
            // Any other combination of mode and view gives "?".
            return "?";
        }

        /// <summary>
        /// Gets multiple points per well number
        /// </summary>
        /// <param name="nLabelid">label id</param>
        /// <returns>int</returns>
        public int GetNumberOfMRWPoints( int nLabelid  )
        {
            // Per-label points count. The index must be valid.
            return m_oLabels[ nLabelid ].MultipleReadsPerWellPoints;
        }

        /// <summary>
        /// Gets number of ex wavelengths
        /// </summary>
        /// <param name="nLabelID">label id</param>
        /// <returns>int</returns>
        public int GetNumberOfExWavelengths( int nLabelID )
        {
            // Excitation scan points, 0 when the label is not an excitation scan.
            return m_oLabels[ nLabelID ].ScanPointsEx;
        }

        /// <summary>
        /// Gets number of em wavelengths
        /// </summary>
        /// <param name="nLabelId">label id</param>
        /// <returns>int</returns>
        public int GetNumberOfEmWavelengths( int nLabelId )
        {
            // Emission scan points, 0 when the label is not an emission scan.
            return m_oLabels[ nLabelId ].ScanPointsEm;
        }

        /// <summary>
        /// Returns Temperature as string in degree celsius
        /// </summary>
        /// <returns></returns>
        public string GetTemperature()
        {
            // Stored temperature is in tenths of a degree: 372 shows as "37.2". Without heating
            // the text is "--".
            if (m_bHasHeating)
            {
                float dTemp = m_oMeasurementData.Temperature;
                // The division is done in float, so values that are not whole degrees keep one
                // decimal.
                dTemp /= 10;
                return dTemp.ToString( NumberFormatInfo.InvariantInfo );
            }
            else
            {
                // Placeholder shown for readers without heating.
                return "--";
            }
        }

        /// <summary>
        /// Returns Temperature as string in degree celsius in a cycle
        /// </summary>
        /// <param name="cycle">cycle</param>
        /// <returns></returns>
        public string GetTemperature( uint cycle )
        {

            // Gives the same result as the overload without arguments; the cycle argument does not
            // change it.
            if (m_bHasHeating)
            {
                float dTemp = m_oMeasurementData.Temperature;
                dTemp /= 10;
                return dTemp.ToString( NumberFormatInfo.InvariantInfo );
            }
            else
            {
                return "--";
            }
        }

        /// <summary>
        /// Returns Temperature as string in degree celsius in a cycle and label
        /// </summary>
        /// <param name="cycle">cycle</param>
        /// <param name="nLabel">label</param>
        /// <returns></returns>
        public string GetTemperature(uint cycle, uint nLabel)
        {
            // Gives the same result as the overload without arguments; neither argument changes
            // it.
            if (m_bHasHeating)
            {
                float dTemp = m_oMeasurementData.Temperature;
                dTemp /= 10;
                return dTemp.ToString( NumberFormatInfo.InvariantInfo );
            }
            else
            {
                return "--";
            }
        }

        /// <summary>
        /// Implentation of the interface MeasurementSection
        /// Copy
        /// </summary>
        /// <returns>copy of this section</returns>
        public IMeasurementSection Copy()
        {
            // Needs MeasurementData assigned, as the copy constructor reads it.
            return new MeasurementSectionImpl( this );
        }

        /// <summary>
        /// Pairs a document object ID with a mode tag: "FI", "FP", "LUM", "ABS", or the action tag
        /// for non-measurement kinetic steps. ActionItems holds these entries in the order they
        /// were met.
        /// </summary>
        public class ActionItem
        {
            /// <summary>
            /// ID of the object in the document, as read from the reading or the kinetic action.
            /// </summary>
            private int m_nID;
            private string m_sMeasMode;

            /// <summary>
            /// Both values are stored as given and can be changed later through the properties.
            /// </summary>
            public ActionItem( int nID, string sMeasMode )
            {
                m_nID = nID;
                m_sMeasMode = sMeasMode;            
            }

            public int ID
            {
                get {return m_nID;}
                set {m_nID=value;}
            }

            public string MeasMode
            {
                get {return m_sMeasMode;}
                set {m_sMeasMode=value;}
            }
        }
    }
}
