namespace MELRATIA
{
	partial class FirmwareForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FirmwareForm));
			this.btnUpdate = new System.Windows.Forms.Button();
			this.btnFile = new System.Windows.Forms.Button();
			this.txtBoxFile = new System.Windows.Forms.TextBox();
			this.lblFile = new System.Windows.Forms.Label();
			this.chkBoxVer = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// btnUpdate
			// 
			this.btnUpdate.Image = ((System.Drawing.Image)(resources.GetObject("btnUpdate.Image")));
			this.btnUpdate.Location = new System.Drawing.Point(141, 83);
			this.btnUpdate.Name = "btnUpdate";
			this.btnUpdate.Size = new System.Drawing.Size(123, 60);
			this.btnUpdate.TabIndex = 0;
			this.btnUpdate.Text = "Обновить программу прибора";
			this.btnUpdate.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageBeforeText;
			this.btnUpdate.UseVisualStyleBackColor = true;
			this.btnUpdate.Click += new System.EventHandler(this.btnUpdate_Click);
			// 
			// btnFile
			// 
			this.btnFile.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnFile.Location = new System.Drawing.Point(362, 16);
			this.btnFile.Name = "btnFile";
			this.btnFile.Size = new System.Drawing.Size(25, 23);
			this.btnFile.TabIndex = 1;
			this.btnFile.Text = "...";
			this.btnFile.UseVisualStyleBackColor = true;
			this.btnFile.Click += new System.EventHandler(this.btnFile_Click);
			// 
			// txtBoxFile
			// 
			this.txtBoxFile.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.txtBoxFile.Location = new System.Drawing.Point(57, 18);
			this.txtBoxFile.Name = "txtBoxFile";
			this.txtBoxFile.Size = new System.Drawing.Size(306, 20);
			this.txtBoxFile.TabIndex = 2;
			// 
			// lblFile
			// 
			this.lblFile.AutoSize = true;
			this.lblFile.Location = new System.Drawing.Point(12, 21);
			this.lblFile.Name = "lblFile";
			this.lblFile.Size = new System.Drawing.Size(39, 13);
			this.lblFile.TabIndex = 3;
			this.lblFile.Text = "Файл:";
			// 
			// chkBoxVer
			// 
			this.chkBoxVer.AutoSize = true;
			this.chkBoxVer.Location = new System.Drawing.Point(15, 53);
			this.chkBoxVer.Name = "chkBoxVer";
			this.chkBoxVer.Size = new System.Drawing.Size(126, 17);
			this.chkBoxVer.TabIndex = 4;
			this.chkBoxVer.Text = "Версия прибора 1.0";
			this.chkBoxVer.UseVisualStyleBackColor = true;
			// 
			// FirmwareForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(396, 155);
			this.Controls.Add(this.chkBoxVer);
			this.Controls.Add(this.lblFile);
			this.Controls.Add(this.txtBoxFile);
			this.Controls.Add(this.btnFile);
			this.Controls.Add(this.btnUpdate);
			this.Name = "FirmwareForm";
			this.Text = "ELLALIX-Вибро";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Button btnUpdate;
		private System.Windows.Forms.Button btnFile;
		private System.Windows.Forms.TextBox txtBoxFile;
		private System.Windows.Forms.Label lblFile;
		private System.Windows.Forms.CheckBox chkBoxVer;
	}
}
