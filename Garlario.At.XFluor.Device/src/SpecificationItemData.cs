/*
 * Holds one specification item stripe: a description, an Excel sheet name and a list of key/value
 * items. Edits made through the Description, ExcelSheet and Items setters call UndoHandler before
 * the change and StripeChanged after it. UpdateData reads the plate and range stripes from the
 * owning List, and StripeNotification reruns it whenever an "idPlate" stripe reports an action.
 * ValidateStripe raises red errors for a missing preceding specification stripe, for empty fields
 * and for malformed item values. GetFileItemData and SetFileData move the same three values into
 * and out of a GarlarioSpecificationItem node.
 */
namespace Garlario.At.XFluor.Device
{
    using System;
    using System.Collections.Generic;
    using Garlario.At.Common.Results;
    using Garlario.At.DocumentManagement;
    using Garlario.At.XFluor.Core;
    using Garlario.At.XFluor.Device.Properties;

    [Serializable]
    public class SpecificationItemData : XFluorStripeData
    {
        public const string DefStripeKey = "idSpecificationItem";
        public const string DefGroupKey = "grpGeneral";

        /// <summary>
        /// Filled only by UpdateData, so this stays null until UpdateData runs while List is set;
        /// the same holds for m_oRangeData.
        /// </summary>
        private PlateData m_oPlateData;
        private RangeData m_oRangeData;

        private string m_sDescription;
        private string m_sExcelSheet;

        /// <summary>
        /// ValidateStripe reads each item's Value as semicolon-separated "name:value" segments.
        /// </summary>
        private List<KeyValue> m_oItems;

        private string m_sCuvetteStripeKey;

        /// <summary>
        /// Gets the PlateData
        /// </summary>
        public PlateData PlateData
        {
            get
            {
                return m_oPlateData;
            }
        }

        /// <summary>
        /// Gets the RangeData
        /// </summary>
        public RangeData RangeData
        {
            get
            {
                return m_oRangeData;
            }
        }

        /// <summary>
        /// Gets or sets the description
        /// </summary>
        public string Description
        {
            get
            {
                return m_sDescription;
            }

            set
            {
                // UndoHandler runs before the field is overwritten and StripeChanged runs after
                // it; ExcelSheet and Items use the same order.
                UndoHandler();
                m_sDescription = value;

                StripeChanged();
            }
        }

        /// <summary>
        /// Gets or sets the excel sheet
        /// </summary>
        public string ExcelSheet
        {
            get
            {
                return m_sExcelSheet;
            }

            set
            {
                UndoHandler();
                m_sExcelSheet = value;

                StripeChanged();
            }
        }

        public List<KeyValue> Items
        {
            get
            {
                return m_oItems;
            }

            set
            {
                UndoHandler();
                // The list reference itself is stored, so later Add or Remove calls on it do not
                // pass through UndoHandler or StripeChanged.
                m_oItems = value;

                StripeChanged();
            }
        }

        /// <summary>
        /// Gets or sets the cuvette stripe key
        /// </summary>
        public string CuvetteStripeKey
        {
            get
            {
                return m_sCuvetteStripeKey;
            }

            set
            {
                // Unlike the other setters, this one calls neither UndoHandler nor StripeChanged.
                m_sCuvetteStripeKey = value;
            }
        }

        /// <summary>
        /// SpecificationItemData constructor (for document comparison)
        /// </summary>
        public SpecificationItemData(string sCuvetteStripeKey)
            : this()
        {
            // this() runs first, so the stripe title, key, group, image and empty item list are
            // set before the key is stored.
            m_sCuvetteStripeKey = sCuvetteStripeKey;
        }

        /// <summary>
        /// SpecificationItemData constructor
        /// </summary>
        public SpecificationItemData()
            : base()
        {
            StripeTitle = Garlario.At.XFluor.Device.Properties.Resources.StripNameSpecificationItem;
            StripeKey = DefStripeKey;
            StripeGroup = DefGroupKey;
            StripeImage = Resources.iconSpecsItem.ToBitmap();
            // Starting with an empty list lets ValidateStripe and FindItem iterate without a null
            // check, but ValidateStripe still flags an empty list.
            m_oItems = new List<KeyValue>();
        }

        /// <summary>
        /// CloneData implementation (abstract)
        /// </summary>
        /// <param name="objReference"></param>
        public override void CloneData(StripeData objReference)
        {
            // The cast throws InvalidCastException if the reference is another stripe type.
            // Assigning through the properties sends each value through undo and change handling,
            // and Items ends up sharing the source's list instance.
            SpecificationItemData objParam = (SpecificationItemData)objReference;

            Description = objParam.Description;
            ExcelSheet = objParam.ExcelSheet;
            Items = objParam.Items;
        }

        /// <summary>
        /// Update the data
        /// </summary>
        public override void UpdateData()
        {
            // When List is null, both stripe fields keep their previous values and UpdateStripe is
            // not called.
            if (List != null)
            {
                // A direct cast is used, so a null result stays null, but a stripe of another type
                // stored under this key throws InvalidCastException.
                m_oPlateData = (PlateData)List.GetStripe("idPlate", 1);
                m_oRangeData = (RangeData)List.GetStripe("idPlateRange", 1);
                UpdateStripe();
            }
        }

        /// <summary>
        /// StripeNotification event implementation (abstract)
        /// </summary>
        /// <param name="eAction"></param>
        /// <param name="objData"></param>
        protected override void StripeNotification(StripeAction eAction, StripeData objData)
        {
            // Only notifications from the plate stripe matter here; the stripe UI is reinitialized
            // before the plate and range data are fetched again.
            if (objData.StripeKey == "idPlate")
            {
                if (Stripe != null)
                    Stripe.InitializeData();

                UpdateData();
            }
        }

