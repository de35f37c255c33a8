using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.Device;

namespace Garlario.At.XFluor
{
	/// <summary>
	/// Turns the stripe list into the measurement document (GarlarioFile) and back. Nesting: the
	/// node of a stripe goes into the node list of the nearest preceding stripe with a smaller
	/// indent (its container), top-level nodes into the measurement; on loading, the children of a
	/// node that gives a stripe get one indent more.
	/// </summary>
	public static class ScriptFile
	{
		/// <summary>file extension of measurement scripts</summary>
		public const string Extension = ".mdfx";

		/// <summary>
		/// builds the measurement document of the script
		/// </summary>
		public static GarlarioFile Build(StripeList objList, XFluorDeviceBase objDevice, string strDescription)
		{
			GarlarioMeasurement objMeasurement = new GarlarioMeasurement();
			objMeasurement.MeasurementClass = objDevice.EditMode.Class;
			objMeasurement.MeasurementInfo = new MeasurementInfo() { Description = strDescription };

			// writing the nodes goes through setters of the stripes: it does not change the script
			bool bChanged = objDevice.ScriptChanged;
			objList.PrepareGenerateXML();
			// containers of the stripes above the current one: indent and node list
			List<KeyValuePair<int, IList>> lstContainers = new List<KeyValuePair<int, IList>>();
			foreach (StripeData objData in objList.Items)
			{
				ObjectDescriptor objNode = objData.GetFileNode();
				while (lstContainers.Count > 0 && lstContainers[lstContainers.Count - 1].Key >= objData.Indent)
				{
					lstContainers.RemoveAt(lstContainers.Count - 1);
				}
				if (objNode != null && objNode.Root != null)
				{
					IList lstTarget = lstContainers.Count > 0 ? lstContainers[lstContainers.Count - 1].Value : objMeasurement.Actions;
					lstTarget.Add(objNode.Root);
					IItemList objContainer = objNode.List as IItemList;
					if (objContainer is CyclePlate && !objList.Items.Exists(o => o.StripeKey == RangeData.DefStripeKey && objList.FindParentStripe(o, PlateData.DefStripeKey) == objData))
					{
						// a plate without a part of plate is measured whole: its steps go into the
						// automatic range of the whole plate, which loading skips
						PlateRange objRange = RangeData.GetDefaultData((CyclePlate)objContainer);
						objContainer.Actions.Add(objRange);
						objContainer = objRange;
					}
					if (objContainer != null)
					{
						lstContainers.Add(new KeyValuePair<int, IList>(objData.Indent, objContainer.Actions));
					}
				}
				objData.FinishFileNode(objNode);
			}
			objDevice.ScriptChanged = bChanged;

			GarlarioFile objFile = new GarlarioFile();
			objFile.FileFormat = "Garlario.At.Measurement";
			objFile.FileVersion = "1.0.0";
			objFile.GarlarioFileInfo = new Garlario.At.DocumentManagement.FileInfo()
			{
				InfoCreatedFrom = Environment.UserName,
				InfoCreatedAt = DateTime.Now,
				InfoCreatedWith = Application.ProductName + " " + Application.ProductVersion,
				InfoDescription = strDescription,
				InfoType = "Garlario.Measurement",
				InfoVersion = "1.0.0"
			};
			objFile.DocumentContent = objMeasurement;
			return objFile;
		}

		/// <summary>
		/// fills the (empty) stripe list from a measurement document; panels are not created here
		/// </summary>
		public static void Fill(GarlarioFile objFile, StripeList objList, XFluorDeviceReaderBase objDevice)
		{
			GarlarioMeasurement objMeasurement = objFile.DocumentContent as GarlarioMeasurement;
			if (objMeasurement == null)
			{
				throw new InvalidDataException("The file holds no measurement script.");
			}
			objList.NotificationsEnabled = false;
			try
			{
				AddNodes(objMeasurement.Actions, 0, objList, objDevice, new XFluorReadingStatus());
				foreach (StripeData objData in objList.Items)
				{
					objData.InitDone(false);
				}
				objList.ScriptDone();
			}
			finally
			{
				objList.NotificationsEnabled = true;
			}
		}

		private static void AddNodes(IList lstNodes, int nLevel, StripeList objList, XFluorDeviceReaderBase objDevice, XFluorReadingStatus objStatus)
		{
			foreach (object objNode in lstNodes)
			{
				StripeData objData = objDevice.CreateStripeFromXML(objNode, objStatus, nLevel);
				if (objData == null && objNode is MeasurementAbsorbance)
				{
					// the device maps no measurement node: the absorbance stripe reads it itself
					objData = objDevice.CreateStripeData("idAbsorbanceSingle");
					objData.SetFileNode(new ObjectDescriptor(objNode), objStatus);
				}
				if (objData != null)
				{
					objData.Indent = nLevel;
					objList.InsertStripe(objList.Count, objData);
					if (objNode is RangeMeasurement)
					{
						// wells, readings and labels of a measurement belong to its stripe
						continue;
					}
				}
				IItemList objContainer = objNode as IItemList;
				if (objContainer != null)
				{
					AddNodes(objContainer.Actions, objData != null ? nLevel + 1 : nLevel, objList, objDevice, objStatus);
				}
			}
		}
	}
}
