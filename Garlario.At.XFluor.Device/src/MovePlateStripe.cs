namespace Garlario.At.XFluor.Device
{
	#region

	using Garlario.At.XFluor.Core;

	#endregion

	/// <summary>
	///   Move plate stripe
	/// </summary>
	public class MovePlateStripe : StripesBar
	{
		#region Contructor

		/// <summary>
		///   Initializes a new instance of the <see cref="MovePlateStripe" /> class.
		/// </summary>
		public MovePlateStripe()
		{
			this.InitializeComponent();
		}

		#endregion

		#region Overrides

		/// <summary>
		///   Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		///   Required method for Designer support - do not modify
		///   the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MovePlateStripe));
			this.garlarioGroupBoxMovePlateInOut = new Common.Controls.GarlarioGroupBox();
			this.garlarioRadioButtonPlateOut = new Common.Controls.GarlarioRadioButton();
			this.garlarioRadioButtonPlateIn = new Common.Controls.GarlarioRadioButton();
			this.garlarioGroupBoxMovePlateInOut.SuspendLayout();
			this.SuspendLayout();
			// 
			// garlarioGroupBoxMovePlateInOut
			// 
			this.garlarioGroupBoxMovePlateInOut.Controls.Add(this.garlarioRadioButtonPlateOut);
			this.garlarioGroupBoxMovePlateInOut.Controls.Add(this.garlarioRadioButtonPlateIn);
			resources.ApplyResources(this.garlarioGroupBoxMovePlateInOut, "garlarioGroupBoxMovePlateInOut");
			this.garlarioGroupBoxMovePlateInOut.Name = "garlarioGroupBoxMovePlateInOut";
			this.garlarioGroupBoxMovePlateInOut.TabStop = false;
			// 
			// garlarioRadioButtonPlateOut
			// 
			resources.ApplyResources(this.garlarioRadioButtonPlateOut, "garlarioRadioButtonPlateOut");
			this.garlarioRadioButtonPlateOut.Checked = true;
			this.garlarioRadioButtonPlateOut.Name = "garlarioRadioButtonPlateOut";
			this.garlarioRadioButtonPlateOut.TabStop = true;
			this.garlarioRadioButtonPlateOut.CheckedChanged += new System.EventHandler(this.GarlarioRadioButtonPlateOutCheckedChanged);
			// 
			// garlarioRadioButtonPlateIn
			// 
			resources.ApplyResources(this.garlarioRadioButtonPlateIn, "garlarioRadioButtonPlateIn");
			this.garlarioRadioButtonPlateIn.Name = "garlarioRadioButtonPlateIn";
			this.garlarioRadioButtonPlateIn.CheckedChanged += new System.EventHandler(this.GarlarioRadioButtonPlateInCheckedChanged);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.garlarioGroupBoxMovePlateInOut);
			this.Name = "MovePlateStripe";
			this.Controls.SetChildIndex(this.garlarioGroupBoxMovePlateInOut, 0);
			this.garlarioGroupBoxMovePlateInOut.ResumeLayout(false);
			this.garlarioGroupBoxMovePlateInOut.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		#endregion

		#region Fields

		private Common.Controls.GarlarioGroupBox garlarioGroupBoxMovePlateInOut;
		private Common.Controls.GarlarioRadioButton garlarioRadioButtonPlateOut;
		private Common.Controls.GarlarioRadioButton garlarioRadioButtonPlateIn;
		private System.ComponentModel.IContainer components;

		#endregion

		#region Public methods

		/// <summary>
		///   Initialize values
		/// </summary>
		protected override void InitializeValues()
		{
			// UpdateParameterString leaves this unchanged when Data is null.
			this.Parameter = "";
		}

		/// <summary>
		///   The initialize data.
		/// </summary>
		public override void InitializeData()
		{
			// The direct cast throws if Data holds any other type; only null is skipped. An
			// unrecognized Movement leaves the buttons as they are, with Plate out checked by
			// default from the designer.
			MovePlateData data = (MovePlateData)Data;

			if (data != null)
			{
				switch (data.Movement)
				{
					case "PLATE.IN":
						// Setting Checked raises CheckedChanged, whose handler writes the same
						// value back into Data.
						this.garlarioRadioButtonPlateIn.Checked = true;
						break;
					case "PLATE.OUT":
						this.garlarioRadioButtonPlateOut.Checked = true;
						break;
					default:
						break;
				}
			}
		}

		/// <summary>
		///   Update Parameter-String for this stripe
		/// </summary>
		public override void UpdateParameterString()
		{
			MovePlateData data = (MovePlateData)Data;

			if (data != null)
			{
				// Case-sensitive match; these strings must stay identical to the ones the event
				// handlers write.
				switch (data.Movement)
				{
					case "PLATE.IN":
						this.Parameter = Properties.Resources.MovePlateIn;
						break;
					case "PLATE.OUT":
						this.Parameter = Properties.Resources.MovePlateOut;
						break;
					default:
						// Any other value, including null or empty, shows the unknown text rather
						// than leaving an older summary.
						this.Parameter = Properties.Resources.MovePlateUnknown;
						break;
				}
			}
		}

		#endregion

		#region EventHandlers

		/// <summary>
		/// The garlario radio button plate in checked changed.
		/// </summary>
		/// <param name="sender">
		/// The sender.
		/// </param>
		/// <param name="e">
		/// The e.
		/// </param>
		private void GarlarioRadioButtonPlateInCheckedChanged(object sender, System.EventArgs e)
		{
			MovePlateData data = (MovePlateData)Data;

			if (data != null)
			{
				data.Movement = "PLATE.IN";
			}
		}

		/// <summary>
		/// The garlario radio button plate out checked changed.
		/// </summary>
		/// <param name="sender">
		/// The sender.
		/// </param>
		/// <param name="e">
		/// The e.
		/// </param>
		private void GarlarioRadioButtonPlateOutCheckedChanged(object sender, System.EventArgs e)
		{
			MovePlateData data = (MovePlateData)Data;

			if (data != null)
			{
				data.Movement = "PLATE.OUT";
			}
		}

		#endregion
	}
}
