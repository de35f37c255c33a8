#region using

using System;
using System.Collections.Generic;
using System.Windows.Forms;

using System.Runtime.Serialization;
using System.Xml.Serialization;
using Garlario.At.Common;
using Garlario.At.Common.Results;
using Garlario.At.DocumentManagement;
using Garlario.At.DocumentManagement.Reader;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.Connect.Reader;
using MC = Garlario.At.Measurement.Common;

#endregion using

namespace Garlario.At.XFluor.Device
{
	/// <summary>
	/// Implements the kinetic cycle condition stripe.
	/// </summary>
	[Serializable]
	public class KineticConditionData : XFluorStripeData, ISerializable
	{
		public const string DefStripeKey = "idKineticCondition";
		public const string DefGroupKey = "grpKinetic";

		// Stripe status
        private int m_nMinCycle = 2;
        /// <summary>
        /// Stays the global limit until UpdateMaxCycle reads the parent kinetic.
        /// </summary>
        private int m_nMaxCycle = XFluorSettings.MaxKineticCycles;
        private GarlarioDecimal m_oCycle = new GarlarioDecimal(1);

		/// <summary>
		/// Gets/Sets the kinetic cycle when to execute this stripe.
		/// </summary>
		public GarlarioDecimal Cycle
		{
			get { return m_oCycle; }
			set
			{
				UndoHandler();
				m_oCycle = value;
				StripeChanged();
			}
		}

        /// <summary>
        /// Gets/sets the min cycle.
        /// </summary>
        public int MinCycle
        {
            get { return m_nMinCycle; }
            set { m_nMinCycle = value; }
        }

        /// <summary>
        /// Gets the max cycle.
        /// </summary>
        public int MaxCycle
        {
            get { return m_nMaxCycle; }
        }

		/// <summary>
		/// Creates a new kinetic cycle condition stripe.
		/// </summary>
		public KineticConditionData()
		{
            // Replaces the initial value of 1, so a new condition starts at the minimum cycle, 2.
            m_oCycle.IntValue = m_nMinCycle;

            // initialize the base class
			StripeTitle = Properties.Resources.StripNameKineticCondition;
			StripeKey = DefStripeKey;
			StripeGroup = DefGroupKey;
			StripeImage = Properties.Resources.iconStripeKineticCondition.ToBitmap();
			IsActionStripe = true;
			ChildStripes = true;
		}

		/// <summary>
		/// Deserializes a stripe.
		/// </summary>
		/// <param name="objInfo">The serialization info.</param>
		/// <param name="objContext">The stream context.</param>
		public KineticConditionData(SerializationInfo objInfo, StreamingContext objContext)
		{
			GarlarioSetObjectData(objInfo, objContext);
		}

		/// <summary>
		/// Gets the data to serialize.
		/// </summary>
		/// <param name="objInfo">Serialization information.</param>
		/// <param name="objContext">Streaming context.</param>
		public void GetObjectData(SerializationInfo objInfo, StreamingContext objContext)
		{
			GarlarioGetObjectData(objInfo, objContext);
		}

		/// <summary>
		/// Gets the data to serialize.
		/// </summary>
		/// <param name="objInfo">Serialization information.</param>
		/// <param name="objContext">Streaming context.</param>
		protected override void GarlarioGetObjectData(SerializationInfo objInfo, StreamingContext objContext)
		{
			base.GarlarioGetObjectData(objInfo, objContext);

			objInfo.AddValue("Cycle", (decimal) m_oCycle);
		}

		/// <summary>
		/// Retrieves the serialized data.
		/// </summary>
		/// <param name="objInfo">Serialization information.</param>
		/// <param name="objContext">Streaming context.</param>
		protected override void GarlarioSetObjectData(SerializationInfo objInfo, StreamingContext objContext)
		{
			base.GarlarioSetObjectData(objInfo, objContext);

			m_oCycle = (GarlarioDecimal) objInfo.GetDecimal("Cycle");
		}

