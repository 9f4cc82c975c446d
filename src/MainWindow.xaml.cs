/*
 * Runs the main window. On load it shows the home screen. Unless the licence type is "Paid
 * Version", it makes grdopa visible and shows a modal activation popup with the number of
 * Error_Details rows and two counters read from the product's registry key. Each menu button
 * carries a Tag that names a screen. menu_Click builds that screen and either loads it directly or
 * passes it to a modal Security dialog. It then bolds the matching entry only if the screen has
 * really reached grdcontent.
 */
using System.Windows;
using System.Windows.Controls;
using drasara.controls;
using drasara.Implementation;
using drasara.winForm;
using Microsoft.Win32;
using SQLiteHelper;

namespace drasara
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// The folder given on the command line, which the next scan view scans; "" for none.
        /// </summary>
        public static string folderscan = "";
        public static int real_scanflag = 0;
        public static Window fwp;

        public MainWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Marks the menu entry whose Tag is name.
        /// </summary>
        public void setmainmenu(string name)
        {
            foreach (Button entry in menu.Children)
            {
                // Every child of menu must be a Button whose Tag is a string, or the cast throws.
                // Exactly the entries whose Tag equals name turn bold, and all others are reset.
                entry.FontWeight = (string)entry.Tag == name ? FontWeights.Bold : FontWeights.Normal;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Othersettings.loadControl(new home());
            setmainmenu("home");
            if (Scan.registertype != "Paid Version")
            {
                object demoscan = null;
                object fixeditems = null;
                // A missing key leaves both values null, so the popup receives "0" for each.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(SplashWindow.ProductKey))
                {
                    if (key != null)
                    {
                        demoscan = key.GetValue("demoscan");
                        fixeditems = key.GetValue("fixeditems");
                    }
                }
                // Reads the single row of a count(*) query, so an empty Error_Details gives 0.
                int issues = System.Convert.ToInt32(new SQLiteDatabase().GetDataTable("select count(*) as no from Error_Details").Rows[0]["no"]);
                grdopa.Visibility = Visibility.Visible;
                new popup_activation(issues, (demoscan ?? "0").ToString(), (fixeditems ?? "0").ToString()) { Owner = this }.ShowDialog();
            }
        }

        private void menu_Click(object sender, RoutedEventArgs e)
        {
            string name = (string)((Button)sender).Tag;
            UserControl screen;
            switch (name)
            {
                case "scan": screen = new viewScan("QuickScan"); break;
                case "update": screen = new update(); break;
                case "logs": screen = new logDetails(); break;
                case "support": screen = new Supportdoc(); break;
                case "about": screen = new about(); break;
                // Any other Tag, including "home" and "password", builds a home screen.
                default: screen = new home(); break;
            }
            if (name == "password")
            {
                // Changes the password, then shows home.
                ShowSecurity(screen, "chgpass");
                // The password change ends on home, which matches the home screen the default case
                // built.
                name = "home";
            }
            else if (home.passwordprotection == "True" && name != "home")
            {
                // Asks for the password, or has one created, then loads the screen.
                ShowSecurity(screen, "");
            }
            else
            {
                Othersettings.loadControl(screen);
            }
            // The menu mark moves only when screen is actually a child of grdcontent. A dialog
            // that did not load it leaves the previous entry marked.
            if (grdcontent.Children.Contains(screen))
            {
                setmainmenu(name);
            }
        }

        private void ShowSecurity(UserControl screen, string pass)
        {
            // grdopa stays visible for as long as the modal dialog is open, because ShowDialog
            // blocks until it closes.
            grdopa.Visibility = Visibility.Visible;
            new Security(screen, pass) { Owner = this }.ShowDialog();
            grdopa.Visibility = Visibility.Hidden;
        }
    }
}
