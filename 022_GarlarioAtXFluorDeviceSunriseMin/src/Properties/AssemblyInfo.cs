// The device plug-in of the Sunrise Mini: DeviceLoader (020) creates the entry class for an instrument named "SU".
[assembly: Garlario.At.XFluor.Core.Device("Garlario.At.XFluor.Device.SunriseMini.XFluorDeviceSunriseMini", "SU")]
