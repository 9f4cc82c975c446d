using System.Windows;

namespace drasara
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The command-line arguments; null when there are none.
        /// </summary>
        public static string[] mArgs;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (e.Args.Length > 0)
            {
                mArgs = e.Args;
            }
            // The splash closes itself once its progress is done. Until the main window takes
            // over, closing it must not end the program.
            new SplashWindow().ShowDialog();
            drasara.MainWindow main = new drasara.MainWindow();
            MainWindow = main;
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            main.Show();
        }
    }
}
