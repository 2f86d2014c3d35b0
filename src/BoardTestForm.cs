using System;
using System.Windows.Forms;

namespace MELRATIA
{
	public partial class BoardTestForm : Form
	{

		public BoardTestForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Export folder picked in this form; null until a folder is chosen or read from the saved
		/// settings.
		/// </summary>
		private string _exportDirectory;

		public string ExportDirectoryDefault
		{
			get
			{
				return Environment.GetFolderPath(Environment.SpecialFolder.Personal) + @"\ДПК\Export";
			}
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

		private void folderToolStripMenuItem_Click(object sender, EventArgs e)
		{
			try
			{
				var folder = new FolderBrowserDialog();
				folder.Description = "Путь к файлам";

				// An empty or null choice falls back to the default folder under the user's
				// documents.
				folder.SelectedPath = string.IsNullOrEmpty(_exportDirectory) ? ExportDirectoryDefault : _exportDirectory;
				if (folder.ShowDialog() == DialogResult.OK)
				{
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
				// Settings are read only when a previous close set the saved flag, so the first
				// run keeps the folder unset.
				Activate();
				// Считывание настроек
				if (!Properties.Settings.Default.BoardTestForm_Save)
					return;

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
				// The flag is set together with the folder so the next load knows the stored value
				// is valid.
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
