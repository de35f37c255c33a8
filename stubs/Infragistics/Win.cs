// Stand-in for the outside grid library (Infragistics.Win): only the members the NanoQuant
// parameter editor (NqConcentrationParamEdit of Garlario.At.XFluor.Device) uses. Appearance objects and layout settings are
// kept as plain values; value lists hold the items a drop-down column offers.
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

namespace Infragistics.Win
{
    public enum DefaultableBoolean { Default, True, False }
    public enum GradientStyle { None, Vertical, Horizontal }
    public enum GradientAlignment { Default, Element }
    public enum TextTrimming { Default, EllipsisCharacter }
    public enum UIElementBorderStyle { Default, Solid, Dotted }
    public enum HeaderStyle { Default, WindowsXPCommand }

    /// <summary>Colours and text settings of a grid element.</summary>
    public class Appearance
    {
        public Color BackColor { get; set; }
        public Color BackColor2 { get; set; }
        public Color BorderColor { get; set; }
        public Color ForeColor { get; set; }
        public GradientStyle BackGradientStyle { get; set; }
        public GradientAlignment BackGradientAlignment { get; set; }
        public TextTrimming TextTrimming { get; set; }
    }

    /// <summary>Items of one value list.</summary>
    public class ValueListItemsCollection : IEnumerable
    {
        private readonly List<object> m_oItems = new List<object>();

        public void Add(object value) { m_oItems.Add(value); }
        public IEnumerator GetEnumerator() { return m_oItems.GetEnumerator(); }
    }

    /// <summary>A named list of values a drop-down cell offers.</summary>
    public class ValueList
    {
        private readonly ValueListItemsCollection m_oItems = new ValueListItemsCollection();

        public ValueListItemsCollection ValueListItems { get { return m_oItems; } }
    }

    /// <summary>Value lists of a grid layout by key.</summary>
    public class ValueListsCollection
    {
        private readonly Dictionary<string, ValueList> m_oLists = new Dictionary<string, ValueList>();

        public ValueList Add(string key)
        {
            ValueList list = new ValueList();
            m_oLists.Add(key, list);
            return list;
        }

        public ValueList this[string key] { get { return m_oLists[key]; } }
    }
}
