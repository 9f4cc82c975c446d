/*
 * Builds the home dashboard. On construction it fills the system-info fields from the registry and
 * Environment, reads the password and real-time settings from the shared Scan.tbl_settings table,
 * and decides whether the first command-line argument names a folder to scan. When the control
 * loads, such a folder sends the user straight to the quick-scan view. Otherwise getscanstatus
 * reads the latest log row and the error counts from SQLite to choose the status text, colours and
 * images, and a pending signature update may prompt a restart. The fields srcnew and srcnew_meter
 * carry the chosen background and meter images from the constructor's default through
 * getscanstatus, which alone assigns them to the on-screen images.
 */
using drasara.Implementation;
using Microsoft.Win32;
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace drasara.controls
{
    /// <summary>
    /// Interaction logic for home.xaml
    /// </summary>
    public partial class home : UserControl
    {
        SQLiteHelper.SQLiteOperations SQL_opt = new SQLiteHelper.SQLiteOperations();
        /// <summary>
        /// Database helper used for every query in this control, both in getscanstatus and in the
        /// error-area click handler.
        /// </summary>
        SQLiteHelper.SQLiteDatabase SQL_data = new SQLiteHelper.SQLiteDatabase();
        /// <summary>
        /// Holds the raw Real_Scan setting only briefly; loadsettings replaces it with the
        /// localized on or off text before showing it.
        /// </summary>
        String protection = "";
        /// <summary>
        /// Static so that other code can read the password setting after loadsettings has run.
        /// </summary>
        public static String passwordprotection = "";
        BitmapImage src = new BitmapImage();
        BitmapImage src1 = new BitmapImage();
        /// <summary>
        /// Background image for the status banner; it starts as the yellow default set in the
        /// constructor and is replaced by getscanstatus.
        /// </summary>
        BitmapImage srcnew = new BitmapImage();
        BitmapImage srcnew_meter = new BitmapImage();
        /// <summary>
        /// Reassigned on every mouse move or leave over the quick-scan tile to swap between the
        /// normal and hover button images.
        /// </summary>
        BitmapImage srcnew1 = new BitmapImage();
        BrushConverter bc = new BrushConverter();
        /// <summary>
        /// The static initializer copies the App.mArgs reference once, when the type is first used,
        /// so later reassignments of App.mArgs are not seen here.
        /// </summary>
        public static string[] strArray = App.mArgs;
        public home()
        {
            InitializeComponent();
            AnimatedGIFControl.bitmapstatus = string.Empty;            
            txttitle.Foreground = System.Windows.Media.Brushes.Black;
            // Starts in the medium state with the fair meter, so this is what remains if
            // getscanstatus never changes the status.
            txtstatusmain.Text = drasara.Properties.Resources.medium;
            txtstatusmain.Foreground = System.Windows.Media.Brushes.Orange;
            txttitle.Text = drasara.Properties.Resources.status_afterscan;
            srcnew = new BitmapImage(new Uri("/DarkBlue/yellow-bg.png", UriKind.Relative));
            srcnew_meter = new BitmapImage(new Uri("/DarkBlue/fair-meter.png", UriKind.Relative));
            // Both calls write to named elements, so they must follow InitializeComponent.
            operatingsysinfo();
            loadsettings();
            if (strArray != null)
            {
                // The first argument is taken as the folder to scan: "C:\Data" stays in folderscan
                // and triggers a quick scan on load, while anything containing /Passive,
                // /NORESTART, /legacylogin or -schtsk as a substring is cleared so that no scan
                // starts.
                MainWindow.folderscan = strArray[0];
                if (MainWindow.folderscan.Contains("/Passive") || MainWindow.folderscan.Contains("/NORESTART") || MainWindow.folderscan.Contains("/legacylogin") || MainWindow.folderscan.Contains("-schtsk"))
                {
                    MainWindow.folderscan = string.Empty;
                }
            }
            else
            {
                // With no arguments the folder is empty, so UserControl_Loaded_1 takes the
                // status-display path.
                MainWindow.folderscan = string.Empty;
            }            
        }

        public void operatingsysinfo()
        {
            object s1;
            try
            {
                // The key is opened writable; if that or a read throws, the outer catch leaves the
                // operating-system and product-id fields unchanged.
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion", true))
                {
                    
                    try
                    {
                        s1 = key.GetValue("ProductName");
                        txtopratingsys.Text = s1.ToString();
                        // The ProductId value is shown in txtlogicaldrive.
                        txtlogicaldrive.Text = key.GetValue("ProductId").ToString();
                    }
                    catch
                    {
                        s1 = key.GetValue("ProductName");
                        txtopratingsys.Text = s1.ToString();
                        txtlogicaldrive.Text = key.GetValue("ProductId").ToString();
                    }
                }
            }
            catch(Exception ex)
            {
            }
            // Separate try, so the bitness, user name and version are still filled in when the
            // registry read fails.
            try
            {
                if (Environment.Is64BitOperatingSystem)
                {
                    txtopratingsysbit.Text = "64 Bit Operating System";
                }
                else
                {
                    txtopratingsysbit.Text = "32 Bit Operating System";
                }
                txtusername.Text = Environment.UserName;
                // Environment.Version is the common language runtime version, not the Windows
                // version.
                txtversioninfo.Text = Environment.Version.ToString();
            }
            catch(Exception ex)
            {
            }
        }

        /// <summary>
        /// Walks every settings row with exact, case-sensitive key matches; if a key appears in
        /// several rows, the last one wins, and a missing Real_Scan row leaves txtprotection as it
        /// was.
        /// </summary>
        private void loadsettings()
        {
            for (int i = 0; i < Scan.tbl_settings.Rows.Count; i++)
            {
                if (Scan.tbl_settings.Rows[i]["setting_key"].ToString() == "Password_Protect")
                {
                    passwordprotection = Scan.tbl_settings.Rows[i]["setting_value"].ToString();
                }
                if (Scan.tbl_settings.Rows[i]["setting_key"].ToString() == "Real_Scan")
                {
                    protection = Scan.tbl_settings.Rows[i]["setting_value"].ToString();
                    // Only the exact string "True" maps to on; "true", "False" or an empty value
                    // all show off.
                    if (protection == "True")
                    {
                        protection = drasara.Properties.Resources.on;
                    }
                    else
                    {
                        protection = drasara.Properties.Resources.off;
                    }
                    txtprotection.Text = protection;
                }
            }
            // Set unconditionally after the loop, whatever the settings contain.
            txtDbdate.Text = drasara.Properties.Resources.uptodate;           
        }

        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
            // A non-empty folderscan means the constructor accepted a folder argument, so the
            // quick-scan view is loaded in place of the status display.
            if (MainWindow.folderscan != string.Empty)
            {
                MainWindow mn = System.Windows.Application.Current.MainWindow as MainWindow;
                viewScan uc1 = new viewScan("QuickScan");
                drasara.Implementation.Othersettings.loadControl(uc1);
                mn.setmainmenu("scan");
            }
            else
            {
                getscanstatus();
                MainWindow parentWindow = System.Windows.Application.Current.MainWindow as MainWindow;
                // Offer a restart only when no signature update is running and
                // signatureupdatestatus reads 1.
                if (Scan.virussignature_running != "running")
                {
                    if (Scan.signatureupdatestatus == 1)
                    {
                        try
                        {
                            new winForm.popupmsg("Virus Signature Updates", "Application must restart to take effect. Do you want to restart the application?",
                                            "", "", drasara.Properties.Resources.Yes, drasara.Properties.Resources.No)
                            {
                                Owner = parentWindow
                            }.ShowDialog();
                            // The dialog leaves its answer in the static btnvalue; the restart
                            // runs only when that equals the ok resource.
                            if (winForm.popupmsg.btnvalue == Properties.Resources.ok)
                            {
                                // Restart starts a new process, and Shutdown is still needed to
                                // end this WPF application.
                                System.Windows.Forms.Application.Restart();
                                Application.Current.Shutdown();
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }
        public void getscanstatus()
        {
            object FixedItems = "0";
            object FixedItemsDate = drasara.Properties.Resources.neverdone;
            // Defaults apply when the product key is missing; when the key exists but a value does
            // not, GetValue returns null.
            RegistryKey rk = Registry.LocalMachine.OpenSubKey(SplashWindow.ProductKey, true);
            if (rk != null)
            {
                FixedItems = rk.GetValue("fixeditems");
                FixedItemsDate = rk.GetValue("fixeditemsdate");
                rk.Close();
            }

            drasara.classes.MainModel mdltopform = new drasara.classes.MainModel();

            // A new MainModel becomes the DataContext on each call, so XAML bindings rebind to
            // fresh data every refresh.
            this.DataContext = mdltopform;
            try
            {
                // Hidden first; it is shown again below only when a log row exists and the error
                // count is above zero.
                errordetails.Visibility = Visibility.Hidden;
                // strftime turns Date into text that Convert.ToDateTime can parse, and ordering by
                // id descending with limit 1 picks the most recently inserted log row.
                DataTable stmt2 = SQL_data.GetDataTable("select Type,strftime('%Y-%m-%d %H:%M:%S', Date) as date,Virus,scanobject,LogEntry "
                    + "from logdetails order by id desc limit 1");
                if (stmt2.Rows.Count > 0)
                {
                    // Shown as day, abbreviated month and year with a 12-hour clock and AM/PM.
                    txtdatetime.Text = Convert.ToDateTime(stmt2.Rows[0]["date"]).ToString("dd-MMM-yyyy hh:mm:ss tt");
                    // A stored type of "quickscan" becomes "quick scan", then "QUICK SCAN". The
                    // lower-cased checks below map it to the localized name, while an unmatched
                    // type stays upper-cased as is.
                    txtscantype.Text = stmt2.Rows[0]["Type"].ToString().Replace("scan", " scan").ToUpper();                    
                    if (txtscantype.Text.ToLower() == "quick scan")
                    {
                        txtscantype.Text = drasara.Properties.Resources.QuickScan_CS;
                    }
                    else if (txtscantype.Text.ToLower() == "full scan")
                    {
                        txtscantype.Text = drasara.Properties.Resources.FullScan_CS;
                    }
                    else if (txtscantype.Text.ToLower() == "custom scan")
                    {
                        txtscantype.Text = drasara.Properties.Resources.CustomScan;
                    }
                    else if (txtscantype.Text.ToLower() == "usb")
                    {
                        txtscantype.Text = drasara.Properties.Resources.USB;
                    }

                    // An empty scanobject is shown as 0.
                    if (stmt2.Rows[0]["scanobject"].ToString() != string.Empty)
                    {
                        txtscannedobjects.Text = stmt2.Rows[0]["scanobject"].ToString();
                    }
                    else
                    {
                        txtscannedobjects.Text = "0";
                    }

                    // count(*) always returns one row. The total covers every row in error_details
                    // and is not tied to the last log row.
                    DataTable stmt = SQL_data.GetDataTable("select count(*) as no from error_details");
                    if (stmt.Rows.Count > 0)
                    {
                        int threat_malware = 0;
                        DataTable stmt_malw = SQL_data.GetDataTable("select count(*) as no from error_details where errortype='Malware'");
                        if (stmt_malw.Rows.Count > 0)
                        {
                            threat_malware = Convert.ToInt32(stmt_malw.Rows[0]["no"]);
                        }
                        txtthreats.Text = stmt.Rows[0]["no"].ToString();
                        if (Convert.ToInt32(txtthreats.Text) == 0)
                        {
                            errordetails.Visibility = System.Windows.Visibility.Hidden;
                        }
                        else
                        {
                            errordetails.Visibility = System.Windows.Visibility.Visible;
                        }
                        // With 3 errors of which 1 is Malware, the status is poor, red. With 3
                        // errors and none Malware, it is medium, yellow. With 0 errors it is
                        // medium when the last log entry is "Scan Stop by User", and good, green
                        // otherwise.
                        if (Convert.ToInt32(stmt.Rows[0]["no"].ToString()) > 0)
                        {
                            if (threat_malware > 0)
                            {
                                txttitle.Foreground = System.Windows.Media.Brushes.White;
                                txtstatusmain.Text = drasara.Properties.Resources.poor;
                                txtstatusmain.Foreground = System.Windows.Media.Brushes.Red;
                                srcnew = new BitmapImage(new Uri("/DarkBlue/red-bg.png", UriKind.Relative));
                                srcnew_meter = new BitmapImage(new Uri("/DarkBlue/poor-meter.png", UriKind.Relative));
                                txttitle.Text = drasara.Properties.Resources.WarningYourSystemisCriticallyInfected;                                
                            }
                            else
                            {
                                txttitle.Foreground = System.Windows.Media.Brushes.Black;
                                txtstatusmain.Text = drasara.Properties.Resources.medium;
                                txtstatusmain.Foreground = System.Windows.Media.Brushes.Orange;
                                txttitle.Text = drasara.Properties.Resources.status_afterscan;
                                srcnew = new BitmapImage(new Uri("/DarkBlue/yellow-bg.png", UriKind.Relative));
                                srcnew_meter = new BitmapImage(new Uri("/DarkBlue/fair-meter.png", UriKind.Relative));
                            }
                        }
                        else
                        {
                            // Exact text match against the last log row's LogEntry.
                            if (stmt2.Rows[0]["LogEntry"].ToString() == "Scan Stop by User")
                            {
                                if (threat_malware > 0)
                                {
                                    txttitle.Foreground = System.Windows.Media.Brushes.White;
                                    txtstatusmain.Text = drasara.Properties.Resources.poor;
                                    txtstatusmain.Foreground = System.Windows.Media.Brushes.Red;
                                    srcnew = new BitmapImage(new Uri("/DarkBlue/red-bg.png", UriKind.Relative));
                                    srcnew_meter = new BitmapImage(new Uri("/DarkBlue/poor-meter.png", UriKind.Relative));
                                    txttitle.Text = drasara.Properties.Resources.WarningYourSystemisCriticallyInfected;                                    
                                }
                                else
                                {
                                    txttitle.Foreground = System.Windows.Media.Brushes.Black;
                                    txtstatusmain.Text = drasara.Properties.Resources.medium;
                                    txtstatusmain.Foreground = System.Windows.Media.Brushes.Orange;
                                    txttitle.Text = drasara.Properties.Resources.status_afterscan;
                                    srcnew = new BitmapImage(new Uri("/DarkBlue/yellow-bg.png", UriKind.Relative));
                                    srcnew_meter = new BitmapImage(new Uri("/DarkBlue/fair-meter.png", UriKind.Relative));
                                    txtthreats.Foreground = System.Windows.Media.Brushes.Green;
                                    lblthreats.Foreground = System.Windows.Media.Brushes.Green;                                    
                                }
                            }
                            else
                            {
                                txttitle.Foreground = System.Windows.Media.Brushes.White;
                                txtstatusmain.Text = drasara.Properties.Resources.good;
                                txtstatusmain.Foreground = System.Windows.Media.Brushes.Green;
                                txttitle.Text = drasara.Properties.Resources.status_afterfix;
                                srcnew = new BitmapImage(new Uri("/DarkBlue/green-bg.png", UriKind.Relative));
                                srcnew_meter = new BitmapImage(new Uri("/DarkBlue/good-meter.png", UriKind.Relative));
                                txtthreats.Foreground = System.Windows.Media.Brushes.Green;
                                lblthreats.Foreground = System.Windows.Media.Brushes.Green;                                
                            }
                        }
                    }
                }
                else
                {
                    // With no log rows the images stay as they were, either the constructor's
                    // yellow default or those from an earlier call.
                    txtdatetime.Text = drasara.Properties.Resources.neverdone;
                    txtscantype.Text = drasara.Properties.Resources.neverdone;
                    txtscannedobjects.Text = drasara.Properties.Resources.neverdone;
                    txtthreats.Text = "0";
                    txtthreats.Foreground = System.Windows.Media.Brushes.Green;
                    lblthreats.Foreground = System.Windows.Media.Brushes.Green;
                    txttitle.Text = drasara.Properties.Resources.initialstatus;
                }
                // The images are only assigned here, so an exception anywhere above skips this and
                // keeps the previous images.
                img_meter.Source = srcnew_meter;
                img_titlestatus.Source = srcnew;
            }
                catch
            {

            }            
        }

        /// <summary>
        /// After the details window returns, the error area's visibility is set from the
        /// Error_Details rows and then settings and status are reloaded. getscanstatus resets the
        /// visibility again, so the value set here lasts only when logdetails is empty.
        /// </summary>
        private void errordetails_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
            Scan.virusdetailswindow();
            DataTable dt1 = SQL_data.GetDataTable("SELECT id, Name FROM Error_Details");
            if (dt1.Rows.Count > 0)
            {
                errordetails.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                errordetails.Visibility = System.Windows.Visibility.Hidden;
            }
            loadsettings();
            getscanstatus();
            }catch
            { }
        }

        private void grid_quickscan_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            srcnew1 = new BitmapImage(new Uri("../Darkblue/quick-scan-button-hover.png", UriKind.Relative));
            img_quick.Source = srcnew1;
            txt_quickscan.Foreground = System.Windows.Media.Brushes.Black;
        }

        private void grid_quickscan_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            srcnew1 = new BitmapImage(new Uri("../Darkblue/quick-scan-button.png", UriKind.Relative));
            img_quick.Source = srcnew1;
            // #fff is shorthand for white, restoring the tile's normal text colour.
            txt_quickscan.Foreground = (SolidColorBrush)bc.ConvertFrom("#fff");
            
        }

        private void grid_quickscan_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Same steps as the folder-argument path in UserControl_Loaded_1: load a QuickScan
            // view and switch the main menu to scan.
            MainWindow mn = Application.Current.MainWindow as MainWindow;
            viewScan uc1 = new viewScan("QuickScan");
            drasara.Implementation.Othersettings.loadControl(uc1);            
            mn.setmainmenu("scan");
        }

    }
}
