// Example: opens the screen named on the command line (UpDatePic, UpDataTask, AddChannel,
// DeleteFTPAndSite or FileDetes) as an MDI child of MainFrom, then runs MainFrom.
using System;
using System.Windows.Forms;

namespace UpDateImg.Examples
{
    static class OpenScreen
    {
        [STAThread]
        static void Main(string[] args)
        {
            var main = new MainFrom();
            main.Show();
            var screen = (Form)Activator.CreateInstance(typeof(MainFrom).Assembly.GetType("UpDateImg." + args[0], true));
            screen.MdiParent = main;
            screen.Show();
            Application.Run(main);
        }
    }
}
