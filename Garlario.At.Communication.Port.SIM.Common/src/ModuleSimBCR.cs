/*
 * Simulates the BCR module by answering only its version query and reporting every other BCR
 * command as unimplemented; commands addressed to any other module get the placeholder answer "-"
 * without reaching the base handler.
 */
using System;

namespace Garlario.At.Communication.Port.SIM.Common
{
    class ModuleSimBCR : ModuleSim
    {
        public ModuleSimBCR(string sName, string sFullname, string sVersionInfo, string sHardwareVersionInfo, int memsize, int flashsize, int eepromsize) :
            base(sName, sFullname, sVersionInfo, sHardwareVersionInfo, memsize, flashsize, eepromsize)
        {
        }

        public override string ProcessCommand(string[] sParams)
        {
            string sAnswer = "-";
            string sModule = sParams[0].ToUpper();
            switch (sModule)
            {
                case "BCR":
                    // Needs sParams to hold at least two entries; the command is compared
                    // case-insensitively, so "v" also returns the configured version string.
                    switch (sParams[1].ToUpper())
                    {
                        case "V":
                            sAnswer = VersionInfo;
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
