/*
 * Runs MS_RSM_Form as the Windows Forms main window on an STA thread.
 */
namespace TalvaTo
{
    using System;
    using System.Windows.Forms;

    public class StartUp
    {
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            // Must run before any window is created, or it throws.
            Application.SetCompatibleTextRenderingDefault(false);

            Application.Run(new MS_RSM_Form());
        }
    }
}
