/*
 * Checks a web service for a newer release of the program, downloads it and runs it. When the
 * window loads, it asks one service, then a second as fallback, for the latest version, file path
 * and file name. It compares that version with the one in the local software_settings table. If
 * the remote version is higher, Exedownload saves the file into a folder under Program Files with
 * WebClient, and the progress handler updates the window's labels. On completion, the stored
 * version is updated, the file is started and the process exits. The field checkval, set to "1"
 * once a download starts, tells the completion handler to record and run the file.
 */
namespace drasara.controls
{
    using System;
    using System.IO;
    using System.Net;
    using System.Data;
    using System.Windows;
    using System.Diagnostics;
    using System.Windows.Input;
    using SQLiteHelper;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Windows.Controls;
    using drasara.Implementation;
    using drasara.winForm;
    /// <summary>
    /// Interaction logic for Download.xaml
    /// </summary>
    public partial class Download : Window
    {
        #region Declaration
        private WebClient webclient = new WebClient();
        private SQLiteOperations SQL_opt = new SQLiteOperations();
        /// <summary>
        /// Local SQLite access: the settings row is read on load and its version and update date
        /// are rewritten after a download.
        /// </summary>
        private SQLiteDatabase SQL_data = new SQLiteDatabase();
        /// <summary>
        /// SoftwareDownload webservice objective
        /// </summary>
        web_reference.WSPCsecurity.activate objval = new web_reference.WSPCsecurity.activate();
        /// <summary>
        /// Queried first for the version check; objval above is used only when this call throws.
        /// </summary>
        web_reference.WSUltrahealIP.activate objval_IP = new web_reference.WSUltrahealIP.activate();
        /// <summary>
        /// Software Download webservice value
        /// </summary>
        public string checkval = "";
        /// <summary>
        /// Fallback name, replaced on load by the file name of the service's filename column, so
        /// "setup/new.exe" becomes "new.exe".
        /// </summary>
        private string filename = "drasara.exe";
        /// <summary>
        /// Web service executable version
        /// </summary>
        private string websvcexeversion = "";
        /// <summary>
        /// Xml file
        /// </summary>
        private string xmlpath = System.AppDomain.CurrentDomain.BaseDirectory + "Sys_Trace.xml";
        /// <summary>
        /// Foldername
        /// </summary>
        private string foldername = "PCsecuritysetup";
        /// <summary>
        /// Download location
        /// </summary>
        private string Downloadloc = "";
        /// <summary>
        /// DataTable Declaration
        /// </summary>
        private DataTable dtt;
        private BackgroundWorker backgroundWorker1;
        /// <summary>
        /// Install exe path
        /// </summary>
        private string Exepath;
        /// <summary>
        /// Soft version
        /// </summary>
        private string App_soft_version;
        /// <summary>
        /// web sinature id
        /// </summary>
        private string soft_set_id;
        #endregion
        /// <summary>
        /// Constructor
        /// </summary>
        public Download()
        {
            InitializeComponent();
            FillForm();
        }
        /// <summary>
        /// Fill form
        /// </summary>
        public void FillForm()
        {
        }

