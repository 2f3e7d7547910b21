/*
 * Starts the program: it sets up Windows Forms visual styles and text rendering, then runs
 * MainForm until that form closes.
 */
using System;
using System.Windows.Forms;

namespace Project_PELVOMEX_monitor
{
    static class Program
    {
        /// <summary>
        /// Главная точка входа для приложения.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
