/*
 * Holds two public string constants, each a three-letter module code.
 */
namespace Garlario.At.Instrument.Common.Stacker
{
    ///<summary>  
    ///  Some Defines
    ///</summary>
    public class MODULE
    {
        public const string Barcode = "BCR";
        public const string YDrive = "YDR";
    }
}
