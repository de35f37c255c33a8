// The device plug-in of the Sunrise Mini: DeviceLoader (Garlario.At.XFluor.Device) creates the entry class for an instrument named "SU".
[assembly: Garlario.At.XFluor.Core.Device("Garlario.At.XFluor.Device.SunriseMini.XFluorDeviceSunriseMini", "SU")]
