/*
 * Drives BoardTestForm through its own click, load and closing handlers against the device
 * replayed by Device. Each test then checks the form's log text and the frames written to the
 * device as hex lines; the two download tests also check the .xls sheet found in the export
 * folder. Each test first calls Device.Replay, which starts a new sent file, so Device.Sent holds
 * only that test's frames. The download tests go through Reopen, so the folder the form writes to
 * comes from the stored settings and not from a field set on the same form.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace MELRATIA.Tests
{
    public class BoardTestFormTests
    {
        /// <summary>
        /// Chooses a new export folder, closes the window and opens it again from the saved settings.
        /// </summary>
        static BoardTestForm Reopen(out string folder)
        {
            // A fresh folder name on each run keeps Export's Single from meeting files left by an
            // earlier run.
            folder = Path.Combine(Path.GetTempPath(), "melratia-export-" + Guid.NewGuid().ToString("N"));
            using (var form = new BoardTestForm())
            {
                // _exportDirectory is private, so reflection sets it; the closing handler raised
                // next is what is expected to store it.
                typeof(BoardTestForm).GetField("_exportDirectory", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, folder);
                Device.Raise(form, "OnFormClosing", new FormClosingEventArgs(CloseReason.UserClosing, false));
            }
            // Reload drops the in-memory values and rereads the stored ones, so the second form
            // sees the folder only if closing saved it.
            Properties.Settings.Default.Reload();
            var again = new BoardTestForm();
            // OnLoad is raised by hand because the form is never shown; the form's load handlers
            // read the settings.
            Device.Raise(again, "OnLoad", EventArgs.Empty);
            return again;
        }

        /// <summary>
        /// The one sheet of the one file name_*.xls in the folder.
        /// </summary>
        static ISheet Export(string folder, string name)
        {
            // Single throws when the download wrote no file or more than one, so either case fails
            // the test.
            string file = Directory.GetFiles(folder, name + "_*.xls").Single();
            using (var stream = File.OpenRead(file))
                return new HSSFWorkbook(stream).GetSheetAt(0);
        }

        static string Text(ISheet sheet, int row, int col)
        {
            // A missing row or cell gives a NullReferenceException, which fails the test just as a
            // wrong value would.
            return sheet.GetRow(row).GetCell(col).StringCellValue;
        }

        static double Number(ISheet sheet, int row, int col)
        {
            return sheet.GetRow(row).GetCell(col).NumericCellValue;
        }

        [Fact]
        public void InfoLogsTheDevice()
        {
            // A 64-byte frame with four little-endian ints at offset 3 and the CRC of bytes 0 to
            // 47 at offset 48; the log below shows 1203 as version 12.3.
            Device.Replay(Device.Frame(64, 48, 3, Device.Le32(7, 12345, 1203, 2)));
            using (var form = new BoardTestForm())
            {
                Device.Click(form, "btnInfo");
                Assert.Equal(string.Join(Environment.NewLine, "    Device type: 7", "    Device №: 12345", "    Version: 12.3", "    Protokol: 2", ""), Device.Log(form));
            }
            // The single command frame is 14 bytes: 56 43 23 are the V, C and # that Frame also
            // writes, byte 3 is the command code, then eight zero bytes, then two CRC bytes.
            Assert.Equal(new[] { "56 43 23 01 00 00 00 00 00 00 00 00 A9 51" }, Device.Sent());
        }

        [Theory]
        [InlineData("btnAfch", "14", "A9 44")]
        [InlineData("btnAch", "17", "A9 47")]
        public void TestRunLogsEachPercentage(string button, string command, string crc)
        {
            // The first two transfers differ only in their last byte, 10 and 100, which the log
            // shows as 10% and 100%; the single zero byte that follows ends the run with the
            // success line.
            Device.Replay(new byte[] { 73, 78, 70, 79, 37, 10 }, new byte[] { 73, 78, 70, 79, 37, 100 }, new byte[] { 0 });
            using (var form = new BoardTestForm())
            {
                Device.Click(form, button);
                Assert.Equal(string.Join(Environment.NewLine, "10%", "100%", "Успешно", ""), Device.Log(form));
            }
            // Only byte 3 and the CRC change between the buttons: codes 14 and 17, CRCs A9 44 and
            // A9 47.
            Assert.Equal(new[] { "56 43 23 " + command + " 00 00 00 00 00 00 00 00 " + crc }, Device.Sent());
        }

        [Fact]
        public void DownloadAFChWritesTheSweepIntoTheSavedFolder()
        {
            // Channel c, point p: frequency 10(p+1), input 1, range 2(c+1), rms 0.5.
            byte[] sweep = Enumerable.Range(0, 96).SelectMany(i => new[] { 10f * (i % 12 + 1), 1f, 2f * (i / 12 + 1), 0.5f })
                .SelectMany(BitConverter.GetBytes).ToArray();
            // The sweep is 96 records of four floats, 16 bytes each, so its 1536 bytes arrive as
            // three transfers of 512.
            Device.Replay(sweep.Take(512).ToArray(), sweep.Skip(512).Take(512).ToArray(), sweep.Skip(1024).ToArray());
            string folder;
            using (var form = Reopen(out folder))
            {
                Device.Click(form, "btnDownloadAFCh");
                Assert.Contains(folder, Device.Log(form));
            }
            Assert.Equal(new[] { "56 43 23 16 00 00 00 00 00 00 00 00 A9 46" }, Device.Sent());
            ISheet sheet = Export(folder, "afch");
            Assert.Equal("V0_0", Text(sheet, 0, 0));
            Assert.Equal("Uout_range", Text(sheet, 3, 0));
            // Point 11 has frequency 10·(11+1) = 120 and is found in column 12, so point p sits in
            // column p+1.
            Assert.Equal(120, Number(sheet, 1, 12));
            // Channel 0's range is 2·(0+1) = 2, in row 3 under the Uout_range label.
            Assert.Equal(2, Number(sheet, 3, 1));
            // A decibel value, 20·log10(2) ≈ 6.0206, compared to five decimal places.
            Assert.Equal(20 * Math.Log10(2), Number(sheet, 5, 1), 5);
            Assert.Equal("S0_0", Text(sheet, 49, 0));
            // Here 16 fits only channel 7's range, 2·(7+1), so the table that starts at row 49
            // reaches the last channel.
            Assert.Equal(16, Number(sheet, 52, 12));
        }

        [Fact]
        public void DownloadAChWritesTheCalibrationIntoTheSavedFolder()
        {
            // Five transfers of little-endian 16-bit words, 8, 64, 64, 64 and 8 of them, each a
            // run of consecutive values, so every value checked below points back to its source.
            Device.Replay(Device.Le16(Enumerable.Range(2000, 8).ToArray()),
                Device.Le16(Enumerable.Range(100, 64).ToArray()),
                Device.Le16(Enumerable.Range(1000, 64).ToArray()),
                Device.Le16(Enumerable.Range(500, 64).ToArray()),
                Device.Le16(Enumerable.Range(1, 8).ToArray()));
            string folder;
            using (var form = Reopen(out folder))
                Device.Click(form, "btnDownloadACh");
            Assert.Equal(new[] { "56 43 23 19 00 00 00 00 00 00 00 00 A9 49" }, Device.Sent());
            ISheet sheet = Export(folder, "calib");
            Assert.Equal(80, Number(sheet, 0, 9));
            Assert.Equal("S0_0", Text(sheet, 37, 0));
            // 2007 and 8 are the last words of the first and fifth transfers.
            Assert.Equal(2007, Number(sheet, 37, 1));
            Assert.Equal(8, Number(sheet, 37, 2));
            // 1061, 561 and 161 are word 61 of the third, fourth and second transfers, and 500 is
            // the first word of the fourth.
            Assert.Equal(1061, Number(sheet, 37, 9));
            Assert.Equal(561, Number(sheet, 38, 9));
            Assert.Equal(500, Number(sheet, 39, 9));
            Assert.Equal(161, Number(sheet, 40, 9));
        }

        [Fact]
        public void FramLogsTheAnswerOrItsAbsence()
        {
            // Only one acknowledgement is replayed, so the second click finds nothing to read and
            // logs that the device does not answer.
            Device.Replay(Device.Acknowledgement);
            using (var form = new BoardTestForm())
            {
                Device.Click(form, "btnFram");
                Device.Click(form, "btnFram");
                Assert.Equal(string.Join(Environment.NewLine, "Успешно", "Прибор не отвечает", ""), Device.Log(form));
            }
            Assert.Equal("56 43 23 1A 00 00 00 00 00 00 00 00 A9 4A", Device.Sent()[0]);
            Device.Absent();
            using (var form = new BoardTestForm())
            {
                Device.Click(form, "btnFram");
                Assert.Equal("Прибор не отвечает" + Environment.NewLine, Device.Log(form));
            }
        }

        [Fact]
        public void WriteDevNumRefusesTextAndSendsANumberInTwoHalves()
        {
            Device.Replay(Device.Acknowledgement);
            using (var form = new BoardTestForm())
            {
                // Text that is not a number is refused in the log before anything is written, so
                // only the second click sends a frame.
                Device.Field<TextBox>(form, "tbBoardName").Text = "Плата 1";
                Device.Click(form, "btnWriteDevNum");
                Device.Field<TextBox>(form, "tbBoardName").Text = "70000";
                Device.Click(form, "btnWriteDevNum");
                Assert.Equal(string.Join(Environment.NewLine, "Введите корректный номер", "Успешно", ""), Device.Log(form));
            }
            // 70000 is 0x00011170; its low half 0x1170 and high half 0x0001 go out as
            // little-endian words, 70 11 then 01 00, at bytes 4 to 7.
            Assert.Equal(new[] { "56 43 23 1B 70 11 01 00 00 00 00 00 C9 77" }, Device.Sent());
        }
    }
}
