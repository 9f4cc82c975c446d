/*
 * Builds a status popup whose texts and images depend on the issue count and demo-scan flag passed
 * to its constructor, then reacts to clicks on its close, fix-all and scan-now elements. Each
 * click handler casts the application's main window to MainWindow and sets the visibility of its
 * grdopa overlay before or after closing this popup. The fix-all path closes the popup and then
 * shows an Activation dialog owned by the main window. The scan-now path builds a viewScan, passes
 * it to Othersettings.loadControl and calls setmainmenu with "scan".
 */
using System.Windows;
using System.Windows.Input;
using drasara.controls;
using drasara.Implementation;
using System.Windows.Controls;

namespace drasara.winForm
{
    /// <summary>
    /// Interaction logic for popup_activation.xaml
    /// </summary>
    public partial class popup_activation : Window
    {
        /// <summary>
        /// Leaves every text and visibility at the values set in the XAML.
        /// </summary>
        public popup_activation()
        {
            InitializeComponent();
        }

        public popup_activation(int error, string demoscan, string fixeditems)
        {
            InitializeComponent(); 
            // An error count of zero shows the notification image and the scan-now grid and hides
            // both the error and fix-all images.
            if (error == 0)
            {
                txtwarning.Text = Properties.Resources.Warning;
                txttotalvirus.Text = Properties.Resources.YourSystemmaybeinfected;
                txtmaincontent.Text = Properties.Resources.Popup_WithoutScan;
                txtcontent.Text = Properties.Resources.ClickScanNowtobegin;
                txtfixedissues.Text = ""; 
                img_notification.Visibility = Visibility.Visible;
                grid_scannow.Visibility = Visibility.Visible;
                img_error.Visibility = Visibility.Collapsed;
                img_fixall.Visibility = Visibility.Collapsed;
                 
            }
            else
            {
                // Only the exact string "0" selects this branch; any other demoscan value, null
                // included, takes the branch that also reports fixeditems as fixed. Neither branch
                // sets img_fixall, so it keeps its XAML visibility.
                if (demoscan == "0")
                {
                    txtwarning.Text = Properties.Resources.PopupSystemStatus;
                    // With error 5 this reads "5" and two spaces before the resource text, while
                    // the other branch uses one space.
                    txttotalvirus.Text = error.ToString()+ "  " + Properties.Resources.issuesarefoundonyoursystem;
                    txtmaincontent.Text = Properties.Resources.NumberofIssues_ScanResult;
                    txtcontent.Text = Properties.Resources.FixallissueswithActivatedVersion;
                    txtfixedissues.Text = ""; 
                    img_notification.Visibility = Visibility.Collapsed;
                    grid_scannow.Visibility = Visibility.Collapsed;
                    img_error.Visibility = Visibility.Visible;
                }
                else
                {
                    txtwarning.Text = Properties.Resources.PopupSystemStatus;
                    txttotalvirus.Text = error.ToString() + " " + Properties.Resources.issuesarestillneedtofixed;
                    txtmaincontent.Text = Properties.Resources.NumberofIssues_ScanResult;
                    txtcontent.Text = Properties.Resources.FixallissueswithActivatedVersion;
                    txtfixedissues.Text = fixeditems + " " + Properties.Resources.issuesarefixedFREE; 
                    img_notification.Visibility = Visibility.Collapsed;
                    grid_scannow.Visibility = Visibility.Collapsed;
                    img_error.Visibility = Visibility.Visible;
                }
            }
        }

        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
        }
        

        private void close_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Any exception from the cast or from Close is swallowed, so the popup can stay
                // open with the overlay unchanged.
                var win = (MainWindow)Application.Current.MainWindow;
                win.grdopa.Visibility = Visibility.Collapsed;
                Close();
            }
            catch
            {
            }
        }

        private void img_fixall_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // The overlay on the main window stays visible behind the modal Activation dialog,
                // until that dialog closes.
                Close();
                var win = (MainWindow)Application.Current.MainWindow;
                win.grdopa.Visibility = Visibility.Visible;
                var activation = new Activation() { Owner = win };
                activation.ShowDialog();
                // Runs only after ShowDialog returns; Hidden keeps the overlay's layout space,
                // unlike the Collapsed used by the other handlers.
                win.grdopa.Visibility = Visibility.Hidden;
            }
            catch
            {
            }
        }

        private void grid_scannow_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            // There is no try block here, so an exception from the cast or from loading the view
            // reaches the caller.
            var win = (MainWindow)Application.Current.MainWindow;
            win.grdopa.Visibility = Visibility.Collapsed; 
            Close();
            var view_scan = new viewScan("QuickScan");
            Othersettings.loadControl(view_scan);
            win.setmainmenu("scan");
             
        }

    }
}
