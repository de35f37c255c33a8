/*
 * A WinForms stripe that adds two marker selections to the nucleic-acid quantification stripe.
 * Each marker combo box writes its choice into the NqLabelingEfficiencyData, then refreshes the
 * plate section and the emission wavelength labels, flagging any missing filter with an error
 * icon. Picking the trailing "other" entry opens the marker editor instead, and UpdateData then
 * rebuilds both lists from the data's marker list. The parameter string is the base text with each
 * set marker name appended.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Garlario.At.Common;
using Garlario.At.Common.Controls;
using Garlario.At.XFluor.Core;

namespace Garlario.At.XFluor.Device
{
	public class NqLabelingEfficiencyStripe : NqQuantifyNucleicAcidStripe
	{
		public NqLabelingEfficiencyStripe()
		{
			this.InitializeComponent();
		}

		public override void UpdateParameterString()
		{
			base.UpdateParameterString ();
			// Each marker name present is appended in order, so base text "X" with markers A and B
			// becomes "X - A - B".
			NqLabelingEfficiencyData objData = this.Data as NqLabelingEfficiencyData;
			if (objData.Marker1 != null)
				base.Parameter = base.Parameter + " - " + objData.Marker1.Name;
			if (objData.Marker2 != null)
				base.Parameter = base.Parameter + " - " + objData.Marker2.Name;
		}

		public override void UpdateData()
		{
			base.UpdateData ();
			this.UpdateMarkerComboBoxes();
		}

		/// <summary>
		/// The emission name for marker 1 comes from Emi2D and for marker 2 from Emi3D; an empty
		/// name counts as a missing filter.
		/// </summary>
		private void UpdateMarkerWavelengths(NqLabelingEfficiencyData objData)
		{
			// Both icons are cleared first so a marker whose filter now resolves loses its earlier
			// error.
			this.errorProvider3.Clear();
			this.errorProvider4.Clear();
			objData.FillFilterDict();
			this.labelWavelength1.Text = objData.LongName(NqValue.Emi2D);
			// Markers of type None are not flagged, so the "none" entry offered for marker 2 never
			// shows an error.
			if (this.labelWavelength1.Text == string.Empty && objData.Marker1.Type != NqConfigType.None)
				this.errorProvider3.SetError(this.labelWavelength1, Garlario.At.XFluor.Device.Properties.Resources.ERR_NqFilterMissing);
			this.labelWavelength2.Text = objData.LongName(NqValue.Emi3D);
			if (this.labelWavelength2.Text == string.Empty && objData.Marker2.Type != NqConfigType.None)
				this.errorProvider4.SetError(this.labelWavelength2, Garlario.At.XFluor.Device.Properties.Resources.ERR_NqFilterMissing);
		}

		private void garlarioComboBoxMarker1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The "other" entry is not a marker; choosing it opens the marker editor, and the
			// selection is not written to the data.
			if (this.garlarioComboBoxMarker1.SelectedItem == this.m_sOther)
			{
				this.linkLabelMarkers_LinkClicked(this, new LinkLabelLinkClickedEventArgs(this.linkLabelMarkers.Links[0]));
			}
			else
			{
				NqLabelingEfficiencyData objData = (NqLabelingEfficiencyData) this.Data;
				objData.Marker1 = (NqConfig) this.garlarioComboBoxMarker1.SelectedItem;
				this.m_sMeasurementRange = string.Empty;
				this.UpdatePlateSection(objData);
				this.UpdateMarkerWavelengths(objData);
			}
		}

		private void garlarioComboBoxMarker2_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.garlarioComboBoxMarker2.SelectedItem == this.m_sOther)
			{
				this.linkLabelMarkers_LinkClicked(this, new LinkLabelLinkClickedEventArgs(this.linkLabelMarkers.Links[0]));
			}
			else
			{
				NqLabelingEfficiencyData objData = (NqLabelingEfficiencyData) this.Data;
				objData.Marker2 = (NqConfig) this.garlarioComboBoxMarker2.SelectedItem;
				this.m_sMeasurementRange = string.Empty;
				this.UpdatePlateSection(objData);
				this.UpdateMarkerWavelengths(objData);
			}
		}

		private void linkLabelMarkers_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			NqLabelingEfficiencyData objData = (NqLabelingEfficiencyData) this.Data;
			// These four values are passed to the marker editor dialog.
			NqValue[] aNqValue = new NqValue[4] { NqValue.Emi2D, NqValue.MeasurementMode, NqValue.AllParam, NqValue.CutoffAbsorbance };
			NqConcentrationParamEdit objEdit = new NqConcentrationParamEdit(Garlario.At.XFluor.Core.XFluorSettings.NqMarkerConfigs, aNqValue, objData.EditMarkerSettings);
			// When the dialog is confirmed, the data checks its existing blanking results against
			// the new marker definitions.
			objEdit.OnConcentrationParameterEditOk += objData.CheckBlankingResultsForNewDefinitions;
			objEdit.Text = "Edit Markers";
			objEdit.ShowDialog ();
			// ShowDialog is modal, so the lists are rebuilt only after the editor closes, picking
			// up any added or changed markers.
			this.UpdateData();
		}

		protected override void comboBoxMeasurementType_SelectedIndexChanged(object sender, EventArgs e)
		{
			base.comboBoxMeasurementType_SelectedIndexChanged(sender, e);
			NqLabelingEfficiencyData objData = this.Data as NqLabelingEfficiencyData;
			// The marker editor link is usable only when the current measurement mode has a long
			// name.
			if (objData != null && objData.LongName(NqValue.MeasurementMode) == string.Empty)
			{
				this.linkLabelMarkers.Enabled = false;
			}
			else
			{
				this.linkLabelMarkers.Enabled = true;
			}
			this.UpdateMarkerComboBoxes();
		}
		
		/// <summary>
		/// Marker 1 offers the markers plus "other"; marker 2 additionally starts with a None entry
		/// so a second marker is optional. Restoring the selections from the data then refreshes
		/// the wavelength labels.
		/// </summary>
		private void UpdateMarkerComboBoxes()
		{
			NqLabelingEfficiencyData objData = (NqLabelingEfficiencyData) this.Data;
			if (objData != null)
			{
				this.garlarioComboBoxMarker1.Items.Clear();
				this.garlarioComboBoxMarker2.Items.Clear();
				this.garlarioComboBoxMarker1.Items.AddRange(objData.MarkerList.ToArray());
				this.garlarioComboBoxMarker1.Items.Add(m_sOther);
				this.garlarioComboBoxMarker2.Items.Add(new NqConfig(objData.m_sMarkerNone, NqConfigType.None));
				this.garlarioComboBoxMarker2.Items.AddRange(objData.MarkerList.ToArray());
				this.garlarioComboBoxMarker2.Items.Add(m_sOther);
				this.garlarioComboBoxMarker1.SelectedItem = objData.Marker1;
				this.garlarioComboBoxMarker2.SelectedItem = objData.Marker2;
				this.UpdateMarkerWavelengths(objData);
			}
		}

		/// <summary>
		/// Releases the components container that owns the two added error providers.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private IContainer components = null;
		private Label label13;
		private Label label12;
		private Label labelWavelength1;
		private Label labelWavelength2;
		private GroupBox groupBox5;
		private LinkLabel linkLabelMarkers;
		private GarlarioComboBox garlarioComboBoxMarker2;
		private GarlarioComboBox garlarioComboBoxMarker1;
		private Label label11;
		private Label label10;
		private ErrorProvider errorProvider3;
		private ErrorProvider errorProvider4;

		/// <summary>
		/// Places the two wavelength labels in the inherited wavelength group, nests the marker
		/// group in the sample group, and wires the combo box and link events.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NqLabelingEfficiencyStripe));
			this.label12 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.labelWavelength1 = new System.Windows.Forms.Label();
			this.labelWavelength2 = new System.Windows.Forms.Label();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.linkLabelMarkers = new System.Windows.Forms.LinkLabel();
			this.garlarioComboBoxMarker2 = new Garlario.At.Common.Controls.GarlarioComboBox();
			this.garlarioComboBoxMarker1 = new Garlario.At.Common.Controls.GarlarioComboBox();
			this.label11 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.errorProvider3 = new System.Windows.Forms.ErrorProvider(this.components);
			this.errorProvider4 = new System.Windows.Forms.ErrorProvider(this.components);
			this.groupBoxWavelengths.SuspendLayout();
			this.groupBoxSample.SuspendLayout();
			this.groupBoxAbsorbances.SuspendLayout();
			this.groupBoxPlate.SuspendLayout();
			this.groupBoxBlanking.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).BeginInit();
			this.labelBlankingTitle.SuspendLayout();
			this.groupBox5.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider4)).BeginInit();
			this.SuspendLayout();
			// 
			// labelMode
			// 
			resources.ApplyResources(this.labelMode, "labelMode");
			// 
			// whichView
			// 
			resources.ApplyResources(this.whichView, "whichView");
			// 
			// labelBlankingRngCapt
			// 
			resources.ApplyResources(this.labelBlankingRngCapt, "labelBlankingRngCapt");
			// 
			// labelTimeCapt
			// 
			resources.ApplyResources(this.labelTimeCapt, "labelTimeCapt");
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			// 
			// labelSampleWavelength2
			// 
			resources.ApplyResources(this.labelSampleWavelength2, "labelSampleWavelength2");
			// 
			// labelSampleWavelength1
			// 
			resources.ApplyResources(this.labelSampleWavelength1, "labelSampleWavelength1");
			// 
			// groupBoxWavelengths
			// 
			this.groupBoxWavelengths.Controls.Add(this.label13);
			this.groupBoxWavelengths.Controls.Add(this.label12);
			this.groupBoxWavelengths.Controls.Add(this.labelWavelength1);
			this.groupBoxWavelengths.Controls.Add(this.labelWavelength2);
			resources.ApplyResources(this.groupBoxWavelengths, "groupBoxWavelengths");
			this.groupBoxWavelengths.Controls.SetChildIndex(this.whichView, 0);
			this.groupBoxWavelengths.Controls.SetChildIndex(this.labelSampleWavelength1, 0);
			this.groupBoxWavelengths.Controls.SetChildIndex(this.label5, 0);
			this.groupBoxWavelengths.Controls.SetChildIndex(this.labelSampleWavelength2, 0);
			this.groupBoxWavelengths.Controls.SetChildIndex(this.labelWavelength2, 0);
			this.groupBoxWavelengths.Controls.SetChildIndex(this.labelWavelength1, 0);
			this.groupBoxWavelengths.Controls.SetChildIndex(this.label12, 0);
			this.groupBoxWavelengths.Controls.SetChildIndex(this.label13, 0);
			// 
			// groupBoxSample
			// 
			this.groupBoxSample.Controls.Add(this.groupBox5);
			resources.ApplyResources(this.groupBoxSample, "groupBoxSample");
			this.groupBoxSample.Controls.SetChildIndex(this.comboBoxMeasurementType, 0);
			this.groupBoxSample.Controls.SetChildIndex(this.labelMode, 0);
			this.groupBoxSample.Controls.SetChildIndex(this.linkLabelEditSample, 0);
			this.groupBoxSample.Controls.SetChildIndex(this.groupBox5, 0);
			// 
			// groupBoxAbsorbances
			// 
			resources.ApplyResources(this.groupBoxAbsorbances, "groupBoxAbsorbances");
			// 
			// comboBoxMeasurementType
			// 
			resources.ApplyResources(this.comboBoxMeasurementType, "comboBoxMeasurementType");
			// 
			// plateView1
			// 
			resources.ApplyResources(this.plateView1, "plateView1");
			// 
			// groupBoxPlate
			// 
			resources.ApplyResources(this.groupBoxPlate, "groupBoxPlate");
			// 
			// groupBoxBlanking
			// 
			resources.ApplyResources(this.groupBoxBlanking, "groupBoxBlanking");
			// 
			// linkLabelEditSample
			// 
			resources.ApplyResources(this.linkLabelEditSample, "linkLabelEditSample");
			// 
			// labelBlankingRng
			// 
			resources.ApplyResources(this.labelBlankingRng, "labelBlankingRng");
			// 
			// labelTime
			// 
			resources.ApplyResources(this.labelTime, "labelTime");
			// 
			// labelBlankingTitle
			// 
			resources.ApplyResources(this.labelBlankingTitle, "labelBlankingTitle");
			// 
			// labelCVCapt
			// 
			resources.ApplyResources(this.labelCVCapt, "labelCVCapt");
			// 
			// labelCV
			// 
			resources.ApplyResources(this.labelCV, "labelCV");
			// 
			// label12
			// 
			resources.ApplyResources(this.label12, "label12");
			this.label12.Name = "label12";
			// 
			// label13
			// 
			resources.ApplyResources(this.label13, "label13");
			this.label13.Name = "label13";
			// 
			// labelWavelength1
			// 
			resources.ApplyResources(this.labelWavelength1, "labelWavelength1");
			this.labelWavelength1.Name = "labelWavelength1";
			// 
			// labelWavelength2
			// 
			resources.ApplyResources(this.labelWavelength2, "labelWavelength2");
			this.labelWavelength2.Name = "labelWavelength2";
			// 
			// groupBox5
			// 
			resources.ApplyResources(this.groupBox5, "groupBox5");
			this.groupBox5.Controls.Add(this.linkLabelMarkers);
			this.groupBox5.Controls.Add(this.garlarioComboBoxMarker2);
			this.groupBox5.Controls.Add(this.garlarioComboBoxMarker1);
			this.groupBox5.Controls.Add(this.label11);
			this.groupBox5.Controls.Add(this.label10);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.TabStop = false;
			// 
			// linkLabelMarkers
			// 
			resources.ApplyResources(this.linkLabelMarkers, "linkLabelMarkers");
			this.linkLabelMarkers.Name = "linkLabelMarkers";
			this.linkLabelMarkers.TabStop = true;
			this.linkLabelMarkers.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelMarkers_LinkClicked);
			// 
			// garlarioComboBoxMarker2
			// 
			this.garlarioComboBoxMarker2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.garlarioComboBoxMarker2.FormattingEnabled = true;
			resources.ApplyResources(this.garlarioComboBoxMarker2, "garlarioComboBoxMarker2");
			this.garlarioComboBoxMarker2.Name = "garlarioComboBoxMarker2";
			this.garlarioComboBoxMarker2.SelectedIndexChanged += new System.EventHandler(this.garlarioComboBoxMarker2_SelectedIndexChanged);
			// 
			// garlarioComboBoxMarker1
			// 
			this.garlarioComboBoxMarker1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.garlarioComboBoxMarker1.FormattingEnabled = true;
			resources.ApplyResources(this.garlarioComboBoxMarker1, "garlarioComboBoxMarker1");
			this.garlarioComboBoxMarker1.Name = "garlarioComboBoxMarker1";
			this.garlarioComboBoxMarker1.SelectedIndexChanged += new System.EventHandler(this.garlarioComboBoxMarker1_SelectedIndexChanged);
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.Name = "label11";
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// errorProvider3
			// 
			this.errorProvider3.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this.errorProvider3.ContainerControl = this;
			// 
			// errorProvider4
			// 
			this.errorProvider4.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
			this.errorProvider4.ContainerControl = this;
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.BackgroundColorB = System.Drawing.Color.FromArgb(((int)(((byte)(204)))), ((int)(((byte)(217)))), ((int)(((byte)(236)))));
			this.Name = "NqLabelingEfficiencyStripe";
			this.groupBoxWavelengths.ResumeLayout(false);
			this.groupBoxWavelengths.PerformLayout();
			this.groupBoxSample.ResumeLayout(false);
			this.groupBoxSample.PerformLayout();
			this.groupBoxAbsorbances.ResumeLayout(false);
			this.groupBoxPlate.ResumeLayout(false);
			this.groupBoxBlanking.ResumeLayout(false);
			this.groupBoxBlanking.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider1)).EndInit();
			this.labelBlankingTitle.ResumeLayout(false);
			this.labelBlankingTitle.PerformLayout();
			this.groupBox5.ResumeLayout(false);
			this.groupBox5.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider4)).EndInit();
			this.ResumeLayout(false);

		}
	}
}
