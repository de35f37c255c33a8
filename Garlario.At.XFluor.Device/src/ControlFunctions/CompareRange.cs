/*
 * Provides an editor panel for a control function whose condition has up to four clauses. Each
 * clause is a name chosen from the other data items, a comparison operator and a value, and
 * clauses after the first are joined by and/or combo boxes. GetValues chains GetCompareString over
 * the rows with a shared ref flag, and one incomplete active row empties the whole condition.
 * SetValues parses the stored compare text back into the rows with a regex. ItemNotification
 * rebuilds the name lists under the Busy guard, and SelectedIndexChanged enables each later row
 * only while every earlier and/or box is past its first item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Garlario.At.DocumentManagement;
using Garlario.At.XFluor.Core;
using Garlario.At.XFluor.Device;
namespace Garlario.At.XFluor.Device.ControlFunctions
{
  /// <summary>
  /// Summary description for CompareRange.
  /// </summary>
  [ControlFunction("Check Range")]
  public	class	CompareRange : ControlFunctionParent
  {
    #region Private data

    /// <summary>
    /// Four rows of name, operator and value controls, indexed 0 to 3; rows 1 to 3 also have an
    /// and/or combo joining them to the row before.
    /// </summary>
    protected	System.Windows.Forms.ComboBox		comboBoxName0;
    protected System.Windows.Forms.Label label2;
    protected System.Windows.Forms.ComboBox comboBoxEqual0;
    protected System.Windows.Forms.TextBox textBoxValue0;
    protected System.Windows.Forms.TextBox textBoxValue1;
    protected System.Windows.Forms.ComboBox comboBoxEqual1;
    protected System.Windows.Forms.ComboBox comboBoxName1;
    protected System.Windows.Forms.ComboBox comboBoxAndOr1;
    protected System.Windows.Forms.ComboBox comboBoxAndOr2;
    protected System.Windows.Forms.TextBox textBoxValue2;
    protected System.Windows.Forms.ComboBox comboBoxEqual2;
    protected System.Windows.Forms.ComboBox comboBoxName2;
    protected System.Windows.Forms.ComboBox comboBoxAndOr3;
    protected System.Windows.Forms.TextBox textBoxValue3;
    protected System.Windows.Forms.ComboBox comboBoxEqual3;
    protected System.Windows.Forms.ComboBox comboBoxName3;
    /// <summary>
    /// The true and false texts are written unchanged into the formatted result next to the
    /// condition.
    /// </summary>
    protected System.Windows.Forms.TextBox textBoxTrue;
    protected System.Windows.Forms.Label label3;
    protected System.Windows.Forms.TextBox textBoxFalse;
    protected System.Windows.Forms.Label label4;
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    #endregion

    protected	override void Dispose( bool disposing )
    {
      if( disposing && components != null )
      {
        components.Dispose();
      }
      base.Dispose( disposing );
    }

    #region Graphics

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CompareRange));
      this.comboBoxName0 = new System.Windows.Forms.ComboBox();
      this.label2 = new System.Windows.Forms.Label();
      this.comboBoxEqual0 = new System.Windows.Forms.ComboBox();
      this.textBoxValue0 = new System.Windows.Forms.TextBox();
      this.textBoxValue1 = new System.Windows.Forms.TextBox();
      this.comboBoxEqual1 = new System.Windows.Forms.ComboBox();
      this.comboBoxName1 = new System.Windows.Forms.ComboBox();
      this.comboBoxAndOr1 = new System.Windows.Forms.ComboBox();
      this.comboBoxAndOr2 = new System.Windows.Forms.ComboBox();
      this.textBoxValue2 = new System.Windows.Forms.TextBox();
      this.comboBoxEqual2 = new System.Windows.Forms.ComboBox();
      this.comboBoxName2 = new System.Windows.Forms.ComboBox();
      this.comboBoxAndOr3 = new System.Windows.Forms.ComboBox();
      this.textBoxValue3 = new System.Windows.Forms.TextBox();
      this.comboBoxEqual3 = new System.Windows.Forms.ComboBox();
      this.comboBoxName3 = new System.Windows.Forms.ComboBox();
      this.textBoxTrue = new System.Windows.Forms.TextBox();
      this.label3 = new System.Windows.Forms.Label();
      this.textBoxFalse = new System.Windows.Forms.TextBox();
      this.label4 = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // label1
      // 
      resources.ApplyResources(this.label1, "label1");
      // 
      // textBoxExcelCell
      // 
      resources.ApplyResources(this.textBoxExcelCell, "textBoxExcelCell");
      // 
      // comboBoxName0
      // 
      this.comboBoxName0.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxName0.FormattingEnabled = true;
      resources.ApplyResources(this.comboBoxName0, "comboBoxName0");
      this.comboBoxName0.Name = "comboBoxName0";
      this.comboBoxName0.Sorted = true;
      this.comboBoxName0.SelectedIndexChanged += new System.EventHandler(this.SelectedIndexChanged);
      // 
      // label2
      // 
      resources.ApplyResources(this.label2, "label2");
      this.label2.Name = "label2";
      // 
      // comboBoxEqual0
      // 
      this.comboBoxEqual0.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxEqual0.FormattingEnabled = true;
      this.comboBoxEqual0.Items.AddRange(new object[] {
            resources.GetString("comboBoxEqual0.Items"),
            resources.GetString("comboBoxEqual0.Items1"),
            resources.GetString("comboBoxEqual0.Items2"),
            resources.GetString("comboBoxEqual0.Items3"),
            resources.GetString("comboBoxEqual0.Items4"),
            resources.GetString("comboBoxEqual0.Items5")});
      resources.ApplyResources(this.comboBoxEqual0, "comboBoxEqual0");
      this.comboBoxEqual0.Name = "comboBoxEqual0";
      this.comboBoxEqual0.SelectedIndexChanged += new System.EventHandler(this.SelectedIndexChanged);
      // 
      // textBoxValue0
      // 
      resources.ApplyResources(this.textBoxValue0, "textBoxValue0");
      this.textBoxValue0.Name = "textBoxValue0";
      this.textBoxValue0.TextChanged += new System.EventHandler(this.SelectedIndexChanged);
      // 
      // textBoxValue1
      // 
      resources.ApplyResources(this.textBoxValue1, "textBoxValue1");
      this.textBoxValue1.Name = "textBoxValue1";
      this.textBoxValue1.TextChanged += new System.EventHandler(this.SelectedIndexChanged);
      // 
      // comboBoxEqual1
      // 
      this.comboBoxEqual1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      resources.ApplyResources(this.comboBoxEqual1, "comboBoxEqual1");
      this.comboBoxEqual1.FormattingEnabled = true;
      this.comboBoxEqual1.Items.AddRange(new object[] {
            resources.GetString("comboBoxEqual1.Items"),
            resources.GetString("comboBoxEqual1.Items1"),
            resources.GetString("comboBoxEqual1.Items2"),
            resources.GetString("comboBoxEqual1.Items3"),
            resources.GetString("comboBoxEqual1.Items4"),
            resources.GetString("comboBoxEqual1.Items5")});
      this.comboBoxEqual1.Name = "comboBoxEqual1";
      this.comboBoxEqual1.SelectedIndexChanged += new System.EventHandler(this.SelectedIndexChanged);
      // 
      // comboBoxName1
      // 
      this.comboBoxName1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      resources.ApplyResources(this.comboBoxName1, "comboBoxName1");
      this.comboBoxName1.FormattingEnabled = true;
      this.comboBoxName1.Name = "comboBoxName1";
      this.comboBoxName1.Sorted = true;
      this.comboBoxName1.SelectedIndexChanged += new System.EventHandler(this.SelectedIndexChanged);
      // 
      // comboBoxAndOr1
      // 
      this.comboBoxAndOr1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.comboBoxAndOr1.FormattingEnabled = true;
      this.comboBoxAndOr1.Items.AddRange(new object[] {
            resources.GetString("comboBoxAndOr1.Items"),
            resources.GetString("comboBoxAndOr1.Items1"),
            resources.GetString("comboBoxAndOr1.Items2")});
      resources.ApplyResources(this.comboBoxAndOr1, "comboBoxAndOr1");
      this.comboBoxAndOr1.Name = "comboBoxAndOr1";
      this.comboBoxAndOr1.SelectedIndexChanged += new System.EventHandler(this.SelectedIndexChanged);
      // 
      // comboBoxAndOr2
      // 
      this.comboBoxAndOr2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      resources.ApplyResources(this.comboBoxAndOr2, "comboBoxAndOr2");
      this.comboBoxAndOr2.FormattingEnabled = true;
      this.comboBoxAndOr2.Items.AddRange(new object[] {
            resources.GetString("comboBoxAndOr2.Items"),
            resources.GetString("comboBoxAndOr2.Items1"),
            resources.GetString("comboBoxAndOr2.Items2")});
      this.comboBoxAndOr2.Name = "comboBoxAndOr2";
      this.comboBoxAndOr2.SelectedIndexChanged += new System.EventHandler(this.SelectedIndexChanged);
      // 
      // textBoxValue2
      // 
      resources.ApplyResources(this.textBoxValue2, "textBoxValue2");
      this.textBoxValue2.Name = "textBoxValue2";
      this.textBoxValue2.TextChanged += new System.EventHandler(this.SelectedIndexChanged);
      // 
      // comboBoxEqual2
      // 
      this.comboBoxEqual2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      resources.ApplyResources(this.comboBoxEqual2, "comboBoxEqual2");
      this.comboBoxEqual2.FormattingEnabled = true;
      this.comboBoxEqual2.Items.AddRange(new object[] {
            resources.GetString("comboBoxEqual2.Items"),
            resources.GetString("comboBoxEqual2.Items1"),
            resources.GetString("comboBoxEqual2.Items2"),
            resources.GetString("comboBoxEqual2.Items3"),
            resources.GetString("comboBoxEqual2.Items4"),
            resources.GetString("comboBoxEqual2.Items5")});
      this.comboBoxEqual2.Name = "comboBoxEqual2";
      this.comboBoxEqual2.SelectedIndexChanged += new System.EventHandler(this.SelectedIndexChanged);
      // 
      // comboBoxName2
      // 
      this.comboBoxName2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      resources.ApplyResources(this.comboBoxName2, "comboBoxName2");
      this.comboBoxName2.FormattingEnabled = true;
      this.comboBoxName2.Name = "comboBoxName2";
      this.comboBoxName2.Sorted = true;
      this.comboBoxName2.SelectedIndexChanged += new System.EventHandler(this.SelectedIndexChanged);
      // 
      // comboBoxAndOr3
      // 
      this.comboBoxAndOr3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      resources.ApplyResources(this.comboBoxAndOr3, "comboBoxAndOr3");
      this.comboBoxAndOr3.FormattingEnabled = true;
      this.comboBoxAndOr3.Items.AddRange(new object[] {
            resources.GetString("comboBoxAndOr3.Items"),
            resources.GetString("comboBoxAndOr3.Items1"),
            resources.GetString("comboBoxAndOr3.Items2")});
      this.comboBoxAndOr3.Name = "comboBoxAndOr3";
      this.comboBoxAndOr3.SelectedIndexChanged += new System.EventHandler(this.SelectedIndexChanged);
      // 
      // textBoxValue3
      // 
      resources.ApplyResources(this.textBoxValue3, "textBoxValue3");
      this.textBoxValue3.Name = "textBoxValue3";
      this.textBoxValue3.TextChanged += new System.EventHandler(this.SelectedIndexChanged);
      // 
      // comboBoxEqual3
      // 
      this.comboBoxEqual3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      resources.ApplyResources(this.comboBoxEqual3, "comboBoxEqual3");
      this.comboBoxEqual3.FormattingEnabled = true;
      this.comboBoxEqual3.Items.AddRange(new object[] {
            resources.GetString("comboBoxEqual3.Items"),
            resources.GetString("comboBoxEqual3.Items1"),
            resources.GetString("comboBoxEqual3.Items2"),
            resources.GetString("comboBoxEqual3.Items3"),
            resources.GetString("comboBoxEqual3.Items4"),
            resources.GetString("comboBoxEqual3.Items5")});
      this.comboBoxEqual3.Name = "comboBoxEqual3";
      this.comboBoxEqual3.SelectedIndexChanged += new System.EventHandler(this.SelectedIndexChanged);
      // 
      // comboBoxName3
      // 
      this.comboBoxName3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      resources.ApplyResources(this.comboBoxName3, "comboBoxName3");
      this.comboBoxName3.FormattingEnabled = true;
      this.comboBoxName3.Name = "comboBoxName3";
      this.comboBoxName3.Sorted = true;
      this.comboBoxName3.SelectedIndexChanged += new System.EventHandler(this.SelectedIndexChanged);
      // 
      // textBoxTrue
      // 
      resources.ApplyResources(this.textBoxTrue, "textBoxTrue");
      this.textBoxTrue.Name = "textBoxTrue";
      this.textBoxTrue.TextChanged += new System.EventHandler(this.SelectedIndexChanged);
      // 
      // label3
      // 
      resources.ApplyResources(this.label3, "label3");
      this.label3.Name = "label3";
      // 
      // textBoxFalse
      // 
      resources.ApplyResources(this.textBoxFalse, "textBoxFalse");
      this.textBoxFalse.Name = "textBoxFalse";
      this.textBoxFalse.TextChanged += new System.EventHandler(this.SelectedIndexChanged);
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // CompareRange
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.textBoxFalse);
      this.Controls.Add(this.label4);
      this.Controls.Add(this.textBoxTrue);
      this.Controls.Add(this.label3);
      this.Controls.Add(this.comboBoxAndOr3);
      this.Controls.Add(this.textBoxValue3);
      this.Controls.Add(this.comboBoxEqual3);
      this.Controls.Add(this.comboBoxName3);
      this.Controls.Add(this.comboBoxAndOr2);
      this.Controls.Add(this.textBoxValue2);
      this.Controls.Add(this.comboBoxEqual2);
      this.Controls.Add(this.comboBoxName2);
      this.Controls.Add(this.comboBoxAndOr1);
      this.Controls.Add(this.textBoxValue1);
      this.Controls.Add(this.comboBoxEqual1);
      this.Controls.Add(this.comboBoxName1);
      this.Controls.Add(this.textBoxValue0);
      this.Controls.Add(this.comboBoxEqual0);
      this.Controls.Add(this.label2);
      this.Controls.Add(this.comboBoxName0);
      this.Name = "CompareRange";
      this.Controls.SetChildIndex(this.comboBoxName0, 0);
      this.Controls.SetChildIndex(this.label2, 0);
      this.Controls.SetChildIndex(this.textBoxExcelCell, 0);
      this.Controls.SetChildIndex(this.label1, 0);
      this.Controls.SetChildIndex(this.comboBoxEqual0, 0);
      this.Controls.SetChildIndex(this.textBoxValue0, 0);
      this.Controls.SetChildIndex(this.comboBoxName1, 0);
      this.Controls.SetChildIndex(this.comboBoxEqual1, 0);
      this.Controls.SetChildIndex(this.textBoxValue1, 0);
      this.Controls.SetChildIndex(this.comboBoxAndOr1, 0);
      this.Controls.SetChildIndex(this.comboBoxName2, 0);
      this.Controls.SetChildIndex(this.comboBoxEqual2, 0);
      this.Controls.SetChildIndex(this.textBoxValue2, 0);
      this.Controls.SetChildIndex(this.comboBoxAndOr2, 0);
      this.Controls.SetChildIndex(this.comboBoxName3, 0);
      this.Controls.SetChildIndex(this.comboBoxEqual3, 0);
      this.Controls.SetChildIndex(this.textBoxValue3, 0);
      this.Controls.SetChildIndex(this.comboBoxAndOr3, 0);
      this.Controls.SetChildIndex(this.label3, 0);
      this.Controls.SetChildIndex(this.textBoxTrue, 0);
      this.Controls.SetChildIndex(this.label4, 0);
      this.Controls.SetChildIndex(this.textBoxFalse, 0);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
    #endregion

    #region	Constructor
    public CompareRange()
    {
      InitializeComponent();

      // These text boxes also raise SelectedIndexChanged from InitializeComponent; this handler
      // reports changes directly as well.
      textBoxTrue.TextChanged += new System.EventHandler( this.ControlChanged );
      textBoxFalse.TextChanged += new System.EventHandler( this.ControlChanged );

      textBoxValue0.KeyPress += new KeyPressEventHandler( Tools.Float_KeyPressed );
      textBoxValue1.KeyPress += new KeyPressEventHandler( Tools.Float_KeyPressed );
      textBoxValue2.KeyPress += new KeyPressEventHandler( Tools.Float_KeyPressed );
      textBoxValue3.KeyPress += new KeyPressEventHandler( Tools.Float_KeyPressed );

      textBoxTrue.KeyPress += new KeyPressEventHandler( Tools.Default_KeyPressed );
      textBoxFalse.KeyPress += new KeyPressEventHandler( Tools.Default_KeyPressed );
    }
    #endregion

    #region	Members

    /// <summary>
    /// Appends one clause only while compare is still true; once a row clears it, later rows return
    /// "". A non-first row with empty and_or text is skipped without clearing compare. Example: row
    /// 0 with A, &gt;, 5 gives "A&gt;5"; a row with AND, B, &lt;, 9 then adds " and B&lt;9".
    /// </summary>
    private	string	GetCompareString( string and_or, ComboBox name, ComboBox equal, TextBox value, bool first, ref bool compare )
    {
      string	result = "";

      if( compare )
      {
        if( first || !string.IsNullOrEmpty( and_or ) )
        {
          // A selected row missing any part makes compare false, so GetValues discards the whole
          // condition rather than storing a partial one.
          if( ( name.SelectedIndex == -1 ) || ( equal.SelectedIndex == -1 ) || string.IsNullOrEmpty( value.Text ) )
          {
            compare = false;
          }
          else
          {
            if( !first ) result += string.Format( " {0} ", and_or.ToLower() );
            result += string.Format( "{0}{1}{2}", name.Text, equal.Text, value.Text );
          }
        }
      }
      return( result );
    }

    /// <summary>
    /// IndexOf yields -1 for text not in a combo's items, so unmatched parts leave that box
    /// unselected. Pass null for and_or on row 0, which has no joiner.
    /// </summary>
    private	void	SetCompareString( ComboBox and_or, ComboBox name, ComboBox equal, TextBox value, Match match )
    {
      string	and_or_string = match.Groups["andor"].ToString();
      string	name_string = match.Groups["name"].ToString();
      string	equal_string = match.Groups["equal"].ToString();
      string	value_string = match.Groups["value"].ToString();

      if( and_or != null )
      {
        and_or.SelectedIndex = and_or.Items.IndexOf( and_or_string );
      }
      name.SelectedIndex = name.Items.IndexOf( name_string );
      equal.SelectedIndex = equal.Items.IndexOf( equal_string );
      value.Text = value_string;
    }

    /// <summary>
    /// Rows are read in fixed order 0 to 3 so that each joiner precedes the clause it links.
    /// </summary>
    protected	override string	GetValues()
    {
      bool	compare = true;
      string	compare_string = "";

      compare_string = GetCompareString( "None", comboBoxName0, comboBoxEqual0, textBoxValue0, true, ref compare );
      compare_string += GetCompareString( comboBoxAndOr1.Text, comboBoxName1, comboBoxEqual1, textBoxValue1, false, ref compare );
      compare_string += GetCompareString( comboBoxAndOr2.Text, comboBoxName2, comboBoxEqual2, textBoxValue2, false, ref compare );
      compare_string += GetCompareString( comboBoxAndOr3.Text, comboBoxName3, comboBoxEqual3, textBoxValue3, false, ref compare );

      if( !compare )
      {
        compare_string = "";
      }

      return( GetFormatedValues( compare_string ) );
    }

    /// <summary>
    /// Virtual so derived panels can change the output; example "type:CompareRange; compare:A&gt;5
    /// and B&lt;9; true:x; false:y; cell:C3".
    /// </summary>
    protected	virtual	string	GetFormatedValues( string compare )
    {
      return( string.Format( "type:{0}; compare:{1}; true:{2}; false:{3}; cell:{4}", this.GetType().Name, compare, textBoxTrue.Text, textBoxFalse.Text, textBoxExcelCell.Text ) );
    }

    //Set controls from dictionary
    protected	override	void	SetValues( Dictionary<string,string> dict )
    {
      // Each match is one clause: an optional and/or, a name of letters, digits or underscores, an
      // operator made of <, > and =, and a value that may hold a minus sign or dot. For "A>5 and
      // B<=-2.5" the first match has an empty andor, the second gives and, B, <=, -2.5. The
      // dictionary must hold compare, true, false and cell keys.
      Regex		regex = new Regex( @"(?<andor>(and|or)?)\s*(?<name>[a-zA-Z0-9_]+)\s*(?<equal>[<>=]+)\s*(?<value>[-a-zA-Z0-9_.]*)", RegexOptions.ExplicitCapture );
      Match		match = regex.Match( dict["compare"] );

      // Every row is cleared first so rows absent from the stored text do not keep earlier values.
      comboBoxAndOr1.SelectedIndex = -1;
      comboBoxAndOr2.SelectedIndex = -1;
      comboBoxAndOr3.SelectedIndex = -1;
      comboBoxName0.SelectedIndex = -1;
      comboBoxName1.SelectedIndex = -1;
      comboBoxName2.SelectedIndex = -1;
      comboBoxName3.SelectedIndex = -1;
      comboBoxEqual0.SelectedIndex = -1;
      comboBoxEqual1.SelectedIndex = -1;
      comboBoxEqual2.SelectedIndex = -1;
      comboBoxEqual3.SelectedIndex = -1;
      textBoxValue0.Text = "";
      textBoxValue1.Text = "";
      textBoxValue2.Text = "";
      textBoxValue3.Text = "";

      int i = 0;
      // Matches go to rows in order; any beyond the fourth are read but ignored.
      while( match.Success )
      {
        switch( i )
        {
          case 0 : SetCompareString( null, comboBoxName0, comboBoxEqual0, textBoxValue0, match ); break;
          case 1 : SetCompareString( comboBoxAndOr1, comboBoxName1, comboBoxEqual1, textBoxValue1, match ); break;
          case 2 : SetCompareString( comboBoxAndOr2, comboBoxName2, comboBoxEqual2, textBoxValue2, match ); break;
          case 3 : SetCompareString( comboBoxAndOr3, comboBoxName3, comboBoxEqual3, textBoxValue3, match ); break;
          default : break;
        }
        match = match.NextMatch();
        i++;
      }

      textBoxTrue.Text = dict["true"];
      textBoxFalse.Text = dict["false"];
      textBoxExcelCell.Text = dict["cell"];
    }

    public	override	void	UpdateData()
    {
      // Name lists are refreshed before the base update so stored names can be selected.
      ItemNotification( Tools.NotificationMode.Refresh, null );
      base.UpdateData();
    }

    public	override	void	ItemNotification( Tools.NotificationMode mode, Tools.ControlFunctionItem item )
    {
      // Busy blocks re-entry while the lists are rebuilt, since changing selections raises change
      // events.
      if( Busy ) return;
      Busy = true;

      // Current names are captured because clearing Items drops each combo's selection.
      string	name0 = comboBoxName0.Text;
      string	name1 = comboBoxName1.Text;
      string	name2 = comboBoxName2.Text;
      string	name3 = comboBoxName3.Text;

      // Rename needs a non-null item; a row holding the old name follows it to the new one.
      if( mode == Tools.NotificationMode.Rename )
      {
        if( name0 == item.OldName ) name0 = item.Name;
        if( name1 == item.OldName ) name1 = item.Name;
        if( name2 == item.OldName ) name2 = item.Name;
        if( name3 == item.OldName ) name3 = item.Name;
      }

      comboBoxName0.Items.Clear();
      comboBoxName1.Items.Clear();
      comboBoxName2.Items.Clear();
      comboBoxName3.Items.Clear();
      foreach( KeyValue keyValue in Data.Items )
      {
        // The function's own name is left out so a condition cannot refer to itself.
        if( keyValue.Name != Name ) // skip self
        {
          comboBoxName0.Items.Add( keyValue.Name );
          comboBoxName1.Items.Add( keyValue.Name );
          comboBoxName2.Items.Add( keyValue.Name );
          comboBoxName3.Items.Add( keyValue.Name );
        }
      }

      // A name that no longer exists gets index -1 and its row is left empty.
      comboBoxName0.SelectedIndex = comboBoxName0.Items.IndexOf( name0 );
      comboBoxName1.SelectedIndex = comboBoxName1.Items.IndexOf( name1 );
      comboBoxName2.SelectedIndex = comboBoxName2.Items.IndexOf( name2 );
      comboBoxName3.SelectedIndex = comboBoxName3.Items.IndexOf( name3 );

      Busy = false;
    }
    /// <summary>
    /// Enabling cascades: each row depends on its own joiner and on every earlier one. Example:
    /// AndOr1 at index 1 and AndOr2 at index 0 enable row 1 and AndOr2, and disable row 2, AndOr3
    /// and row 3.
    /// </summary>
    protected	void	SelectedIndexChanged(object sender, System.EventArgs e)
    {
      bool	and2 = ( comboBoxAndOr1.SelectedIndex > 0 );
      comboBoxName1.Enabled = and2;
      comboBoxEqual1.Enabled = and2;
      textBoxValue1.Enabled = and2;
      comboBoxAndOr2.Enabled = and2;

      and2 &= ( comboBoxAndOr2.SelectedIndex > 0 );
      comboBoxName2.Enabled = and2;
      comboBoxEqual2.Enabled = and2;
      textBoxValue2.Enabled = and2;
      comboBoxAndOr3.Enabled = and2;

      and2 &= ( comboBoxAndOr3.SelectedIndex > 0 );
      comboBoxName3.Enabled = and2;
      comboBoxEqual3.Enabled = and2;
      textBoxValue3.Enabled = and2;

      // Any row edit is also reported as a change of the function.
      ControlChanged( sender, e );
    }

    #endregion
  }
}
