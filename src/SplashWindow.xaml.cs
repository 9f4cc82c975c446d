/*
 * Runs the splash screen while start-up work proceeds in parallel. When the window loads it starts
 * four threads: an animated progress loop, settings and system set-up, and two loaders from the
 * scanning classes. The set-up thread moves all its work onto the UI thread through the
 * Dispatcher. That work reads the settings tables held as static fields on Scan into static fields
 * on Othersettings and Scan, then registers the folder context-menu entry and the scan timestamps
 * in the registry. The splash closes itself once the progress loop reaches its end, whatever the
 * other threads are doing.
 */
using drasara.Implementation;
using drasara.classes;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using SQLiteHelper;
using System.Drawing;
using System.Threading;
using System.Windows.Threading;

namespace drasara
{
    /// <summary>
    /// Interaction logic for SplashWindow.xaml
    /// </summary>
    public partial class SplashWindow : Window
    {
        /// <summary>
        /// Thread that drives the progress bar; it ends by closing this window.
        /// </summary>
        private Thread loadingThread;
        /// <summary>
        /// Thread running Scan.getallvirus; it is started in Window_Loaded and not joined here.
        /// </summary>
        private Thread loadvirus;
        /// <summary>
        /// The product's key under HKLM, which holds the demo scan and fixed-items values.
        /// </summary>
        public const string ProductKey = "Software\\Garrozo\\Advanced Antimalware Pro";
        /// <summary>
        /// Instance used only for its WindowsStartup call; the other Othersettings members used
        /// below are static.
        /// </summary>
        Othersettings objset = new Othersettings();
        SQLiteOperations SQL_opt = new SQLiteOperations();
        SQLiteDatabase SQL_data = new SQLiteDatabase();
        public SplashWindow()
        {
            InitializeComponent();

        }

        /// <summary>
        /// Ends the whole process with exit code 0 after showing a message when drive C has less
        /// than 100 MB free.
        /// </summary>
        public void Check_Space()
        {
            System.IO.DriveInfo Systemdrive = new System.IO.DriveInfo("c");
            long i_bytesfree = Systemdrive.AvailableFreeSpace;
            // Dividing by 1024 and multiplying back rounds the byte count down to whole kilobytes.
            // For example, 150,000,000 bytes becomes 149,999,616, then integer division by
            // 1,048,576 gives 143 MB.
            long i_kbfree = (i_bytesfree/1024)*1024;
            long i_mbfree = i_kbfree / (1024 * 1024);
            if (i_mbfree < 100)
            {
                MessageBox.Show("Minimum 100 MB space is required to complete installation.");
                System.Environment.Exit(0);
            }
        }

        /// <summary>
        /// Each thread is started without waiting, so this handler returns at once and the splash
        /// stays responsive while the threads run.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

            loadingThread = new Thread(new ThreadStart(loopingprogress));
            loadingThread.Start();
            Thread systeminfo = new Thread(new ThreadStart(getsysteminfo));
            systeminfo.Start();
            Thread loaddatabase = new Thread(new ThreadStart(classes.scanning.LoadDataBase));
            loaddatabase.Start();
            loadvirus = new Thread(new ThreadStart(Scan.getallvirus));
            loadvirus.Start();
            try
            {
                // The "machine [user]" label is stored on Scan for other screens; any failure
                // leaves the previous value in place.
                Scan.system_info = Environment.MachineName + " [" + Environment.UserName + "]";
            }
            catch
            {

            }
            try
            {
                // Records whether the OS is 64-bit in the user settings. The value is not saved
                // here, so it lasts for this session only unless saved elsewhere.
                if (OSInfo.InternalCheckIsWow64())
                {
                    Properties.Settings.Default.osbit = true;
                }
                else
                {
                    Properties.Settings.Default.osbit = false;
                }
            }
            catch
            {

            }


        }

      

        /// <summary>
        /// Runs on its own thread but wraps everything in Dispatcher.Invoke, so the space check,
        /// the table reads and the registry writes all run on the UI thread. This thread waits
        /// until they finish.
        /// </summary>
        public void getsysteminfo()
        {
            this.Dispatcher.Invoke(new Action(() =>
            {
                Check_Space();
                try
                {
                    // Only the first row of the software-settings table is read. An empty table
                    // skips the block, and any exception, such as a missing column or a null
                    // table, is swallowed.
                    if (drasara.Implementation.Scan.tbl_software_settings.Rows.Count > 0)
                    {
                        Othersettings.App_Sign_version = drasara.Implementation.Scan.tbl_software_settings.Rows[0]["Signature_version"].ToString();
                        Othersettings.App_Soft_version = drasara.Implementation.Scan.tbl_software_settings.Rows[0]["Soft_Version"].ToString();
                        Othersettings.tollfreeno = drasara.Implementation.Scan.tbl_software_settings.Rows[0]["Toolfreeno"].ToString();
                        Othersettings.versions = "Version " + Othersettings.App_Soft_version;
                        Othersettings.soft_set_id = drasara.Implementation.Scan.tbl_software_settings.Rows[0]["sign_web_id"].ToString();
                    }
                }
                catch
                {

                }
                try
                {
                    if (drasara.Implementation.Scan.tbl_settings.Rows.Count > 0)
                    {

                        // Each row is a key/value pair. Keys that are not recognised are ignored,
                        // and if a key appears twice the later row wins for the two scan flags.
                        foreach (DataRow dr1 in drasara.Implementation.Scan.tbl_settings.Rows)
                        {
                            string key = dr1["setting_key"].ToString();
                            string value = dr1["setting_value"].ToString();
                            if (key == "System_Startup")
                            {
                                if (value == "True")
                                {
                                    // Startup registration happens only when the stored text is
                                    // exactly "True". Any other value, such as "False", does
                                    // nothing and does not remove an existing registration.
                                    objset.WindowsStartup();
                                }
                            }
                            if (key == "Compress_Scan")
                            {
                                // The column is written "Setting_value" here. DataTable resolves
                                // column names case-insensitively when no exact match exists, so
                                // this reads the same column as above.
                                drasara.Implementation.Scan.IsCompress = dr1["Setting_value"].ToString();
                            }
                            if (key == "Removal_Drive_Scan")
                            {
                                drasara.Implementation.Scan.Isremovabledrivescan = dr1["Setting_value"].ToString();
                            }

                        }
                    }
                }
                catch
                {

                }
                // Already on the UI thread here, so the Dispatcher.Invoke inside reg_shellkey runs
                // inline rather than being queued.
                reg_shellkey();


            }));
        }


