// Stand-in for the Excel object model (Microsoft.Office.Interop.Excel): Excel is a host program that cannot run
// here. Only the members the program calls are present; they keep workbooks in memory and save them to files.
namespace Microsoft.Office.Interop.Excel
{
  public class Application
  {
  }
}
