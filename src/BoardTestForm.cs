/*
 * A window for checking a board over USB. It keeps one device object, set to the new command
 * layout, and each button runs a short exchange with it, writing results and progress to the log
 * box. Every device action first opens the adapter through StartRead and stops with a log line if
 * that fails. Test buttons send a run command and then wait in ReadPercent, which passes each
 * progress frame through the PercentInfoChanged event into the log. Download buttons point the
 * device at the export folder before a reader writes the spreadsheet there. The export folder is
 * loaded from settings on Load and saved on closing.
 */
using System;
using System.Windows.Forms;

namespace MELRATIA
{
	public partial class BoardTestForm : Form
	{

		/// <summary>
		/// The one device object for the form's lifetime. Each button reuses it, and StartRead
		/// replaces its adapter when that adapter is missing or closed.
		/// </summary>
		private USBDevice _device;

		public BoardTestForm()
		{
			InitializeComponent();

			_device = new USBDevice();
			// The new layout puts each command parameter low byte first; see SendUsbCommand.
			_device.IsNewFormat = true;
			// Subscribed before any test runs, so percent frames read during ReadPercent reach the
			// log.
			_device.PercentInfoChanged += new PercentInfoChangedEventHandler(device_PercentInfoChanged);
		}

		/// <summary>
		/// Null until a folder is chosen in the dialog or loaded from settings.
		/// </summary>
		private string _exportDirectory;

		public string ExportDirectoryDefault
		{
			get
			{
				// Built by concatenation with a backslash, so the path uses Windows separators.
				return Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\ДПК\Export";
			}
		}

		/// <summary>
		/// The chosen export folder; an empty or null choice falls back to the default folder under
		/// the user's documents.
		/// </summary>
		private string ExportDirectory
		{
			get
			{
				return string.IsNullOrEmpty(_exportDirectory) ? ExportDirectoryDefault : _exportDirectory;
			}
		}

		private void TraceMsg(string sMsg)
		{
			// Appends instead of replacing, so the log keeps growing until the clear button is
			// pressed.
			tbLog.AppendText(sMsg + Environment.NewLine);
		}

		/// <summary>
		/// Opens the device, logging when it does not answer.
		/// </summary>
		private bool StartRead()
		{
			if (_device.StartRead())
				return true;
			TraceMsg("Прибор не отвечает");
			return false;
		}

		/// <summary>
		/// Starts a test on the device and logs its progress until the device reports the end.
		/// </summary>
		private void RunTest(TListCommand command)
		{
			if (!StartRead())
				return;
			_device.SendUsbCommand((int)command, 0, 0, 0, 0);
			// Returns on the first read that is not a progress frame. Percentages reach the log
			// through the event before "Успешно" is written.
			_device.ReadPercent();
			TraceMsg("Успешно");
		}

		/// <summary>
		/// Reads a test's results from the device into a file in the export folder.
		/// </summary>
		private void Download(TListCommand command, Action read)
		{
			if (!StartRead())
				return;
			// Set before the read, so the device's CreateFile writes into the chosen folder and
			// creates it if it is missing.
			_device.SelectedPath = ExportDirectory;
			_device.SendUsbCommand((int)command, 0, 0, 0, 0);
			read();
			// Logs the folder, not the file. The device builds the file name itself from a base
			// name and a timestamp.
			TraceMsg(_device.SelectedPath);
		}

		private void device_PercentInfoChanged(object sender, PercentInfoChangedEventArgs e)
		{
			// Runs on the thread that raises the event. Here that is the UI thread, because
			// ReadPercent is called from button handlers.
			TraceMsg(e.Percent + "%");
		}
		#region Обработка кнопок

		private void btnExit_Click(object sender, EventArgs e)
		{
			Close();
		}

		private void btnClear_Click(object sender, EventArgs e)
		{
			tbLog.Clear();
		}

