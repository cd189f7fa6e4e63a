namespace VideoStreaming
{
    partial class View
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(View));
            this.Listen_btn = new System.Windows.Forms.Button();
            this.PortNumber = new System.Windows.Forms.TextBox();
            this.Msg = new System.Windows.Forms.Label();
            this.IPServer = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.InfoBox = new System.Windows.Forms.TextBox();
            this.printHeader = new System.Windows.Forms.CheckBox();
            this.label2 = new System.Windows.Forms.Label();
            this.Frame = new System.Windows.Forms.TextBox();
            this.reqBox = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Listen_btn
            // 
            this.Listen_btn.Location = new System.Drawing.Point(188, 35);
            this.Listen_btn.Name = "Listen_btn";
            this.Listen_btn.Size = new System.Drawing.Size(77, 29);
            this.Listen_btn.TabIndex = 0;
            this.Listen_btn.Text = "Listen";
            this.Listen_btn.UseVisualStyleBackColor = true;
            // 
            // PortNumber
            // 
            this.PortNumber.Location = new System.Drawing.Point(99, 40);
            this.PortNumber.Name = "PortNumber";
            this.PortNumber.Size = new System.Drawing.Size(71, 20);
            this.PortNumber.TabIndex = 2;
            this.PortNumber.Text = "3000";
            // 
            // Msg
            // 
            this.Msg.AutoSize = true;
            this.Msg.Location = new System.Drawing.Point(21, 43);
            this.Msg.Name = "Msg";
            this.Msg.Size = new System.Drawing.Size(72, 13);
            this.Msg.TabIndex = 4;
            this.Msg.Text = "Listen on Port";
            // 
            // IPServer
            // 
            this.IPServer.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.IPServer.Location = new System.Drawing.Point(123, 86);
            this.IPServer.Name = "IPServer";
            this.IPServer.Size = new System.Drawing.Size(142, 18);
            this.IPServer.TabIndex = 5;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(21, 87);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(91, 13);
            this.label3.TabIndex = 6;
            this.label3.Text = "Server IP address";
            // 
            // InfoBox
            // 
            this.InfoBox.BackColor = System.Drawing.Color.White;
            this.InfoBox.Location = new System.Drawing.Point(24, 145);
            this.InfoBox.Multiline = true;
            this.InfoBox.Name = "InfoBox";
            this.InfoBox.ReadOnly = true;
            this.InfoBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.InfoBox.Size = new System.Drawing.Size(441, 188);
            this.InfoBox.TabIndex = 7;
            this.InfoBox.TabStop = false;
            // 
            // printHeader
            // 
            this.printHeader.AutoSize = true;
            this.printHeader.Location = new System.Drawing.Point(335, 43);
            this.printHeader.Name = "printHeader";
            this.printHeader.Size = new System.Drawing.Size(110, 17);
            this.printHeader.TabIndex = 10;
            this.printHeader.Text = "Print RTP Header";
            this.printHeader.UseVisualStyleBackColor = true;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(319, 83);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(46, 13);
            this.label2.TabIndex = 9;
            this.label2.Text = "Frame #";
            this.label2.Visible = false;
            // 
            // Frame
            // 
            this.Frame.Location = new System.Drawing.Point(371, 81);
            this.Frame.Name = "Frame";
            this.Frame.ReadOnly = true;
            this.Frame.Size = new System.Drawing.Size(74, 20);
            this.Frame.TabIndex = 8;
            this.Frame.Text = "0";
            this.Frame.Visible = false;
            // 
            // reqBox
            // 
            this.reqBox.BackColor = System.Drawing.Color.White;
            this.reqBox.Location = new System.Drawing.Point(24, 376);
            this.reqBox.Multiline = true;
            this.reqBox.Name = "reqBox";
            this.reqBox.ReadOnly = true;
            this.reqBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.reqBox.Size = new System.Drawing.Size(441, 180);
            this.reqBox.TabIndex = 12;
            this.reqBox.TabStop = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(23, 358);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(81, 13);
            this.label4.TabIndex = 11;
            this.label4.Text = "Client Requests";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(27, 129);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(74, 13);
            this.label1.TabIndex = 13;
            this.label1.Text = "Server Status ";
            // 
            // View
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(495, 587);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.reqBox);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.printHeader);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.Frame);
            this.Controls.Add(this.InfoBox);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.IPServer);
            this.Controls.Add(this.Msg);
            this.Controls.Add(this.PortNumber);
            this.Controls.Add(this.Listen_btn);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "View";
            this.Text = "SE3314b-Video Streaming";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button Listen_btn;
        private System.Windows.Forms.TextBox PortNumber;
        private System.Windows.Forms.Label Msg;
        private System.Windows.Forms.Label IPServer;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox InfoBox;
        private System.Windows.Forms.CheckBox printHeader;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox Frame;
        private System.Windows.Forms.TextBox reqBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label1;
    }
}
