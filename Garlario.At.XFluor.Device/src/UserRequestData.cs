/*
 * Holds a free-text user request as a stripe and stores it in the file as a CustomAction whose
 * Description is the text and whose Data is an empty CustomData. Edits and clones go through the
 * Text property, which records undo and reports the change, while loading from file or stream sets
 * the field directly.
 */
namespace Garlario.At.XFluor.Device
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using System.Xml.Serialization;

	using Garlario.At.DocumentManagement;
	using Garlario.At.XFluor.Core;
	using Garlario.At.XFluor.Device.Properties;
	
	[Serializable]
	public class UserRequestData : XFluorStripeData, ISerializable
	{
		public const string DefStripeKey = "idUserRequest";
		public const string DefGroupKey = "grpGeneral";

		private string m_strText;
		
		public string Text
		{
			set
			{
				// Undo state is captured before the value changes so that undoing restores the old
				// text; StripeChanged fires only after the new value is stored.
				UndoHandler();
				m_strText = value;
				StripeChanged();
			}
			get { return m_strText; }
		}

		public UserRequestData()
		{
			StripeTitle = Resources.StripNameUserRequest;
			StripeKey = DefStripeKey;
			StripeGroup = DefGroupKey;
			StripeImage = Resources.iconStripeUserRequest.ToBitmap();
		}

		public UserRequestData(SerializationInfo objInfo, StreamingContext objContext)
		{
			GarlarioSetObjectData(objInfo, objContext);
		}

		public void GetObjectData(SerializationInfo objInfo, StreamingContext objContext)
		{
			GarlarioGetObjectData(objInfo, objContext);
		}
		protected override void GarlarioGetObjectData(SerializationInfo objInfo, StreamingContext objContext)
		{
			base.GarlarioGetObjectData(objInfo, objContext);
			// Written under the same key that GarlarioSetObjectData reads back.
			objInfo.AddValue("MessageText", this.m_strText);
		}

		protected override void GarlarioSetObjectData(SerializationInfo objInfo, StreamingContext objContext)
		{
			base.GarlarioSetObjectData(objInfo, objContext);
			// This key must match the one written in GarlarioGetObjectData. A stream without
			// "MessageText" throws SerializationException.
			this.m_strText = objInfo.GetString("MessageText");
		}

		public override void CloneData(StripeData objReference)
		{
			UserRequestData objSource = (UserRequestData)objReference;

			// Copying through the property makes a clone record undo and raise StripeChanged.
			this.Text = objSource.Text;
		}

		public override List<StripeInfo> GetStripeInfo()
		{
			List<StripeInfo> objInfo = new List<StripeInfo>();
			string sText = m_strText;
			// Null and empty text both show the empty marker, so the info list always has exactly
			// one entry.
			if (string.IsNullOrEmpty(sText))
			{
				sText = Resources.MarkerEmpty;
			}
			objInfo.Add(new StripeInfo(Resources.Text, sText));

			return (objInfo);
		}
		
		protected override StripesBar MakeNewStripe()
		{
			UserRequestStripe objMeasurementStripe = new UserRequestStripe();
			return objMeasurementStripe;
		}

		/// <summary>
		/// No rules apply, so this stripe never sets a stripe error here.
		/// </summary>
		protected override void ValidateStripe()
		{
		}

		protected override ObjectDescriptor GetFileData()
		{
			CustomAction objAction = new CustomAction();
			
			// The action takes GetNextNodeID(true) before its custom data takes
			// GetNextNodeID(false).
			objAction.ID = GetNextNodeID(true);
			objAction.Description = m_strText;
			objAction.Data = GetFileCustomData();

			ObjectDescriptor objNodeDesc = new ObjectDescriptor(objAction);

			return objNodeDesc;
		}
		
		protected CustomData GetFileCustomData()
		{
			CustomData objCustomData = new CustomData();

			objCustomData.ID = GetNextNodeID(false);

			return (objCustomData);
		}

		protected override void SetFileData(ObjectDescriptor objNode, XFluorStatus objStatus)
		{
			CustomAction objCustomAction = (CustomAction)objNode.Root;
			// Assigned to the field rather than through the setter, so loading adds no undo step
			// and raises no change.
			this.m_strText = objCustomAction.Description;
			SetFileCustomData(objCustomAction.Data);
		}
		
		protected void SetFileCustomData(CustomData objCustomData)
		{
		}
	}
}
