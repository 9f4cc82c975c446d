/*
 * Runs a scan on a background thread while the UI shows its progress. When the control loads, it
 * picks the folders, clears scanning.stopscan, and starts a 300 ms timer plus the worker that
 * calls scanning.startscan. The timer copies the shared static counters of scanning into the text
 * blocks. When startscan returns, the worker runs scanended on the UI thread. That stops the
 * timer, shows the final figures, returns to home and opens the threat details if any threat was
 * counted. The stop button only sets the shared flag, which startscan is expected to read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using drasara.classes;
using drasara.Implementation;

namespace drasara.controls
{
    /// <summary>
    /// Interaction logic for viewScan.xaml: runs a scan on a worker thread and shows its progress.
    /// </summary>
    public partial class viewScan : UserControl
    {
        private readonly string scantype;
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(300) };
        private DateTime started;
        private Thread worker;

        public viewScan(string scantype)
        {
            InitializeComponent();
            this.scantype = scantype;
            txtscantype.Text = Properties.Resources.QuickScan_CS;
            timer.Tick += delegate { showprogress(); };
        }

        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
            // Loaded can fire again when the control re-enters the visual tree. The worker field
            // stops a second scan from starting.
            if (worker != null)
            {
                return;
            }
            List<string> folders = new List<string>();
            if (MainWindow.folderscan != string.Empty)
            {
                // A folder from the command line is scanned once: home copies home.strArray
                // into folderscan each time it is built.
                folders.Add(MainWindow.folderscan);
                MainWindow.folderscan = string.Empty;
                home.strArray = null;
            }
            else
            {
                folders.Add(Path.GetTempPath());
                folders.Add(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
                // Environment.SpecialFolder has no Downloads entry, so the path is built under the
                // user profile.
                folders.Add(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads"));
                folders.Add(Environment.GetFolderPath(Environment.SpecialFolder.Startup));
                if (Scan.Isremovabledrivescan == "True")
                {
                    foreach (DriveInfo drive in DriveInfo.GetDrives())
                    {
                        // IsReady skips removable drives with no media, whose root cannot be read.
                        if (drive.DriveType == DriveType.Removable && drive.IsReady)
                        {
                            folders.Add(drive.RootDirectory.FullName);
                        }
                    }
                }
            }
            // Cleared before the worker starts, so a stop left over from an earlier scan does not
            // end this one at once.
            scanning.stopscan = false;
            started = DateTime.Now;
            timer.Start();
            worker = new Thread(() =>
            {
                scanning.startscan(scantype, folders);
                // Invoke blocks the worker until scanended has run on the UI thread. Being a
                // background thread, the worker does not keep the process alive on exit.
                Dispatcher.Invoke(new Action(scanended));
            });
            worker.IsBackground = true;
            worker.Start();
        }

        private void showprogress()
        {
            txtpath.Text = scanning.statusobject;
            txtfiles.Text = "Files checked: " + scanning.totalfiles;
            txtthreats.Text = "Threats: " + scanning.totalvirus;
            // Uses the TimeSpan hh format, which drops whole days. For example, 75 seconds shows
            // as 00:01:15.
            txttime.Text = "Time elapsed: " + (DateTime.Now - started).ToString(@"hh\:mm\:ss");
        }

        private void scanended()
        {
            timer.Stop();
            showprogress();
            MainWindow main = Application.Current.MainWindow as MainWindow;
            Othersettings.loadControl(new home());
            main.setmainmenu("home");
            if (scanning.totalvirus > 0)
            {
                Scan.virusdetailswindow();
            }
        }

        private void btnstop_Click(object sender, RoutedEventArgs e)
        {
            // Disabled so the stop is requested once. The screen changes only when startscan
            // returns and scanended runs.
            btnstop.IsEnabled = false;
            scanning.stopscan = true;
        }
    }
}
