namespace Bentley.Plant.Utilities
{
    partial class AllowPlacementDetailDailog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lst_Attributes = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
            this.cmd_AllowPlacement = new System.Windows.Forms.Button();
            this.cmd_CancelButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // lst_Attributes
            // 
            this.lst_Attributes.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2,
            this.columnHeader3});
            this.lst_Attributes.FullRowSelect = true;
            this.lst_Attributes.GridLines = true;
            this.lst_Attributes.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.lst_Attributes.Location = new System.Drawing.Point(5, 63);
            this.lst_Attributes.Name = "lst_Attributes";
            this.lst_Attributes.Size = new System.Drawing.Size(509, 85);
            this.lst_Attributes.TabIndex = 0;
            this.lst_Attributes.UseCompatibleStateImageBehavior = false;
            this.lst_Attributes.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "";
            this.columnHeader1.Width = 166;
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Component 1 Properties";
            this.columnHeader2.Width = 155;
            // 
            // columnHeader3
            // 
            this.columnHeader3.Text = "Component 2 Properties";
            this.columnHeader3.Width = 173;
            // 
            // cmd_AllowPlacement
            // 
            this.cmd_AllowPlacement.Location = new System.Drawing.Point(259, 154);
            this.cmd_AllowPlacement.Name = "cmd_AllowPlacement";
            this.cmd_AllowPlacement.Size = new System.Drawing.Size(126, 29);
            this.cmd_AllowPlacement.TabIndex = 1;
            this.cmd_AllowPlacement.Text = "&Allow Placement";
            this.cmd_AllowPlacement.UseVisualStyleBackColor = true;
            this.cmd_AllowPlacement.Click += new System.EventHandler(this.cmd_AllowPlacement_Click);
            // 
            // cmd_CancelButton
            // 
            this.cmd_CancelButton.Location = new System.Drawing.Point(391, 154);
            this.cmd_CancelButton.Name = "cmd_CancelButton";
            this.cmd_CancelButton.Size = new System.Drawing.Size(123, 29);
            this.cmd_CancelButton.TabIndex = 2;
            this.cmd_CancelButton.Text = "&Cancel Placement";
            this.cmd_CancelButton.UseVisualStyleBackColor = true;
            this.cmd_CancelButton.Click += new System.EventHandler(this.cmd_CancelButton_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(5, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(509, 51);
            this.label1.TabIndex = 3;
            this.label1.Text = "label1";
            // 
            // AllowPlacementDetailDailog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(519, 188);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cmd_CancelButton);
            this.Controls.Add(this.cmd_AllowPlacement);
            this.Controls.Add(this.lst_Attributes);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AllowPlacementDetailDailog";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Component Compatibility Check Failed";
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.ListView lst_Attributes;
        private System.Windows.Forms.Button cmd_AllowPlacement;
        private System.Windows.Forms.Button cmd_CancelButton;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.Label label1;
    }
}
