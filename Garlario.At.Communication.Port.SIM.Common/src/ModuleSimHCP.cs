/*
 * Simulates the HCP module with fixed answers: LCL and SFA are acknowledged with "+", RTT returns
 * canned four-number strings for two known targets, and other HCP commands yield ERR000; commands
 * for other modules return "-".
 */
using System;
using Garlario.At.Common;


namespace Garlario.At.Communication.Port.SIM.Common
{
    class ModuleSimHCP : ModuleSim
    {
        public ModuleSimHCP(string sName, string sFullname, string sVersionInfo, string sHardwareVersionInfo, int memsize, int flashsize, int eepromsize) :
            base(sName, sFullname, sVersionInfo, sHardwareVersionInfo, memsize, flashsize, eepromsize)
        {
        }

        public override string ProcessCommand(string[] sParams)
        {
            string sAnswer = "-";
            string sModule = sParams[0].ToUpper();
            switch (sModule)
            {
                case "HCP":
                    switch (sParams[1].ToUpper())
                    {
                        case "LCL":
                        case "SFA":
                            sAnswer = "+";
                            break;
                        // RTT reads sParams[2], so it needs a third entry; a target other than
                        // HEAT_CUV or HEAT_TOP matches no case and leaves the answer at "-".
                        case "RTT":
                            switch (sParams[2].ToUpper())
                            {
                                case "HEAT_CUV":
                                    // The canned readings for each target are constant, so a
                                    // client sees the same values on every call.
                                    sAnswer = "1 30 20 10";
                                    break;
                                case "HEAT_TOP":
                                    sAnswer = "1 32 15 10";
                                    break;
                            }
                            break;
                        
                        default:
                            sAnswer = String.Format("ERR{0:000}: Command handling not implemented for the specified module {1}.", 0, this.Name);
                            break;
                    }
                    break;
                default:
                    break;
            }
            return sAnswer;
        }
    }
}