		#region Stripe
		/// <summary>
		/// Initializes the stripe data.
		/// </summary>
		protected override void InitStripeData()
		{
		}

	    /// <summary>
	    /// Handles the init finished event.
	    /// </summary>
	    /// <param name="bDefault">If it is a default init.</param>
	    protected override void InitFinished(bool bDefault)
	    {
	        UpdateMaxCycle();
	    }

		/// <summary>
		/// Cleans the stripe data.
		/// </summary>
		public override void CleanStripeData()
		{
			// no data to clean
		}

		/// <summary>
		/// Called when a stripe in the sequence has changed.
		/// </summary>
		protected override void StripeNotification(StripeAction eAction, StripeData objData)
		{
		    // Only changes to a kinetic cycle stripe can change the upper bound, so other
		    // notifications are ignored.
		    if (objData.StripeKey == KineticCycleData.DefStripeKey)
		    {
		        UpdateMaxCycle();
		    }
		}

		/// <summary>
		/// Gets the additional stripe info.
		/// </summary>
		/// <returns>Returns the additional info for the stripe.</returns>
		public override List<StripeInfo> GetStripeInfo()
		{
			List<StripeInfo> lstInfo = new List<StripeInfo>();

			lstInfo.Add(new StripeInfo(Properties.Resources.CommandAtCycle, m_oCycle.IntValue.ToString()));

			return lstInfo;
		}

        /// <summary>
        /// Gets the max number of cycles from the parent timer.
        /// </summary>
        protected void UpdateMaxCycle()
        {
            KineticCycleData objParent = (KineticCycleData)List.FindParentStripe(this, KineticCycleData.DefStripeKey);
            if (objParent != null)
            {
                if (objParent.UseDuration)
                {
                    // A duration-driven loop has no fixed cycle count, so the bound is capped at
                    // Int16.MaxValue (32767).
                    m_nMaxCycle = Int16.MaxValue;
                }
                else
                {
                    // Count mode: the condition can target at most the parent's last cycle. For
                    // example, 5 cycles allow 2 to 5.
                    m_nMaxCycle = objParent.Cycles.IntValue;
                }
            }
            else
            {
                // Without a parent kinetic the global maximum applies. ValidateStripe reports the
                // missing parent separately.
                m_nMaxCycle = XFluorSettings.MaxKineticCycles;
            }

            // The visual stripe is refreshed so the new bound is shown.
            UpdateStripe();
        }

		/// <summary>
		/// Clones the object data from the given stripe.
		/// </summary>
		/// <param name="objReference">Stripe to clone from.</param>
		public override void CloneData(StripeData objReference)
		{
			// The reference must be a KineticConditionData or the cast throws. The copy goes
			// through the Cycle setter and records undo.
			KineticConditionData objData = (KineticConditionData) objReference;

			Cycle = objData.Cycle;
		}

		/// <summary>
		/// Creates a new XFluor data stripe.
		/// </summary>
		/// <returns>Returns the new stripe.</returns>
		protected override StripesBar MakeNewStripe()
		{
			return new KineticConditionStripe();
		}

		/// <summary>
		/// Validates the minimum and maximum indent for the stripe.
		/// </summary>
		protected override void ValidateMinMaxIndent()
		{
			PlateData objParent = (PlateData) List.FindPrevStripe(this, "idPlate");
			if (objParent != null)
			{
				MinIndent = objParent.Indent + 1;
			}

			KineticCycleData objParentCycle = (KineticCycleData) List.FindParentStripe(this, KineticCycleData.DefStripeKey);
			if (objParentCycle != null)
			{
				// Pins the condition to exactly one level under its kinetic. This overrides the
				// plate-based minimum set above.
				MinIndent = objParentCycle.Indent + 1;
				MaxIndent = objParentCycle.Indent + 1;
			}
		}

