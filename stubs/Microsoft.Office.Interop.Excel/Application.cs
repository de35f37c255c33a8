// Stand-in for the Excel object model (Microsoft.Office.Interop.Excel): Excel is a host program that cannot run
// here. Only the members Garlario.At.Common.ExcelApplication calls are present. Workbooks, sheets and cells (values,
// font and fill colours, styles, comments, charts) are kept in memory; SaveAs writes a workbook as an XML file of
// this stand-in's own (below) and Workbooks.Open / Workbooks.Add(file) read such a file back.
//
// File format: <Workbook> holding <Style Name= Font= Interior=/> and <Worksheet Name=> elements; a worksheet holds
// <Cell R= C= T="n|s|b" Font= Interior= Style= Comment=>value</Cell> (T: number, text, boolean; colours are OLE
// colours 0xBBGGRR; numbers in invariant culture) and <Chart Left= Top= Width= Height= Type= Title=> with
// <Series Name= Values= XValues=/>.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;

namespace Microsoft.Office.Interop.Excel
{
  public class Application
  {
    private Workbooks m_oWorkbooks;

    public Application()
    {
      m_oWorkbooks = new Workbooks(this);
    }

    public Workbooks Workbooks
    {
      get { return m_oWorkbooks; }
    }

    /// <summary>
    /// The workbook added, opened or activated last; null when none is open.
    /// </summary>
    public Workbook ActiveWorkbook { get; internal set; }

    public bool Visible { get; set; }

    public bool DisplayAlerts { get; set; }

    /// <summary>
    /// False while Excel waits for its user; the stand-in has none.
    /// </summary>
    public bool Ready
    {
      get { return true; }
    }

    /// <summary>
    /// Sheets have the limits of that version: 65536 rows, 256 columns.
    /// </summary>
    public string Version
    {
      get { return "11.0"; }
    }

    /// <summary>
    /// Closes every workbook without saving.
    /// </summary>
    public void Quit()
    {
      while (m_oWorkbooks.Count > 0)
      {
        m_oWorkbooks.Item(m_oWorkbooks.Count).Close(false);
      }
    }
  }

  public class Workbooks
  {
    private Application m_oApp;
    private List<Workbook> m_oBooks = new List<Workbook>();
    private int m_nCreated;

    internal Workbooks(Application oApp)
    {
      m_oApp = oApp;
    }

    internal int Count
    {
      get { return m_oBooks.Count; }
    }

    internal Workbook Item(int nIndex)
    {
      return m_oBooks[nIndex - 1];
    }

    /// <summary>
    /// A new workbook with one sheet, or (Template = file name) a new unnamed workbook holding a copy of that file.
    /// </summary>
    public Workbook Add(object Template)
    {
      m_nCreated++;
      Workbook oBook = new Workbook(this, "Book" + m_nCreated);
      string sTemplate = Template as string;
      if (sTemplate != null)
      {
        oBook.Load(sTemplate);
      }
      else
      {
        oBook.Worksheets.Add(null, null);
      }
      return Insert(oBook);
    }

    public Workbook Open(string Filename)
    {
      Workbook oBook = new Workbook(this, Path.GetFullPath(Filename));
      oBook.Load(Filename);
      return Insert(oBook);
    }

    private Workbook Insert(Workbook oBook)
    {
      m_oBooks.Add(oBook);
      m_oApp.ActiveWorkbook = oBook;
      return oBook;
    }

    internal void Remove(Workbook oBook)
    {
      m_oBooks.Remove(oBook);
      if (m_oApp.ActiveWorkbook == oBook)
      {
        m_oApp.ActiveWorkbook = m_oBooks.Count > 0 ? m_oBooks[m_oBooks.Count - 1] : null;
      }
    }

    internal void Activate(Workbook oBook)
    {
      m_oApp.ActiveWorkbook = oBook;
    }
  }

  public class Workbook
  {
    private Workbooks m_oOwner;
    private Sheets m_oSheets;
    private Styles m_oStyles = new Styles();

    internal Workbook(Workbooks oOwner, string sFullName)
    {
      m_oOwner = oOwner;
      m_oSheets = new Sheets(this);
      FullName = sFullName;
    }

    /// <summary>
    /// The file the workbook was opened from or saved to; "Book1" etc. while it has none.
    /// </summary>
    public string FullName { get; private set; }

    public Sheets Worksheets
    {
      get { return m_oSheets; }
    }

    public object ActiveSheet { get; internal set; }

    public Styles Styles
    {
      get { return m_oStyles; }
    }

