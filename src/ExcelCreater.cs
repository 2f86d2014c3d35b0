/*
 * Static helpers that turn raw sweep bytes into .xls sheets through XLSExport and write them under
 * SelectedPath. Each FormInfoStr variant splits the buffer evenly among its channels and decodes
 * 16-byte points of four floats. It gives each channel a block of seven lines: name, frequency,
 * input, two outputs and the two output-to-input ratios in decibels. File names carry no
 * timestamp, so each call overwrites the previous file. SelectedPath and the file names are static
 * and shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

using XLSExport;

namespace MELRATIA
{
	class ExcelCreater
	{
		/// <summary>
		/// Channel count; it also fixes the length of _chName.
		/// </summary>
		const int Adc12ChCount = 8;
		/// <summary>
		/// Bytes per point: four 4-byte floats.
		/// </summary>
		const int AfchSize = 16;

		/// <summary>
		/// Static, so changing it affects every later export in the process.
		/// </summary>
		public static string SelectedPath = @"c:\Test";

		public static string FileNameAFCh = @"afch.xls";
		public static string FileNameCalib = @"calib.xls";
		public static string FileNameSignal = @"signalform.xls";

		/// <summary>
		/// Indexed by channel number 0-7. The list variant of FormInfoStr looks names up through
		/// the entries of chEnabled.
		/// </summary>
		static string[] _chName = new string[Adc12ChCount] 
        {"V0_0", "A0_0", "V0_1", "A1", "S1", "V1", "S0_1", "S0_0"};

		/// <summary>
		/// One sweep point in buffer order: freq, dac, adc_range, adc_rms.
		/// </summary>
		private struct InfoAfch
		{
			public float freq;
			public float dac;
			public float adc_range;
			public float adc_rms;
		}
		private struct _AFCh
		{
			public InfoAfch[] value;
		}

		public static void FormInfoStr(Byte[] info)
		{
			ExcelDocument doc = new ExcelDocument();
			// Text cells use the ANSI code page of the current culture.
			doc.CodePage = CultureInfo.CurrentCulture.TextInfo.ANSICodePage;
			_AFCh[] _afch = new _AFCh[Adc12ChCount];
			// Points per channel, rounded down. For example, 1536 bytes give 1536/8/16 = 12
			// points, and leftover bytes are never read. The buffer holds all points of channel 0,
			// then all points of channel 1, and so on.
			int cnt = info.Length / Adc12ChCount / AfchSize;
			int offset = 0;
			for (int i = 0; i < Adc12ChCount; i++)
			{
				_afch[i].value = new InfoAfch[cnt];
				// Channel i takes the seven lines starting at first index i*7. Second index 0
				// holds labels and second indexes 1..cnt hold the points.
				doc[i * 7 + 0, 0].Value = _chName[i];
				doc[i * 7 + 1, 0].Value = "F";
				doc[i * 7 + 2, 0].Value = "Uin";
				doc[i * 7 + 3, 0].Value = "Uout_range";
				doc[i * 7 + 4, 0].Value = "Uout_rms";
				doc[i * 7 + 5, 0].Value = "Uout_range/Uin";
				doc[i * 7 + 6, 0].Value = "Uout_rms/Uin";
				for (int j = 0; j < cnt; j++)
				{
					_afch[i].value[j] = new InfoAfch();
					int b = 0;
					// BitConverter decodes in the machine's byte order, so the bytes are read as
					// little-endian floats on the usual Windows hardware.
					_afch[i].value[j].freq = BitConverter.ToSingle(new Byte[] { info[offset + b], info[offset + b + 1], info[offset + b + 2], info[offset + b + 3] }, 0); b += 4;
					_afch[i].value[j].dac = BitConverter.ToSingle(new Byte[] { info[offset + b], info[offset + b + 1], info[offset + b + 2], info[offset + b + 3] }, 0); b += 4;
					_afch[i].value[j].adc_range = BitConverter.ToSingle(new Byte[] { info[offset + b], info[offset + b + 1], info[offset + b + 2], info[offset + b + 3] }, 0); b += 4;
					_afch[i].value[j].adc_rms = BitConverter.ToSingle(new Byte[] { info[offset + b], info[offset + b + 1], info[offset + b + 2], info[offset + b + 3] }, 0); b += 4;
					// offset grows by 16 per point and is never reset, so channel i starts at byte
					// i*cnt*16.
					offset += b;
					doc[i * 7 + 1, j + 1].Value = _afch[i].value[j].freq;
					doc[i * 7 + 2, j + 1].Value = _afch[i].value[j].dac;
					doc[i * 7 + 3, j + 1].Value = _afch[i].value[j].adc_range;
					doc[i * 7 + 4, j + 1].Value = _afch[i].value[j].adc_rms;
					// Gain in decibels, 20*log10(out/in). For example, 0.5 out over 1.0 in gives
					// about -6.02. A zero dac value puts infinity or NaN in the cell instead of
					// throwing.
					doc[i * 7 + 5, j + 1].Value = 20 * Math.Log10(_afch[i].value[j].adc_range / _afch[i].value[j].dac);
					doc[i * 7 + 6, j + 1].Value = 20 * Math.Log10(_afch[i].value[j].adc_rms / _afch[i].value[j].dac);
				}
			}
			// Overwrites afch.xls on every run.
			CreateFile(FileNameAFCh, doc);
		}

		public static void FormInfoStr(Byte[] info, List<int> chEnabled)
		{
			ExcelDocument doc = new ExcelDocument();
			doc.CodePage = CultureInfo.CurrentCulture.TextInfo.ANSICodePage;
			// chEnabled holds channel indexes, and its count divides the buffer instead of 8. An
			// empty list makes the division throw DivideByZeroException.
			int chCount = chEnabled.Count;
			_AFCh[] _afch = new _AFCh[chCount];
			int cnt = info.Length / chCount / AfchSize;
			int offset = 0;
			for (int i = 0; i < chCount; i++)
			{
				_afch[i].value = new InfoAfch[cnt];
				// Each entry of chEnabled indexes _chName, so every entry must be in 0-7.
				doc[i * 7 + 0, 0].Value = _chName[chEnabled[i]];
				doc[i * 7 + 1, 0].Value = "F";
				doc[i * 7 + 2, 0].Value = "Uin";
				doc[i * 7 + 3, 0].Value = "Uout_range";
				doc[i * 7 + 4, 0].Value = "Uout_rms";
				doc[i * 7 + 5, 0].Value = "Uout_range/Uin";
				doc[i * 7 + 6, 0].Value = "Uout_rms/Uin";
				for (int j = 0; j < cnt; j++)
				{
					_afch[i].value[j] = new InfoAfch();
					int b = 0;
					_afch[i].value[j].freq = BitConverter.ToSingle(new Byte[] { info[offset + b], info[offset + b + 1], info[offset + b + 2], info[offset + b + 3] }, 0); b += 4;
					_afch[i].value[j].dac = BitConverter.ToSingle(new Byte[] { info[offset + b], info[offset + b + 1], info[offset + b + 2], info[offset + b + 3] }, 0); b += 4;
					_afch[i].value[j].adc_range = BitConverter.ToSingle(new Byte[] { info[offset + b], info[offset + b + 1], info[offset + b + 2], info[offset + b + 3] }, 0); b += 4;
					_afch[i].value[j].adc_rms = BitConverter.ToSingle(new Byte[] { info[offset + b], info[offset + b + 1], info[offset + b + 2], info[offset + b + 3] }, 0); b += 4;
					offset += b;
					doc[i * 7 + 1, j + 1].Value = _afch[i].value[j].freq;
					doc[i * 7 + 2, j + 1].Value = _afch[i].value[j].dac;
					doc[i * 7 + 3, j + 1].Value = _afch[i].value[j].adc_range;
					doc[i * 7 + 4, j + 1].Value = _afch[i].value[j].adc_rms;
					doc[i * 7 + 5, j + 1].Value = 20 * Math.Log10(_afch[i].value[j].adc_range / _afch[i].value[j].dac);
					doc[i * 7 + 6, j + 1].Value = 20 * Math.Log10(_afch[i].value[j].adc_rms / _afch[i].value[j].dac);
				}
			}
			CreateFile(FileNameAFCh, doc);
		}

		public static void FormInfoS_Str(Byte[] info)
		{
			ExcelDocument doc = new ExcelDocument();
			doc.CodePage = CultureInfo.CurrentCulture.TextInfo.ANSICodePage;
			// A fixed three-channel layout; the buffer must hold the channels in this order.
			string[] chName = new String[3] { "S0_1", "S0_0", "S1" };
			_AFCh[] _afch = new _AFCh[3];
			// For example, 576 bytes give 576/3/16 = 12 points per channel.
			int cnt = info.Length / 3 / AfchSize;
			int offset = 0;
			for (int i = 0; i < 3; i++)
			{
				_afch[i].value = new InfoAfch[cnt];
				doc[i * 7 + 0, 0].Value = chName[i];
				doc[i * 7 + 1, 0].Value = "F";
				doc[i * 7 + 2, 0].Value = "Uin";
				doc[i * 7 + 3, 0].Value = "Uout_range";
				doc[i * 7 + 4, 0].Value = "Uout_rms";
				doc[i * 7 + 5, 0].Value = "Uout_range/Uin";
				doc[i * 7 + 6, 0].Value = "Uout_rms/Uin";
				for (int j = 0; j < cnt; j++)
				{
					_afch[i].value[j] = new InfoAfch();
					int b = 0;
					_afch[i].value[j].freq = BitConverter.ToSingle(new Byte[] { info[offset + b], info[offset + b + 1], info[offset + b + 2], info[offset + b + 3] }, 0); b += 4;
					_afch[i].value[j].dac = BitConverter.ToSingle(new Byte[] { info[offset + b], info[offset + b + 1], info[offset + b + 2], info[offset + b + 3] }, 0); b += 4;
					_afch[i].value[j].adc_range = BitConverter.ToSingle(new Byte[] { info[offset + b], info[offset + b + 1], info[offset + b + 2], info[offset + b + 3] }, 0); b += 4;
					_afch[i].value[j].adc_rms = BitConverter.ToSingle(new Byte[] { info[offset + b], info[offset + b + 1], info[offset + b + 2], info[offset + b + 3] }, 0); b += 4;
					offset += b;
					doc[i * 7 + 1, j + 1].Value = _afch[i].value[j].freq;
					doc[i * 7 + 2, j + 1].Value = _afch[i].value[j].dac;
					doc[i * 7 + 3, j + 1].Value = _afch[i].value[j].adc_range;
					doc[i * 7 + 4, j + 1].Value = _afch[i].value[j].adc_rms;
					doc[i * 7 + 5, j + 1].Value = 20 * Math.Log10(_afch[i].value[j].adc_range / _afch[i].value[j].dac);
					doc[i * 7 + 6, j + 1].Value = 20 * Math.Log10(_afch[i].value[j].adc_rms / _afch[i].value[j].dac);
				}
			}
			// Written under its own fixed name, separate from FileNameAFCh.
			CreateFile("demoS.xls", doc);
		}

		private static void CreateFile(String fileName, ExcelDocument document)
		{
			// Creates the folder on first use so the FileStream below can open.
			if (!Directory.Exists(SelectedPath))
			{
				Directory.CreateDirectory(SelectedPath);
			}
			// FileMode.Create truncates an existing file of the same name.
			FileStream fileStream = new FileStream(SelectedPath + @"\" + fileName, FileMode.Create);
			document.Save(fileStream);
			fileStream.Close();
		}
	}
}
