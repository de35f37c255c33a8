/*
 * Provides the base for mappers that lay out one measurement section as worksheet tables, and a
 * factory that picks the mapper for the section's settings. CreateViewModeMapper derives a view
 * mode from mode, kinetic type and view, creates the matching subclass, and gives it the section,
 * the reduced-data mapper and the data provider. Only after that does it call Init, so overrides
 * of Init can read those properties. The virtual members supply neutral defaults (zero counts,
 * empty text, no subsections) for subclasses to override. ToIndex and ToRedColRow convert between
 * a linear cell index and reduced column/row positions in the section's sort order, and both use
 * -1 as the marker for an index past the last cell.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Garlario.At.Common.Results;

namespace Garlario.At.XFluor.ExcelOutput
{
  public abstract class ExcelViewModeMapper
  {
    /// <summary>
    /// Every layout a mapper can produce; GetViewMode returns Unknown when the settings match none
    /// of them.
    /// </summary>
    public enum ViewModes
    {
      Unknown = 0,
      SingleEndpointMatrix = 1,
      SingleEndpointList = 2,
      SingleKineticList = 3,
      ScanEndpoint = 4,
      ScanKinetic = 5,
      MultiLabelEndpointMatrix = 6,
      MultilabelEndpointList = 7,
      MultilabelKineticList = 8,
      SingleWellKineticList = 9,
      MultilabelWellKineticList = 10,
      MultipleReadsPerWellList = 11,
      MultipleReadsPerWellSingleKinetic = 12,
      MultipleReadsPerWellMultilabelKinetic = 13,
      SingleCuvette = 14,
      ScanCuvette = 15,
      MultilabelCuvette = 16,
      SingleKineticCuvette = 17,
      MultilabelKinetikCuvette = 18,
      ScanKinetikCuvette = 19,
      Scan3D = 20
    }

    /// <summary>
    /// Set through the properties below; CreateViewModeMapper fills all four before it calls Init.
    /// </summary>
    private IMeasurementDataProvider m_oDataProvider;
    private IMeasurementSection m_oSection;
    private ExcelDataReducedMapper m_oDataReducedMapper;
    private ViewModes m_nViewMode;

    /// <summary>
    /// Each subclass defines its own grid; a null result, as the scan-kinetic mapper returns for
    /// points it does not show, means the point is not placed.
    /// </summary>
    public abstract ExcelPoint ToVirtualPoint(ExcelPoint point);
    public abstract int GetInfoColCount();
    public abstract int GetInfoRowCount();

    /// <summary>
    /// The section must not be null, since its settings are read first. isMonochromator reaches
    /// only the two multilabel mappers that expose that flag.
    /// </summary>
    public static ExcelViewModeMapper CreateViewModeMapper(IMeasurementSection section, ExcelDataReducedMapper datareducedmapper, IMeasurementDataProvider dataprovider, bool isMonochromator)
    {
      ExcelViewModeMapper result = null;
      ViewModes viewMode = GetViewMode(section.GetSettings());

      // Every mode except Unknown has a case; Unknown leaves result null, and the first property
      // assignment below then throws a NullReferenceException.
      switch (viewMode)
      {
        case ViewModes.SingleEndpointMatrix:
          result = new ExcelSingleEndpointMatrixMapper();
          break;

        case ViewModes.SingleEndpointList:
          result = new ExcelSingleEndpointListMapper();
          break;

        case ViewModes.SingleKineticList:
          result = new ExcelSingleKineticListMapper();
          break;

        case ViewModes.ScanEndpoint:
          result = new ExcelScanEndpointMapper();
          break;

        case ViewModes.ScanKinetic:
          result = new ExcelScanKineticMapper();
          break;

        case ViewModes.MultiLabelEndpointMatrix:
          result = new ExcelMultilabelEndpointMatrixMapper();
          (result as ExcelMultilabelEndpointMatrixMapper).IsMonochromator = isMonochromator;
          break;

        case ViewModes.MultilabelEndpointList:
          result = new ExcelMultilabelEndpointListMapper();
          break;

        case ViewModes.MultilabelKineticList:
          result = new ExcelMultilabelKineticListMapper();
          (result as ExcelMultilabelKineticListMapper).IsMonochromator = isMonochromator;
          break;

        case ViewModes.SingleWellKineticList:
          result = new ExcelSingleWellKineticListMapper();
          break;

        case ViewModes.MultilabelWellKineticList:
          result = new ExcelMultilabelWellKineticListMapper();
          break;

        case ViewModes.MultipleReadsPerWellList:
          result = new ExcelMultipleReadsPerWellEndpointListMapper();
          break;

        case ViewModes.MultipleReadsPerWellSingleKinetic:
          result = new ExcelSingleKineticMRWMapper();
          break;

        case ViewModes.MultipleReadsPerWellMultilabelKinetic:
          result = new ExcelMultilabelKineticMRWMapper();
          break;

        case ViewModes.SingleCuvette:
          result = new ExcelSingleCuvetteMapper();
          break;

        case ViewModes.ScanCuvette:
          result = new ExcelScanCuvetteMapper();
          break;

        case ViewModes.MultilabelCuvette:
          result = new ExcelMultilabelCuvetteMapper();
          break;

        case ViewModes.SingleKineticCuvette:
          result = new ExcelSingleKinetikCuvetteMapper();
          break;

        case ViewModes.ScanKinetikCuvette:
          result = new ExcelScanKinetikCuvetteMapper();
          break;

        case ViewModes.MultilabelKinetikCuvette:
          result = new ExcelMultilabelKinetikCuvetteMapper();
          break;

        case ViewModes.Scan3D:
          result = new Excel3DScanMapper();
          break;
      }

      // The properties are assigned before Init because an Init override may read them; the
      // scan-kinetic mapper, for one, sizes its counters from DataReducedMapper.
      result.Section = section;
      result.ViewMode = viewMode;
      result.DataReducedMapper = datareducedmapper;
      result.DataProvider = dataprovider;
      result.Init();
      return (result);
    }

    public IMeasurementSection Section
    {
      get { return (m_oSection); }
      set { m_oSection = value; }
    }

    public ViewModes ViewMode
    {
      get { return (m_nViewMode); }
      set { m_nViewMode = value; }
    }

    public ExcelDataReducedMapper DataReducedMapper
    {
      get { return (m_oDataReducedMapper); }
      set { m_oDataReducedMapper = value; }
    }

    public IMeasurementDataProvider DataProvider
    {
      get { return (m_oDataProvider); }
      set { m_oDataProvider = value; }
    }

    public virtual void Init()
    {
    }

    /// <summary>
    /// Defaults for a layout without fixed headers: zero count, row-header tag and empty text.
    /// </summary>
    public virtual int GetFixHeaderCount(int iSubSectionIndex)
    {
      return (0);
    }

    public virtual ExcelPoint.ContentTypes GetFixHeaderTag()
    {
      return ExcelPoint.ContentTypes.RowHeader;
    }

    public virtual string GetFixHeader(int iSubSectionIndex, int iIndex)
    {
      return "";
    }

    /// <summary>
    /// The index-taking overloads fall back to these parameterless versions, so a subclass whose
    /// tables are all the same size only needs to override the simple form.
    /// </summary>
    public virtual int GetRowCount()
    {
      return (0);
    }

    public virtual int GetRowCount(int nIndex)
    {
      return (GetRowCount());
    }

    public virtual int GetAdditionalRowCount(int nSubSectionIndex)
    {
      return (0);
    }

    public virtual int GetColCount()
    {
      return (0);
    }

    public virtual int GetColCount(int nIndex)
    {
      return (GetColCount());
    }

    /// <summary>
    /// Subsection defaults describe a single table: equal heights, no subsections and no levels,
    /// and the level setters do nothing.
    /// </summary>
    public virtual bool HaveAllSubSectionsSameHeight()
    {
      return (true);
    }

    public virtual int GetSubSectionCount()
    {
      return (0);
    }

    public virtual bool HasSubSection()
    {
      return (false);
    }

    public virtual int GetSubSectionLevels()
    {
      return (0);
    }

    public virtual void SetSubSectionLevel(int nLevel)
    {
    }

    public virtual void SetSubSectionLevelOffset(int nLevel, int nOffset)
    {
    }

    public virtual int GetSubSectionCount(int nLevel)
    {
      return (0);
    }

    public virtual bool HasSubSection(int nLevel)
    {
      return (false);
    }

    public virtual string GetTabelHeader(int index)
    {
      return "";
    }

    public virtual string GetRowHeader(int index)
    {
      return "";
    }

    /// <summary>
    /// Subsection-aware header overloads ignore the subsection and delegate to the single-index
    /// form.
    /// </summary>
    public virtual string GetRowHeader(int iSubSectionIndex, int iIndex)
    {
      return (GetRowHeader(iIndex));
    }

    public virtual string GetColHeader(int index)
    {
      return "";
    }

    public virtual string GetColHeader(int iSubSectionIndex, int iIndex)
    {
      return (GetColHeader(iIndex));
    }

    /// <summary>
    /// Additional headers are off by default: zero count, empty text, and the add and update calls
    /// have no effect.
    /// </summary>
    public virtual int GetAdditionalHeaderCount(int iSubSection, int iCycleNumber)
    {
      return (0);
    }

    public virtual string GetAdditionalHeader(int i)
    {
      return "";
    }

    public virtual void AddAdditionalHeader(int iSubSectionIndex)
    {
    }

    public virtual void UpdateAdditionalHeader(int iLastCycle)
    {
    }

    public virtual string GetSubSectionHeader(int index)
    {
      return "";
    }

    /// <summary>
    /// Converts a reduced column and row to a linear cell index. A column of -1, the marker
    /// ToRedColRow sets past the end, maps back to the cell count so the two agree at that
    /// boundary. Otherwise both coordinates are turned into data coordinates, and the index is
    /// counted rowwise or columnwise as the section's sorting says.
    /// </summary>
    protected int ToIndex(int redcol, int redrow)
    {
      if (redcol == -1)
        return (DataReducedMapper.GetCellCount());

      bool bRowwise = Section.GetSettings().Sorting == MeasurementSectionSettings.Sortings.Rowwise;
      redcol = DataReducedMapper.ToDataCol(redcol);
      redrow = DataReducedMapper.ToDataRow(redrow);
      return (DataReducedMapper.GetIndex(bRowwise, redrow, redcol));
    }

    protected void ToRedColRow(int index, ref int redcol, ref int redrow)
    {
      // With 12 cells, index 12 or more gives -1 for both outputs without a lookup.
      if (index >= DataReducedMapper.GetCellCount())
      {
        redcol = -1;
        redrow = -1;
        return;
      }

      bool bRowwise = Section.GetSettings().Sorting == MeasurementSectionSettings.Sortings.Rowwise;
      // X of the position is the reduced column and Y the reduced row, in the same sort order
      // ToIndex uses.
      Point position = DataReducedMapper.GetPosition(bRowwise, index);
      redcol = position.X;
      redrow = position.Y;
    }

    /// <summary>
    /// Walks mode, then kinetic type, then view; any combination not listed stays Unknown.
    /// </summary>
    private static ViewModes GetViewMode(MeasurementSectionSettings settings)
    {
      ViewModes result = ViewModes.Unknown;

      switch (settings.Mode)
      {
        case MeasurementSectionSettings.Modes.Single:
          switch (settings.Kinetic)
          {
            case MeasurementSectionSettings.Kinetics.Endpoint:
              // Single endpoint accepts only these four views; any other view stays Unknown.
              switch (settings.View)
              {
                case MeasurementSectionSettings.Views.Matrix:
                  result = ViewModes.SingleEndpointMatrix;
                  break;

                case MeasurementSectionSettings.Views.List:
                  result = ViewModes.SingleEndpointList;
                  break;

                case MeasurementSectionSettings.Views.MultipleReadsPerWell:
                  result = ViewModes.MultipleReadsPerWellList;
                  break;

                case MeasurementSectionSettings.Views.Cuvette:
                  result = ViewModes.SingleCuvette;
                  break;
              }
              break;

            case MeasurementSectionSettings.Kinetics.Kinetic:
              switch (settings.View)
              {
                case MeasurementSectionSettings.Views.MultipleReadsPerWell:
                  result = ViewModes.MultipleReadsPerWellSingleKinetic;
                  break;

                case MeasurementSectionSettings.Views.Cuvette:
                  result = ViewModes.SingleKineticCuvette;
                  break;

                // Kinetic runs with any other view, such as matrix or list, fall to the kinetic
                // list.
                default:
                  result = ViewModes.SingleKineticList;
                  break;
              }
              break;

            // Well kinetics map to one mode whatever the view.
            case MeasurementSectionSettings.Kinetics.WellKinetic:
              result = ViewModes.SingleWellKineticList;
              break;
          }
          break;

        case MeasurementSectionSettings.Modes.Scan:
          // Scan mode only knows endpoint and kinetic, each split into cuvette and non-cuvette
          // layouts; well kinetics stay Unknown.
          switch (settings.Kinetic)
          {
            case MeasurementSectionSettings.Kinetics.Endpoint:
              if (settings.View == MeasurementSectionSettings.Views.Cuvette)
                result = ViewModes.ScanCuvette;
              else
                result = ViewModes.ScanEndpoint;
              break;

            case MeasurementSectionSettings.Kinetics.Kinetic:
              if (settings.View == MeasurementSectionSettings.Views.Cuvette)
                result = ViewModes.ScanKinetikCuvette;
              else
                result = ViewModes.ScanKinetic;
              break;
          }
          break;

        case MeasurementSectionSettings.Modes.Multilabel:
          switch (settings.Kinetic)
          {
            case MeasurementSectionSettings.Kinetics.Endpoint:
              switch (settings.View)
              {
                case MeasurementSectionSettings.Views.Matrix:
                  result = ViewModes.MultiLabelEndpointMatrix;
                  break;

                case MeasurementSectionSettings.Views.List:
                  result = ViewModes.MultilabelEndpointList;
                  break;

                // Multilabel with multiple reads per well uses the same list mode as single mode.
                case MeasurementSectionSettings.Views.MultipleReadsPerWell:
                  result = ViewModes.MultipleReadsPerWellList;
                  break;

                case MeasurementSectionSettings.Views.Cuvette:
                  result = ViewModes.MultilabelCuvette;
                  break;
              }
              break;

            case MeasurementSectionSettings.Kinetics.Kinetic:
              switch (settings.View)
              {
                case MeasurementSectionSettings.Views.MultipleReadsPerWell:
                  result = ViewModes.MultipleReadsPerWellMultilabelKinetic;
                  break;

                case MeasurementSectionSettings.Views.Cuvette:
                  result = ViewModes.MultilabelKinetikCuvette;
                  break;

                default:
                  result = ViewModes.MultilabelKineticList;
                  break;
              }
              break;

            case MeasurementSectionSettings.Kinetics.WellKinetic:
              result = ViewModes.MultilabelWellKineticList;
              break;
          }
          break;

        // 3D scans map to one mode whatever the kinetic type or view.
        case MeasurementSectionSettings.Modes.Scan3D:
          result = ViewModes.Scan3D;
          break;
      }

      return (result);
    }
  }
}
