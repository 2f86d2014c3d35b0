using System;
using System.Windows.Forms;

namespace MELRATIA
{
    static class Program
    {
        /// <summary>
        /// No argument opens the main window; "firmware" and "board" open the other two.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if (args.Length > 0 && args[0] == "firmware")
                Application.Run(new FirmwareForm());
            else if (args.Length > 0 && args[0] == "board")
                Application.Run(new BoardTestForm());
            else
                Application.Run(new FormAtlant());
        }
    }
}
