/*
 * A window that sends a chosen .bin image to the device. It reads the whole file and checks its
 * size, then announces the upload with the size and a checksum. It waits for an acknowledgement
 * and then streams the image in blocks. The check box selects the old command layout. A failed
 * step disposes the device and reports in a message box.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace MELRATIA
{
	public partial class FirmwareForm : Form
	{
		/// <summary>
		/// Backed by the text box, so a path typed by hand works as well as one picked in the
		/// dialog.
		/// </summary>
		private String FileFirmwareName
		{
			get
			{
				return txtBoxFile.Text;
			}
			set
			{
				txtBoxFile.Text = value;
			}
		}
		public FirmwareForm()
		{
			InitializeComponent();
		}

		private void btnFile_Click(object sender, EventArgs e)
		{
			OpenFileDialog opnFileDialog = new OpenFileDialog();
			opnFileDialog.CheckFileExists = true;
			opnFileDialog.CheckPathExists = true;
			opnFileDialog.Filter = "bin files (*.bin)|*.bin";
			if (opnFileDialog.ShowDialog() == DialogResult.OK)
			{
				FileFirmwareName = opnFileDialog.FileName;
			}
		}

		private void btnUpdate_Click(object sender, EventArgs e)
		{
			if (String.IsNullOrEmpty(FileFirmwareName))
			{
				MessageBox.Show("Файл не выбран!");
				return;
			}
			FileStream fs;
			try
			{
				fs = new FileStream(FileFirmwareName, FileMode.Open, FileAccess.Read);
			}
			catch (Exception ex)
			{
				if (ex is FileNotFoundException)
				{
					MessageBox.Show("Файл не найден!");
				}
				else
				{
					MessageBox.Show("Файл не найден или имеет неверный формат!");
				}
				return;
			}
			long size = fs.Length;
			// 131072 bytes is the largest image the code accepts; larger files are rejected before
			// anything is sent.
			if (size > 131072)
			{
				fs.Close();
				MessageBox.Show("Размер файла превышает допустимый размер!", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			byte[] dataArr = new byte[size];
			fs.Read(dataArr, 0, (int)size);
			fs.Close();
			// The size goes as two 16-bit halves. For example, 70000 bytes give size1 = 4464 and
			// size2 = 1. Because the size is capped at 131072, size2 is at most 2.
			int size1 = (int)(size & 0xFFFF);
			int size2 = (int)((size >> 16) & 0xFFFF);
			// The same rotate-and-xor checksum used for command frames, taken over the whole
			// image.
			int crc = USBDevice.CalcCRC(dataArr, (int)size);
			int timeout = 0;
			USBDevice usbDevice = new USBDevice();
			// Checked selects the old layout, which puts each parameter high byte first.
			usbDevice.IsNewFormat = !chkBoxVer.Checked;
			if (!usbDevice.StartRead())
			{
				usbDevice.Dispose();
				MessageBox.Show("Прибор не подключен или не отвечает!");
				return;
			}
			if (!usbDevice.SendUsbCommand((int)TListCommand.cmdFirmwareUpgrade, size1, size2, crc, timeout))
			{
				usbDevice.Dispose();
				MessageBox.Show("Прибор не отвечает!");
				return;
			}
			if (!usbDevice.GetAnswer())
			{
				usbDevice.Dispose();
				MessageBox.Show("Прибор не отвечает!");
				return;
			}
			// Sends the image in 512-byte blocks; completion is reported only when the device took
			// every block.
			if (!usbDevice.TransferFirmware(dataArr, (int)size, 512))
			{
				usbDevice.Dispose();
				MessageBox.Show("Прибор не отвечает!");
				return;
			}
			usbDevice.Dispose();
			MessageBox.Show("Обновление завершено!");
		}
	}
}
