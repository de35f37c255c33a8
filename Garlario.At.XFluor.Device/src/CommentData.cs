using System;
using System.Collections.Generic;
using Garlario.At.DocumentManagement;

using System.Runtime.Serialization;
using System.Windows.Forms;
using System.Security.Permissions;
using Garlario.At.XFluor.Core;

namespace Garlario.At.XFluor.Device {

	/// <summary>
	/// Implementation of a comment strip data object.
	/// </summary>
	[Serializable()]
	public class CommentData : XFluorStripeData,ISerializable {
		/// <summary>
		/// Default strip key used by system.
		/// </summary>
		public const string DefStripeKey = "idComment";
		/// <summary>
		/// Default strip group used by system.
		/// </summary>
		public const string DefGroupKey = "grpGeneral";
		/// <summary>
		/// String with comment.
		/// </summary>
		private string m_strComment;
		/// <summary>
		/// Comment property.
		/// </summary>
		public string Comment {
			get { return m_strComment; }
			set {
				// Undo state is captured before the field is overwritten, so the old comment can
				// be restored.
				UndoHandler();
				m_strComment = value;
				StripeChanged();
			}
		}
		/// <summary>
		/// Simple Constructor.
		/// </summary>
		public CommentData() {
			// The stripe key and group come from the shared constants so the system can identify
			// comment stripes.
			StripeTitle = Properties.Resources.StripNameComment;
			StripeKey = DefStripeKey;
			StripeGroup = DefGroupKey;
			StripeImage = Properties.Resources.iconStripeComment.ToBitmap();
		}
		/// <summary>
		/// Constructor used during serialization.
		/// </summary>
		public CommentData(SerializationInfo objInfo,StreamingContext objContext) { GarlarioSetObjectData(objInfo,objContext); }
		/// <param name="objInfo">Serialization info.</param>
		/// <param name="objContext">Streaming context.</param>
		[SecurityPermission(SecurityAction.Demand,Flags=SecurityPermissionFlag.SerializationFormatter)]
		public void GetObjectData(SerializationInfo objInfo,StreamingContext objContext) { GarlarioGetObjectData(objInfo,objContext); }
		/// <param name="objInfo">Serialization info.</param>
		/// <param name="objContext">Streaming context.</param>
		protected override void GarlarioGetObjectData(SerializationInfo objInfo,StreamingContext objContext) {
			base.GarlarioGetObjectData(objInfo,objContext);
			objInfo.AddValue("CommentText",m_strComment);
		}
		/// <param name="objInfo">Serialization info.</param>
		/// <param name="objContext">Streaming context.</param>
		protected override void GarlarioSetObjectData(SerializationInfo objInfo,StreamingContext objContext) {
			// Base stripe fields are restored first, in the same order they were written.
			base.GarlarioSetObjectData(objInfo,objContext);
			// Reads the same "CommentText" key written when saving; renaming either side breaks
			// loading of saved stripes.
			m_strComment = objInfo.GetString("CommentText");
		}
		/// <see cref="XFluorStripeData.CloneData"/>
		public override void CloneData(StripeData objReference) {
			CommentData objData = ((CommentData)objReference);
			// Goes through the Comment property, so the copy is recorded for undo and raises a
			// stripe change.
			Comment = objData.Comment;
		}
		/// <see cref="StripeData.GetStripeInfo"/>
		public override List<StripeInfo> GetStripeInfo() {
			List<StripeInfo> objList = new List<StripeInfo>();

			string strText = m_strComment;
			// A null or empty comment shows the empty marker instead of a blank summary line.
			if((strText == null) || (strText.Length == 0)) {
				strText = Properties.Resources.MarkerEmpty;
			}
			objList.Add(new StripeInfo(Properties.Resources.Text,strText));

			return objList;
		}
		/// <see cref="XFluorStripeData.MakeNewStripe"/>
		protected override StripesBar MakeNewStripe() {
			return new CommentStripe();
		}
		/// <see cref="XFluorStripeData.ValidateStripe"/>
		protected override void ValidateStripe() {
		}
		/// <see cref="XFluorStripeData.GetFileData"/>
		protected override ObjectDescriptor GetFileData() {
			CustomAction objAction = new CustomAction();

			((Base)objAction).ID = GetNextNodeID(true);
			// The comment is stored only in the custom action's description; the action carries no
			// data payload.
			objAction.Description = m_strComment;
			objAction.Data = null;

			return new ObjectDescriptor(objAction);
		}
		/// <see cref="XFluorStripeData.SetFileData"/>
		protected override void SetFileData(ObjectDescriptor objNode, XFluorStatus objStatus) {
			CustomAction objAction = ((CustomAction)objNode.Root);

			// Reading sets the field directly, skipping undo and change notification, since the
			// stripe is being restored and not edited.
			m_strComment = objAction.Description;
		}
	}
}
