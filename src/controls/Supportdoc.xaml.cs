/*
 * Support page control that shows the toll-free contact number and routes clicks to the support
 * web page, the help desk page, an email-support dialog, or back to the home control. The image
 * and text-block handlers only forward to the button handlers, so each action has a single
 * implementation. Every action discards its own exceptions and then calls
 * MemoryManagement.FlushMemory.
 */
using drasara.Implementation;
using drasara.winForm;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace drasara.controls
{
    /// <summary>
    /// Interaction logic for supportdoc.xaml
    /// </summary>
    public partial class Supportdoc : UserControl
    {
        public Supportdoc()
        {
            this.InitializeComponent();
            {
                // Set once at construction; the number is read from the project resources, not
                // from any settings table.
                contno.Text = Properties.Resources.Tollfree;
            }
        }
        private void back_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The cast assumes the application's main window is a MainWindow; if it is not,
                // the cast throws and the catch skips navigation entirely.
                MainWindow main = (MainWindow)Application.Current.MainWindow;
                main.setmainmenu("home");

                home hme = new home();
                Implementation.Othersettings.loadControl(hme);
            }
            catch
            {
            }
            // Runs whether or not navigation succeeded, because it sits outside the try.
            MemoryManagement.FlushMemory();
        }
     
        private void btn1_Click( object sender, RoutedEventArgs e)
        {
            try
            {
                // The address is handed to Process.Start; a failure to launch is discarded and
                // nothing is shown to the user.
                Process.Start("http://www.vendor.example/support/index.php");
            }
            catch
            {

            }
            MemoryManagement.FlushMemory();
        }

        private void btn2_Click(object sender, RoutedEventArgs e)
        {

        }

        private void btn3_Click( object sender, RoutedEventArgs e)
        {

            try
            {
                MainWindow main = (MainWindow)Application.Current.MainWindow;
                // The overlay on the main window is made visible before the modal dialog opens;
                // this handler does not hide it again.
                main.grdopa.Visibility = Visibility.Visible;
                Emailsupport emailform = new Emailsupport(Properties.Resources.EmailSupport);
                emailform.Owner = main;
                // ShowDialog blocks here until the email form closes, so FlushMemory runs only
                // afterwards.
                emailform.ShowDialog();
            }
            catch
            {
            }
            MemoryManagement.FlushMemory();
        }

        private void btn4_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Process.Start("https://helpdesk.example/");
            }
            catch
            {
            }
            MemoryManagement.FlushMemory();
        }

        private void Image_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            // Null is passed as the event args; btn1_Click never reads sender or e, so this is
            // harmless.
            btn1_Click(this, null);
        }

        private void Image_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            btn3_Click(this, null);
        }

        private void TextBlock_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            btn1_Click(this, null);
        }

        private void TextBlock_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            btn3_Click(this, null);
        }
    }

 }
