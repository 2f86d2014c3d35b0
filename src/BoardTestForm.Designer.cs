namespace MELRATIA
{
	partial class BoardTestForm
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
			this.label1 = new System.Windows.Forms.Label();
			this.tbBoardName = new System.Windows.Forms.TextBox();
			this.tbLog = new System.Windows.Forms.TextBox();
			this.btnExit = new System.Windows.Forms.Button();
			this.btnClear = new System.Windows.Forms.Button();
			this.btnAfch = new System.Windows.Forms.Button();
			this.btnAch = new System.Windows.Forms.Button();
			this.btnFram = new System.Windows.Forms.Button();
			this.btnWriteDevNum = new System.Windows.Forms.Button();
			this.btnDownloadAFCh = new System.Windows.Forms.Button();
			this.btnDownloadACh = new System.Windows.Forms.Button();
			this.btnInfo = new System.Windows.Forms.Button();
			this.grBoxTest = new System.Windows.Forms.GroupBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.menuStrip1 = new System.Windows.Forms.MenuStrip();
			this.settingsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.folderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.grBoxTest.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.menuStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 34);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(94, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "Название платы:";
			// 
			// tbBoardName
			// 
			this.tbBoardName.Location = new System.Drawing.Point(112, 31);
			this.tbBoardName.Name = "tbBoardName";
			this.tbBoardName.Size = new System.Drawing.Size(334, 20);
			this.tbBoardName.TabIndex = 1;
			// 
			// tbLog
			// 
			this.tbLog.Location = new System.Drawing.Point(194, 57);
			this.tbLog.Multiline = true;
			this.tbLog.Name = "tbLog";
			this.tbLog.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.tbLog.Size = new System.Drawing.Size(252, 219);
			this.tbLog.TabIndex = 2;
			// 
			// btnExit
			// 
			this.btnExit.Location = new System.Drawing.Point(371, 282);
			this.btnExit.Name = "btnExit";
			this.btnExit.Size = new System.Drawing.Size(75, 23);
			this.btnExit.TabIndex = 5;
			this.btnExit.Text = "Выход";
			this.btnExit.UseVisualStyleBackColor = true;
			this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
			// 
			// btnClear
			// 
			this.btnClear.Location = new System.Drawing.Point(282, 282);
			this.btnClear.Name = "btnClear";
			this.btnClear.Size = new System.Drawing.Size(83, 23);
			this.btnClear.TabIndex = 4;
			this.btnClear.Text = "Очистить лог";
			this.btnClear.UseVisualStyleBackColor = true;
			this.btnClear.Click += new System.EventHandler(this.btnClear_Click);
			// 
			// btnAfch
			// 
			this.btnAfch.Location = new System.Drawing.Point(6, 19);
			this.btnAfch.Name = "btnAfch";
			this.btnAfch.Size = new System.Drawing.Size(75, 23);
			this.btnAfch.TabIndex = 6;
			this.btnAfch.Text = "АЧХ";
			this.btnAfch.UseVisualStyleBackColor = true;
			this.btnAfch.Click += new System.EventHandler(this.btnAfch_Click);
			// 
			// btnAch
			// 
			this.btnAch.Location = new System.Drawing.Point(6, 48);
			this.btnAch.Name = "btnAch";
			this.btnAch.Size = new System.Drawing.Size(75, 23);
			this.btnAch.TabIndex = 7;
			this.btnAch.Text = "АХ";
			this.btnAch.UseVisualStyleBackColor = true;
			this.btnAch.Click += new System.EventHandler(this.btnAch_Click);
			// 
			// btnFram
			// 
			this.btnFram.Location = new System.Drawing.Point(6, 77);
			this.btnFram.Name = "btnFram";
			this.btnFram.Size = new System.Drawing.Size(75, 23);
			this.btnFram.TabIndex = 8;
			this.btnFram.Text = "FRAM";
			this.btnFram.UseVisualStyleBackColor = true;
			this.btnFram.Click += new System.EventHandler(this.btnFram_Click);
			// 
			// btnWriteDevNum
			// 
			this.btnWriteDevNum.Location = new System.Drawing.Point(6, 73);
			this.btnWriteDevNum.Name = "btnWriteDevNum";
			this.btnWriteDevNum.Size = new System.Drawing.Size(85, 46);
			this.btnWriteDevNum.TabIndex = 11;
			this.btnWriteDevNum.Text = "Изменить № прибора";
			this.btnWriteDevNum.UseVisualStyleBackColor = true;
			this.btnWriteDevNum.Click += new System.EventHandler(this.btnWriteDevNum_Click);
			// 
			// btnDownloadAFCh
			// 
			this.btnDownloadAFCh.Location = new System.Drawing.Point(87, 19);
			this.btnDownloadAFCh.Name = "btnDownloadAFCh";
			this.btnDownloadAFCh.Size = new System.Drawing.Size(75, 23);
			this.btnDownloadAFCh.TabIndex = 16;
			this.btnDownloadAFCh.Text = "Скачать";
			this.btnDownloadAFCh.UseVisualStyleBackColor = true;
			this.btnDownloadAFCh.Click += new System.EventHandler(this.btnDownloadAFCh_Click);
			// 
			// btnDownloadACh
			// 
			this.btnDownloadACh.Location = new System.Drawing.Point(87, 48);
			this.btnDownloadACh.Name = "btnDownloadACh";
			this.btnDownloadACh.Size = new System.Drawing.Size(75, 23);
			this.btnDownloadACh.TabIndex = 17;
			this.btnDownloadACh.Text = "Скачать";
			this.btnDownloadACh.UseVisualStyleBackColor = true;
			this.btnDownloadACh.Click += new System.EventHandler(this.btnDownloadACh_Click);
			// 
			// btnInfo
			// 
			this.btnInfo.Location = new System.Drawing.Point(6, 19);
			this.btnInfo.Name = "btnInfo";
			this.btnInfo.Size = new System.Drawing.Size(85, 48);
			this.btnInfo.TabIndex = 18;
			this.btnInfo.Text = "Информация о приборе";
			this.btnInfo.UseVisualStyleBackColor = true;
			this.btnInfo.Click += new System.EventHandler(this.btnInfo_Click);
			// 
			// grBoxTest
			// 
			this.grBoxTest.Controls.Add(this.btnAfch);
			this.grBoxTest.Controls.Add(this.btnAch);
			this.grBoxTest.Controls.Add(this.btnDownloadACh);
			this.grBoxTest.Controls.Add(this.btnFram);
			this.grBoxTest.Controls.Add(this.btnDownloadAFCh);
			this.grBoxTest.Location = new System.Drawing.Point(15, 57);
			this.grBoxTest.Name = "grBoxTest";
			this.grBoxTest.Size = new System.Drawing.Size(173, 108);
			this.grBoxTest.TabIndex = 19;
			this.grBoxTest.TabStop = false;
			this.grBoxTest.Text = "Тесты";
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.btnInfo);
			this.groupBox1.Controls.Add(this.btnWriteDevNum);
			this.groupBox1.Location = new System.Drawing.Point(15, 176);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(173, 125);
			this.groupBox1.TabIndex = 20;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Данные с прибора";
			// 
			// menuStrip1
			// 
			this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.settingsToolStripMenuItem});
			this.menuStrip1.Location = new System.Drawing.Point(0, 0);
			this.menuStrip1.Name = "menuStrip1";
			this.menuStrip1.Size = new System.Drawing.Size(455, 24);
			this.menuStrip1.TabIndex = 21;
			this.menuStrip1.Text = "menuStrip1";
			// 
			// settingsToolStripMenuItem
			// 
			this.settingsToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.folderToolStripMenuItem});
			this.settingsToolStripMenuItem.Name = "settingsToolStripMenuItem";
			this.settingsToolStripMenuItem.Size = new System.Drawing.Size(79, 20);
			this.settingsToolStripMenuItem.Text = "Настройки";
			// 
			// folderToolStripMenuItem
			// 
			this.folderToolStripMenuItem.Name = "folderToolStripMenuItem";
			this.folderToolStripMenuItem.Size = new System.Drawing.Size(174, 22);
			this.folderToolStripMenuItem.Text = "Выходной каталог";
			this.folderToolStripMenuItem.Click += new System.EventHandler(this.folderToolStripMenuItem_Click);
			// 
			// BoardTestForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(455, 312);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.grBoxTest);
			this.Controls.Add(this.btnExit);
			this.Controls.Add(this.btnClear);
			this.Controls.Add(this.tbLog);
			this.Controls.Add(this.tbBoardName);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.menuStrip1);
			this.MainMenuStrip = this.menuStrip1;
			this.Name = "BoardTestForm";
			this.Text = "Проверка платы";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.BoardTestForm_FormClosing);
			this.Load += new System.EventHandler(this.BoardTestForm_Load);
			this.grBoxTest.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.menuStrip1.ResumeLayout(false);
			this.menuStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox tbBoardName;
		private System.Windows.Forms.TextBox tbLog;
		private System.Windows.Forms.Button btnExit;
		private System.Windows.Forms.Button btnClear;
		private System.Windows.Forms.Button btnAfch;
		private System.Windows.Forms.Button btnAch;
		private System.Windows.Forms.Button btnFram;
		private System.Windows.Forms.Button btnWriteDevNum;
		private System.Windows.Forms.Button btnDownloadAFCh;
		private System.Windows.Forms.Button btnDownloadACh;
		private System.Windows.Forms.Button btnInfo;
		private System.Windows.Forms.GroupBox grBoxTest;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.MenuStrip menuStrip1;
		private System.Windows.Forms.ToolStripMenuItem settingsToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem folderToolStripMenuItem;
	}
}
