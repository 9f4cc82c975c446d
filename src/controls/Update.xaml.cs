/*
 * Update page that compares the installed program version with the latest version reported by a
 * web service and starts a download when the service's copy is newer. The constructor asks the
 * service for the latest software and signature versions, Getdetails fills the page from the
 * locally cached settings tables, and the update click re-queries the service, probes the download
 * path over HTTP and chooses between the Download dialog and an informational popup. When the
 * stored setting selects automatic signature updates, Getdetails runs that click path itself
 * through runsilentexe. Version state lives in instance fields shared by these methods, so the
 * constructor and Getdetails must both run before any comparison.
 */
using drasara.Implementation;
using drasara.winForm;
using System;
using System.Data;
using System.Net;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SQLiteHelper;

namespace drasara.controls
{
    /// <summary>
    /// Interaction logic for update.xaml
    /// </summary>
    public partial class update : UserControl
    {
        /// <summary>
        /// Two service clients for the same version check; objval_IP is always tried first and
        /// objval only when that call throws.
        /// </summary>
        private web_reference.WSPCsecurity.activate objval = new web_reference.WSPCsecurity.activate();
        private web_reference.WSUltrahealIP.activate objval_IP = new web_reference.WSUltrahealIP.activate();

        private SQLiteOperations SQL_opt = new SQLiteOperations();
        private SQLiteDatabase SQL_data = new SQLiteDatabase();

        public update()
        {
           
            this.InitializeComponent();
            try
            {
                try
                {
                    dt = objval_IP.AAM_CheckVersion();
                }
                catch
                {
                    try
                    {
                        // If this also throws, dt keeps the empty DataSet from its field
                        // initializer, which runs before the constructor body.
                        dt = objval.AAM_CheckVersion();
                    }
                    catch
                    {
                    }
                }

                // On an empty DataSet, Tables[0] throws, so an unreachable service lands in the
                // outer catch; the else branch only covers a returned table with no rows.
                if (dt.Tables[0].Rows.Count > 0)
                {
                    // float.Parse uses the current culture, so a value such as 5.2 must match the
                    // machine's decimal separator or the catch below runs.
                    Ws_Sign_version = float.Parse(dt.Tables[0].Rows[0]["virus_sign_version"].ToString());
                    Ws_soft_version = float.Parse(dt.Tables[0].Rows[0]["latestversion"].ToString());
                }
                else
                {
                    Ws_Sign_version = 0;
                    Ws_soft_version = 0;
                }
            }
            catch
            {
                {
                    // With no usable version data, the brdsetting border and the status text are
                    // hidden.
                    brdsetting.Visibility = Visibility.Hidden;
                    txtcont.Visibility = Visibility.Hidden;
                }
            
            }
        }

