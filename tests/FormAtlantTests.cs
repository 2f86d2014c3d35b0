/*
 * Tests FormAtlant's buttons against frames built here and replayed by Device: the info frame, a
 * count frame followed by list entries, and a whole measurement cut into 512-byte blocks.
 * Measurement and Blocks build the data in layers. First comes a header holding a CRC for each of
 * four parts, followed by the parts. Then come blocks that each carry a slice of it after a fixed
 * offset, preceded by a count frame. The tests check the form's log text and, by index, the frames
 * the form wrote to the device.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace MELRATIA.Tests
{
    public class FormAtlantTests
    {
        static byte[] InfoFrame(int crcAt)
        {
            // The form accepts the frame with its CRC at 48; with 47 the CRC lands a byte early
            // and the form rejects the frame.
            return Device.Frame(64, crcAt, 3, Device.Le32(7, 12345, 1203, 2));
        }

        static byte[] CountFrame(int count, int size)
        {
            // 12 bytes, with count and size as little-endian words at offset 6 and the CRC at 10.
            return Device.Frame(12, 10, 6, Device.Le16(count, size));
        }

        /// <summary>
        /// A measurement of every part: 64-byte header, RMS 1.5, a signal, 400 spectrum points from
        /// 1234 up, Exc 2.25; part brokenPart gets a wrong CRC in the header.
        /// </summary>
        static byte[] Measurement(int brokenPart)
        {
            // The parts are 4 + 4096 + 800 + 4 = 4904 bytes, so with the header the measurement is
            // 4968 bytes.
            byte[][] parts =
            {
                BitConverter.GetBytes(1.5f),
                Enumerable.Range(0, 4096).Select(i => (byte)i).ToArray(),
                Device.Le16(Enumerable.Range(1234, 400).ToArray()),
                BitConverter.GetBytes(2.25f)
            };
            byte[] header = new byte[64];
            // ID 513 is 0x0201, which the log shows as № 2 - 1, high byte then low.
            Device.Le16(513, 2048).CopyTo(header, 0);
            // 15 is logged as all four types; in the list test 13 = 1 + 4 + 8 gives RMS Spectr Exc
            // and 1 gives RMS.
            header[4] = 0x0F;
            header[6] = 1;
            BitConverter.GetBytes(10.0f).CopyTo(header, 8);
            BitConverter.GetBytes(0.5f).CopyTo(header, 12);
            Device.Le16(2048, 3).CopyTo(header, 16);
            for (int i = 0; i < 4; i++)
                Device.Le16(USBDevice.CalcCRC(parts[i], parts[i].Length) ^ (i == brokenPart ? 1 : 0)).CopyTo(header, 56 + i * 2);
            return header.Concat(parts.SelectMany(p => p)).ToArray();
        }

        /// <summary>
        /// The count frame, then 512-byte blocks whose payload follows 31 bytes in the first and 5
        /// in the others.
        /// </summary>
        static byte[][] Blocks(byte[] measurement)
        {
            var frames = new System.Collections.Generic.List<byte[]>();
            for (int index = 0; index < measurement.Length; )
            {
                // The first block carries 510 - 31 = 479 bytes and the rest 505 each, so 4968
                // bytes need 1 + 9 = 10 blocks; Frame pads the last one with zeros.
                int offset = frames.Count == 0 ? 31 : 5;
                byte[] payload = measurement.Skip(index).Take(510 - offset).ToArray();
                frames.Add(Device.Frame(512, 510, offset, payload));
                index += 510 - offset;
            }
            return new[] { CountFrame(frames.Count, 512) }.Concat(frames).ToArray();
        }

        static string ReadData(string type, byte[][] transfers)
        {
            // The invariant culture makes the log write 1.5 with a dot, as the assertions expect.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Device.Replay(transfers);
            using (var form = new FormAtlant())
            {
                Device.Field<TextBox>(form, "txtBoxType").Text = type;
                Device.Field<TextBox>(form, "txtBoxID").Text = "513";
                Device.Click(form, "btnReadData");
                return Device.Log(form);
            }
        }

        [Fact]
        public void InfoLogsTheDeviceAndSendsTheCommandFrame()
        {
            Device.Replay(InfoFrame(48));
            using (var form = new FormAtlant())
            {
                Device.Click(form, "btnInfo");
                string log = Device.Log(form);
                Assert.Contains("Device type: 7", log);
                Assert.Contains("Device №: 12345", log);
                Assert.Contains("Version: 12.3", log);
                Assert.Contains("Protokol: 2", log);
            }
            Assert.Equal(new[] { "56 43 23 01 00 00 00 00 00 00 00 00 A9 51" }, Device.Sent());
        }

        [Fact]
        public void InfoTellsABadFrameAndAMissingDevice()
        {
            Device.Replay(InfoFrame(47));
            using (var form = new FormAtlant())
            {
                Device.Click(form, "btnInfo");
                Assert.Contains("Во время получения информации, произошла ошибка", Device.Log(form));
            }
            Device.Absent();
            using (var form = new FormAtlant())
            {
                Device.Click(form, "btnInfo");
                Assert.Contains("Прибор не отвечает", Device.Log(form));
            }
        }

        [Fact]
        public void ReadListZamerLogsEachEntry()
        {
            // Each 71-byte entry holds ID, Number and Types as words at offset 5, with its CRC at
            // 69.
            Device.Replay(CountFrame(2, 0),
                Device.Frame(71, 69, 5, Device.Le16(5, 1, 13)),
                Device.Frame(71, 69, 5, Device.Le16(6, 2, 1)));
            using (var form = new FormAtlant())
            {
                Device.Click(form, "btnReadListZamer");
                string log = Device.Log(form);
                Assert.Contains("Количество замеров = 2", log);
                Assert.Contains("  ID = 5\r\n  Number = 1\r\n  Types = 13 (RMS Spectr Exc )".Replace("\r\n", Environment.NewLine), log);
                Assert.Contains("  ID = 6\r\n  Number = 2\r\n  Types = 1 (RMS )".Replace("\r\n", Environment.NewLine), log);
            }
            // Only the third frame sent is checked; it carries 02 00 in bytes 10 and 11.
            Assert.Equal("56 43 23 09 00 00 00 00 00 00 02 00 AD 59", Device.Sent()[2]);
        }

        [Fact]
        public void ReadDataDecodesTheMeasurement()
        {
            string log = ReadData("15", Blocks(Measurement(-1)));
            Assert.Contains("Количество блоков = 10", log);
            Assert.Contains("ID = 513(№ 2 - 1)", log);
            Assert.Contains("Types = 15 (RMS Signal Spectr Exc )", log);
            Assert.Contains("Parameter = 1(V)", log);
            Assert.Contains("RMS = 1.5", log);
            // Spectrum points start at 1234, so point 2 is 1236, logged as 123.6; no fourth point
            // is logged.
            Assert.Contains("Point2 = 123.6", log);
            Assert.DoesNotContain("Point3", log);
            Assert.Contains("EXC = 2.25", log);
            // The eleventh frame sent: command 02, types 0F, ID 513 as 01 02 in bytes 8 and 9, and
            // 10 blocks as 0A 00.
            Assert.Equal("56 43 23 02 0F 00 00 00 01 02 0A 00 3D 55", Device.Sent()[10]);
        }

        [Fact]
        public void ReadDataSkipsAPartWhoseCrcIsWrongAndAMeasurementShortOfBlocks()
        {
            // Part 2 is the spectrum, so its points are dropped, while RMS and Exc, whose CRCs
            // still match, are logged.
            string log = ReadData("15", Blocks(Measurement(2)));
            Assert.Contains("Spectr - CRC не совпадает!", log);
            Assert.DoesNotContain("Point0", log);
            Assert.Contains("RMS = 1.5", log);
            Assert.Contains("EXC = 2.25", log);
            // Keeping the count frame and nine of the ten blocks leaves block 10 missing, so
            // nothing of the measurement is decoded.
            log = ReadData("15", Blocks(Measurement(-1)).Take(10).ToArray());
            Assert.Contains("Блок № 10" + Environment.NewLine + "  Произошла ошибка", log);
            Assert.DoesNotContain("ID = ", log);
        }

        [Fact]
        public void ReadDataRefusesATypeThatIsNotANumber()
        {
            // A type that is not a number stops the read before any frame is written.
            string log = ReadData("RMS", Blocks(Measurement(-1)));
            Assert.Contains("Введите корректный тип", log);
            Assert.Empty(Device.Sent());
        }

        [Fact]
        public void ClearErasesOnTheDeviceOrTellsItDidNotAndClearLogEmptiesTheLog()
        {
            Device.Replay();
            using (var form = new FormAtlant())
            {
                // No write is taken, so the clear command never reaches the sent file and the log
                // says the device does not answer.
                Device.TakingWrites(0, () => Device.Click(form, "btnClearData"));
                Assert.Contains("Прибор не отвечает", Device.Log(form));
            }
            Assert.Empty(Device.Sent());
            using (var form = new FormAtlant())
            {
                Device.Click(form, "btnClearData");
                Assert.Contains("Успешно", Device.Log(form));
                Device.Click(form, "btnClear");
                Assert.Equal("", Device.Log(form));
            }
            // The sent file is not renewed between the two forms, so it holds only the second
            // form's clear command, code 0C.
            Assert.Equal(new[] { "56 43 23 0C 00 00 00 00 00 00 00 00 A9 5C" }, Device.Sent());
        }
    }
}
