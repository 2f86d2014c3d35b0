using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// The driver stand-in and the environment it reads are one per process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MELRATIA.Tests
{
    /// <summary>
    /// Plays a device through the driver stand-in and works a form's own handlers.
    /// </summary>
    static class Device
    {
        static string _sent;

        /// <summary>
        /// The 20-byte acknowledgement whose first 18 bytes AnswerOk checks.
        /// </summary>
        public static readonly byte[] Acknowledgement = { 86, 67, 95, 68, 82, 66, 86, 73, 66, 82, 79, 95, 49, 46, 48, 95, 79, 75, 0, 0 };

        /// <summary>
        /// Writes what the device sends, one transfer a hex line, and starts a fresh sent file.
        /// </summary>
        public static void Replay(params byte[][] transfers)
        {
            string dir = Path.Combine(Path.GetTempPath(), "melratia-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string device = Path.Combine(dir, "device.txt");
            File.WriteAllLines(device, new[] { "# device" }.Concat(transfers.Select(Hex)));
            _sent = Path.Combine(dir, "sent.txt");
            Environment.SetEnvironmentVariable("VCUSB_DEVICE", device);
            Environment.SetEnvironmentVariable("VCUSB_SENT", _sent);
        }

        /// <summary>
        /// Runs the action with a device that takes only count writes and fails the rest.
        /// </summary>
        public static void TakingWrites(int count, Action action)
        {
            Environment.SetEnvironmentVariable("VCUSB_WRITES", count.ToString());
            try
            {
                action();
            }
            finally
            {
                Environment.SetEnvironmentVariable("VCUSB_WRITES", null);
            }
        }

        public static void Absent()
        {
            Environment.SetEnvironmentVariable("VCUSB_DEVICE", null);
        }

        public static string[] Sent()
        {
            return File.Exists(_sent) ? File.ReadAllLines(_sent) : new string[0];
        }

        public static string Hex(byte[] bytes)
        {
            return string.Join(" ", bytes.Select(b => b.ToString("X2")));
        }

        public static byte[] Le16(params int[] values)
        {
            return values.SelectMany(v => BitConverter.GetBytes((ushort)v)).ToArray();
        }

        public static byte[] Le32(params int[] values)
        {
            return values.SelectMany(v => BitConverter.GetBytes(v)).ToArray();
        }

        /// <summary>
        /// A "VC#" frame of size bytes with fields at offset and the CRC of the bytes before crcAt.
        /// </summary>
        public static byte[] Frame(int size, int crcAt, int offset, byte[] fields)
        {
            byte[] frame = new byte[size];
            frame[0] = (byte)'V';
            frame[1] = (byte)'C';
            frame[2] = (byte)'#';
            fields.CopyTo(frame, offset);
            BitConverter.GetBytes(USBDevice.CalcCRC(frame, crcAt)).CopyTo(frame, crcAt);
            return frame;
        }

        public static T Field<T>(Form form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        /// <summary>
        /// Raises an event through the control's own On method, so that the handlers the form joins
        /// to it run.
        /// </summary>
        public static void Raise(Control control, string method, EventArgs e)
        {
            control.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { e });
        }

        public static void Click(Form form, string button)
        {
            Raise(Field<Control>(form, button), "OnClick", EventArgs.Empty);
        }

        public static string Log(Form form)
        {
            return Field<TextBox>(form, "tbLog").Text;
        }

        /// <summary>
        /// Runs the action and closes each message box it shows, returning their texts.
        /// </summary>
        public static List<string> Messages(Action action)
        {
            var texts = new List<string>();
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                {
                    texts.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                    box.Close();
                }
            };
            timer.Start();
            try
            {
                action();
            }
            finally
            {
                timer.Dispose();
            }
            return texts;
        }
    }
}
