// The instrument server loads this assembly as a driver (file name Garlario.At.Instrument.*.*.dll) and
// creates the entry class for devices that detect as "SU".
[assembly: Garlario.At.Instrument.InstrumentDriverAttribute("SU", "Garlario", "Reader", "Garlario.At.Instrument.Reader.SunriseMini")]
