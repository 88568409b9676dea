using System;
using System.IO;
using System.Windows.Forms;

namespace BrateNex
{
    public class BrateNexForm1
    {
        /// <summary>
        /// The program's settings file, beside the executable.
        /// </summary>
        public static IniFile iniFile = new IniFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BrateNex.ini"));

        public static void ShowMessageBox(string text)
        {
            MessageBox.Show(text);
        }
    }
}