    public void Activate()
    {
      m_oOwner.Activate(this);
    }

    public void SaveAs(object Filename)
    {
      string sFile = Path.GetFullPath((string)Filename);
      XmlWriterSettings oSettings = new XmlWriterSettings();
      oSettings.Indent = true;
      using (XmlWriter oWriter = XmlWriter.Create(sFile, oSettings))
      {
        oWriter.WriteStartElement("Workbook");
        foreach (Style oStyle in m_oStyles.All)
        {
          oWriter.WriteStartElement("Style");
          oWriter.WriteAttributeString("Name", oStyle.Name);
          WriteColor(oWriter, "Font", oStyle.Font.Color);
          WriteColor(oWriter, "Interior", oStyle.Interior.Color);
          oWriter.WriteEndElement();
        }
        for (int i = 1; i <= m_oSheets.Count; i++)
        {
          ((Worksheet)m_oSheets[i]).Write(oWriter);
        }
        oWriter.WriteEndElement();
      }
      FullName = sFile;
    }

    /// <summary>
    /// SaveChanges true saves a workbook that has a file.
    /// </summary>
    public void Close(object SaveChanges)
    {
      if (SaveChanges is bool && (bool)SaveChanges && File.Exists(FullName))
      {
        SaveAs(FullName);
      }
      m_oOwner.Remove(this);
    }

    internal void Load(string sFile)
    {
      XmlDocument oDoc = new XmlDocument();
      oDoc.Load(sFile);
      foreach (XmlElement oElement in oDoc.DocumentElement.SelectNodes("Style"))
      {
        Style oStyle = m_oStyles.Add(oElement.GetAttribute("Name"), null);
        oStyle.Font.Color = ReadColor(oElement, "Font");
        oStyle.Interior.Color = ReadColor(oElement, "Interior");
      }
      foreach (XmlElement oElement in oDoc.DocumentElement.SelectNodes("Worksheet"))
      {
        Worksheet oSheet = (Worksheet)m_oSheets.Add(null, m_oSheets.Count > 0 ? m_oSheets[m_oSheets.Count] : null);
        oSheet.Read(oElement);
      }
      ActiveSheet = m_oSheets.Count > 0 ? m_oSheets[1] : null;
    }

    internal static void WriteColor(XmlWriter oWriter, string sName, object oColor)
    {
      if (oColor != null)
      {
        oWriter.WriteAttributeString(sName, Convert.ToInt32(oColor).ToString(CultureInfo.InvariantCulture));
      }
    }

    internal static object ReadColor(XmlElement oElement, string sName)
    {
      if (!oElement.HasAttribute(sName))
      {
        return null;
      }
      return int.Parse(oElement.GetAttribute(sName), CultureInfo.InvariantCulture);
    }
  }

  public class Sheets
  {
    private Workbook m_oBook;
    private List<Worksheet> m_oSheets = new List<Worksheet>();
    private int m_nCreated;

    internal Sheets(Workbook oBook)
    {
      m_oBook = oBook;
    }

    public int Count
    {
      get { return m_oSheets.Count; }
    }

    /// <summary>
    /// 1-based position or sheet name.
    /// </summary>
    public object this[object Index]
    {
      get
      {
        if (Index is int)
        {
          return m_oSheets[(int)Index - 1];
        }
        foreach (Worksheet oSheet in m_oSheets)
        {
          if (string.Equals(oSheet.Name, (string)Index, StringComparison.OrdinalIgnoreCase))
          {
            return oSheet;
          }
        }
        throw new ArgumentException("No sheet named " + Index);
      }
    }

    /// <summary>
    /// Adds a sheet named "Sheet&lt;n&gt;" after the sheet After (before Before, else first) and activates it.
    /// </summary>
    public object Add(object Before, object After)
    {
      int nPos = 0;
      if (After is Worksheet)
      {
        nPos = m_oSheets.IndexOf((Worksheet)After) + 1;
      }
      else if (Before is Worksheet)
      {
        nPos = m_oSheets.IndexOf((Worksheet)Before);
      }
      string sName;
      do
      {
        m_nCreated++;
        sName = "Sheet" + m_nCreated;
      }
      while (Contains(sName));
      Worksheet oSheet = new Worksheet(m_oBook, sName);
      m_oSheets.Insert(nPos, oSheet);
      m_oBook.ActiveSheet = oSheet;
      return oSheet;
    }

    private bool Contains(string sName)
    {
      return m_oSheets.Exists(s => string.Equals(s.Name, sName, StringComparison.OrdinalIgnoreCase));
    }
  }
}
