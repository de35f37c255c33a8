namespace Garlario.At.XFluor.Device
{
	partial class FormMeasureMode
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMeasureMode));
            this.buttonOK = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.groupBoxCondition1 = new System.Windows.Forms.GroupBox();
            this.comboBoxAndOr1 = new System.Windows.Forms.ComboBox();
            this.comboBoxRight1 = new System.Windows.Forms.ComboBox();
            this.comboBoxLeft1 = new System.Windows.Forms.ComboBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.groupBoxCondition3 = new System.Windows.Forms.GroupBox();
            this.comboBoxAndOr3 = new System.Windows.Forms.ComboBox();
            this.comboBoxRight3 = new System.Windows.Forms.ComboBox();
            this.comboBoxLeft3 = new System.Windows.Forms.ComboBox();
            this.groupBoxCondition2 = new System.Windows.Forms.GroupBox();
            this.comboBoxAndOr2 = new System.Windows.Forms.ComboBox();
            this.comboBoxRight2 = new System.Windows.Forms.ComboBox();
            this.comboBoxLeft2 = new System.Windows.Forms.ComboBox();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.buttonDelete = new System.Windows.Forms.Button();
            this.buttonAdd = new System.Windows.Forms.Button();
            this.groupBoxCondition1.SuspendLayout();
            this.panel1.SuspendLayout();
            this.groupBoxCondition3.SuspendLayout();
            this.groupBoxCondition2.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonOK
            // 
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            // 
            // groupBoxCondition1
            // 
            this.groupBoxCondition1.Controls.Add(this.comboBoxAndOr1);
            this.groupBoxCondition1.Controls.Add(this.comboBoxRight1);
            this.groupBoxCondition1.Controls.Add(this.comboBoxLeft1);
            resources.ApplyResources(this.groupBoxCondition1, "groupBoxCondition1");
            this.groupBoxCondition1.Name = "groupBoxCondition1";
            this.groupBoxCondition1.TabStop = false;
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
            this.comboBoxAndOr1.SelectedIndexChanged += new System.EventHandler(this.comboBoxAndOr1_SelectedIndexChanged);
            // 
            // comboBoxRight1
            // 
            this.comboBoxRight1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBoxRight1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxRight1, "comboBoxRight1");
            this.comboBoxRight1.FormattingEnabled = true;
            this.comboBoxRight1.Name = "comboBoxRight1";
            this.comboBoxRight1.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBox1_DrawItem);
            // 
            // comboBoxLeft1
            // 
            this.comboBoxLeft1.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBoxLeft1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLeft1.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxLeft1, "comboBoxLeft1");
            this.comboBoxLeft1.Name = "comboBoxLeft1";
            this.comboBoxLeft1.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBox1_DrawItem);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.groupBoxCondition3);
            this.panel1.Controls.Add(this.groupBoxCondition2);
            this.panel1.Controls.Add(this.groupBoxCondition1);
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Name = "panel1";
            // 
            // groupBoxCondition3
            // 
            this.groupBoxCondition3.Controls.Add(this.comboBoxAndOr3);
            this.groupBoxCondition3.Controls.Add(this.comboBoxRight3);
            this.groupBoxCondition3.Controls.Add(this.comboBoxLeft3);
            resources.ApplyResources(this.groupBoxCondition3, "groupBoxCondition3");
            this.groupBoxCondition3.Name = "groupBoxCondition3";
            this.groupBoxCondition3.TabStop = false;
            // 
            // comboBoxAndOr3
            // 
            this.comboBoxAndOr3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAndOr3.FormattingEnabled = true;
            this.comboBoxAndOr3.Items.AddRange(new object[] {
            resources.GetString("comboBoxAndOr3.Items"),
            resources.GetString("comboBoxAndOr3.Items1"),
            resources.GetString("comboBoxAndOr3.Items2")});
            resources.ApplyResources(this.comboBoxAndOr3, "comboBoxAndOr3");
            this.comboBoxAndOr3.Name = "comboBoxAndOr3";
            this.comboBoxAndOr3.SelectedIndexChanged += new System.EventHandler(this.comboBoxAndOr3_SelectedIndexChanged);
            // 
            // comboBoxRight3
            // 
            this.comboBoxRight3.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBoxRight3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxRight3, "comboBoxRight3");
            this.comboBoxRight3.FormattingEnabled = true;
            this.comboBoxRight3.Name = "comboBoxRight3";
            this.comboBoxRight3.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBox1_DrawItem);
            // 
            // comboBoxLeft3
            // 
            this.comboBoxLeft3.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBoxLeft3.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLeft3.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxLeft3, "comboBoxLeft3");
            this.comboBoxLeft3.Name = "comboBoxLeft3";
            this.comboBoxLeft3.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBox1_DrawItem);
            // 
            // groupBoxCondition2
            // 
            this.groupBoxCondition2.Controls.Add(this.comboBoxAndOr2);
            this.groupBoxCondition2.Controls.Add(this.comboBoxRight2);
            this.groupBoxCondition2.Controls.Add(this.comboBoxLeft2);
            resources.ApplyResources(this.groupBoxCondition2, "groupBoxCondition2");
            this.groupBoxCondition2.Name = "groupBoxCondition2";
            this.groupBoxCondition2.TabStop = false;
            // 
            // comboBoxAndOr2
            // 
            this.comboBoxAndOr2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAndOr2.FormattingEnabled = true;
            this.comboBoxAndOr2.Items.AddRange(new object[] {
            resources.GetString("comboBoxAndOr2.Items"),
            resources.GetString("comboBoxAndOr2.Items1"),
            resources.GetString("comboBoxAndOr2.Items2")});
            resources.ApplyResources(this.comboBoxAndOr2, "comboBoxAndOr2");
            this.comboBoxAndOr2.Name = "comboBoxAndOr2";
            this.comboBoxAndOr2.SelectedIndexChanged += new System.EventHandler(this.comboBoxAndOr2_SelectedIndexChanged);
            // 
            // comboBoxRight2
            // 
            this.comboBoxRight2.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBoxRight2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            resources.ApplyResources(this.comboBoxRight2, "comboBoxRight2");
            this.comboBoxRight2.FormattingEnabled = true;
            this.comboBoxRight2.Name = "comboBoxRight2";
            this.comboBoxRight2.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBox1_DrawItem);
            // 
            // comboBoxLeft2
            // 
            this.comboBoxLeft2.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.comboBoxLeft2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLeft2.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxLeft2, "comboBoxLeft2");
            this.comboBoxLeft2.Name = "comboBoxLeft2";
            this.comboBoxLeft2.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBox1_DrawItem);
            // 
            // panelBottom
            // 
            this.panelBottom.Controls.Add(this.buttonDelete);
            this.panelBottom.Controls.Add(this.buttonAdd);
            this.panelBottom.Controls.Add(this.buttonOK);
            this.panelBottom.Controls.Add(this.buttonCancel);
            resources.ApplyResources(this.panelBottom, "panelBottom");
            this.panelBottom.Name = "panelBottom";
            // 
            // buttonDelete
            // 
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.UseVisualStyleBackColor = true;
            this.buttonDelete.Click += new System.EventHandler(this.buttonDelete_Click);
            // 
            // buttonAdd
            // 
            resources.ApplyResources(this.buttonAdd, "buttonAdd");
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.UseVisualStyleBackColor = true;
            this.buttonAdd.Click += new System.EventHandler(this.buttonAdd_Click);
            // 
            // FormMeasureMode
            // 
            this.AcceptButton = this.buttonOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ControlBox = false;
            this.Controls.Add(this.panelBottom);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "FormMeasureMode";
            this.ShowInTaskbar = false;
            this.Shown += new System.EventHandler(this.FormMeasureMode_Shown);
            this.groupBoxCondition1.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.groupBoxCondition3.ResumeLayout(false);
            this.groupBoxCondition2.ResumeLayout(false);
            this.panelBottom.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.GroupBox groupBoxCondition1;
        private System.Windows.Forms.ComboBox comboBoxLeft1;
        protected System.Windows.Forms.ComboBox comboBoxAndOr1;
        private System.Windows.Forms.ComboBox comboBoxRight1;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panelBottom;
        private System.Windows.Forms.Button buttonDelete;
        private System.Windows.Forms.Button buttonAdd;
        private System.Windows.Forms.GroupBox groupBoxCondition3;
        protected System.Windows.Forms.ComboBox comboBoxAndOr3;
        private System.Windows.Forms.ComboBox comboBoxRight3;
        private System.Windows.Forms.ComboBox comboBoxLeft3;
        private System.Windows.Forms.GroupBox groupBoxCondition2;
        protected System.Windows.Forms.ComboBox comboBoxAndOr2;
        private System.Windows.Forms.ComboBox comboBoxRight2;
        private System.Windows.Forms.ComboBox comboBoxLeft2;
    }
}