        /// <summary>
        /// Window_Loaded
        /// </summary>
        /// <param name="sender">object</param>
        /// <param name="e">RoutedEventArgs</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs at ApplicationIdle so layout has finished and ActualWidth and ActualHeight hold
            // measured sizes before the window is moved.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(delegate()
            {
                var workingArea = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
                // The screen working area is in device pixels; this transform converts it to WPF
                // units. At 150% scaling, a right edge of 1920 pixels becomes 1280 units.
                var transform = PresentationSource.FromVisual(this).CompositionTarget.TransformFromDevice;
                var corner = transform.Transform(new System.Windows.Point(workingArea.Right, workingArea.Bottom));

                // Puts the window's bottom-right corner on the working area's corner, above the
                // taskbar.
                this.Left = corner.X - this.ActualWidth;
                this.Top = corner.Y - this.ActualHeight;
            }));

            // hh is the 12-hour clock with no AM/PM marker.
            this.txtdate.Text = Properties.Resources.Date + ": " + DateTime.Now.ToString("dd MMMM yyyy hh:mm");
            try
            {
                string App_ver = "";
                DataTable dt_setting = new DataTable();
                DataSet QueryDataSet = new DataSet();
                try
                {
                    // If both service calls throw, QueryDataSet stays an empty DataSet. Tables[0]
                    // then throws, and the outer catch ends the check with no download.
                    QueryDataSet = objval_IP.AAM_CheckVersion();
                }
                catch
                {
                    try
                    {
                        QueryDataSet = objval.AAM_CheckVersion();
                    }
                    catch (Exception)
                    {
                    }
                }

                // Only the first row is used; with no rows, websvcexeversion stays empty and the
                // parse below throws into the silent catch.
                if (QueryDataSet.Tables[0].Rows.Count > 0)
                {
                    //Web service version name
                    websvcexeversion = QueryDataSet.Tables[0].Rows[0]["latestversion"].ToString();

                    //web service executive file path
                    Exepath = QueryDataSet.Tables[0].Rows[0]["path"].ToString();

                    //web service executive file name
                    filename = Path.GetFileName(QueryDataSet.Tables[0].Rows[0]["filename"].ToString());
                }

                // Only the first settings row is read, and its soft_version is the installed
                // version.
                dt_setting = SQL_data.GetDataTable("select * from software_settings");

                if (dt_setting.Rows.Count > 0)
                {
                    App_ver = dt_setting.Rows[0]["soft_version"].ToString();

                    App_soft_version = dt_setting.Rows[0]["soft_Version"].ToString();

                    //Web signature id
                    soft_set_id = dt_setting.Rows[0]["sign_web_id"].ToString();
                }

                // Both versions are parsed as invariant-culture floats, so "3.2" against "3.1"
                // starts a download, while equal or lower versions leave the window idle. An empty
                // or non-numeric value throws and the outer catch swallows it.
                if (float.Parse(websvcexeversion, System.Globalization.CultureInfo.InvariantCulture) > float.Parse(App_ver, System.Globalization.CultureInfo.InvariantCulture))
                {
                    Exedownload();
                    // Set after the download begins. DownloadFileAsync returns at once and raises
                    // its completion event later on the UI thread, so the flag is already "1" when
                    // client_DownloadFileCompleted checks it.
                    checkval = "1";
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Client_DownloadProgressChanged
        /// </summary>
        /// <param name="sender">DownloadProgressChangedEventArgs</param>
        /// <param name="e">DownloadProgressChangedEventArgs</param>
        private void client_DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            double bytesIn = e.BytesReceived;
            double totalBytes = e.TotalBytesToReceive;
            // Percentage of the file received; for example, 512000 of 2048000 bytes gives 25.
            double percentage = bytesIn / totalBytes * 100;
            progressBar.Value = int.Parse(Math.Truncate(percentage).ToString());
            txtprog.Text = "Progress: " + System.Math.Truncate(percentage).ToString() + " %";
            // KB divides by 1000 and MB by a further 1024, so 2048000 bytes shows as 2048 KB and 2
            // MB.
            txtprogresssizeinkb.Text = (bytesIn / 1000).ToString("0.##") + " KB";
            txtprogresssizeinmb.Text = (bytesIn / 1000 / 1024).ToString("0.##") + " MB";
            txttotalsize.Text = "Total Size: " + (totalBytes / 1000 / 1024).ToString("0.##") + " MB";
        }

        /// <summary>
        /// Client_DownloadFileCompleted
        /// </summary>
        /// <param name="sender">client_DownloadFileCompletedEventArgs</param>
        /// <param name="e">client_DownloadFileCompletedEventArgs</param>
        private void client_DownloadFileCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            // A failed or cancelled download is reported; its version is not stored and its file
            // not started.
            if (e.Error != null || e.Cancelled)
            {
                // The window closes here without exiting the process, unlike the success path
                // below.
                msgboxnotice.ShowBox(drasara.Properties.Resources.Error, drasara.Properties.Resources.InternetconnectionError);
                this.Close();
                return;
            }
            // Only a download started by the version check in Window_Loaded records the new
            // version and launches the file.
            if (this.checkval == "1")
            {
                try
                {
                    // There is no WHERE clause, so every settings row gets the new version. Single
                    // quotes in the service's version are doubled so the value stays one SQL
                    // string literal.
                    SQL_data.ExecuteNonQuery("update Software_Settings set Soft_Update_Date='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + ".123123',Soft_Version='" + websvcexeversion.Replace("'", "''") + "'");
                }
                catch
                {
                    msgboxnotice.ShowBox(drasara.Properties.Resources.Error, drasara.Properties.Resources.SomeerroroccuredPleasetryagain);
                }
                // Shown even after the update failed, so the user sees both messages.
                msgboxnotice.ShowBox("", drasara.Properties.Resources.DownloadCompleted);

                try
                {
                    // Downloadloc is the full path that Exedownload chose, so the downloaded file
                    // itself is started. A failure to start it is ignored.
                    Process.Start(Downloadloc);
                }
                catch
                {
                }
            }
            // Runs after every non-error completion, including when checkval was never set, and
            // ends the whole application.
            Environment.Exit(1);
        }

        /// <summary>
        /// Exedownload
        /// </summary>
        public void Exedownload()
        {
            try
            {
                // The download folder is created if missing, and the target path is that folder
                // plus the file name from the service.
                if (!Directory.Exists(System.Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\Advanced Antimalware Pro\\" + foldername))
                {
                    System.IO.Directory.CreateDirectory(System.Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\Advanced Antimalware Pro\\" + foldername);
                    Downloadloc = System.Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\Advanced Antimalware Pro\\" + foldername + "\\" + filename;
                }
                else if (System.IO.Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\Advanced Antimalware Pro\\" + foldername))
                {
                    Downloadloc = System.Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\Advanced Antimalware Pro\\" + foldername + "\\" + filename;
                }
                else if (!Directory.Exists(System.Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\Advanced Antimalware Pro\\" + foldername))
                {
                    System.IO.Directory.CreateDirectory(System.Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\Advanced Antimalware Pro\\" + foldername);
                    Downloadloc = System.Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\Advanced Antimalware Pro\\" + foldername + "\\" + filename;
                }
                else if (System.IO.Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\Advanced Antimalware Pro\\" + foldername))
                {
                    Downloadloc = System.Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\Advanced Antimalware Pro\\" + foldername + "\\" + filename;
                }
                // A new client is created per download, and its two events drive the progress
                // display and the completion steps.
                WebClient client = new WebClient();
                client.DownloadFileCompleted += new System.ComponentModel.AsyncCompletedEventHandler(client_DownloadFileCompleted);
                client.DownloadProgressChanged += new DownloadProgressChangedEventHandler(client_DownloadProgressChanged);
                // A null Exepath becomes an empty string, and the Uri constructor throws on it.
                // The catch swallows that, so no download starts and no completion event fires.
                client.DownloadFileAsync(new System.Uri(Exepath ?? ""), Downloadloc);
            }
            catch
            {
            }
        }

        /// <summary>
        /// close window button click
        /// </summary>
        /// <param name="sender">button sender</param>
        /// <param name="e">RoutedEventArgs</param>
        private void close_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The window is closed before the home control is loaded into Othersettings, so
                // the main view returns to its home page.
                this.Close();
                home home_ctrl = new home();
                Othersettings.loadControl(home_ctrl);
            }
            catch
            {
            }
            // Runs even when closing or loading home threw, because it sits outside the try.
            MemoryManagement.FlushMemory();
        }

        /// <summary>
        /// Image click event
        /// </summary>
        /// <param name="sender">image button sender</param>
        /// <param name="e">MouseButtonEventArgs</param>
        private void Image_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only closes this window; unlike close_Click, it does not reload the home
                // control.
                this.Close();
            }
            catch
            {
            }
            MemoryManagement.FlushMemory();
        }

        /// <summary>
        /// Image click event
        /// </summary>
        /// <param name="sender">image sender</param>
        /// <param name="e">MouseButtonEventArgs</param>
        private void grid_cancel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Same steps as close_Click, but memory is not flushed afterwards.
                this.Close();
                home home_ctrl = new home();
                Othersettings.loadControl(home_ctrl);
            }
            catch
            {
            }
        }
    }
}
