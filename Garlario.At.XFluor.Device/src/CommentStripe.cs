/*
 * Lets the user edit the free-text comment of a comment stripe. InitializeData fills the text box
 * from the CommentData held in Data, every text change writes the box's text straight back into
 * that data, and UpdateParameterString uses the comment itself as the stripe's parameter text.
 */
using System;
using System.Windows.Forms;
using Garlario.At.Common.Controls;
using Garlario.At.XFluor.Core;
using System.ComponentModel;

namespace Garlario.At.XFluor.Device
{
    public class CommentStripe : StripesBar
    {
        private Garlario.At.Common.Controls.GarlarioTextBox textBoxComment;
        private Garlario.At.Common.Controls.GarlarioLabel label1;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Initializes a new instance of the CommentStripe class. 
        /// </summary>
        public CommentStripe()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clean up all used resources. 
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code

        /// <summary>
        /// Initialize UI component
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommentStripe));
            this.textBoxComment = new Garlario.At.Common.Controls.GarlarioTextBox();
            this.label1 = new Garlario.At.Common.Controls.GarlarioLabel();
            this.SuspendLayout();
            // 
            // textBoxComment
            // 
            resources.ApplyResources(this.textBoxComment, "textBoxComment");
            this.textBoxComment.Name = "textBoxComment";
            this.textBoxComment.TextChanged += new System.EventHandler(this.textBoxComment_TextChanged);
            this.textBoxComment.Leave += new System.EventHandler(this.textBoxComment_Leave);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.textBoxComment);
            this.Controls.Add(this.label1);
            this.Name = "CommentStripe";
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.textBoxComment, 0);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region Methods
        protected override void InitializeValues()
        {


        }

        public override void InitializeData()
        {
            // Data must be a CommentData here; setting Text raises TextChanged, whose handler
            // writes the same text back into the data.
            CommentData objData = (CommentData)this.Data;
            this.textBoxComment.Text = objData.Comment;

        }

        public override void UpdateParameterString()
        {
            CommentData objData = (CommentData)this.Data;
            // The comment is passed on as it is, without shortening or formatting.
            this.Parameter = objData.Comment;
        }
        #endregion

        #region Events
        private void textBoxComment_TextChanged(object sender, EventArgs e)
        {
            CommentData objDataComment = (CommentData)this.Data;
            // Written on every keystroke, so the data already holds the latest text without
            // relying on the Leave handler.
            objDataComment.Comment = this.textBoxComment.Text;
        }

        private void textBoxComment_Leave(object sender, EventArgs e)
        {

        }
        #endregion
    }
}