        /// <summary>
        /// GetStripeInfo implementation (abstract)
        /// </summary>
        /// <returns></returns>
        public override List<StripeInfo> GetStripeInfo()
        {
            List<StripeInfo> oList = new List<StripeInfo>();
            string sEdit = Garlario.At.XFluor.Device.Properties.Resources.ThreeDots;
            // If the ThreeDots resource is null or empty, MarkerEmpty is shown as the edit text
            // instead.
            if (string.IsNullOrEmpty(sEdit))
            {
                sEdit = Garlario.At.XFluor.Device.Properties.Resources.MarkerEmpty;
            }

            oList.Add(new StripeInfo(Garlario.At.XFluor.Device.Properties.Resources.Text, sEdit));

            return oList;
        }

        /// <summary>
        /// MakeNewStripe implementation (abstract)
        /// </summary>
        /// <returns></returns>
        protected override StripesBar MakeNewStripe()
        {
            return new SpecificationItemStripe();
        }

        /// <summary>
        /// ValidateMinMaxIndent implementation (abstract)
        /// </summary>
        protected override void ValidateMinMaxIndent()
        {
            // With both limits at zero, this stripe cannot be indented.
            MinIndent = 0;
            MaxIndent = 0;
        }

        /// <summary>
        /// ValidateStripe implementation (abstract)
        /// </summary>
        protected override void ValidateStripe()
        {
            // A specification item must follow an "idSpecification" stripe somewhere earlier in
            // the list.
            StripeData oPrev = List.FindPrevStripe(this, "idSpecification");
            if (oPrev == null)
            {
                SetStripeError(new StripeError(StripesState.eRed, Garlario.At.XFluor.Device.Properties.Resources.ERR_SpecItemWithoutSpec));
            }

            // The checks are independent, so one call can issue several SetStripeError calls.
            if (m_oItems.Count == 0)
            {
                SetStripeError(new StripeError(StripesState.eRed,
                    Garlario.At.XFluor.Device.Properties.Resources.ERR_ItemListIsEmpty));
            }

            if (string.IsNullOrEmpty(m_sDescription))
            {
                SetStripeError(new StripeError(StripesState.eRed, Garlario.At.XFluor.Device.Properties.Resources.ERR_DescriptionFieldIsEmpty));
            }

            if (string.IsNullOrEmpty(m_sExcelSheet))
            {
                SetStripeError(new StripeError(StripesState.eRed, Garlario.At.XFluor.Device.Properties.Resources.ERR_ExcelSheetFieldIsEmpty));
            }
            foreach (KeyValue oItem in m_oItems)
            {
                // Example: "a:1;b:" splits into "a:1", which passes, and "b:", which gives ["b",
                // ""] and is flagged. "a:1:x" passes because element 1 is "1".
                string[] strItems = oItem.Value.Split(';');
                foreach (string str in strItems)
                {
                    string[] strNVItem = str.Split(':');
                    // Each segment must contain a colon; a segment without one counts as an empty
                    // field. A value with only spaces counts as empty.
                    if (strNVItem.Length < 2 || strNVItem[1].Trim() == "")
                    {
                        SetStripeError(new StripeError(StripesState.eRed, string.Format(Garlario.At.XFluor.Device.Properties.Resources.ERR_OneOrMoreEmptyFields, oItem.Name)));
                        // Stops at the first bad segment, so each item reports at most one error.
                        break;
                    }
                }
            }
        }

        public KeyValue FindItem(string key)
        {
            foreach (KeyValue oItem in Items)
            {
                // The comparison ignores case and returns the first match; null means that no item
                // name matches.
                if (string.Compare(oItem.Name, key, true) == 0)
                {
                    return oItem;
                }
            }

            return null;
        }

        public void StripeChanged()
        {
            // Forwards to the base implementation; the property setters call it after each change.
            base.StripeChanged();
        }

        /// <summary>
        /// GetFileItemData
        /// </summary>
        /// <returns>the specification item node</returns>
        public Garlario.At.DocumentManagement.GarlarioSpecificationItem GetFileItemData()
        {
            GarlarioSpecificationItem objNode = new GarlarioSpecificationItem();

            // The node's Items refers to the same list as this stripe, so changes to one are
            // visible through the other.
            objNode.ID = GetNextNodeID(true);
            objNode.Name = m_sDescription;
            objNode.ExcelSheet = m_sExcelSheet;
            objNode.Items = m_oItems;

            return objNode;
        }

        /// <summary>
        /// GetFileData implementation (abstract)
        /// </summary>
        /// <returns></returns>
        protected override ObjectDescriptor GetFileData()
        {
            // No descriptor is built here; GetFileItemData is the method in this class that builds
            // a node.
            return null;
        }

        /// <summary>
        /// SetFileData implementation (abstract)
        /// </summary>
        /// <param name="objNode"></param>
        /// <param name="objStatus"></param>
        protected override void SetFileData(ObjectDescriptor objNode, XFluorStatus objStatus)
        {
            // The fields are assigned directly, so, unlike with the property setters, loading
            // skips UndoHandler and StripeChanged, and Items takes the node's own list instance.
            GarlarioSpecificationItem specItemNode = (GarlarioSpecificationItem)(objNode.Root);

            m_sDescription = specItemNode.Name;
            m_sExcelSheet = specItemNode.ExcelSheet;
            m_oItems = specItemNode.Items;
        }
    }
}
