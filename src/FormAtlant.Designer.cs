namespace MELRATIA
{
    partial class FormAtlant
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.btnInfo = new System.Windows.Forms.Button();
            this.tbLog = new System.Windows.Forms.TextBox();
            this.btnReadListZamer = new System.Windows.Forms.Button();
            this.btnReadData = new System.Windows.Forms.Button();
            this.lblType = new System.Windows.Forms.Label();
            this.lblID = new System.Windows.Forms.Label();
            this.txtBoxID = new System.Windows.Forms.TextBox();
            this.btnClear = new System.Windows.Forms.Button();
            this.cmbBoxType = new System.Windows.Forms.ComboBox();
            this.btnClearData = new System.Windows.Forms.Button();
            this.txtBoxType = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // btnInfo
            // 
            this.btnInfo.Location = new System.Drawing.Point(288, 12);
            this.btnInfo.Name = "btnInfo";
            this.btnInfo.Size = new System.Drawing.Size(99, 23);
            this.btnInfo.TabIndex = 0;
            this.btnInfo.Text = "Info";
            this.btnInfo.UseVisualStyleBackColor = true;
            this.btnInfo.Click += new System.EventHandler(this.btnInfo_Click);
            // 
            // tbLog
            // 
            this.tbLog.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.tbLog.Location = new System.Drawing.Point(12, 12);
            this.tbLog.Multiline = true;
            this.tbLog.Name = "tbLog";
            this.tbLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbLog.Size = new System.Drawing.Size(270, 513);
            this.tbLog.TabIndex = 2;
            // 
            // btnReadListZamer
            // 
            this.btnReadListZamer.Location = new System.Drawing.Point(288, 41);
            this.btnReadListZamer.Name = "btnReadListZamer";
            this.btnReadListZamer.Size = new System.Drawing.Size(99, 23);
            this.btnReadListZamer.TabIndex = 3;
            this.btnReadListZamer.Text = "ReadListZamer";
            this.btnReadListZamer.UseVisualStyleBackColor = true;
            this.btnReadListZamer.Click += new System.EventHandler(this.btnReadListZamer_Click);
            // 
            // btnReadData
            // 
            this.btnReadData.Location = new System.Drawing.Point(288, 70);
            this.btnReadData.Name = "btnReadData";
            this.btnReadData.Size = new System.Drawing.Size(99, 23);
            this.btnReadData.TabIndex = 4;
            this.btnReadData.Text = "ReadData";
            this.btnReadData.UseVisualStyleBackColor = true;
            this.btnReadData.Click += new System.EventHandler(this.btnReadData_Click);
            // 
            // lblType
            // 
            this.lblType.AutoSize = true;
            this.lblType.Location = new System.Drawing.Point(402, 76);
            this.lblType.Name = "lblType";
            this.lblType.Size = new System.Drawing.Size(31, 13);
            this.lblType.TabIndex = 7;
            this.lblType.Text = "Type";
            // 
            // lblID
            // 
            this.lblID.AutoSize = true;
            this.lblID.Location = new System.Drawing.Point(415, 102);
            this.lblID.Name = "lblID";
            this.lblID.Size = new System.Drawing.Size(18, 13);
            this.lblID.TabIndex = 9;
            this.lblID.Text = "ID";
            // 
            // txtBoxID
            // 
            this.txtBoxID.Location = new System.Drawing.Point(439, 99);
            this.txtBoxID.Name = "txtBoxID";
            this.txtBoxID.Size = new System.Drawing.Size(100, 20);
            this.txtBoxID.TabIndex = 8;
            // 
            // btnClear
            // 
            this.btnClear.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnClear.Location = new System.Drawing.Point(195, 531);
            this.btnClear.Name = "btnClear";
            this.btnClear.Size = new System.Drawing.Size(87, 23);
            this.btnClear.TabIndex = 10;
            this.btnClear.Text = "Очистить лог";
            this.btnClear.UseVisualStyleBackColor = true;
            this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
            // 
            // cmbBoxType
            // 
            this.cmbBoxType.FormattingEnabled = true;
            this.cmbBoxType.Location = new System.Drawing.Point(439, 73);
            this.cmbBoxType.Name = "cmbBoxType";
            this.cmbBoxType.Size = new System.Drawing.Size(100, 21);
            this.cmbBoxType.TabIndex = 11;
            // 
            // btnClearData
            // 
            this.btnClearData.Location = new System.Drawing.Point(288, 140);
            this.btnClearData.Name = "btnClearData";
            this.btnClearData.Size = new System.Drawing.Size(99, 23);
            this.btnClearData.TabIndex = 12;
            this.btnClearData.Text = "Clear";
            this.btnClearData.UseVisualStyleBackColor = true;
            this.btnClearData.Click += new System.EventHandler(this.btnClearData_Click);
            // 
            // txtBoxType
            // 
            this.txtBoxType.Location = new System.Drawing.Point(439, 47);
            this.txtBoxType.Name = "txtBoxType";
            this.txtBoxType.Size = new System.Drawing.Size(100, 20);
            this.txtBoxType.TabIndex = 13;
            // 
            // FormAtlant
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(551, 555);
            this.Controls.Add(this.txtBoxType);
            this.Controls.Add(this.btnClearData);
            this.Controls.Add(this.cmbBoxType);
            this.Controls.Add(this.btnClear);
            this.Controls.Add(this.lblID);
            this.Controls.Add(this.txtBoxID);
            this.Controls.Add(this.lblType);
            this.Controls.Add(this.btnReadData);
            this.Controls.Add(this.btnReadListZamer);
            this.Controls.Add(this.tbLog);
            this.Controls.Add(this.btnInfo);
            this.Name = "FormAtlant";
            this.Text = "FormAtlant";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnInfo;
        private System.Windows.Forms.TextBox tbLog;
        private System.Windows.Forms.Button btnReadListZamer;
        private System.Windows.Forms.Button btnReadData;
        private System.Windows.Forms.Label lblType;
        private System.Windows.Forms.Label lblID;
        private System.Windows.Forms.TextBox txtBoxID;
        private System.Windows.Forms.Button btnClear;
        private System.Windows.Forms.ComboBox cmbBoxType;
        private System.Windows.Forms.Button btnClearData;
        private System.Windows.Forms.TextBox txtBoxType;
    }
}
