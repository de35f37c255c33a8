using System;
using System.IO;
using System.Reflection;

using Garlario.At.XFluor.Core;

namespace Garlario.At.XFluor
{
	/// <summary>
	/// Finds the device plug-in for an instrument: the Garlario.At.XFluor.Device.*.dll next to the
	/// program whose assembly-level DeviceAttribute names that instrument type.
	/// </summary>
	public static class DeviceLoader
	{
		/// <summary>
		/// Creates the device whose InstrumentType equals the instrument name (no case); without a
		/// name (no instrument connected) the first device plug-in found.
		/// </summary>
		/// <returns>the device, null when no plug-in fits</returns>
		public static XFluorDeviceBase CreateDevice(string strInstrumentName)
		{
			string strFolder = Path.GetDirectoryName(typeof(DeviceLoader).Assembly.Location);
			string[] arrFiles = Directory.GetFiles(strFolder, "Garlario.At.XFluor.Device.*.dll");
			Array.Sort(arrFiles, StringComparer.Ordinal);
			foreach (string strFile in arrFiles)
			{
				Assembly objAssembly = Assembly.LoadFrom(strFile);
				DeviceAttribute objAttribute = (DeviceAttribute)Attribute.GetCustomAttribute(objAssembly, typeof(DeviceAttribute));
				if (objAttribute == null)
				{
					continue;
				}
				if (string.IsNullOrEmpty(strInstrumentName) ||
					string.Equals(objAttribute.InstrumentType, strInstrumentName, StringComparison.OrdinalIgnoreCase))
				{
					return (XFluorDeviceBase)Activator.CreateInstance(objAssembly.GetType(objAttribute.EntryClass, true));
				}
			}
			return null;
		}
	}
}