		private void btnInfo_Click(object sender, EventArgs e)
		{
			if (!StartRead())
				return;
			// COMMAND_INFO carries the code of cmdTestPribor, and the 64-byte reply is read right
			// after it.
			_device.SendUsbCommand((int)USBDevice._USBC.COMMAND_INFO, 0, 0, 0, 0);
			InfoDevice infDev = new InfoDevice();
			// GetInfoWithDevice replaces infDev through the ref parameter before it reads the
			// reply.
			if (_device.GetInfoWithDevice(ref infDev))
			{
				TraceMsg(string.Format("    Device type: {0}", Convert.ToString(infDev.DevType, 10)));
				TraceMsg(string.Format("    Device №: {0}", Convert.ToString(infDev.DevNumber, 10)));
				// Prints DevVersion before BoardVersion. For example, a packed value of 203 prints
				// as "2.3".
				TraceMsg(string.Format("    Version: {1}.{0}", Convert.ToString(infDev.BoardVersion, 10),
					Convert.ToString(infDev.DevVersion, 10)));
				TraceMsg(string.Format("    Protokol: {0}", Convert.ToString(infDev.ProtokolVer, 10)));
			}
			else
			{
				TraceMsg("Во время получения информации, произошла ошибка");
			}
		}

		private void btnAfch_Click(object sender, EventArgs e)
		{
			RunTest(TListCommand.cmdAFChRun);
		}

		private void btnDownloadAFCh_Click(object sender, EventArgs e)
		{
			Download(TListCommand.cmdAFChRead, _device.ReadAfch);
		}

		private void btnAch_Click(object sender, EventArgs e)
		{
			RunTest(TListCommand.cmdAChRun);
		}

		private void btnDownloadACh_Click(object sender, EventArgs e)
		{
			Download(TListCommand.cmdAChRead, _device.ReadCalibreData);
		}

		private void btnFram_Click(object sender, EventArgs e)
		{
			if (!StartRead())
				return;
			_device.SendUsbCommand((int)TListCommand.cmdFramTestRun, 0, 0, 0, 0);
			// GetAnswer reads a 20-byte reply and compares it with a fixed acknowledgement
			// pattern. A short read or any other reply is logged as no answer.
			TraceMsg(_device.GetAnswer() ? "Успешно" : "Прибор не отвечает");
		}

		private void btnWriteDevNum_Click(object sender, EventArgs e)
		{
			if (!StartRead())
				return;
			uint number;
			try
			{
				// Empty text, non-digits, a negative number or a value above the uint range all
				// throw and end in the catch. For example, 70000 is then sent as the halves 4464
				// and 1.
				number = Convert.ToUInt32(tbBoardName.Text);
			}
			catch (Exception)
			{
				TraceMsg("Введите корректный номер");
				return;
			}
			// The number goes as its low and high 16-bit halves.
			_device.SendUsbCommand((int)TListCommand.cmdDevNumWrite, (int)(number & 0xFFFF), (int)(number >> 16), 0, 0);
			TraceMsg(_device.GetAnswer() ? "Успешно" : "Прибор не отвечает");
		}

		private void folderToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				var folder = new FolderBrowserDialog();
				folder.Description = "Путь к файлам";

				// Opens the dialog at the current folder, which is the default folder when none
				// was chosen.
				folder.SelectedPath = ExportDirectory;
				if (folder.ShowDialog() == DialogResult.OK)
				{
					// Only an OK result replaces the folder, so cancelling keeps the previous
					// choice.
					_exportDirectory = folder.SelectedPath;
				}
			}
			catch (Exception)
			{
			}
		}

		#endregion

		#region Запись/чтение настроек

		private void BoardTestForm_Load(object sender, EventArgs e)
		{
			try
			{
				Activate();
				// Считывание настроек
				if (!Properties.Settings.Default.BoardTestForm_Save)
					return;

				// Reached only when the save flag is set, and a completed close sets it. On a
				// first run the default folder therefore applies.
				_exportDirectory = Properties.Settings.Default.BoardTestForm_ExportDir;
			}
			catch (Exception)
			{
			}
		}

		private void BoardTestForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			try
			{
				// Сохранение настроек
				Properties.Settings.Default.BoardTestForm_ExportDir = _exportDirectory;
				// Set so the next Load reads the folder back. An empty or missing folder falls
				// back to the default through ExportDirectory.
				Properties.Settings.Default.BoardTestForm_Save = true;
				Properties.Settings.Default.Save();
			}
			catch (Exception)
			{
			}
		}
		#endregion
	}
}
