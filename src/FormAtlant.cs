/*
 * Reads measurements from a USB device and prints them into the log box. Each button handler first
 * calls StartRead, then sends a command with SendUsbCommand and reads the reply from the shared
 * _device. ReadData collects payload from numbered blocks into the form-level _dataBytes buffer
 * and parses it only when exactly _measureSize bytes have arrived. Parsing goes through
 * ConvertData, which calls ConvertHeader for the 64-byte header and then walks the fixed-size
 * sections in eDataType order, checking each present section's CRC. All output passes through
 * TraceMsg, so it can be called from any thread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace MELRATIA
{
    public partial class FormAtlant : Form
    {
        #region consts

        /// ================ consts ================

        const int _measureSize = 4968;

        #endregion

        #region structs
        /// =================== structs =================== 

        class cHeaderData
        {
            /// <summary>
            /// Fields follow the header's byte layout in order: ID 0-1, MiddleLine 2-3, Types 4,
            /// Range 5, Parameter 6, res1 7, Duration 8-11, Coef 12-15, AdcCount 16-17, SpectrCount
            /// 18-19, reserved 20-55, CRC 56-63, for 64 bytes in all.
            /// </summary>
            public ushort ID;
            public ushort MiddleLine;
            public byte Types;
            public byte Range;
            public byte Parameter;
            public byte res1;
            public float Duration;
            public float Coef;
            public ushort AdcCount;
            public ushort SpectrCount;
            public byte[] reserved = new byte[36];
            /// <summary>
            /// One CRC per eDataType section, indexed the same way as the Types bits.
            /// </summary>
            public ushort[] CRC = new ushort[4];
        }

        class cRMSData
        {
            public float Rms;
            public cHeaderData Header = new cHeaderData();
        }

        class cSignalData
        {
            public cHeaderData Header = new cHeaderData();
            /// <summary>
            /// 2048 ushort samples take 4096 bytes, which is the Signal length in _dataLens.
            /// </summary>
            public ushort[] AdcBuf = new ushort[2048];
        }

        class cSpectrumData
        {
            public cHeaderData Header = new cHeaderData();
            /// <summary>
            /// 400 ushort values take 800 bytes, which is the Spectr length in _dataLens; each
            /// value is the amplitude times ten, and ConvertData divides it by 10.0.
            /// </summary>
            public ushort[] SpectrAmplx10 = new ushort[400];
        }

        class cExcData
        {
            public float Exc;
            public cHeaderData Header = new cHeaderData();
        }
        #endregion

        #region enums
        /// ================== enums ================== 

        enum eDataType
        {
            /// <summary>
            /// The order of these members sets both the bit number in the Types mask and the order
            /// of the sections after the header, so reordering them would misread stored data.
            /// </summary>
            RMS_DataType,
            Signal_DataType,
            Spectr_DataType,
            Exc_DataType,
            /// <summary>
            /// Not a data type: its value, 4, sizes the arrays that are indexed by data type.
            /// </summary>
            Count_DataType
        }

        enum eFrRangeTypes
        {
            /// <summary>
            /// The order matches _frTypesStr, so header.Range selects its label by position.
            /// </summary>
            HighRange,
            LowRange
        }

        enum eParameterTypes
        {
            /// <summary>
            /// The order matches _parTypesStr, which header.Parameter indexes directly.
            /// </summary>
            A = 0,
            V,
            S
        }
        #endregion

        #region Delegates

        /// <summary>
        /// Lets SafeLogText pass itself to Control.Invoke when called off the UI thread.
        /// </summary>
        delegate void safeLogTextCallBack(string sMsg);

        #endregion

        #region Variables
        /// ================ Variables ================

        string[] _parTypesStr = new string[3] {"A", "V", "S" };
        /// <summary>
        /// Index 0 is the high range and index 1 the low range, as in eFrRangeTypes.
        /// </summary>
        string[] _frTypesStr = new string[2] { "10 - 1000 Hz", "1 - 200 Hz" };
        /// <summary>
        /// Also fills cmbBoxType in the constructor.
        /// </summary>
        string[] _dataTypesStr = new string[(int)eDataType.Count_DataType] { "RMS", "Signal", "Spectr", "Exc" };

        /// <summary>
        /// Shared across ReadData clicks; the copy index restarts at 0 on each click, so bytes left
        /// from an earlier read remain until they are overwritten.
        /// </summary>
        byte[] _dataBytes = new byte[_measureSize];
        /// <summary>
        /// Byte length of each section after the header, in eDataType order; ConvertData adds these
        /// up to find each section's offset.
        /// </summary>
        int[] _dataLens = new int[(int)eDataType.Count_DataType] { 4, 
                                                                      4096,
                                                                      800,
                                                                      4};
        USBDevice _device;

        #endregion

        #region Ctor

        public FormAtlant()
        {
            InitializeComponent();

            _device = new USBDevice();
            // Set before any command is sent, so every request made by this form uses this
            // setting.
            _device.IsNewFormat = true;
            cmbBoxType.Items.AddRange(_dataTypesStr);
        }

        #endregion

        #region Functions

        void SafeLogText(string sMsg)
        {
            if (this.tbLog.InvokeRequired)
            {
                safeLogTextCallBack d = new safeLogTextCallBack(SafeLogText);
                // Invoke blocks until the UI thread has appended the text, so the text keeps the
                // order in which it was logged.
                this.Invoke(d, new object[] { sMsg });
            }
            else
            {
                this.tbLog.AppendText(sMsg);
            }
        }

        public void TraceMsg(string sMsg)
        {
            SafeLogText(sMsg);
            // Sent as a second append, so two threads logging at once could interleave a message
            // and its line break.
            SafeLogText(Environment.NewLine);
        }
        /// <summary>
        /// Оьертка для бинарного сериализатора
        /// </summary>
        public static byte[] Serialze(object source)
        {
            // Gives null both for a null source and for any serialization error, so callers cannot
            // tell the two apart.
            try
            {
                if (source == null)
                    return null;

                BinaryFormatter bf = new BinaryFormatter();
                using (MemoryStream ms = new MemoryStream())
                {
                    bf.Serialize(ms, source);
                    return ms.ToArray();
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Оьертка для бинарного десериализатора
        /// </summary>
        public static object DeSerialize(byte[] source)
        {
            try
            {
                // A null or empty array, or any exception raised while deserializing, gives null.
                if (source == null || source.Length == 0)
                    return null;

                BinaryFormatter bf = new BinaryFormatter();
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(source, 0, source.Length);
                    // The stream must be rewound after writing, or Deserialize would start reading
                    // at its end.
                    ms.Seek(0, SeekOrigin.Begin);
                    return bf.Deserialize(ms);
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        void ConvertHeader(byte[] headerDataBytes, out cHeaderData header)
        {
            header = new cHeaderData();
            // Both ushort fields are read in the machine's byte order; nOldID_1 and nOldID_2 show
            // the ID's two bytes separately, second byte first.
            header.ID = BitConverter.ToUInt16(headerDataBytes, 0);
            
            int nOldID_1 = headerDataBytes[1];
            int nOldID_2 = headerDataBytes[0];

            header.MiddleLine = BitConverter.ToUInt16(headerDataBytes, 2);

            header.Types = headerDataBytes[4];
            string strTypes = string.Empty;
            // Builds a readable list from the Types bits; for example, Types = 5 sets bits 0 and 2
            // and produces " (RMS Spectr )".
            if (header.Types > 0)
            {
                strTypes = " (";
                for (int i = 0; i < (int)eDataType.Count_DataType; i++)
                {
                    if ((header.Types & (1 << i)) != 0)
                        strTypes += _dataTypesStr[i] + " ";
                }
                strTypes += ")";
            }
            

            // Byte 7 (res1) and the reserved bytes 20-55 are skipped and keep their defaults.
            header.Range = headerDataBytes[5];
            header.Parameter = headerDataBytes[6];

            header.Duration = BitConverter.ToSingle(headerDataBytes, 8);
            header.Coef = BitConverter.ToSingle(headerDataBytes, 12);

            header.AdcCount = BitConverter.ToUInt16(headerDataBytes, 16);
            header.SpectrCount = BitConverter.ToUInt16(headerDataBytes, 16 + 2);

            for (int i = 0; i < (int)eDataType.Count_DataType; i++)
            {
                // Four CRCs at offsets 56, 58, 60 and 62 fill the last eight header bytes.
                header.CRC[i] = BitConverter.ToUInt16(headerDataBytes, 56 + i * 2);
            }

            TraceMsg("ID = " + header.ID + "(" + "№ " + nOldID_1 + " - " + nOldID_2 + ")");
            TraceMsg("Middle line = " + header.MiddleLine);
            TraceMsg("Types = " + header.Types + strTypes);
            // Range must be 0 or 1, and Parameter 0 to 2, because they index the label arrays with
            // no bounds check.
            TraceMsg("Freq range = " + header.Range + "(" + _frTypesStr[header.Range] + ")");
            TraceMsg("Parameter = " + header.Parameter + "(" + _parTypesStr[header.Parameter] + ")");
            TraceMsg("Duration, sec = " + header.Duration);
            TraceMsg("Coef = " + header.Coef);
            TraceMsg("AdcCount = " + header.AdcCount);
            TraceMsg("SpectrCount = " + header.SpectrCount);
        }

        /// <summary>
        /// The buffer must hold a full record: a 64-byte header followed by the sections at fixed
        /// offsets.
        /// </summary>
        void ConvertData(byte[] dataBytes)
        {
            cHeaderData header;
            ConvertHeader(dataBytes, out header);

            // Sections start right after the 64-byte header: RMS at 64, Signal at 68, Spectr at
            // 4164 and Exc at 4964.
            int offsetToData = 64;

            for (int i = 0; i < (int)eDataType.Count_DataType; i++)
            {
                if ((header.Types & (1 << i)) != 0)
                {
                    // The CRC covers only this section's bytes and is compared with the matching
                    // header entry.
                    ushort check_crc = USBDevice.CalcCRC(dataBytes, offsetToData, _dataLens[i]);
                    if (check_crc != header.CRC[i])
                    {
                        TraceMsg(_dataTypesStr[i] + " - CRC не совпадает!");
                    }
                    else
                    {
                        // Signal has no case here, so a Signal section is CRC-checked but its
                        // samples are not printed.
                        switch (i)
                        {
                            case (int)eDataType.RMS_DataType:
                                float rms = BitConverter.ToSingle(dataBytes, offsetToData);
                                TraceMsg("RMS = " + rms + "");
                                break;
                            case (int)eDataType.Spectr_DataType:
                                // Prints SpectrCount points taken from the start of the Spectr
                                // section, each divided by 10.0; for example, a raw value of 1234
                                // is printed as 123.4.
                                for (ushort offsPoint = 0; offsPoint < header.SpectrCount; offsPoint++)
                                {
                                    TraceMsg("Point" + offsPoint + " = " + BitConverter.ToUInt16(dataBytes, offsetToData + (offsPoint * 2)) / 10.0 + "");
                                }
                                break;
                            case (int)eDataType.Exc_DataType:
                                float exc = BitConverter.ToSingle(dataBytes, offsetToData);
                                TraceMsg("EXC = " + exc + "");
                                break;
                        }
                    }
                }

                // The offset advances even when a type's bit is clear, because every section keeps
                // its place in the record whether or not it is present.
                offsetToData += _dataLens[i];
            }
        }

        #endregion

        #region Events

        private void btnClear_Click(object sender, EventArgs e)
        {
            tbLog.Clear();
        }

        private void btnInfo_Click(object sender, EventArgs e)
        {
            TraceMsg("<-------- Получение информации о приборе -------->");

            // Every exchange begins with StartRead, then a command, then the reply read that fits
            // that command.
            if (_device.StartRead())
            {
                if (_device.SendUsbCommand((int)USBDevice._USBC.COMMAND_INFO, 0, 0, 0, 0))
                {
                    InfoDevice infDev = new InfoDevice();
                    if (_device.GetInfoWithDevice(ref infDev))
                    {
                        TraceMsg(string.Format("    Device type: {0}", Convert.ToString(infDev.DevType, 10)));
                        TraceMsg(string.Format("    Device №: {0}", Convert.ToString(infDev.DevNumber, 10)));
                        // The format puts DevVersion before the dot and BoardVersion after it,
                        // since the format indexes are reversed.
                        TraceMsg(string.Format("    Version: {1}.{0}", Convert.ToString(infDev.BoardVersion, 10),
                            Convert.ToString(infDev.DevVersion, 10)));
                        TraceMsg(string.Format("    Protokol: {0}", Convert.ToString(infDev.ProtokolVer, 10)));
                    }
                    else
                    {
                        TraceMsg("Во время получения информации, произошла ошибка");
                    }
                }
            }
            else
            {
                TraceMsg("Прибор не отвечает");
            }
        }

        private void btnReadListZamer_Click(object sender, EventArgs e)
        {
            TraceMsg("<-------- ReadListZamer -------->");

            ushort nMeasCount = 0;

            if (_device.StartRead())
            {
                // A command whose last argument is 0 asks for the number of stored measurements;
                // if that read fails, nMeasCount stays 0 and the loop below is skipped.
                if (_device.SendUsbCommand((int)USBDevice._USBC.COMMAND_READ_MEAS, 0, 0, 0, 0))
                {
                    if (_device.ReadMeasureCount(ref nMeasCount))
                    {
                        TraceMsg("Количество замеров = " + nMeasCount + "");
                    }
                    else
                    {
                        TraceMsg("Произошла ошибка");
                    }
                }

                if (nMeasCount > 0)
                {
                    // One Measure instance is reused, and each ReadMeasureInfo call refills it.
                    Measure measInfo = new Measure();

                    for (int i = 1; i <= nMeasCount; i++)
                    {
                        TraceMsg("Замер № " + i + "");
                        // Measurements are numbered from 1 here, passed as the last argument of
                        // the same read command.
                        if (_device.SendUsbCommand((int)USBDevice._USBC.COMMAND_READ_MEAS, 0, 0, 0, i))
                        {
                            if (_device.ReadMeasureInfo(ref measInfo))
                            {
                                TraceMsg("  ID = " + measInfo.ID + "");
                                TraceMsg("  Number = " + measInfo.Numer + "");
                                string strTypes = string.Empty;
                                if (measInfo.Types > 0)
                                {
                                    strTypes = " (";
                                    for (int j = 0; j < (int)eDataType.Count_DataType; j++)
                                    {
                                        if ((measInfo.Types & (1 << j)) != 0)
                                            strTypes += _dataTypesStr[j] + " ";
                                    }
                                    strTypes += ")";
                                }
                                TraceMsg("  Types = " + measInfo.Types + strTypes);
                            }
                            else
                            {
                                TraceMsg("  Произошла ошибка");
                            }
                        }
                    }
                }
            }
            else
            {
                TraceMsg("Прибор не отвечает");
            }
        }

        private void btnReadData_Click(object sender, EventArgs e)
        {
            TraceMsg("<-------- ReadData -------->");

            int nType = 0;
            try
            {
                // The type comes from the free-text txtBoxType, not from the cmbBoxType list; an
                // empty or non-numeric entry throws FormatException, which is caught, and the
                // handler returns.
                nType = Convert.ToInt32(txtBoxType.Text);
            }
            catch(Exception)
            {
                TraceMsg("Введите корректный тип");
                return;
            }

            int nDeviceID = 0;

            try
            {
                nDeviceID = Convert.ToInt32(txtBoxID.Text);
            }
            catch (Exception)
            {
                TraceMsg("Введите корректный ID");
                return;
            }

            ushort nBlockCount = 0;
            ushort nBlockSize = 0;

            if (_device.StartRead())
            {
                // As with the list, last argument 0 requests the block count and size, and block
                // numbers start at 1.
                if (_device.SendUsbCommand((int)USBDevice._USBC.COMMAND_READ_BLOCK, nType, 0, nDeviceID, 0))
                {
                    if (_device.ReadBlockCount(ref nBlockCount, ref nBlockSize))
                    {
                        TraceMsg("Количество блоков = " + nBlockCount + "");
                        TraceMsg("Размер блока = " + nBlockSize + "");
                    }
                    else
                    {
                        TraceMsg("Произошла ошибка");
                    }
                }

                // If the count read fails, both values stay 0 and no blocks are requested.
                if (nBlockCount > 0 && nBlockSize > 0)
                {
                    byte[] outBytes;
                    int index = 0;
                    for (int i = 1; i <= nBlockCount; i++)
                    {
                        TraceMsg("Блок № " + i + "");

                        if (_device.SendUsbCommand((int)USBDevice._USBC.COMMAND_READ_BLOCK, nType, 0, nDeviceID, i))
                        {
                            if (_device.ReadBlockData(out outBytes))
                            {
                                // The first block gives up 33 bytes of its size and later blocks
                                // 7, so per-block payload is nBlockSize minus that overhead; with
                                // the 512-byte blocks that ReadBlockData reads that is 479 bytes
                                // from the first block and 505 from each later one.
                                int measLen = nBlockSize - ((i == 1) ? 33 : 7);
                                // Where the payload starts in the returned bytes: after 31 bytes
                                // in the first block and after 5 in each later one.
                                int toCopyOffset = (i == 1) ? 31 : 5;
                                // Copying stops at the end of _dataBytes; with 512-byte blocks,
                                // index reaches 4519 after nine blocks, so the tenth copies only
                                // 449 bytes.
                                int lenToCopy = _measureSize - index > measLen ? measLen : _measureSize - index;
                                for (int j = 0; j < lenToCopy; j++)
                                {
                                    _dataBytes[index] = outBytes[j + toCopyOffset];
                                    index++;
                                }
                                TraceMsg("  Успешно!");
                            }
                            else
                            {
                                TraceMsg("  Произошла ошибка");
                                // A failed block read stops the loop, leaving index below
                                // _measureSize, so the partial buffer is not parsed.
                                break;
                            }
                        }
                    }

                    // Parsing needs exactly one full record; if the blocks supply fewer bytes,
                    // only the per-block messages are logged.
                    if (index == _measureSize)
                        ConvertData(_dataBytes);

                }
            }
            else
            {
                TraceMsg("Прибор не отвечает");
            }
        }

        private void btnClearData_Click(object sender, EventArgs e)
        {
            TraceMsg("<-------- Стереть замеры -------->");

            if (_device.StartRead())
            {
                // Success is reported as soon as the command is sent; no reply is read afterward.
                if (_device.SendUsbCommand((int)USBDevice._USBC.COMMAND_CLEAR_MEAS, 0, 0, 0, 0))
                {
                    TraceMsg("Успешно");
                }
                else
                {
                    TraceMsg("Прибор не отвечает");
                }
            }
            else
            {
                TraceMsg("Прибор не отвечает");
            }
        }

        #endregion
    }
}
