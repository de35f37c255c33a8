/*
 * Simulates replies to commands for the MEX and MEM modules: some are fixed strings, GES is a
 * random value and several are "+" acknowledgements, while any other module name is passed to
 * ModuleSim.ProcessCommand. sParams[0] picks the module and sParams[1] the command, and for RMO,
 * SMC and SMO sParams[2] picks a sub-parameter. An unknown command for these modules yields an
 * ERR000 message, but an unknown sub-parameter leaves the default "-" reply.
 */
using System;

namespace Garlario.At.Communication.Port.SIM.Common
{
    class ModuleSimMono : ModuleSim
    {
        /// <summary>
        /// Passes every argument unchanged to ModuleSim and adds no state of its own.
        /// </summary>
        public ModuleSimMono(string sName, string sFullname, string sVersionInfo, string sHardwareVersionInfo, int memsize, int flashsize, int eepromsize) : base(sName, sFullname, sVersionInfo, sHardwareVersionInfo, memsize, flashsize, eepromsize)
        {

        }
        public override string ProcessCommand(string[] sParams)
        {
            // "-" is returned when a matched branch sets nothing, for example RMO with an unknown
            // third parameter.
            string sReply = "-";

            // ToUpper makes module, command and sub-parameter matching case-insensitive. MEX/MEM
            // calls need at least two entries and RMO, SMC and SMO need three, or the indexing
            // throws.
            switch (sParams[0].ToUpper())
            {
                case "MEX":
                case "MEM":
                    switch (sParams[1].ToUpper())
                    {
                        case "GES":
                            // The upper bound of Next is exclusive, so replies range from -50 to
                            // 49. A new Random is created on each call.
                            Random rnd = new Random();
                            sReply = rnd.Next(-50, 50).ToString();
                            break;
                        case "GSE":
                            sReply = "4850";
                            break;
                        case "MMH":
                        case "MMA":
                        case "MMR":
                        case "SGF":
                        case "WSE":
                            sReply = "+";
                            break;
                        case "RFV":
                            sReply = "V1.0";
                            break;
                        case "RGF":
                            sReply = "-200";
                            break;
                        case "RFD":
                            sReply = "776";
                            break;
                        case "RDA":
                            // Only MEX or MEM reaches this point, so one of the two replies is
                            // always set.
                            if (sParams[0].ToUpper() == "MEX")
                                sReply = "1";
                            else if (sParams[0].ToUpper() == "MEM")
                                sReply = "2";
                            break;
                        case "RMC":
                            if (sParams[0].ToUpper() == "MEX")
                                sReply = "2800 3700 5600 12000";
                            else if (sParams[0].ToUpper() == "MEM")
                                sReply = "4000 6200 11000 12000";
                            break;
                        case "RMO":
                            switch (sParams[2].ToUpper())
                            {
                                case "FS":
                                    sReply = "0";
                                    break;
                                case "OSF":
                                    sReply = "-5";
                                    break;
                                case "GRATING":
                                    sReply = "2500";
                                    break;
                            }
                            break;
                        case "SMC":
                            switch (sParams[2].ToUpper())
                            {
                                case "OSF":
                                    sReply = "+";
                                    break;
                            }
                            break;
                        case "SMO":
                            switch (sParams[2].ToUpper())
                            {
                                case "FS":
                                case "OSF":
                                case "GRATING":
                                    sReply = "+";
                                    break;
                            }
                            break;
                        default:
                            // {0:000} renders 0 as "000", giving "ERR000: … module mex - xyz."
                            // with the parameters in their original casing.
                            sReply = string.Format("ERR{0:000}: Command handling not implemented for the specified module {1} - {2}.", 0, sParams[0], sParams[1]);
                            break;
                    }
                    break;
                default:
                    // Returns directly, so the "-" default is never used for other modules.
                    return base.ProcessCommand(sParams);
            }
            return sReply;
        }
    }
}
