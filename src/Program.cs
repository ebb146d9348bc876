using System;
using System.Threading;
using System.Windows.Forms;

namespace Video_Container_Changer
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // An exception in a control's handler, such as a mistyped time, goes to the exception
            // log instead of ending the program.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += Application_ThreadException;
            Application.Run(new Transcode());
        }

        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            SaveSetting.EXCEPTION_LOG += ExceptionMSG_ex(e.Exception);
        }

        private static string ExceptionMSG_ex(Exception ex)
        {
            // EXCEPTION_N0 numbers these entries apart from the error log's.
            SaveSetting.EXCEPTION_N0++;
            try
            {
                // Newlines are flattened so each entry stays on one log line.
                return (SaveSetting.EXCEPTION_N0 + ") " + ex.Message + " SOURCE-" + ex.Source + " STACK-" + ex.StackTrace).Replace('\n', ' ') + "\n";
            }
            catch
            {
                return SaveSetting.EXCEPTION_N0 + ") \n";
            }
        }
    }
}
