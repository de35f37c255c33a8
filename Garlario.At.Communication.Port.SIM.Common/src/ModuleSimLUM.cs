/*
 * Simulates the LUM module: measurement-style queries return random numbers, a set of action
 * commands is acknowledged with "+", and commands for any other module fall through to the base
 * ModuleSim handler, so Q-prefixed and SSL commands there still answer "ST".
 */
using System;
using Garlario.At.Common;

namespace Garlario.At.Communication.Port.SIM.Common
{
    class ModuleSimLUM : ModuleSim
    {
        public ModuleSimLUM(string sName, string sFullname, string sVersionInfo, string sHardwareVersionInfo, int memsize, int flashsize, int eepromsize) :
            base(sName, sFullname, sVersionInfo, sHardwareVersionInfo, memsize, flashsize, eepromsize)
        {
        }

        public override string ProcessCommand(string[] sParams)
        {
            string sAnswer = "-";
            string sModule = sParams[0].ToUpper();
            string sCommand = sParams[1].ToUpper();
            Random rnd;
            switch (sModule)
            {
                case "LUM":
                    // A new Random is created on each call; Next(-50, 50) yields values from -50
                    // to 49, since the upper bound is exclusive.
                    rnd = new Random();
                    switch (sParams[1].ToUpper())
                    {
                        case "GSL":
                            // GSL appends a fixed " 0" after the random value, e.g. "-12 0", while
                            // the four commands below return the bare number.
                            sAnswer = rnd.Next(-50, 50).ToString() + " 0";
                            break;
                        case "GDL":
                        case "GMV":
                        case "RPG":
                        case "RMO":
                            sAnswer = rnd.Next(-50, 50).ToString();
                            break;
    
                        case "RFV":
                            sAnswer = "E_1.23_45/2005_LUMSIM";
                            break;

                        case "INI":
                        case "FLA":
                        case "MMH":
                        case "MMA":
                        case "MMR":
                        case "SFP":
                        case "SMO":
                        case "SPM":
                            sAnswer = "+";
                            break;

                        default:
                            // Any other command starting with Q is acknowledged with "+" here,
                            // unlike the base handler, which answers "ST"; the command must be
                            // non-empty because its first character is read.
                            if (sParams[1].ToUpper()[0] == 'Q')
                            {
                                sAnswer = "+";
                            }
                            else
                            {
                                sAnswer = String.Format("ERR{0:000}: Command handling not implemented for the specified module {1} - {2}.", 0, sParams[0], sParams[1]);
                            }
                            break;
                    }
                    break;
                default:
                    return base.ProcessCommand(sParams);
            }
            return sAnswer;
        }
    }
}
