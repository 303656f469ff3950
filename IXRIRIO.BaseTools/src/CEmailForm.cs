using System;
using System.Windows.Forms;

namespace IXRIRIO.BaseTools
{
    /// <summary>
    /// Asks for the user's description of the problem and whether a screenshot goes with the
    /// error report mail.
    /// </summary>
    public class CEmailForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox m_ctrlTextBox;
        private System.Windows.Forms.CheckBox m_ctrlScreenShotCheckBox;
        private System.Windows.Forms.Button m_ctrlOKButton;
        private System.Windows.Forms.Button m_ctrlCancelButton;

        public CEmailForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The user's description, put before the report.
        /// </summary>
        public String addText
        {
            get
            {
                return m_ctrlTextBox.Text;
            }
        }

        /// <summary>
        /// True when the screenshot is to be attached.
        /// </summary>
        public bool screenShoot
        {
            get
            {
                return m_ctrlScreenShotCheckBox.Checked;
            }
        }

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.m_ctrlTextBox = new System.Windows.Forms.TextBox();
            this.m_ctrlScreenShotCheckBox = new System.Windows.Forms.CheckBox();
            this.m_ctrlOKButton = new System.Windows.Forms.Button();
            this.m_ctrlCancelButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Size = new System.Drawing.Size(392, 23);
            this.label1.Text = "Please describe what you did when the error occurred:";
            // 
            // m_ctrlTextBox
            // 
            this.m_ctrlTextBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ctrlTextBox.Location = new System.Drawing.Point(8, 34);
            this.m_ctrlTextBox.Multiline = true;
            this.m_ctrlTextBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.m_ctrlTextBox.Size = new System.Drawing.Size(392, 160);
            this.m_ctrlTextBox.TabIndex = 0;
            // 
            // m_ctrlScreenShotCheckBox
            // 
            this.m_ctrlScreenShotCheckBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.m_ctrlScreenShotCheckBox.Location = new System.Drawing.Point(8, 200);
            this.m_ctrlScreenShotCheckBox.Size = new System.Drawing.Size(392, 23);
            this.m_ctrlScreenShotCheckBox.TabIndex = 1;
            this.m_ctrlScreenShotCheckBox.Text = "Attach a screenshot";
            // 
            // m_ctrlOKButton
            // 
            this.m_ctrlOKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ctrlOKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.m_ctrlOKButton.Location = new System.Drawing.Point(244, 232);
            this.m_ctrlOKButton.Size = new System.Drawing.Size(75, 23);
            this.m_ctrlOKButton.TabIndex = 2;
            this.m_ctrlOKButton.Text = "OK";
            // 
            // m_ctrlCancelButton
            // 
            this.m_ctrlCancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.m_ctrlCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_ctrlCancelButton.Location = new System.Drawing.Point(325, 232);
            this.m_ctrlCancelButton.Size = new System.Drawing.Size(75, 23);
            this.m_ctrlCancelButton.TabIndex = 3;
            this.m_ctrlCancelButton.Text = "Cancel";
            // 
            // CEmailForm
            // 
            this.AcceptButton = this.m_ctrlOKButton;
            this.CancelButton = this.m_ctrlCancelButton;
            this.ClientSize = new System.Drawing.Size(408, 264);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_ctrlTextBox);
            this.Controls.Add(this.m_ctrlScreenShotCheckBox);
            this.Controls.Add(this.m_ctrlOKButton);
            this.Controls.Add(this.m_ctrlCancelButton);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Send an e-mail";
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