        private void back_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Replaces this page with a fresh home control; errors are discarded.
                home hme = new home();
                Implementation.Othersettings.loadControl(hme);
            }
            catch
            {
            }
          
        }

        /// <summary>
        /// Latest versions reported by the service; they are 0 when the service returns no rows.
        /// </summary>
        float Ws_Sign_version;
        float Ws_soft_version;
        /// <summary>
        /// Installed version read by Getdetails; it is 0 until Getdetails runs, so any earlier
        /// comparison treats a positive service version as newer.
        /// </summary>
        float soft_Version;
        string soft_Update_Date = "";
        string sign_update_date = "";
        string file = "";
        string status;
        string App_Sign_version = "";
        DataSet dt = new DataSet();
        /// <summary>
        /// Download location from the service's path column; it is set only in the click handler
        /// and kept across clicks, so it stays null until a query returns a row.
        /// </summary>
        string Exepath;
        string checkwebservice = "";
        string flag ="";
        public void Getdetails()
        {
            // Getdetails is started on a worker thread, but its whole body is marshalled to the UI
            // thread with Dispatcher.Invoke because it writes to controls; the worker only waits
            // for it.
            Dispatcher.Invoke(new Action(() =>
            {
            try
            {
                // Only the first row of the cached software settings is read; an empty table
                // leaves the page fields unchanged.
                if (Implementation.Scan.tbl_software_settings.Rows.Count > 0)
                {
                    soft_Version = float.Parse(Implementation.Scan.tbl_software_settings.Rows[0]["Soft_Version"].ToString());
                    soft_Update_Date = Implementation.Scan.tbl_software_settings.Rows[0]["Soft_Update_Date"].ToString();
                    App_Sign_version = Implementation.Scan.tbl_software_settings.Rows[0]["Signature_version"].ToString();
                    sign_update_date = Implementation.Scan.tbl_software_settings.Rows[0]["Signature_update_Date"].ToString();

                    txtsoftdate.Text = soft_Update_Date;
                    txtsignversion.Text = App_Sign_version;
                    txtsoftversion.Text = Convert.ToString(soft_Version);
                    txtsigndate.Text = sign_update_date;
                    DateTime Currentdatetime = DateTime.Now;
                    DateTime.TryParse(sign_update_date, out DateTime Signature_update_time);
                    // Whole days between today and the stored signature date, e.g. a date three
                    // days ago gives "3"; if the date does not parse, TryParse yields
                    // DateTime.MinValue and the count is very large.
                    string Signature_upd_time = Currentdatetime.Date.Subtract(Signature_update_time.Date).Days.ToString();
                    // The status is always set to up to date in green here, independent of the
                    // version numbers.
                    txtcont.Text = Properties.Resources.uptodate;
                    txtcont.Foreground = System.Windows.Media.Brushes.Green;
                    if (Implementation.Scan.tbl_settings.Rows.Count > 0)
                    {
                        // Each matching row is handled in turn; with several matches the last one
                        // decides the text, and every automatic row triggers runsilentexe again.
                        DataRow[] foundRow = Implementation.Scan.tbl_settings.Select("setting_key='Autoupdate_Signature'");
                        foreach (DataRow dr in foundRow)
                        {
                            // Only the exact value Is_Mannualset means manual; any other value,
                            // including an empty one, is treated as automatic.
                            if (dr["Setting_value"].ToString() == "Is_Mannualset")
                            {
                                txtrunmode.Text = Properties.Resources.Manual;
                            }
                            else
                            {
                                txtrunmode.Text = Properties.Resources.Automatic;
                                brdsetting.Visibility = Visibility.Hidden;
                                // Automatic mode starts the update check at once, still on the UI
                                // thread, so its dialogs appear while the page loads.
                                runsilentexe();
                            }
                        }
                    }
                    
                }
            }
            catch
            {
            }
         MemoryManagement.FlushMemory();
            }));
        }


        private void Border_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
               
            try
            {
                MainWindow main = (MainWindow)Application.Current.MainWindow;
                // This local dt shadows the field, so the constructor's result is not reused and
                // the service is queried again on each click.
                DataSet dt = new DataSet();
                try
                {
                    dt = objval_IP.AAM_CheckVersion();
                }
                catch
                {
                    try
                    {
                        dt = objval.AAM_CheckVersion();
                    }
                    catch (Exception ex)
                    {
                    }
                }
                if (dt.Tables[0].Rows.Count > 0)
                {
                     Exepath = dt.Tables[0].Rows[0]["path"].ToString();
                     Ws_Sign_version = float.Parse(dt.Tables[0].Rows[0]["virus_sign_version"].ToString());
                     Ws_soft_version = float.Parse(dt.Tables[0].Rows[0]["latestversion"].ToString());
                }
                // A request is made only once a path has been received; otherwise the user is told
                // no update is available.
                if (!(Exepath == null))
                {
                    HttpWebRequest request = null;
                    HttpWebResponse response = null;
                    request = (HttpWebRequest)WebRequest.Create(Exepath);
                    // 30000 ms, i.e. 30 seconds, during which the UI thread is blocked.
                    request.Timeout = 30000;
                    try
                    {
                        // Any successful response counts as found; GetResponse throws for error
                        // status codes and network failures, and both give -1.
                        response = (HttpWebResponse)request.GetResponse();
                        response.Close();
                        flag = "1";
                    }
                    catch
                    {
                        flag = "-1";
                    }



                if (flag == "1")
                    {
                        status = Properties.Resources.filefound;

                    }

                    else
                    {
                        status = Properties.Resources.Filenotfound;
                    }
                    // The outcome is also stored in the static filefindval, shared by all
                    // instances.
                    filefindval = status;

                if (status == Properties.Resources.filefound)
                {
                    if (Ws_soft_version.ToString() == string.Empty)
                    {
                        Ws_soft_version = 0;
                    }
                    if (soft_Version.ToString() == string.Empty)
                    {
                        soft_Version = 0;
                    }
                    // Example: service 5.2 against installed 5.1 opens the Download dialog; an
                    // equal or lower service version shows the latest-version popup.
                    if (Ws_soft_version > soft_Version)
                    {
                        Download Setup = new Download();
                        Setup.ShowDialog();
                    }
                    else
                    {
                        popupmsg popup3 = new popupmsg(Properties.Resources.Nonewupdateavailable, "", Properties.Resources.Youareusingthelatestversionoftheproduct, "", "", Properties.Resources.ok);
                        popup3.Owner = main;
                        popup3.ShowDialog();
                    }
                }
                else
                {
                    // An unreachable download path is reported as an internet connection error.
                    popupmsg popup3 = new popupmsg(Properties.Resources.Alert, "", Properties.Resources.InternetconnectionError, "", "", Properties.Resources.ok);
                    popup3.Owner = main;
                    popup3.ShowDialog();
                }
                }
                else
                {
                     popupmsg popup3 = new popupmsg(Properties.Resources.Nonewupdateavailable, "", Properties.Resources.Youareusingthelatestversionoftheproduct, "", "", Properties.Resources.ok);
                     popup3.Owner = main;
                     popup3.ShowDialog();
                        }
            }
            catch
            {
                // Any other failure, such as a parse error or an empty DataSet, ends in the
                // generic error box.
                msgboxnotice.ShowBox(Properties.Resources.Error, Properties.Resources.SomeerroroccuredPleasetryagain);
            }
            MemoryManagement.FlushMemory();
        }

        private void runsilentexe()
        {
            try
            {
                MainWindow main = (MainWindow)Application.Current.MainWindow;
                // Compares the values cached by the constructor and Getdetails; only when the
                // service is newer does it rerun the full click path, which queries and probes
                // again before downloading.
                if (Ws_soft_version > soft_Version)
                {
                    // Null event args are harmless because the click handler never reads sender or
                    // e.
                    Border_MouseLeftButtonDown_1(this, null);
                }
                else
                {
                    popupmsg popup2 = new popupmsg(Properties.Resources.Nonewupdateavailable, "", Properties.Resources.Youareusingthelatestversionoftheproduct, "", "", Properties.Resources.ok);
                    popup2.Owner = main;
                    popup2.ShowDialog();
                }
            }
            catch
            {
            }
            MemoryManagement.FlushMemory();
        }

        public static string filefindval = "";

        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
            // The thread runs Getdetails, which immediately dispatches its work back to the UI
            // thread.
            System.Threading.Thread t1 = new System.Threading.Thread(new System.Threading.ThreadStart(Getdetails));
            t1.Start();
        }
       
    }
}