		/// <summary>
		/// Validates the stripe.
		/// </summary>
		protected override void ValidateStripe()
		{
            // When the parent has fewer than 2 cycles the range would be empty, so the cycle range
            // check is skipped.
            if (m_nMinCycle <= m_nMaxCycle)
            {
                CheckRange(m_oCycle, m_nMinCycle, m_nMaxCycle, Properties.Resources.NumberOfCycles);
            }

			// check if we are in a plate
			if (List.FindParentStripe(this, "idPlate") == null)
			{
				SetStripeError(new StripeError(StripesState.Error, Properties.Resources.ERR_KineticConditionWithoutPlate));
			}

			// check if we are inside a kinetic stripe
			if (List.FindParentStripe(this, KineticCycleData.DefStripeKey) == null)
			{
				SetStripeError(new StripeError(StripesState.Error, Properties.Resources.ERR_KineticConditionWithoutKinetic));
			}

            // check if we have action stripes
            if (!List.StripeHasAction(this))
            {
                SetStripeError(new StripeError(StripesState.Error, Properties.Resources.ERR_KineticConditionWithoutActions));
            }

			if (!IsPlateIn)
			{
				SetStripeError(new StripeError(StripesState.Error, Properties.Resources.ERR_PlateMovedOut));
			}

			// warning
			if (List.GetPrevStripeInParent(this) != null)
			{
				// This is only a warning, raised when another stripe comes before this one under
				// the same parent.
				SetStripeError(new StripeError(StripesState.Warn, Properties.Resources.StripeInfo_KineticCondition));
			}
		}

		/// <summary>
		/// Gets a file line describing the data.
		/// </summary>
		protected override ObjectDescriptor GetFileData()
		{
			Condition objCondition = new Condition();
			// Stays 0 when there is no parent kinetic, and the expression is still written with
			// that 0.
			int nParent = 0;
			KineticCycleData objParent = (KineticCycleData) List.FindParentStripe(this, KineticCycleData.DefStripeKey);
			if (objParent != null)
			{
				nParent = objParent.NodeID;
			}

			objCondition.ID = GetNextNodeID();
			// For example, parent NodeID 7 and cycle 3 give "CYCLE.CURRENT.7==3".
			objCondition.Expression = string.Format("CYCLE.CURRENT.{0}=={1}", nParent, m_oCycle.IntValue);


            return new ObjectDescriptor(objCondition);
		}
		/// <summary>
		/// Sets the file data to the stripe.
		/// </summary>
		/// <param name="objNode">File node with data.</param>
        protected override void SetFileData(ObjectDescriptor objNode, XFluorStatus objStatus)
		{
			Condition objCondition = (Condition) objNode.Root;

			string strExpression = objCondition.Expression;
			// The expression must split into exactly one left side and one right side around "==".
			// Otherwise the stripe keeps its current cycle.
			string[] strComponents = strExpression.Split(new string[] {"=="}, StringSplitOptions.None);
			if (strComponents.Length != 2)
			{
				// only lefthandside and righthandside is allowed
				return;
			}

			string strLHS = strComponents[0].Trim();
			string strRHS = strComponents[1].Trim();

			// The left side must have exactly three dot-separated parts, such as
			// "CYCLE.CURRENT.7". The parent id in the third part is not used when reading.
			string[] strData = strLHS.Split('.');
			if (strData.Length != 3)
			{
				// more than just keyword,parent,current is not allowed
				return;
			}

			string strStatus = strData[0].Trim();
			string strCurrent = strData[2].Trim();

			// Only the CYCLE keyword is read. Any other keyword leaves the stripe unchanged.
			switch (strStatus)
			{
				case "CYCLE":
					int nValue = 0;
					// A right side that does not parse gives 0. That is below MinCycle, so
					// validation then reports a range error instead of the load failing.
					int.TryParse(strRHS, out nValue);

					// set the global cycle status

					m_oCycle = nValue;
					break;
			}
		}
		#endregion Stripe
	}
}
