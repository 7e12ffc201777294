namespace Galrotor
{
    partial class Param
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Param));
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.reedParam16_button = new System.Windows.Forms.Button();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.readParam32_button = new System.Windows.Forms.Button();
            this.toolStrip1 = new System.Windows.Forms.ToolStrip();
            this.decView = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.hexView = new System.Windows.Forms.ToolStripButton();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Alignment = System.Windows.Forms.TabAlignment.Bottom;
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Location = new System.Drawing.Point(3, 3);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(785, 711);
            this.tabControl1.TabIndex = 24;
            this.tabControl1.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControl1_Selected);
            // 
            // tabPage1
            // 
            this.tabPage1.BackColor = System.Drawing.Color.LightGray;
            this.tabPage1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tabPage1.Controls.Add(this.reedParam16_button);
            this.tabPage1.Location = new System.Drawing.Point(4, 4);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage1.Size = new System.Drawing.Size(777, 685);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "16-bit";
            this.tabPage1.Click += new System.EventHandler(this.tabPage1_Click);
            // 
            // reedParam16_button
            // 
            this.reedParam16_button.BackColor = System.Drawing.Color.LightSkyBlue;
            this.reedParam16_button.Cursor = System.Windows.Forms.Cursors.Hand;
            this.reedParam16_button.FlatAppearance.BorderColor = System.Drawing.Color.DeepSkyBlue;
            this.reedParam16_button.Location = new System.Drawing.Point(6, 626);
            this.reedParam16_button.Name = "reedParam16_button";
            this.reedParam16_button.Size = new System.Drawing.Size(105, 51);
            this.reedParam16_button.TabIndex = 11;
            this.reedParam16_button.Text = "GÜNCELLE";
            this.reedParam16_button.UseVisualStyleBackColor = false;
            this.reedParam16_button.Click += new System.EventHandler(this.reedParam16_button_Click);
            // 
            // tabPage2
            // 
            this.tabPage2.BackColor = System.Drawing.Color.LightGray;
            this.tabPage2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.tabPage2.Controls.Add(this.readParam32_button);
            this.tabPage2.Location = new System.Drawing.Point(4, 4);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
            this.tabPage2.Size = new System.Drawing.Size(777, 685);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "32-bit  ";
            // 
            // readParam32_button
            // 
            this.readParam32_button.BackColor = System.Drawing.Color.LightSkyBlue;
            this.readParam32_button.Cursor = System.Windows.Forms.Cursors.Hand;
            this.readParam32_button.FlatAppearance.BorderColor = System.Drawing.Color.DeepSkyBlue;
            this.readParam32_button.Location = new System.Drawing.Point(6, 626);
            this.readParam32_button.Name = "readParam32_button";
            this.readParam32_button.Size = new System.Drawing.Size(105, 51);
            this.readParam32_button.TabIndex = 12;
            this.readParam32_button.Text = "GÜNCELLE";
            this.readParam32_button.UseVisualStyleBackColor = false;
            this.readParam32_button.Click += new System.EventHandler(this.readParam32_button_Click);
            // 
            // toolStrip1
            // 
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.decView,
            this.toolStripSeparator1,
            this.hexView});
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(954, 25);
            this.toolStrip1.TabIndex = 25;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // decView
            // 
            this.decView.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.decView.Image = ((System.Drawing.Image)(resources.GetObject("decView.Image")));
            this.decView.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.decView.Name = "decView";
            this.decView.Size = new System.Drawing.Size(23, 22);
            this.decView.Text = "toolStripButton1";
            this.decView.ToolTipText = "Decimal view";
            this.decView.Click += new System.EventHandler(this.decView_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // hexView
            // 
            this.hexView.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.hexView.Image = ((System.Drawing.Image)(resources.GetObject("hexView.Image")));
            this.hexView.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.hexView.Name = "hexView";
            this.hexView.Size = new System.Drawing.Size(23, 22);
            this.hexView.Text = "toolStripButton2";
            this.hexView.ToolTipText = "Hexadecimal view";
            this.hexView.Click += new System.EventHandler(this.hexView_Click);
            // 
            // Param
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.BackColor = System.Drawing.Color.WhiteSmoke;
            this.ClientSize = new System.Drawing.Size(954, 726);
            this.Controls.Add(this.toolStrip1);
            this.Controls.Add(this.tabControl1);
            this.Name = "Param";
            this.Text = "PARAMETERS";
            this.Shown += new System.EventHandler(this.Param_Shown);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TabControl tabControl1;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Button reedParam16_button;
        private System.Windows.Forms.Button readParam32_button;
        private System.Windows.Forms.ToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripButton decView;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton hexView;
    }
}
