using System;
using System.Net;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace drasara.Implementation
{
    public class Othersettings
    {
        public static string App_Sign_version = "";
        public static string App_Soft_version = "";
        public static string tollfreeno = "";
        public static string versions = "";
        public static string soft_set_id = "";
        public static string firstscanstatus = "";

        /// <summary>
        /// Puts a screen into the main window's content area.
        /// </summary>
        public static void loadControl(UserControl control)
        {
            MainWindow main = Application.Current.MainWindow as MainWindow;
            main.grdcontent.Children.Clear();
            main.grdcontent.Children.Add(control);
        }

        /// <summary>
        /// Makes the program start with Windows.
        /// </summary>
        public void WindowsStartup()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run"))
            {
                key.SetValue("drasara", "\"" + Assembly.GetEntryAssembly().Location + "\"");
            }
        }

        /// <summary>
        /// "run" when the web service's address (the WebServiceUrl setting) answers, else why not.
        /// </summary>
        public static string WebRequestTest()
        {
            try
            {
                WebRequest request = WebRequest.Create(Properties.Settings.Default.WebServiceUrl);
                request.Timeout = 10000;
                using (request.GetResponse())
                {
                    return "run";
                }
            }
            catch (Exception ex)
            {
                return ex.Message;
            }
        }
    }
}
