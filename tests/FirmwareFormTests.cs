/*
 * Runs FirmwareForm's update button against the replayed device. The tests check, in order, the
 * texts of the message boxes it shows and the frames written: a command frame followed by the
 * firmware file in pieces.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace MELRATIA.Tests
{
    public class FirmwareFormTests
    {
        static byte[] Update(FirmwareForm form, string fileName, byte[] answer, params string[] messages)
        {
            // 1100 bytes, each (i·7) mod 256, so the pieces of 512, 512 and 76 bytes differ in
            // content.
            byte[] firmware = Enumerable.Range(0, 1100).Select(i => (byte)(i * 7)).ToArray();
            // An empty name writes no file and leaves the field empty, the case refused before
            // anything is sent.
            if (fileName != "")
                File.WriteAllBytes(fileName, firmware);
            Device.Replay(answer);
            Device.Field<TextBox>(form, "txtBoxFile").Text = fileName;
            Assert.Equal(messages, Device.Messages(() => Device.Click(form, "btnUpdate")));
            return firmware;
        }

        /// <summary>
        /// The command frame carries 1100 = 0x044C in bytes 4 and 5 and the 16-bit value 0x17CB in
        /// bytes 8 and 9; for an old device both go out with their bytes swapped, and the CRC
        /// changes with them.
        /// </summary>
        [Theory]
        [InlineData(false, "56 43 23 13 4C 04 00 00 CB 17 00 00 AD 62")]
        [InlineData(true, "56 43 23 13 04 4C 00 00 17 CB 00 00 51 3D")]
        public void UpdateSendsTheCommandThenTheFileInPieces(bool oldDevice, string command)
        {
            using (var form = new FirmwareForm())
            {
                Device.Field<CheckBox>(form, "chkBoxVer").Checked = oldDevice;
                byte[] firmware = Update(form, Path.GetTempFileName(), Device.Acknowledgement, "Обновление завершено!");
                Assert.Equal(new[] { command,
                    Device.Hex(firmware.Take(512).ToArray()),
                    Device.Hex(firmware.Skip(512).Take(512).ToArray()),
                    Device.Hex(firmware.Skip(1024).ToArray()) }, Device.Sent());
            }
        }

        [Fact]
        public void UpdateRefusesWithoutAFileOrAnAcknowledgementAndFailsWhenTheDeviceStopsTakingIt()
        {
            using (var form = new FirmwareForm())
            {
                Update(form, "", Device.Acknowledgement, "Файл не выбран!");
                Assert.Empty(Device.Sent());
                byte[] wrong = (byte[])Device.Acknowledgement.Clone();
                // AnswerOk checks the first 18 bytes, so zeroing byte 17 spoils the answer; only
                // the command frame is sent.
                wrong[17] = 0;
                Update(form, Path.GetTempFileName(), wrong, "Прибор не отвечает!");
                Assert.Single(Device.Sent());
                // Writes fail after the second one, so the command and the first 512-byte piece
                // are sent before the failure message.
                Device.TakingWrites(2, () => Update(form, Path.GetTempFileName(), Device.Acknowledgement, "Прибор не отвечает!"));
                Assert.Equal(2, Device.Sent().Length);
            }
        }
    }
}