        /// <summary>
        /// Shows the Download window on the UI thread, so it can be called from a worker thread.
        /// Failures are swallowed.
        /// </summary>
        public void opendownloadpopup()
        {
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    controls.Download dp = new controls.Download();
                    dp.Show();
                }));
            }
            catch
            {
            }
        }



        /// <summary>
        /// Adds a "Scan with" entry to the shell context menu, pointing at the executable under
        /// Program Files, then updates the scan timestamps under the product key in HKLM. Both
        /// writes need administrator rights, and any failure ends the method silently.
        /// </summary>
        public void reg_shellkey()
        {
            try
            {
                this.Dispatcher.Invoke(new Action(() =>
                {
                    string commandpath = "Folder\\shell\\Advanced Antimalware Pro\\command";
                    string registrypath = "Folder\\shell\\Advanced Antimalware Pro";
                    // Uses the Directory class instead of Folder when getOSInfo_xp reports true.
                    if (OSInfo.getOSInfo_xp())
                    {
                        commandpath = "Directory\\shell\\Advanced Antimalware Pro\\command";
                        registrypath = "Directory\\shell\\Advanced Antimalware Pro";
                    }
                    // Only when the menu key is absent are the keys created, so an existing entry
                    // is left unchanged.
                    Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("Folder\\shell\\Advanced Antimalware Pro");
                    if (rk == null)
                    {
                        // The x86 Program Files folder is preferred when it exists, and the plain
                        // Program Files folder is used otherwise. If neither exists, nothing is
                        // registered.
                        if (System.IO.Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86)))
                        {
                            Microsoft.Win32.RegistryKey key1 = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(registrypath);
                            key1.SetValue("", "Scan with Advanced Antimalware Pro");
                            key1.SetValue("Icon", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\Advanced Antimalware Pro\\favicon.ico");
                            key1.Close();

                            Microsoft.Win32.RegistryKey key2 = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(commandpath);
                            // The shell replaces "%1" with the path of the folder that was
                            // right-clicked, so the executable receives it as its argument.
                            key2.SetValue("", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86) + "\\Advanced Antimalware Pro\\drasara.exe \"%1\"");
                            key2.Close();

                        }
                        else if (System.IO.Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles)))
                        {
                            Microsoft.Win32.RegistryKey key1 = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(registrypath);
                            key1.SetValue("", "Scan with Advanced Antimalware Pro");
                            key1.SetValue("Icon", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\Advanced Antimalware Pro\\favicon.ico");
                            key1.Close();

                            Microsoft.Win32.RegistryKey key2 = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(commandpath);
                            key2.SetValue("", Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + "\\Advanced Antimalware Pro\\drasara.exe \"%1\"");
                            key2.Close();

                        }

                    }
                    else
                    {
                        rk.Close();
                    }
                    // Opened writable. If the key does not exist, OpenSubKey returns null and the
                    // timestamp step is skipped without creating it.
                    Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Garrozo\\Advanced Antimalware Pro", true);
                    if (key != null)
                    {
                        object value = key.GetValue("startscan");
                        object value1 = key.GetValue("demoscan");
                        // A missing or empty "startscan" marks the first run: firstscanstatus
                        // becomes "OK" and yesterday's time is stored. Every later start
                        // overwrites it with the current time.
                        if (value == null || value.ToString() == string.Empty)
                        {
                            Othersettings.firstscanstatus = "OK";
                            key.SetValue("startscan", DateTime.Now.AddDays(-1).ToString());
                        }
                        else
                        {
                            key.SetValue("startscan", DateTime.Now.ToString());
                        }

                        // "demoscan" is set to "0" only when it is absent, so an existing count
                        // survives restarts.
                        if (value1 == null)
                        {
                            key.SetValue("demoscan", "0");
                        }
                        key.Close();

                    }


                }));
            }
            catch
            {

            }
        }

        /// <summary>
        /// Advances the bar from 1 to 85 with 180 ms between steps, about 15.3 seconds in total,
        /// then closes the splash.
        /// </summary>
        public void loopingprogress()
        {

            for (int i = 1; i <= 85; i++)
            {
                Thread.Sleep(180);
                // Dispatcher.Invoke blocks until the UI thread runs the lambda, so the shared loop
                // variable i still holds this step's value when it is read.
                this.Dispatcher.Invoke(new Action(() =>
                {
                    ProgressBar1.Value = i;
                    // Scales the step toward a percentage and rounds it with "##". For example,
                    // step 42 gives 49.98, which is shown as "50%".
                    txtprogress.Text = (i * 1.19).ToString("##") + "%";
                }));
            }
            this.Dispatcher.Invoke(new Action(() =>
            {
                Close();
            }));



        }
    }
}
