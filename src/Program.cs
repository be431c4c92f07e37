/*
 * Starts the desktop app and picks its main window from the first command-line argument, ignoring
 * case: tablevariants, testdata, or the database download form for anything else or no argument.
 */
using System;
using System.Windows.Forms;

namespace SAP_NET_App
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            string window = args.Length > 0 ? args[0].ToLower() : "";
            if (window == "tablevariants")
                Application.Run(new TableVariantForm());
            else if (window == "testdata")
                Application.Run(new TestDataPR.TestDataPRForm());
            else
                Application.Run(new DatabaseDownloadForm());
        }
    }
}
