/*
 * Talks to the measuring device through a USBAdapter and turns its replies into .xls files.
 * Commands go out as 14-byte "VC#" frames with four 16-bit parameters and a rotate-xor checksum.
 * Most replies are read by loops that retry until a read returns the exact byte count, then
 * decoded with BitConverter. Calibration readers fill the shared per-channel arrays, which
 * CalibInfoStr then writes out, and sweep readers hand their buffers to the FormInfoStr family.
 * Calls go in this order: StartRead, SendUsbCommand, then the matching read. The read methods
 * expect _usb to hold an open adapter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ReadData.UsbAdapterDevice;
using XLSExport;

namespace MELRATIA
{
    class USBDevice
    {
        #region Fields
        /// <summary>
        /// Channel names indexed by channel number 0-7. ChannelNames hands out this same array.
        /// </summary>
        readonly string[] _chName = { "V0_0", "A0_0", "V0_1", "A1", "S1", "V1", "S0_1", "S0_0"};
        /// <summary>
        /// Labels for the first NCalibPoint calibration points. CalibInfoStr writes these six
        /// values at first index 0.
        /// </summary>
        readonly double[] _calibrePoint = { 0.0, 5.0, 10.0, 20.0, 40.0, 80.0 };
        /// <summary>
        /// The 21 amplitudes RunAmplCharactrerictic steps through in order. Each is sent as the
        /// first command parameter.
        /// </summary>
        readonly int[] _volts = { 1, 2, 3, 5, 8, 10, 15, 20, 25, 50, 100, 200, 300, 500, 700, 900, 1000, 1100, 1200, 1300, 1400 };

        /// <summary>
        /// One 16-bit value per channel, filled by the calibration readers.
        /// </summary>
        private ushort[] _middleLine = new ushort[Adc12ChCount];
        private ushort[] _kSensor = new ushort[Adc12ChCount];
        /// <summary>
        /// Indexed [channel, point], 8 by 8. CalibInfoStr writes only the first NCalibPoint points
        /// of each channel.
        /// </summary>
        private ushort[,] _calibreRms = new ushort[Adc12ChCount, NumPoint];
        private ushort[,] _calibreMax = new ushort[Adc12ChCount, NumPoint];
        private ushort[,] _calibreMin = new ushort[Adc12ChCount, NumPoint];

        /// <summary>
        /// The folder for every file CreateFile writes; it is created on demand. BoardTestForm sets
        /// it before each download.
        /// </summary>
        public string SelectedPath = @"c:\Test";
        /// <summary>
        /// Base names only. CreateFile appends "_", a timestamp and ".xls".
        /// </summary>
        public string FileNameAFCh = "afch";
        public string FileNameCalib = "calib";
        public string FileNameSignal = "signalform";
        public string FileNameAmCh = "amplCh";
        #endregion //Fields

        #region Public Members
        /// <summary>
        /// Sets the byte order of command parameters in SendUsbCommand: true puts the low byte
        /// first.
        /// </summary>
        public bool IsNewFormat
        {
            get{return _isNewFormat;}
            set{_isNewFormat = value;}
        }

        /// <summary>
        /// Returns the internal array itself, so a caller that writes into it changes the names in
        /// later exports.
        /// </summary>
        public string[] ChannelNames
        {
            get { return _chName; }
        }
        #endregion //Public Members

        #region Public Enums
        /// <summary>
        /// Commands of the main window, under the codes they have in TListCommand.
        /// </summary>
        public enum _USBC
        {
            COMMAND_INFO = TListCommand.cmdTestPribor,
            COMMAND_READ_MEAS = TListCommand.cmdReadListZamer,
            COMMAND_READ_BLOCK = TListCommand.cmdReadData,
            COMMAND_CLEAR_MEAS = TListCommand.cmdClearData
        }
        #endregion //Public Enums

        #region Public Structs
        /// <summary>
        /// One sweep point in wire order, 16 bytes.
        /// </summary>
        public struct InfoAfch
        {
            public float freq;
            public float dac;
            public float adc_range;
            public float adc_rms;
        }

        /// <summary>
        /// A sweep point with an extra sensor value between dac and adc_range, 20 bytes in all;
        /// ReadAfchPointNew reads it.
        /// </summary>
        public struct InfoAfchNew
        {
            public float freq;
            public float dac;
            public float sensor;
            public float adc_range;
            public float adc_rms;
        }
        #endregion //Public Structs

        #region Private Structs
        /// <summary>
        /// The points of one channel, built while a sheet is filled.
        /// </summary>
        private struct _AFCh
        {
            public InfoAfch[] value;
        }

        /// <summary>
        /// One channel's amplitude response: the channel number and one entry per amplitude step.
        /// </summary>
        struct stAmplCh
        {
            public int NCh;
            public List<stAmplChValue> Values; 
        }

        /// <summary>
        /// The step amplitude and the peak-to-peak span measured at that step.
        /// </summary>
        struct stAmplChValue
        {
            public int volts;
            public int range;
        }
        #endregion //Private Structs

        #region ExSingleton
        /// <summary>
        /// Null until StartRead runs. StartRead creates a new adapter whenever this one is missing
        /// or closed.
        /// </summary>
        private USBAdapter _usb = null;

        /// <summary>
        /// Channels on the device; sizes every per-channel array.
        /// </summary>
        private const int Adc12ChCount = 8;
        /// <summary>
        /// Bytes per sweep point (four floats).
        /// </summary>
        private const int AfchSize = 16;
        /// <summary>
        /// Calibration points stored per channel.
        /// </summary>
        private const int NumPoint = 8;
        /// <summary>
        /// Calibration points written to the sheet, each labelled from _calibrePoint.
        /// </summary>
        private const int NCalibPoint = 6;
        /// <summary>
        /// Samples per channel in a signal buffer, two bytes each.
        /// </summary>
        private const int Adc12BufSize = 2048;
        #endregion //ExSingleton

        #region Private Fields
        /// <summary>
        /// Payload of the last frame CheckPackege accepted. It is cleared at the start of every
        /// check, including failed ones.
        /// </summary>
        private List<byte> _dataPackege = new List<byte>();

        /// <summary>
        /// Receives the 512-byte buffer after each read in Reading that returns data.
        /// </summary>
        private UsbPackageCollection _usbPackageCollection = new UsbPackageCollection();

        /// <summary>
        /// Filled by GetMeasureList. The header frame (num 0) sets Count and Lenght and sizes
        /// Measures, then each later frame fills one entry.
        /// </summary>
        private MeasureList _measureList;

        /// <summary>
        /// Set by StopProcess to end the wait in ReadPercent. ReadPercent clears it again on exit.
        /// </summary>
        private bool _isStopProcess;

        private bool _isNewFormat;

        /// <summary>
        /// Type, number and count of the last accepted frame. The ReadCalibreData_* loops use these
        /// three fields to know when the last frame of the wanted type has come.
        /// </summary>
        private TypeUsbData _dataType;

        private int _packegeNum;

        private int _packegeCount;
        #endregion //Private Fields

        #region Public Delegate Events
        public event PercentInfoChangedEventHandler PercentInfoChanged;
        /// <summary>
        /// Raises the event only when a handler is attached. The percent is the raw sixth byte of
        /// an INFO frame, 0-255.
        /// </summary>
        protected virtual void OnPercentInfoChanged(int percent)
        {
            if (PercentInfoChanged != null)
                PercentInfoChanged(this, new PercentInfoChangedEventArgs(percent));
        }
        #endregion //Public Delegate Events

        #region Public Methods
        /// <summary>
        /// Disposes the adapter if there is one and forces a collection. Exceptions from either
        /// step are swallowed. _usb keeps its reference.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_usb != null)
                    _usb.Dispose();
                GC.Collect();
            }
            catch { }
        }

        /// <summary>
        /// Releases the COM wrapper obj and forces a garbage collection in finally, whether or not
        /// the release throws.
        /// </summary>
        void releaseObject(object obj)
        {
            try
            {
                System.Runtime.InteropServices.Marshal.ReleaseComObject(obj);
                obj = null;
            }
            catch (Exception)
            {
                obj = null;
            }
            finally
            {
                GC.Collect();
            }
        }

        /// <summary>
        /// Opens the adapter when needed. If there is none, or it is closed, a new USBAdapter is
        /// created and tested; an adapter that is already open is kept. On success the adapter's
        /// error list is cleared and true is returned. On failure the adapter is disposed and false
        /// is returned, and the disposed object stays in _usb.
        /// </summary>
        public bool StartRead()
        {
            if ((_usb == null) || (!_usb.IsOpen))
            {
                _usb = new USBAdapter();
                if ((_usb == null) || (!_usb.IsOpen))
                {
                    _usb.Dispose();
                    return false;
                }
                else
                {
                    _usb.ClearErrorList();
                    return true;
                }
            }
            else
            {
                if ((_usb != null) && (!_usb.IsOpen))
                {
                    _usb.Dispose();
                    return false;
                }
                else
                {
                    _usb.ClearErrorList();
                    return true;
                }
            }
        }

        /// <summary>
        /// Returns true only on a full write. Does nothing and returns false when no adapter exists.
        /// </summary>
        public bool SendPacket(byte[] packet, int len)
        {
            return (_usb != null) && (_usb.Write(packet, 0, len) == len);
        }

        /// <summary>
        /// Returns len only on a full read, and 0 otherwise, including when there is no adapter.
        /// After a partial read the received bytes are still in packet.
        /// </summary>
        public int ReceivePacket(byte[] packet, int len)
        {
            if ((_usb != null) && (_usb.Read(packet, 0, len) == len))
                return len;
            else
                return 0;
        }

        /// <summary>
        /// Starts at 0xAAAA; for each byte it rotates the 16-bit value left by one and XORs in the
        /// byte. For example, the single byte 0x01 gives rotate(0xAAAA) = 0x5555, then 0x5555 ^
        /// 0x01 = 0x5554. An empty buffer returns 0xAAAA.
        /// </summary>
        public static UInt16 CalcCRC(byte[] buf, int len)
        {
            UInt16 crc = 0xAAAA;

            for (int i = 0; i < len; i++)
            {
                UInt16 msb = (crc & 0x8000) != 0 ? (UInt16)1 : (UInt16)0;
                crc = (UInt16)(((crc & 0x7fff) << 1) | msb);
                crc = (UInt16)(crc ^ buf[i]);
            }

            return crc;
        }

        /// <summary>
        /// The same checksum over buf[startIndex] to buf[startIndex + len - 1].
        /// </summary>
        public static UInt16 CalcCRC(byte[] buf, int startIndex, int len)
        {
            UInt16 crc = 0xAAAA;

            for (int i = 0; i < len; i++)
            {
                UInt16 msb = (crc & 0x8000) != 0 ? (UInt16)1 : (UInt16)0;
                crc = (UInt16)(((crc & 0x7fff) << 1) | msb);
                crc = (UInt16)(crc ^ buf[i + startIndex]);
            }

            return crc;
        }

        /// <summary>
        /// Builds a 14-byte frame: "VC#", the command byte, four parameters as 16-bit words in
        /// bytes 4-11, and the checksum of bytes 0-11 in bytes 12-13. Returns false when there is
        /// no adapter, when the write is short or when it throws.
        /// </summary>
        public bool SendUsbCommand(int nCommand, int par1, int par2, int par3, int par4)
        {
            if (_usb == null) return false;

            String hexStr;

            int size = 14;
            byte[] transmitBufferCommand = new byte[size];
            
            transmitBufferCommand[0] = Convert.ToByte('V');
            transmitBufferCommand[1] = Convert.ToByte('C');
            transmitBufferCommand[2] = Convert.ToByte('#');
            // Convert.ToByte throws OverflowException for command codes outside 0-255. That
            // exception is raised before the try below and is not caught here.
            transmitBufferCommand[3] = Convert.ToByte(nCommand);

            if (IsNewFormat)
            {
                // Each parameter is turned into hex, padded to four digits, and split into a high
                // and a low byte.
                hexStr = Convert.ToString(par1, 16);
                // Worked example: par1 = 300 gives "12c", padded to "012c". Byte 5 becomes 0x01
                // and byte 4 becomes 0x2C, so the low byte goes first.
                for (int i = hexStr.Length; i < 4; i++)
                    hexStr = "0" + hexStr;
                transmitBufferCommand[5] = Convert.ToByte(hexStr.Substring(0, 2), 16);
                transmitBufferCommand[4] = Convert.ToByte(hexStr.Substring(2, 2), 16);

                hexStr = Convert.ToString(par2, 16);
                for (int i = hexStr.Length; i < 4; i++)
                    hexStr = "0" + hexStr;
                transmitBufferCommand[7] = Convert.ToByte(hexStr.Substring(0, 2), 16);
                transmitBufferCommand[6] = Convert.ToByte(hexStr.Substring(2, 2), 16);

                hexStr = Convert.ToString(par3, 16);
                for (int i = hexStr.Length; i < 4; i++)
                    hexStr = "0" + hexStr;
                transmitBufferCommand[9] = Convert.ToByte(hexStr.Substring(0, 2), 16);
                transmitBufferCommand[8] = Convert.ToByte(hexStr.Substring(2, 2), 16);

                hexStr = Convert.ToString(par4, 16);
                for (int i = hexStr.Length; i < 4; i++)
                    hexStr = "0" + hexStr;
                transmitBufferCommand[11] = Convert.ToByte(hexStr.Substring(0, 2), 16);
                transmitBufferCommand[10] = Convert.ToByte(hexStr.Substring(2, 2), 16);

                // The checksum covers bytes 0-11 and is stored in the same byte order as the
                // parameters.
                hexStr = Convert.ToString(CalcCRC(transmitBufferCommand, 12), 16);
                for (int i = hexStr.Length; i < 4; i++)
                    hexStr = "0" + hexStr;
                transmitBufferCommand[13] = Convert.ToByte(hexStr.Substring(0, 2), 16);
                transmitBufferCommand[12] = Convert.ToByte(hexStr.Substring(2, 2), 16);
            }
            else
            {
                // Old layout: the same words high byte first. For example, 300 becomes 0x01 in
                // byte 4 and 0x2C in byte 5.
                hexStr = Convert.ToString(par1, 16);
                for (int i = hexStr.Length; i < 4; i++)
                    hexStr = "0" + hexStr;
                transmitBufferCommand[4] = Convert.ToByte(hexStr.Substring(0, 2), 16);
                transmitBufferCommand[5] = Convert.ToByte(hexStr.Substring(2, 2), 16);

                hexStr = Convert.ToString(par2, 16);
                for (int i = hexStr.Length; i < 4; i++)
                    hexStr = "0" + hexStr;
                transmitBufferCommand[6] = Convert.ToByte(hexStr.Substring(0, 2), 16);
                transmitBufferCommand[7] = Convert.ToByte(hexStr.Substring(2, 2), 16);

                hexStr = Convert.ToString(par3, 16);
                for (int i = hexStr.Length; i < 4; i++)
                    hexStr = "0" + hexStr;
                transmitBufferCommand[8] = Convert.ToByte(hexStr.Substring(0, 2), 16);
                transmitBufferCommand[9] = Convert.ToByte(hexStr.Substring(2, 2), 16);

                hexStr = Convert.ToString(par4, 16);
                for (int i = hexStr.Length; i < 4; i++)
                    hexStr = "0" + hexStr;
                transmitBufferCommand[10] = Convert.ToByte(hexStr.Substring(0, 2), 16);
                transmitBufferCommand[11] = Convert.ToByte(hexStr.Substring(2, 2), 16);

                hexStr = Convert.ToString(CalcCRC(transmitBufferCommand, 12), 16);
                for (int i = hexStr.Length; i < 4; i++)
                    hexStr = "0" + hexStr;
                transmitBufferCommand[12] = Convert.ToByte(hexStr.Substring(0, 2), 16);
                transmitBufferCommand[13] = Convert.ToByte(hexStr.Substring(2, 2), 16);
            }
          
            try
            {
                // A short write counts as failure, and the frame is not resent.
                if (_usb.Write(transmitBufferCommand, 0, size) != size) return false;
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Reads one 64-byte reply and checks the checksum of its first 48 bytes against the
        /// little-endian word at 48, plus the "VC#" header. It then decodes little-endian 32-bit
        /// fields: type at 3, number at 7, a packed version at 11 and protocol at 15. Returns false
        /// if the read throws or a check fails; infoDev has already been replaced by a new object
        /// by then.
        /// </summary>
        public bool GetInfoWithDevice(ref InfoDevice infoDev)
        {
            infoDev = new InfoDevice();

            int size = 64;
            byte[] receiveBuffer = new byte[size];

            try
            {
                // The byte count of the read is not compared. Whether the reply is accepted rests
                // on the checksum and the header.
                _usb.Read(receiveBuffer, 0, size);
            }
            catch { return false; }

            UInt16 crc_buf = CalcCRC(receiveBuffer, 48);
            UInt16 crc_dev = BitConverter.ToUInt16(receiveBuffer, 48);

            if ((crc_buf != crc_dev)
                || (receiveBuffer[0] != Convert.ToByte('V'))
                || (receiveBuffer[1] != Convert.ToByte('C'))
                || (receiveBuffer[2] != Convert.ToByte('#')))
                return false;

            UInt32 temp = BitConverter.ToUInt32(receiveBuffer, 11);
            infoDev.DevType = receiveBuffer[3]
                            | ((UInt32)receiveBuffer[4] << 8)
                            | ((UInt32)receiveBuffer[5] << 16)
                            | ((UInt32)receiveBuffer[6] << 24);

            infoDev.DevNumber = receiveBuffer[7]
                                | ((UInt32)receiveBuffer[8] << 8)
                                | ((UInt32)receiveBuffer[9] << 16)
                                | ((UInt32)receiveBuffer[10] << 24);

            // The packed version holds two parts in decimal. For example, 203 gives BoardVersion 3
            // and DevVersion 2.
            infoDev.BoardVersion = temp % 100;
            infoDev.DevVersion = temp / 100;

            infoDev.ProtokolVer = receiveBuffer[15]
                                | ((UInt32)receiveBuffer[16] << 8)
                                | ((UInt32)receiveBuffer[17] << 16)
                                | ((UInt32)receiveBuffer[18] << 24);

            return true;
        }

        /// <summary>
        /// Reads three status bytes and maps each to true only when it equals 1. A short read or an
        /// exception yields an empty list, so callers must check Count.
        /// </summary>
        public List<bool> GetKeyStatus()
        {
            List<bool> res = new List<bool>();

            try
            {
                byte[] data = new byte[3];
                if (_usb.Read(data, 0, 3) == 3)
                {
                    for (int i = 0; i < 3; i++)
                        res.Add(data[i] == 1);
                }
            }
            catch
            { }

            return res;
        }

        /// <summary>
        /// Reads one little-endian 16-bit value. A short read or an exception returns 0, which a
        /// caller cannot tell from a real 0.
        /// </summary>
        public UInt16 GetAdcRef()
        {
            UInt16 res = 0;

            try
            {
                byte[] data = new byte[2];

                if (_usb.Read(data, 0, 2) == 2)
                {
                    res = BitConverter.ToUInt16(data, 0);
                }
            }
            catch
            { }

            return res;
        }




        /// <summary>
        /// Reads two little-endian 16-bit words, status then screen code, and formats them on two
        /// lines. Returns an empty string on a short read or an error.
        /// </summary>
        public String GetScreenStatus()
        {
            String res = String.Empty;

            try
            {
                const int n = 2;
                byte[] tempBuf = new byte[2 * n];

                if (_usb.Read(tempBuf, 0, 2 * n) == 2 * n)
                {
                    UInt16[] buf = new UInt16[n];
                    buf[0] = BitConverter.ToUInt16(tempBuf, 0);
                    buf[1] = BitConverter.ToUInt16(tempBuf, 2);
                    res = "Status = " + buf[0] + Environment.NewLine + "Screen code = " + buf[1];
                }
            }
            catch
            {
                return String.Empty;
            }

            return res;
        }

        /// <summary>
        /// Compares the first 18 bytes with a fixed byte pattern. answer must hold at least 18
        /// bytes, or the indexing throws.
        /// </summary>
        public bool AnswerOk(byte[] answer)
        {
            if ((answer[0] != 86) || (answer[1] != 67) || (answer[2] != 95) || (answer[3] != 68) || (answer[4] != 82) || (answer[5] != 66) || (answer[6] != 86) || (answer[7] != 73) || (answer[8] != 66) || (answer[9] != 82) || (answer[10] != 79) || (answer[11] != 95) || (answer[12] != 49) || (answer[13] != 46) || (answer[14] != 48) || (answer[15] != 95) || (answer[16] != 79) || (answer[17] != 75))
                return false;
            else
                return true;
        }

        /// <summary>
        /// Reads a 20-byte reply and checks it with AnswerOk. A short read returns false before any
        /// check.
        /// </summary>
        public bool GetAnswer()
        {
            int size = 20;
            byte[] temp = new byte[size];
            if (ReceivePacket(temp, size) == 0) return false;
            return AnswerOk(temp);
        }

        /// <summary>
        /// Sends firmware in pieces of packageSize bytes, with a shorter last piece. For example,
        /// 1000 bytes in pieces of 256 go as 256, 256, 256 and 232. The offset is dwBuffSize -
        /// rmnFirmware. packageSize must be positive, or the loop never ends, and dwBuffSize must
        /// not exceed firmware.Length. Stops at the first piece the device does not take and
        /// returns false.
        /// </summary>
        public bool TransferFirmware(byte[] firmware, int dwBuffSize, int packageSize)
        {
            int rmnFirmware = dwBuffSize;
            while (rmnFirmware > 0)
            {
                int numByte = 0;
                if (rmnFirmware < packageSize)
                    numByte = rmnFirmware;
                else
                    numByte = packageSize;
                byte[] temp = new byte[numByte];
                // Each piece is copied into a new array because SendPacket always writes from
                // index 0.
                for (int i = 0; i < numByte; i++) temp[i] = firmware[i + (dwBuffSize - rmnFirmware)];
                if (!SendPacket(temp, numByte))
                    return false;
                rmnFirmware -= numByte;
            }
            return true;
        }

        /// <summary>
        /// Reads one measure-list frame: num 0 asks for a 12-byte header, any other num for a
        /// 71-byte entry. The frame must pass the checksum of all but its last two bytes, start
        /// with "VC#" and echo num in bytes 3-4; otherwise _measureList is reset to empty. The
        /// header sets Count from bytes 6-7 and Lenght from 8-9 and sizes Measures. Entry num fills
        /// Measures[num-1], so the header call must come first.
        /// </summary>
        public void GetMeasureList(int num)
        {
            int size = 0;
            if (num == 0)
            {
                size = 12;
            }
            else
            {
                size = 71;
            }
            byte[] temp = new byte[size];
            if (ReceivePacket(temp, size) == 0)
            {
                _measureList = new MeasureList();
                return;
            }

            UInt16 crc_buf = CalcCRC(temp, size - 2);
            // The device stores the checksum low byte first in the last two bytes.
            UInt16 crc_dev = (UInt16)(temp[size - 2] | (temp[size - 1] << 8));

            UInt16 numb = (UInt16)(temp[3] | (temp[4] << 8));

            if ((crc_buf != crc_dev) ||
                (temp[0] != Convert.ToByte('V')) ||
                (temp[1] != Convert.ToByte('C')) ||
                (temp[2] != Convert.ToByte('#')) ||
                (numb != num))
            {
                _measureList = new MeasureList();
                return;
            }

            if (num == 0)
            {
                _measureList.Count = (UInt16)(temp[6] | (temp[7] << 8));
                _measureList.Lenght = (UInt16)(temp[8] | (temp[9] << 8));
                _measureList.Measures = new Measure[_measureList.Count];
            }
            else
            {
                _measureList.Measures[num - 1].ID = (UInt16)(temp[5] | (temp[6] << 8));
                _measureList.Measures[num - 1].Numer = (UInt16)(temp[7] | (temp[8] << 8));
                _measureList.Measures[num - 1].Types = (UInt16)(temp[9] | (temp[10] << 8));
            }
        }

        /// <summary>
        /// Reports Count and Lenght from the last header GetMeasureList read.
        /// </summary>
        public String GetMeasureInfo()
        {
            return "<--------------------- Measure Info ------------------------->" + Environment.NewLine +
                   "    Count: " + Convert.ToString(_measureList.Count) + Environment.NewLine +
                   "    Lenght: " + Convert.ToString(_measureList.Lenght) + Environment.NewLine +
                   "<---------------------------------------------------------->";
        }

        /// <summary>
        /// Writes 1024 little-endian 16-bit samples, taken from the first 2048 bytes of info, at
        /// second index 0. info must hold at least 2048 bytes.
        /// </summary>
        public void ExportDataToExcel(byte[] info)
        {
            ExcelDocument doc = new ExcelDocument();
            doc.CodePage = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ANSICodePage;

            int cnt = 0;
            for (int i = 0; i < Adc12BufSize / 2; i++)
            {
                doc[i, 0].Value = BitConverter.ToUInt16(new[] { info[cnt], info[cnt + 1] }, 0);
                cnt += 2;
            }

            // Saved under the base name "demo_data" plus a timestamp.
            CreateFile("demo_data", doc);
        }

        /// <summary>
        /// Reads 2048 bytes in pieces of at most 512, four pieces here, and passes them to
        /// ExportDataToExcel.
        /// </summary>
        public void ReadData()
        {
            int size = Adc12BufSize;
            byte[] data = new byte[size];
            byte[] temp = new byte[512];
            int receivedBytes = 0;
            int receCnt;

            while (receivedBytes < size)
            {
                int needReadBytes = size - receivedBytes > 512 ? 512 : size - receivedBytes;
                receCnt = 0;
                // Each piece is read again until one Read returns exactly the requested count. A
                // shorter read is overwritten, not kept. The loop has no limit, so the method
                // returns only after the device sends every full piece.
                while (receCnt != needReadBytes)
                {
                    receCnt = _usb.Read(temp, 0, needReadBytes);
                }
                Array.Copy(temp, 0, data, receivedBytes, needReadBytes);
                // receCnt equals needReadBytes here, so the offset advances by exactly one piece.
                receivedBytes += receCnt;
            }

            ExportDataToExcel(data);
        }

        /// <summary>
        /// Builds a sheet of 8 channels from a buffer laid out channel after channel in 16-byte
        /// points. For example, 1536 bytes give 12 points per channel. The layout matches
        /// ExcelCreater, but the file name gets a timestamp.
        /// </summary>
        public void FormInfoStr(byte[] info)
        {
            ExcelDocument doc = new ExcelDocument();
            doc.CodePage = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ANSICodePage;

            _AFCh[] afchs = new _AFCh[Adc12ChCount];
            int numPoints = info.Length / (Adc12ChCount * AfchSize);
            int cnt = 0;
            for (int i = 0; i < Adc12ChCount; i++)
            {
                afchs[i].value = new InfoAfch[numPoints];
                doc[i * 7, 0].Value = _chName[i];
                doc[i * 7 + 1, 0].Value = "F";
                doc[i * 7 + 2, 0].Value = "Uin";
                doc[i * 7 + 3, 0].Value = "Uout_range";
                doc[i * 7 + 4, 0].Value = "Uout_rms";
                doc[i * 7 + 5, 0].Value = "Uout_range/Uin";
                doc[i * 7 + 6, 0].Value = "Uout_rms/Uin";
                for (int ii = 0; ii < numPoints; ii++)
                {
                    afchs[i].value[ii] = new InfoAfch();
                    int cnt1 = 0;
                    afchs[i].value[ii].freq = BitConverter.ToSingle(new[] { info[cnt + cnt1], info[cnt + cnt1 + 1], info[cnt + cnt1 + 2], info[cnt + cnt1 + 3] }, 0);
                    cnt1 += 4;
                    afchs[i].value[ii].dac = BitConverter.ToSingle(new[] { info[cnt + cnt1], info[cnt + cnt1 + 1], info[cnt + cnt1 + 2], info[cnt + cnt1 + 3] }, 0);
                    cnt1 += 4;
                    afchs[i].value[ii].adc_range = BitConverter.ToSingle(new[] { info[cnt + cnt1], info[cnt + cnt1 + 1], info[cnt + cnt1 + 2], info[cnt + cnt1 + 3] }, 0);
                    cnt1 += 4;
                    afchs[i].value[ii].adc_rms = BitConverter.ToSingle(new[] { info[cnt + cnt1], info[cnt + cnt1 + 1], info[cnt + cnt1 + 2], info[cnt + cnt1 + 3] }, 0);
                    // cnt1 is 12 at this point, so cnt advances by 16, one whole point.
                    cnt += cnt1 + 4;
                    doc[i * 7 + 1, ii + 1].Value = afchs[i].value[ii].freq;
                    doc[i * 7 + 2, ii + 1].Value = afchs[i].value[ii].dac;
                    doc[i * 7 + 3, ii + 1].Value = afchs[i].value[ii].adc_range;
                    doc[i * 7 + 4, ii + 1].Value = afchs[i].value[ii].adc_rms;
                    // Gain in decibels. For example, a range of 2.0 over a dac of 1.0 gives about
                    // 6.02; a zero dac gives infinity or NaN.
                    doc[i * 7 + 5, ii + 1].Value = 20 * Math.Log10(afchs[i].value[ii].adc_range / afchs[i].value[ii].dac);
                    doc[i * 7 + 6, ii + 1].Value = 20 * Math.Log10(afchs[i].value[ii].adc_rms / afchs[i].value[ii].dac);
                }
            }

            CreateFile(FileNameAFCh, doc);
        }

        /// <summary>
        /// The channel count comes from the list, so the buffer splits among the enabled channels
        /// only. An empty list makes the division throw.
        /// </summary>
        public void FormInfoStr(byte[] info, List<int> chEnabled)
        {
            ExcelDocument doc = new ExcelDocument();
            doc.CodePage = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ANSICodePage;

            int chNum = chEnabled.Count;
            _AFCh[] afchs = new _AFCh[chNum];
            int numPoints = info.Length / (chNum * AfchSize);
            int cnt = 0;

            for (int i = 0; i < chNum; i++)
            {
                afchs[i].value = new InfoAfch[numPoints];
                // Each entry of chEnabled indexes _chName and must be in 0-7.
                doc[i * 7, 0].Value = _chName[chEnabled[i]];
                doc[i * 7 + 1, 0].Value = "F";
                doc[i * 7 + 2, 0].Value = "Uin";
                doc[i * 7 + 3, 0].Value = "Uout_range";
                doc[i * 7 + 4, 0].Value = "Uout_rms";
                doc[i * 7 + 5, 0].Value = "Uout_range/Uin";
                doc[i * 7 + 6, 0].Value = "Uout_rms/Uin";
                for (int j = 0; j < numPoints; j++)
                {
                    afchs[i].value[j] = new InfoAfch();
                    int cnt1 = 0;
                    afchs[i].value[j].freq = BitConverter.ToSingle(new[] { info[cnt + cnt1], info[cnt + cnt1 + 1], info[cnt + cnt1 + 2], info[cnt + cnt1 + 3] }, 0);
                    cnt1 += 4;
                    afchs[i].value[j].dac = BitConverter.ToSingle(new[] { info[cnt + cnt1], info[cnt + cnt1 + 1], info[cnt + cnt1 + 2], info[cnt + cnt1 + 3] }, 0);
                    cnt1 += 4;
                    afchs[i].value[j].adc_range = BitConverter.ToSingle(new[] { info[cnt + cnt1], info[cnt + cnt1 + 1], info[cnt + cnt1 + 2], info[cnt + cnt1 + 3] }, 0);
                    cnt1 += 4;
                    afchs[i].value[j].adc_rms = BitConverter.ToSingle(new[] { info[cnt + cnt1], info[cnt + cnt1 + 1], info[cnt + cnt1 + 2], info[cnt + cnt1 + 3] }, 0);
                    cnt += cnt1 + 4;
                    doc[i * 7 + 1, j + 1].Value = afchs[i].value[j].freq;
                    doc[i * 7 + 2, j + 1].Value = afchs[i].value[j].dac;
                    doc[i * 7 + 3, j + 1].Value = afchs[i].value[j].adc_range;
                    doc[i * 7 + 4, j + 1].Value = afchs[i].value[j].adc_rms;
                    doc[i * 7 + 5, j + 1].Value = 20 * Math.Log10(afchs[i].value[j].adc_range / afchs[i].value[j].dac);
                    doc[i * 7 + 6, j + 1].Value = 20 * Math.Log10(afchs[i].value[j].adc_rms / afchs[i].value[j].dac);
                }
            }

            CreateFile(FileNameAFCh, doc);
        }

        /// <summary>
        /// Three fixed channels in this order. For example, 576 bytes give 12 points each.
        /// </summary>
        public void FormInfoS_Str(byte[] info)
        {
            ExcelDocument doc = new ExcelDocument();
            doc.CodePage = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ANSICodePage;

            string[] chName = new string[] { "S0_1", "S0_0", "S1" };

            _AFCh[] afchs = new _AFCh[3];
            int numPoints = info.Length / (3 * AfchSize);
            int cnt = 0;
            for (int i = 0; i < 3; i++)
            {
                afchs[i].value = new InfoAfch[numPoints];
                doc[i * 7, 0].Value = chName[i];
                doc[i * 7 + 1, 0].Value = "F";
                doc[i * 7 + 2, 0].Value = "Uin";
                doc[i * 7 + 3, 0].Value = "Uout_range";
                doc[i * 7 + 4, 0].Value = "Uout_rms";
                doc[i * 7 + 5, 0].Value = "Uout_range/Uin";
                doc[i * 7 + 6, 0].Value = "Uout_rms/Uin";
                for (int ii = 0; ii < numPoints; ii++)
                {
                    afchs[i].value[ii] = new InfoAfch();
                    int cnt1 = 0;
                    afchs[i].value[ii].freq = BitConverter.ToSingle(new[] { info[cnt + cnt1], info[cnt + cnt1 + 1], info[cnt + cnt1 + 2], info[cnt + cnt1 + 3] }, 0);
                    cnt1 += 4;
                    afchs[i].value[ii].dac = BitConverter.ToSingle(new[] { info[cnt + cnt1], info[cnt + cnt1 + 1], info[cnt + cnt1 + 2], info[cnt + cnt1 + 3] }, 0);
                    cnt1 += 4;
                    afchs[i].value[ii].adc_range = BitConverter.ToSingle(new[] { info[cnt + cnt1], info[cnt + cnt1 + 1], info[cnt + cnt1 + 2], info[cnt + cnt1 + 3] }, 0);
                    cnt1 += 4;
                    afchs[i].value[ii].adc_rms = BitConverter.ToSingle(new[] { info[cnt + cnt1], info[cnt + cnt1 + 1], info[cnt + cnt1 + 2], info[cnt + cnt1 + 3] }, 0);
                    cnt += cnt1 + 4;
                    doc[i * 7 + 1, ii + 1].Value = afchs[i].value[ii].freq;
                    doc[i * 7 + 2, ii + 1].Value = afchs[i].value[ii].dac;
                    doc[i * 7 + 3, ii + 1].Value = afchs[i].value[ii].adc_range;
                    doc[i * 7 + 4, ii + 1].Value = afchs[i].value[ii].adc_rms;
                    doc[i * 7 + 5, ii + 1].Value = 20 * Math.Log10(afchs[i].value[ii].adc_range / afchs[i].value[ii].dac);
                    doc[i * 7 + 6, ii + 1].Value = 20 * Math.Log10(afchs[i].value[ii].adc_rms / afchs[i].value[ii].dac);
                }
            }

            // Saved under the fixed base name "demoS" plus a timestamp.
            CreateFile("demoS", doc);
        }

        /// <summary>
        /// Repeats the read until one call returns exactly 16 bytes, then decodes four floats at
        /// offsets 0, 4, 8 and 12. Returns false only when Read throws, which includes a missing
        /// adapter. There is no limit on retries.
        /// </summary>
        public bool ReadAfchPoint(ref InfoAfch data)
        {
            int size = AfchSize;
            byte[] temp = new byte[size];

            try
            {
                do
                {
                } while (_usb.Read(temp, 0, size) != size);
                data.freq = BitConverter.ToSingle(temp, 0);
                data.dac = BitConverter.ToSingle(temp, 4);
                data.adc_range = BitConverter.ToSingle(temp, 8);
                data.adc_rms = BitConverter.ToSingle(temp, 12);
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// The 20-byte variant. The sensor value sits at offset 8, which moves range and rms to
        /// offsets 12 and 16.
        /// </summary>
        public bool ReadAfchPointNew(ref InfoAfchNew data)
        {
            int size = 20;
            byte[] temp = new byte[size];

            try
            {
                do
                {
                } while (_usb.Read(temp, 0, size) != size);

                data.freq = BitConverter.ToSingle(temp, 0);
                data.dac = BitConverter.ToSingle(temp, 4);
                data.sensor = BitConverter.ToSingle(temp, 8);
                data.adc_range = BitConverter.ToSingle(temp, 12);
                data.adc_rms = BitConverter.ToSingle(temp, 16);
            }
            catch { return false; }

            return true;
        }


        /// <summary>
        /// Reads one 16-byte point into a 512-byte buffer and returns a text summary with both
        /// decibel ratios. Returns "Error" if a read throws. A zero dac gives infinity or NaN in
        /// the text.
        /// </summary>
        public String ReadAfchPoint()
        {
            String res = String.Empty;
            int size = AfchSize;
            byte[] temp = new byte[512];
            try
            {
                do
                {
                } while (_usb.Read(temp, 0, size) != size);

                InfoAfch info = new InfoAfch();

                info.freq = BitConverter.ToSingle(temp, 0);
                info.dac = BitConverter.ToSingle(temp, 4);
                info.adc_range = BitConverter.ToSingle(temp, 8);
                info.adc_rms = BitConverter.ToSingle(temp, 12);
                res = "Result: " 
                    + Environment.NewLine + "Dac volt = " + info.dac 
                    + Environment.NewLine + "Adc range volt = " + info.adc_range
                    + Environment.NewLine + "Adc rms volt = " + info.adc_rms
                    + Environment.NewLine + "Uout(range)/Uin = " + 20 * Math.Log10(info.adc_range / info.dac)
                    + Environment.NewLine + "Uout(rms)/Uin = " + 20 * Math.Log10(info.adc_rms / info.dac)
                    + Environment.NewLine;
            }
            catch { res = "Error"; }

            return res;
        }

        /// <summary>
        /// Bit i of chEnabled enables channel i. Each enabled channel sends 192 bytes, which is 12
        /// points of 16 bytes. For example, 0x05 selects channels 0 and 2 and reads 384 bytes. With
        /// no channel enabled nothing is read and no file is written.
        /// </summary>
        public void ReadAfch(int chEnabled)
        {
            // Channel i is kept when bit i is set. Only the low eight bits are examined.
            List<int> list = new List<int>();
            for (int i = 0; i < Adc12ChCount; i++)
                if ((chEnabled & (1 << i)) != 0)
                    list.Add(i);
            if (list.Count == 0)
                return;

            byte[] temp = new byte[512];
            int size = list.Count * 192;
            byte[] data = new byte[size];
            int receivedBytes = 0;
            int receCnt;

            while (receivedBytes < size)
            {
                // Pieces are at most 512 bytes. For example, three channels make 576 bytes, read
                // as 512 and then 64.
                int needReadBytes = size - receivedBytes > 512 ? 512 : size - receivedBytes;
                receCnt = 0;
                while (receCnt != needReadBytes)
                {
                    receCnt = _usb.Read(temp, 0, needReadBytes);
                }
                Array.Copy(temp, 0, data, receivedBytes, needReadBytes);
                receivedBytes += receCnt;
            }

            // The list variant divides by the list count, so the split matches the read. For
            // example, 576/(3*16) = 12 points.
            FormInfoStr(data, list);
        }

        /// <summary>
        /// A fixed 1536 bytes, 8 channels of 12 points of 16 bytes, read as three pieces of 512.
        /// </summary>
        public void ReadAfch()
        {
            int size = 1536;
            byte[] data = new byte[size];
            byte[] temp = new byte[512];
            int receivedBytes = 0;
            int receCnt;

            while (receivedBytes < size)
            {
                int needReadBytes = size - receivedBytes > 512 ? 512 : size - receivedBytes;
                receCnt = 0;
                while (receCnt != needReadBytes)
                {
                     receCnt = _usb.Read(temp, 0, needReadBytes);
                }
                Array.Copy(temp, 0, data, receivedBytes, needReadBytes);
                receivedBytes += receCnt;
            }

            FormInfoStr(data);
        }

        /// <summary>
        /// Like ReadAfch, but first waits through progress frames. A read that starts with the
        /// bytes INFO is a progress frame, and when its fifth byte is '%' the sixth byte is raised
        /// as a percent. The first read that is not a progress frame becomes the first data piece.
        /// It must be exactly 512 bytes, or the method returns without a file.
        /// </summary>
        public void ReadAfchNew()
        {
            int size = 1536;
            byte[] data = new byte[size];
            byte[] temp = new byte[512];
            int receivedBytes = 0;
            int receCnt = 0;

            bool actionStart = true;

            while (actionStart)
            {
                receCnt = _usb.Read(temp, 0, 512);
                if (receCnt > 0)
                {
                    actionStart = temp[0 ] == 73 //I
                                  && temp[1] == 78 //N
                                  && temp[2] == 70 //F
                                  && temp[3] == 79 ;//O
                    if (actionStart)
                    {
                        if(temp[4] == 37)//%
                        OnPercentInfoChanged(temp[5]);
                    }
                }
            }

            // Nothing has been received yet, so needReadBytes is 512. receCnt still holds the
            // count of the last read in the loop.
            int needReadBytes = size - receivedBytes > 512 ? 512 : size - receivedBytes;
            if (receCnt != needReadBytes)
                return;
            Array.Copy(temp, 0, data, receivedBytes, needReadBytes);
            receivedBytes += receCnt;

            while (receivedBytes < size)
            {
                needReadBytes = size - receivedBytes > 512 ? 512 : size - receivedBytes;
                receCnt = 0;
                while (receCnt != needReadBytes)
                {
                    receCnt = _usb.Read(temp, 0, needReadBytes);
                }
                Array.Copy(temp, 0, data, receivedBytes, needReadBytes);
                receivedBytes += receCnt;
            }

            FormInfoStr(data);
        }

        /// <summary>
        /// 576 bytes, three channels of 12 points, read as 512 and then 64 and passed to
        /// FormInfoS_Str.
        /// </summary>
        public void ReadAfchS()
        {
            int size = 576;
            byte[] data = new byte[size];
            byte[] temp = new byte[512];
            int receivedBytes = 0;
            int receCnt;

            while (receivedBytes < size)
            {
                int needReadBytes = size - receivedBytes > 512 ? 512 : size - receivedBytes;
                receCnt = 0;
                while (receCnt != needReadBytes)
                {
                    receCnt = _usb.Read(temp, 0, needReadBytes);
                }
                Array.Copy(temp, 0, data, receivedBytes, needReadBytes);
                receivedBytes += receCnt;
            }

            FormInfoS_Str(data);
        }

        /// <summary>
        /// The same 20-byte acknowledgement check as GetAnswer. RunAmplCharactrerictic calls it
        /// after each step.
        /// </summary>
        private bool Answer()
        {
            int size = 20;
            byte[] temp = new byte[size];
            if (ReceivePacket(temp, size) == 0) return false;
            return AnswerOk(temp);
        }

        /// <summary>
        /// Collects framed packets of the MiddleLine type. A read counts only if CheckPackege
        /// accepts it and its type matches; its payload is then appended. Other types and bad
        /// frames are skipped. The loop ends once a matching frame's number is not below the count
        /// it carries. The first 16 payload bytes then give one little-endian word per channel.
        /// </summary>
        private void ReadCalibreData_ML()
        {
            byte[] temp = new byte[512];

            List<byte> packeges = new List<byte>();

            int numberPackege = -1;
            int countPackege = 0;
            while (numberPackege < countPackege)
            {
                if (_usb.Read(temp, 0, 512) > 0)
                {
                    if (CheckPackege(temp))
                    {
                        if (_dataType == TypeUsbData.UsbData_MiddleLine)
                        {
                            countPackege = _packegeCount;
                            numberPackege = _packegeNum;
                            packeges.AddRange(_dataPackege);
                        }
                    }
                }
            }

            for (int i = 0; i < Adc12ChCount; i++)
            {
                // The payload must hold at least 16 bytes, or BitConverter throws.
                _middleLine[i] = BitConverter.ToUInt16(packeges.ToArray(), i * 2);
            }
        }

        /// <summary>
        /// The same framed read for the RMS type. The payload is decoded as 64 words, channel by
        /// channel: word k goes to [k/8, k%8]. At least 128 payload bytes are needed.
        /// </summary>
        private void ReadCalibreData_RMS()
        {
            byte[] temp = new byte[512];

            List<byte> packeges = new List<byte>();

            int numberPackege = -1;
            int countPackege = 0;
            while (numberPackege < countPackege)
            {
                if (_usb.Read(temp, 0, 512) > 0)
                {
                    if (CheckPackege(temp))
                    {
                        if (_dataType == TypeUsbData.UsbData_CalibreRMS)
                        {
                            countPackege = _packegeCount;
                            numberPackege = _packegeNum;
                            packeges.AddRange(_dataPackege);
                        }
                    }
                }
            }

            int offset = 0;
            for (int i = 0; i < Adc12ChCount; i++)
            {
                for (int j = 0; j < NumPoint; j++)
                {
                    _calibreRms[i, j] = BitConverter.ToUInt16(packeges.ToArray(), offset);
                    offset += 2;
                }
            }
        }

        /// <summary>
        /// The same framed read for the max type, decoded into _calibreMax in the layout used for
        /// the RMS values.
        /// </summary>
        private void ReadCalibreData_MAX()
        {
            byte[] temp = new byte[512];

            List<byte> packeges = new List<byte>();

            int numberPackege = -1;
            int countPackege = 0;
            while (numberPackege < countPackege)
            {
                if (_usb.Read(temp, 0, 512) > 0)
                {
                    if (CheckPackege(temp))
                    {
                        if (_dataType == TypeUsbData.UsbData_CalibreMax)
                        {
                            countPackege = _packegeCount;
                            numberPackege = _packegeNum;
                            packeges.AddRange(_dataPackege);
                        }
                    }
                }
            }
            int offset = 0;
            for (int i = 0; i < Adc12ChCount; i++)
            {
                for (int j = 0; j < NumPoint; j++)
                {
                    _calibreMax[i, j] = BitConverter.ToUInt16(packeges.ToArray(), offset);
                    offset += 2;
                }
            }
        }

        /// <summary>
        /// The same framed read for the min type, decoded into _calibreMin in the layout used for
        /// the RMS values.
        /// </summary>
        private void ReadCalibreData_MIN()
        {
            byte[] temp = new byte[512];

            List<byte> packeges = new List<byte>();

            int numberPackege = -1;
            int countPackege = 0;
            while (numberPackege < countPackege)
            {
                if (_usb.Read(temp, 0, 512) > 0)
                {
                    if (CheckPackege(temp))
                    {
                        if (_dataType == TypeUsbData.UsbData_CalibreMin)
                        {
                            countPackege = _packegeCount;
                            numberPackege = _packegeNum;
                            packeges.AddRange(_dataPackege);
                        }
                    }
                }
            }

            int offset = 0;
            for (int i = 0; i < Adc12ChCount; i++)
            {
                for (int j = 0; j < NumPoint; j++)
                {
                    _calibreMin[i, j] = BitConverter.ToUInt16(packeges.ToArray(), offset);
                    offset += 2;
                }
            }
        }

        /// <summary>
        /// The same framed read for the K-sensor type: one little-endian word per channel from the
        /// first 16 payload bytes.
        /// </summary>
        private void ReadCalibreData_KSensor()
        {
            byte[] temp = new byte[512];

            List<byte> packeges = new List<byte>();

            int numberPackege = -1;
            int countPackege = 0;
            while (numberPackege < countPackege)
            {
                if (_usb.Read(temp, 0, 512) > 0)
                {
                    if (CheckPackege(temp))
                    {
                        if (_dataType == TypeUsbData.UsbData_KSensor)
                        {
                            countPackege = _packegeCount;
                            numberPackege = _packegeNum;
                            packeges.AddRange(_dataPackege);
                        }
                    }
                }
            }

            for (int i = 0; i < Adc12ChCount; i++)
            {
                _kSensor[i] = BitConverter.ToUInt16(packeges.ToArray(), i * 2);
            }
        }


        /// <summary>
        /// Reads calibration after the progress frames. The first read that is not a progress frame
        /// must be exactly 16 bytes and holds the middle lines. Then come 128 bytes of RMS, 128 of
        /// max, 128 of min and 16 of K-sensor, each decoded as little-endian words [channel,
        /// point]. After that the sheet is written. The blocks must arrive in this order.
        /// </summary>
        public void ReadCalibreDataNew()
        {
            byte[] temp = new byte[512];
            int receCnt=0;

            bool actionStart = true;

            while (actionStart)
            {
                receCnt = _usb.Read(temp, 0, 512);
                if (receCnt > 0)
                {
                    actionStart = temp[0] == 73 //I
                                  && temp[1] == 78 //N
                                  && temp[2] == 70 //F
                                  && temp[3] == 79; //O
                    if (actionStart)
                    {
                        if (temp[4] == 37)//%
                            OnPercentInfoChanged(temp[5]);
                    }
                }
            }

            int size = Adc12ChCount * 2;
            // A first data read of any other length ends the method with no array changed and no
            // file written.
            if (receCnt != size)
                return;
            byte[] middleLines = new byte[size];
            Array.Copy(temp, 0, middleLines, 0, size);

            for (int i = 0; i < Adc12ChCount; i++)
            {
                _middleLine[i] = BitConverter.ToUInt16(middleLines, i * 2);
            }

            // 8 channels × 8 points × 2 bytes = 128 bytes, read as one piece.
            size = Adc12ChCount * NumPoint * 2;
            byte[] calibreRms = new byte[size];
            int receivedBytes = 0;
            while (receivedBytes < size)
            {
                int needReadBytes = size - receivedBytes > 512 ? 512 : size - receivedBytes;
                receCnt = 0;
                while (receCnt != needReadBytes)
                {
                    receCnt = _usb.Read(temp, 0, needReadBytes);
                }
                Array.Copy(temp, 0, calibreRms, receivedBytes, needReadBytes);
                receivedBytes += receCnt;
            }

            int offset = 0;
            for (int i = 0; i < Adc12ChCount; i++)
            {
                for (int j = 0; j < NumPoint; j++)
                {
                    _calibreRms[i, j] = BitConverter.ToUInt16(calibreRms, offset);
                    offset += 2;
                }
            }

            // The next 128 bytes are the max values. The calibreRms buffer is reused for every
            // later block.
            size = Adc12ChCount * NumPoint * 2;
            calibreRms = new byte[size];
            receivedBytes = 0;
            while (receivedBytes < size)
            {
                int needReadBytes = size - receivedBytes > 512 ? 512 : size - receivedBytes;
                receCnt = 0;
                while (receCnt != needReadBytes)
                {
                    receCnt = _usb.Read(temp, 0, needReadBytes);
                }
                Array.Copy(temp, 0, calibreRms, receivedBytes, needReadBytes);
                receivedBytes += receCnt;
            }

            offset = 0;
            for (int i = 0; i < Adc12ChCount; i++)
            {
                for (int j = 0; j < NumPoint; j++)
                {
                    _calibreMax[i, j] = BitConverter.ToUInt16(calibreRms, offset);
                    offset += 2;
                }
            }

            size = Adc12ChCount * NumPoint * 2;
            calibreRms = new byte[size];
            receivedBytes = 0;
            while (receivedBytes < size)
            {
                int needReadBytes = size - receivedBytes > 512 ? 512 : size - receivedBytes;
                receCnt = 0;
                while (receCnt != needReadBytes)
                {
                    receCnt = _usb.Read(temp, 0, needReadBytes);
                }
                Array.Copy(temp, 0, calibreRms, receivedBytes, needReadBytes);
                receivedBytes += receCnt;
            }

            offset = 0;
            for (int i = 0; i < Adc12ChCount; i++)
            {
                for (int j = 0; j < NumPoint; j++)
                {
                    _calibreMin[i, j] = BitConverter.ToUInt16(calibreRms, offset);
                    offset += 2;
                }
            }

            // The last 16 bytes: one K-sensor word per channel.
            size = Adc12ChCount * 2;
            calibreRms = new byte[size];
            receivedBytes = 0;
            while (receivedBytes < size)
            {
                int needReadBytes = size - receivedBytes > 512 ? 512 : size - receivedBytes;
                receCnt = 0;
                while (receCnt != needReadBytes)
                {
                    receCnt = _usb.Read(temp, 0, needReadBytes);
                }
                Array.Copy(temp, 0, calibreRms, receivedBytes, needReadBytes);
                receivedBytes += receCnt;
            }

            for (int i = 0; i < Adc12ChCount; i++)
                _kSensor[i] = BitConverter.ToUInt16(calibreRms, i * 2);

            CalibInfoStr();
        }

        /// <summary>
        /// Reads the same four blocks as ReadCalibreDataNew, without the progress phase. It reads
        /// 16 bytes of middle lines, then RMS, max and min of 128 bytes each, then 16 bytes of
        /// K-sensor, 416 bytes in all, and then writes the sheet.
        /// </summary>
        public void ReadCalibreData()
        {
            byte[] temp = new byte[512];
            int size = Adc12ChCount * 2;
            byte[] middleLines = new byte[size];

            int receivedBytes = 0;
            int receCnt;

            while (receivedBytes < size)
            {
                int needReadBytes = size - receivedBytes > 512 ? 512 : size - receivedBytes;
                receCnt = 0;
                while (receCnt != needReadBytes)
                {
                    receCnt = _usb.Read(temp, 0, needReadBytes);
                }
                Array.Copy(temp, 0, middleLines, receivedBytes, needReadBytes);
                receivedBytes += receCnt;
            }

            for (int i = 0; i < Adc12ChCount; i++)
            {
                _middleLine[i] = BitConverter.ToUInt16(middleLines, i * 2);
            }

            size = Adc12ChCount * NumPoint * 2;
            byte[] calibreRms = new byte[size];
            receivedBytes = 0;
            while (receivedBytes < size)
            {
                int needReadBytes = size - receivedBytes > 512 ? 512 : size - receivedBytes;
                receCnt = 0;
                while (receCnt != needReadBytes)
                {
                    receCnt = _usb.Read(temp, 0, needReadBytes);
                }
                Array.Copy(temp, 0, calibreRms, receivedBytes, needReadBytes);
                receivedBytes += receCnt;
            }

            int offset = 0;
            for (int i = 0; i < Adc12ChCount; i++)
            {
                for (int j = 0; j < NumPoint; j++)
                {
                    _calibreRms[i, j] = BitConverter.ToUInt16(calibreRms, offset);
                    offset += 2;
                }
            }

            size = Adc12ChCount * NumPoint * 2;
            calibreRms = new byte[size];
            receivedBytes = 0;
            while (receivedBytes < size)
            {
                int needReadBytes = size - receivedBytes > 512 ? 512 : size - receivedBytes;
                receCnt = 0;
                while (receCnt != needReadBytes)
                {
                    receCnt = _usb.Read(temp, 0, needReadBytes);
                }
                Array.Copy(temp, 0, calibreRms, receivedBytes, needReadBytes);
                receivedBytes += receCnt;
            }

            offset = 0;
            for (int i = 0; i < Adc12ChCount; i++)
            {
                for (int j = 0; j < NumPoint; j++)
                {
                    _calibreMax[i, j] = BitConverter.ToUInt16(calibreRms, offset);
                    offset += 2;
                }
            }

            size = Adc12ChCount * NumPoint * 2;
            calibreRms = new byte[size];
            receivedBytes = 0;
            while (receivedBytes < size)
            {
                int needReadBytes = size - receivedBytes > 512 ? 512 : size - receivedBytes;
                receCnt = 0;
                while (receCnt != needReadBytes)
                {
                    receCnt = _usb.Read(temp, 0, needReadBytes);
                }
                Array.Copy(temp, 0, calibreRms, receivedBytes, needReadBytes);
                receivedBytes += receCnt;
            }

            offset = 0;
            for (int i = 0; i < Adc12ChCount; i++)
            {
                for (int j = 0; j < NumPoint; j++)
                {
                    _calibreMin[i, j] = BitConverter.ToUInt16(calibreRms, offset);
                    offset += 2;
                }
            }

            size = Adc12ChCount * 2;
            calibreRms = new byte[size];
            receivedBytes = 0;
            while (receivedBytes < size)
            {
                int needReadBytes = size - receivedBytes > 512 ? 512 : size - receivedBytes;
                receCnt = 0;
                while (receCnt != needReadBytes)
                {
                    receCnt = _usb.Read(temp, 0, needReadBytes);
                }
                Array.Copy(temp, 0, calibreRms, receivedBytes, needReadBytes);
                receivedBytes += receCnt;
            }

            for (int i = 0; i < Adc12ChCount; i++)
                _kSensor[i] = BitConverter.ToUInt16(calibreRms, i * 2);

            CalibInfoStr();

        }

        /// <summary>
        /// Lays out the calibration sheet. First index 0 carries the point labels at second indexes
        /// 4-9, and first index 1 carries the headings. Channel i takes the five lines from 2+i*5:
        /// name, middle line and coefficient, then max, min, range and rms for the first six
        /// points. The fifth line stays empty. For example, channel 1 starts at 7.
        /// </summary>
        public void CalibInfoStr()
        {
            ExcelDocument doc = new ExcelDocument {CodePage = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ANSICodePage};

            for (int i = 0; i < NCalibPoint; i++)
                doc[0, 4 + i].Value = _calibrePoint[i];

            doc[1, 1].Value = "ml";
            doc[1, 2].Value = "coeff";

            for (int i = 0; i < Adc12ChCount; i++)
            {
                doc[2 + i * 5, 0].Value = _chName[i];
                doc[2 + i * 5, 1].Value = _middleLine[i];
                doc[2 + i * 5, 2].Value = _kSensor[i];
                doc[2 + i * 5, 3].Value = "max";
                doc[2 + i * 5 + 1, 3].Value = "min";
                doc[2 + i * 5 + 2, 3].Value = "range";
                doc[2 + i * 5 + 3, 3].Value = "rms";
                for (int j = 0; j < NCalibPoint; j++)
                {
                    doc[2 + i * 5, 4 + j].Value = _calibreMax[i, j];
                    doc[2 + i * 5 + 1, 4 + j].Value = _calibreMin[i, j];
                    // The range is max minus min computed as an int, so it goes negative if a min
                    // value exceeds its max.
                    doc[2 + i * 5 + 2, 4 + j].Value = _calibreMax[i, j] - _calibreMin[i, j];
                    doc[2 + i * 5 + 3, 4 + j].Value = _calibreRms[i, j];
                }
            }

            CreateFile(FileNameCalib, doc);
        }

        /// <summary>
        /// Reads 512-byte blocks while they are progress frames, raising the percent from each
        /// frame tagged '%'. It returns on the first read of anything else, or once StopProcess has
        /// been called. Zero-byte reads keep the loop going. The stop flag is cleared on exit, so
        /// the next call waits again.
        /// </summary>
        public void ReadPercent()
        {
            byte[] temp = new byte[512];

            bool actionStart = true;
            while (actionStart && !_isStopProcess)
            {
                int receCnt = _usb.Read(temp, 0, 512);
                if (receCnt > 0)
                {
                    actionStart = temp[0] == 73 //I
                                  && temp[1] == 78 //N
                                  && temp[2] == 70 //F
                                  && temp[3] == 79; //O
                    if (actionStart)
                    {
                        if (temp[4] == 37)//%
                            OnPercentInfoChanged(temp[5]);
                    }
                }
                
            }
            _isStopProcess = false;
        }

        public void StopProcess()
        {
            // ReadPercent checks this flag once per pass of its loop.
            _isStopProcess = true;
        }

        /// <summary>
        /// Expects 2 channels of 2048 little-endian samples, channel 0 first, 8192 bytes in all.
        /// Channel ch goes to second index ch, with sample i at first index i.
        /// </summary>
        public void SignalFormInfoToFile(byte[] info, string desc)
        {
            ExcelDocument doc = new ExcelDocument {CodePage = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ANSICodePage};

            const int chCount = 2;
            ushort[,] chValues = new ushort[chCount, Adc12BufSize];

            int cnt = 0;
            for (int ch = 0; ch < chCount; ch++)
                for (int i = 0; i < Adc12BufSize; i++)
                {
                    chValues[ch, i] = BitConverter.ToUInt16(info, cnt);
                    cnt += 2;
                    doc[i, ch].Value = chValues[ch, i];
                }

            // desc is appended to the base name before the timestamp.
            CreateFile(FileNameSignal + desc, doc);
        }

        public void ReadSignalForm(string desc)
        {
            // 2048 samples × 2 bytes × 2 channels = 8192 bytes, read as 16 pieces of 512.
            int count = Adc12BufSize * 2 * 2;
            byte[] data = new byte[count];
            byte[] temp = new byte[512];
            int receivedBytes = 0;
            int receCnt;

            while (receivedBytes < count)
            {
                int needReadBytes = count - receivedBytes > 512 ? 512 : count - receivedBytes;
                receCnt = 0;
                while (receCnt != needReadBytes)
                {
                    receCnt = _usb.Read(temp, 0, needReadBytes);
                }
                Array.Copy(temp, 0, data, receivedBytes, needReadBytes);
                receivedBytes += receCnt;
            }

            SignalFormInfoToFile(data, desc);
        }

        /// <summary>
        /// One sample per two bytes, at second index 0. An odd trailing byte is ignored.
        /// </summary>
        public void TestSinToFile(byte[] info, string desc)
        {
            ExcelDocument doc = new ExcelDocument {CodePage = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ANSICodePage};
            int size = info.Length / 2;
            for (int i = 0; i < size; i++)
            {
                doc[i, 0].Value = BitConverter.ToUInt16(info, i * 2);
            }
            CreateFile(FileNameSignal + desc, doc);
        }

        public void ReadTestSin(string desc)
        {
            // Repeats the read until a single call returns exactly 512 bytes, which is 256
            // samples. There is no limit on retries.
            int count = 512;
            byte[] data = new byte[count];
            do
            {
            } while (_usb.Read(data, 0, count) != count);
            TestSinToFile(data, desc);
        }

        /// <summary>
        /// Each channel takes three lines along the first index: its name, then its amplitudes and
        /// spans side by side, one step per second index. For example, two channels use first
        /// indexes 0-2 and 3-5.
        /// </summary>
        void AmplCharactrericticToFile(List<stAmplCh> channelDataCollection )
        {
            ExcelDocument doc = new ExcelDocument { CodePage = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ANSICodePage };

            int numCol = 0;
            int numRow;

            foreach (stAmplCh chData in channelDataCollection)
            {
                numRow = 0;
                doc[numCol++, numRow].Value = _chName[chData.NCh];
                foreach (stAmplChValue value in chData.Values)
                {
                    doc[numCol, numRow].Value = value.volts;
                    doc[numCol + 1, numRow].Value = value.range;
                    numRow++;
                }
                numCol += 2;
            }

            CreateFile(FileNameAmCh, doc);
        }

        /// <summary>
        /// Reads 8192 bytes but scans only the first 2048 samples, the half SignalFormInfoToFile
        /// treats as channel 0, and returns max minus min. min starts at 4096 and max at 0. For
        /// samples in 0-4095 the result is the peak-to-peak span; for example, samples from 1000 to
        /// 3000 give 2000.
        /// </summary>
        public ushort GetRangeSignal()
        {
            int count = Adc12BufSize * 2 * 2;
            byte[] data = new byte[count];
            byte[] temp = new byte[512];
            int receivedBytes = 0;
            int receCnt;

            while (receivedBytes < count)
            {
                int needReadBytes = count - receivedBytes > 512 ? 512 : count - receivedBytes;
                receCnt = 0;
                while (receCnt != needReadBytes)
                {
                    receCnt = _usb.Read(temp, 0, needReadBytes);
                }
                Array.Copy(temp, 0, data, receivedBytes, needReadBytes);
                receivedBytes += receCnt;
            }

            ushort max = 0;
            ushort min = 4096;
            int cnt = 0;
            for (int i = 0; i < Adc12BufSize; i++)
            {
                ushort sample = BitConverter.ToUInt16(data, cnt);
                if (max < sample)
                    max = sample;
                if (min > sample)
                    min = sample;
                cnt += 2;
            }

            return (ushort) (max - min);
        }

        /// <summary>
        /// For each channel whose bit is set in chEnabled, steps through _volts. Each step sends a
        /// start command with the amplitude, 0x50 and the channel number twice, waits for the
        /// acknowledgement and records the span from GetRangeSignal. A failed send or answer
        /// returns false at once, and no file is written. Otherwise the sheet is written and true
        /// returned, even when no channel is enabled. For example, 0x03 runs channels 0 and 1, 21
        /// steps each.
        /// </summary>
        public bool RunAmplCharactrerictic(int chEnabled)
        {
            List<stAmplCh> chData = new List<stAmplCh>();

            for (int i = 0; i < Adc12ChCount; i++)
            {
                if ((chEnabled & (1 << i)) != 0)
                {
                    stAmplCh ch = new stAmplCh {NCh = i, Values = new List<stAmplChValue>()};

                    for (int j = 0; j < _volts.Length; j++)
                    {
                        if (SendUsbCommand((int) Commands.UART_STARTMEASANDPROGRDAC, _volts[j], 0x50, i, i))
                        {
                            if (Answer())
                            {
                                ch.Values.Add(new stAmplChValue() { volts = _volts[j], range = GetRangeSignal() });
                            }
                            else
                                return false;
                        }
                        else
                            return false;
                    }

                    chData.Add(ch);
                }
            }
            AmplCharactrericticToFile(chData);
            return true;
        }

        /// <summary>
        /// Validates a frame and extracts its payload. The checksum of all but the last two bytes
        /// must equal the little-endian word stored there, and bytes 0-2 must be "VC#". Then byte 3
        /// is the frame number, 4 the count, 5 the data type, 6-7 the little-endian payload length,
        /// and the payload starts at 8. The frame fields change only on success, but _dataPackege
        /// is emptied either way. A length beyond packege.Length - 8 makes the copy throw.
        /// </summary>
        private bool CheckPackege(byte[] packege)
        {
            bool result = false;
            _dataPackege.Clear();

            UInt16 crc_dev = (UInt16) (packege[packege.Length - 2] | (packege[packege.Length - 1] << 8));
            UInt16 crc_buf = CalcCRC(packege, packege.Length - 2);

            if (crc_buf == crc_dev
                && packege[0] == Convert.ToByte('V')
                && packege[1] == Convert.ToByte('C')
                && packege[2] == Convert.ToByte('#'))
            {
                _packegeNum = packege[3];
                _packegeCount = packege[4];
                _dataType = (TypeUsbData) packege[5];
                UInt16 lenData = (UInt16) (packege[6] | (packege[7] << 8));
                int cnt = 8;
                for (UInt16 i = 0; i < lenData; i++)
                {
                    _dataPackege.Add(packege[cnt]);
                    cnt++;
                }

                result = true;
            }
            return result;
        }

        /// <summary>
        /// Loops while _isReading is true. After each read that returns data, it adds the whole
        /// 512-byte buffer, whatever the read count.
        /// </summary>
        private void Reading()
        {
            byte[] temp = new byte[512];
            while (_isReading)
            {

                if (_usb.Read(temp, 0, 512) > 0)
                {
                    _usbPackageCollection.Add(temp);
                }
            }
            return;
        }

        /// <summary>
        /// Local time as yyyyMMdd_HHmmss, padded by hand. For example, 9:05:03 becomes 090503 after
        /// the underscore.
        /// </summary>
        private string GetFileTime()
        {
            DateTime temp = DateTime.Now;
            string res = temp.Year.ToString()
                + (temp.Month < 10 ? "0" : "") + temp.Month.ToString()
                + (temp.Day < 10 ? "0" : "") + temp.Day.ToString()
                + "_" + (temp.Hour < 10 ? "0" : "") + temp.Hour.ToString()
                + (temp.Minute < 10 ? "0" : "") + temp.Minute.ToString()
                + (temp.Second < 10 ? "0" : "") + temp.Second.ToString();

            return res;
        }

        /// <summary>
        /// The file name is base + "_" + timestamp + ".xls". Runs in different seconds make new
        /// files; two runs in the same second overwrite, since FileMode.Create truncates.
        /// </summary>
        private void CreateFile(string fileName, ExcelDocument document)
        {
            if (!System.IO.Directory.Exists(SelectedPath))
                System.IO.Directory.CreateDirectory(SelectedPath);
            System.IO.FileStream stream = new System.IO.FileStream(SelectedPath + "\\" + fileName + "_" + GetFileTime() + ".xls", System.IO.FileMode.Create);
            document.Save(stream);
            stream.Close();
        }

        /// <summary>
        /// Read by the loop condition in Reading.
        /// </summary>
        private bool _isReading;
        #endregion //Private Methods

        #region Public Methods
        /// <summary>
        /// Reads a 12-byte header, checks its checksum and "VC#", and takes the count from the
        /// little-endian word at 6. measureCount is left unchanged on failure, and the read count
        /// is not compared.
        /// </summary>
        public bool ReadMeasureCount(ref UInt16 measureCount)
        {
            int size = 12;
            byte[] temp = new byte[size];
            try
            {
                _usb.Read(temp, 0, size);

                UInt16 crc_buf = CalcCRC(temp, size - 2);
                UInt16 crc_dev = (UInt16) (temp[size - 2] | (temp[size - 1] << 8));

                if ((crc_buf != crc_dev) || (temp[0] != Convert.ToByte('V')) || (temp[1] != Convert.ToByte('C')) || (temp[2] != Convert.ToByte('#')))
                    return false;

                measureCount = BitConverter.ToUInt16(temp, 6);
            }
            catch { return false; }
            
            return true;
        }

        /// <summary>
        /// Reads a 71-byte entry with the same checks. ID, number and type are little-endian words
        /// at 5, 7 and 9, and measure is left unchanged when a check fails.
        /// </summary>
        public bool ReadMeasureInfo(ref Measure measure)
        {
            int size = 71;
            byte[] temp = new byte[size];

            try
            {
                _usb.Read(temp, 0, size);

                UInt16 crc_buf = CalcCRC(temp, size - 2);
                UInt16 crc_dev = (UInt16)(temp[size - 2] | (temp[size - 1] << 8));

                if ((crc_buf != crc_dev) || (temp[0] != Convert.ToByte('V')) || (temp[1] != Convert.ToByte('C')) || (temp[2] != Convert.ToByte('#')))
                    return false;

                measure.ID = BitConverter.ToUInt16(temp, 5);
                measure.Numer = BitConverter.ToUInt16(temp, 7);
                measure.Types = BitConverter.ToUInt16(temp, 9);
            }
            catch { return false; }

            return true;
        }

        /// <summary>
        /// Reads a 12-byte header with the same checks. The block count is at 6 and the block
        /// length at 8, both little-endian.
        /// </summary>
        public bool ReadBlockCount(ref UInt16 blockCount, ref UInt16 blockLen)
        {
            int size = 12;
            byte[] temp = new byte[size];
            try
            {
                _usb.Read(temp, 0, size);

                UInt16 crc_buf = CalcCRC(temp, size - 2);
                UInt16 crc_dev = (UInt16) (temp[size - 2] | (temp[size - 1] << 8));

                if ((crc_buf != crc_dev) || (temp[0] != Convert.ToByte('V')) || (temp[1] != Convert.ToByte('C')) || (temp[2] != Convert.ToByte('#')))
                    return false;
                
                blockCount = BitConverter.ToUInt16(temp, 6);
                blockLen = BitConverter.ToUInt16(temp, 8);
            }
            catch { return false; }
            
            return true;
        }

        /// <summary>
        /// Reads one 512-byte block and checks its checksum and header. The whole block, header and
        /// checksum bytes included, is returned through blockData even when a check fails.
        /// </summary>
        public bool ReadBlockData(out byte[] blockData)
        {
            int size = 512;
            blockData = new byte[size];
            try
            {                
                _usb.Read(blockData, 0, size);

                UInt16 crc_buf = CalcCRC(blockData, size - 2);
                UInt16 crc_dev = (UInt16) (blockData[size - 2] | (blockData[size - 1] << 8));

                if ((crc_buf != crc_dev) || (blockData[0] != Convert.ToByte('V')) || (blockData[1] != Convert.ToByte('C')) || (blockData[2] != Convert.ToByte('#')))
                    return false;
            }
            catch { return false; }
            
            return true;
        }
        #endregion //Public Methods
    }
}
