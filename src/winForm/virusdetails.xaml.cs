/*
 * Shows scan results stored in the Error_Details table of the local SQLite database, lets the user
 * pick entries and hands them to the shared classes.cleaning queues for removal. bindlistview
 * rebuilds both the shared dtallmalware table and the merged list shown in list_Registry. It also
 * sets the health status and, in demo mode, how many items may be fixed for free. Each fix handler
 * fills the cleaning queue tables, sets removevirus, then starts classes.cleaning.CleanallFunction
 * and test on two new threads at once. test waits for the cleaner's status string, then rebinds
 * the list on the UI thread and may offer a restart. Demo counters live as values under a product
 * key in HKEY_LOCAL_MACHINE.
 */
using Ionic.Zip;
using ZipFile = Ionic.Zip.ZipFile;
using Ionic.Zlib;
using Microsoft.Win32;
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using drasara.classes;
using drasara.controls;
using drasara.Implementation;
using SQLiteHelper;

using drasara.winForm;

namespace drasara.winForm
{
    public partial class virusdetails : Window
    {


        DataTable dtt;
        /// <summary>
        /// Static handle to the most recently constructed instance, assigned in the constructor;
        /// opening a second window replaces it.
        /// </summary>
        public static virusdetails main3;
        SQLiteOperations SQL_opt = new SQLiteOperations();
        /// <summary>
        /// Database helper through which every query in this window runs: the reads of
        /// Error_Details and the deletes and log inserts in removethreats and test.
        /// </summary>
        SQLiteDatabase SQL_data = new SQLiteDatabase();
        /// <summary>
        /// Folder of the entry assembly with a bin\Debug segment swapped for images; for example
        /// C:\app\bin\Debug becomes C:\app\images, while a path without that segment is kept as it
        /// is.
        /// </summary>
        String assemblyPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location).Replace(@"bin\Debug", @"images");
        /// <summary>
        /// Number of items the current clean covers. bindlistview sets it to the row count, or to
        /// the free-fix limit in demo mode, and the fix handlers overwrite it with the selection
        /// size. test uses it as its wait guard, and the demo handlers use it as the queue limit.
        /// </summary>
        int removevirus = 0;
        /// <summary>
        /// Set to "Yes" by img_fixall when every listed row was selected; test then clears the
        /// whole Error_Details table and resets this to an empty string.
        /// </summary>
        String selcteditemsall = "";
        /// <summary>
        /// main3 is assigned only after InitializeComponent, so static callers always see a window
        /// whose named controls already exist.
        /// </summary>
        public virusdetails()
        {
            InitializeComponent();
            MemoryManagement.FlushMemory();
            main3 = this;
        }
      /// <summary>
      /// Progress bar value as a property. The setter goes through Dispatcher.Invoke, so a worker
      /// thread can set it and blocks until the UI thread applies it. The getter reads the control
      /// directly and so works only on the UI thread, since WPF controls reject access from other
      /// threads.
      /// </summary>
      public double progress_new
        {
            get { return progressnew.Value; }
            set
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    progressnew.Value = value;
                }));
            }
        }


        /// <summary>
        /// Text of txtendpoint, with the same pattern: a marshalled, blocking setter and an
        /// unmarshalled getter.
        /// </summary>
        public string deletevirus
        {
            get { return txtendpoint.Text; }
            set
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    txtendpoint.Text = value;
                }));
            }
        }
        public static Thread progress_th_temp = null;

        /// <summary>
        /// Text of txtper, marshalled the same way as progress_new.
        /// </summary>
        public string progress_percentage
        {
            get { return txtper.Text; }
            set
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    txtper.Text = value;
                }));
            }
        }
    
        #region DllImport
        /// <summary>
        /// Binds the Windows power function that suspends the machine; hibernate chooses
        /// hibernation over sleep, and the return value reports success.
        /// </summary>
        [DllImport("PowrProf.dll", CharSet = CharSet.Auto, ExactSpelling = true)]
        public static extern bool SetSuspendState(bool hibernate, bool forceCritical, bool disableWakeEvent);
        #endregion
        /// <summary>
        /// Runs on a worker thread started next to classes.cleaning.CleanallFunction. It first puts
        /// the UI into a busy state, then waits for the cleaner, then refreshes the results on the
        /// UI thread. Each UI step uses Dispatcher.Invoke, so this thread blocks until the UI has
        /// done the work.
        /// </summary>
        public void test()
        {
            Dispatcher.Invoke(new Action(() =>
                {
                    img_activatenow.IsEnabled = false;
                    // In a non-demo build the fix-all button is hidden while cleaning runs; demo
                    // builds keep the layout bindlistview set.
                    if (Scan.registertype != "Demo Version")
                    {
                        img_fixall.Visibility = Visibility.Hidden;
                    }
                    AnimatedGIFControl.bitmapstatus = "chatloader";
                    GIFCtrl.StartAnimate();
                    GIFCtrl.Visibility = Visibility.Visible;
                }));

            // The wait runs only when removevirus is above zero; with 0, for example an empty
            // selection, it is skipped and the list is rebound at once. Otherwise the loop ends
            // only when scanning.statusobject reads exactly "Cleaned...", checked about every
            // millisecond, with no timeout.
            int i = removevirus;
            int test = 0;
            while (i > 0)
            {

                System.Threading.Thread.Sleep(1);
                if (scanning.statusobject == "Cleaned...")
                {
                    i = 0;
                }
            }
            Dispatcher.Invoke(new Action(() =>
                {
                    // The old DataView is detached before bindlistview builds a new one from the
                    // table as it now stands.
                    list_Registry.ItemsSource = null;
                    RegistryKey keynew;
                    try
                    {
                        // The product key is opened writable under HKEY_LOCAL_MACHINE to stamp the
                        // clean time. Any exception here, such as a denied write, is swallowed and
                        // also skips the table wipe below, but the rebind still runs.
                        keynew = Registry.LocalMachine.OpenSubKey(SplashWindow.ProductKey, true);
                        if (keynew != null)
                        {
                            keynew.SetValue("cleanstatus", DateTime.Now.ToString());
                        }
                        // Every Error_Details row is deleted only when the whole list was
                        // selected; the flag is reset first so the next clean starts clear.
                        if (selcteditemsall == "Yes")
                        {
                            selcteditemsall = "";
                            SQL_data.ExecuteNonQuery("Delete from Error_Details");
                        }
                    }
                    catch
                    {
                    }
                    bindlistview();

                    img_activatenow.IsEnabled = true;
                    if (Scan.registertype != "Demo Version")
                    {
                        MainWindow win = Application.Current.MainWindow as MainWindow;

                        // Non-demo builds ask whether to continue after cleaning. A restart
                        // follows only when the static popupmsg.btnvalue equals the ok resource
                        // string; any other value leads back to the home view.
                        popupmsg pp = new popupmsg("", Properties.Resources.virusdetail1, "", Properties.Resources.Doyouwanttocontinue, Properties.Resources.Yes, Properties.Resources.No);
                        pp.Owner = win;
                        pp.ShowDialog();
                        if (popupmsg.btnvalue == Properties.Resources.ok)
                        {
                            try
                            {
                                // shutdown with /r /t 0 restarts Windows at once.
                                Process.Start("shutdown", @"/r /t 0");
                            }
                            catch { }
                        }
                        else
                        {
                            try
                            {
                                MainWindow win2 = Application.Current.MainWindow as MainWindow;
                             
                                // Hides the main window's overlay, switches its menu and content
                                // to home, and closes this window.
                                win2.grdopa.Visibility = Visibility.Hidden;
                                win2.setmainmenu("home");
                                home home = new home();
                                Othersettings.loadControl(home);
                                // When real_scanflag is 1 the window held in MainWindow.fwp is
                                // closed; otherwise the flag is set to 0.
                                if (MainWindow.real_scanflag == 1)
                                {
                                    MainWindow.fwp.Close();
                                }
                                else
                                {
                                    MainWindow.real_scanflag = 0;
                                }
                                this.Close();
                            }
                            catch
                            {
                            }
                            MemoryManagement.FlushMemory();
                        }
                    }
                    
                    img_activatenow.IsEnabled = true;

                }));
        }

        /// <summary>
        /// Reloads the scan results on the UI thread. It replaces classes.cleaning.dtallmalware
        /// with the full Error_Details table, sets the counts and removevirus, configures the demo
        /// or non-demo buttons and picks the health status. It then builds a separate merged table
        /// for list_Registry with every row selected. Any failure outside the inner try blocks ends
        /// in a generic error box.
        /// </summary>
        public void bindlistview()
        {
            AnimatedGIFControl.bitmapstatus = "chatloader";
            GIFCtrl.StopAnimate();
            GIFCtrl.Visibility = Visibility.Hidden;
            try
            {
                try
                {
                    // Any other reference to the old table object sees it emptied; the catch
                    // covers a table that is still null before the first load.
                    if (classes.cleaning.dtallmalware.Rows.Count > 0)
                    {
                        classes.cleaning.dtallmalware.Rows.Clear();
                    }
                    classes.cleaning.totalvirussetting = 0;
                }
                catch { }
                // In this shared table Path holds the Root column and Type holds the value column.
                // The list built below maps them the other way, so rows from dtallmalware and rows
                // from list_Registry carry different data under the same names.
                classes.cleaning.dtallmalware = SQL_data.GetDataTable("SELECT id,reg_id,Name,Root as Path,key,value as Type,extract,data,createdon,errortype FROM Error_Details");
                classes.cleaning.totalvirussetting = classes.cleaning.dtallmalware.Rows.Count;
                txttotalvirus.Text = classes.cleaning.dtallmalware.Rows.Count.ToString()+" "+Properties.Resources.issuesfound;
                removevirus = classes.cleaning.dtallmalware.Rows.Count;
                // In demo mode the free-fix limit depends on two values under the product key. If
                // the key is missing, demoscan stays an empty string and fixeditems stays "0", so
                // the locked branch is taken.
                if (Scan.registertype == "Demo Version")
                {
                    object demoscan = "";
                    object fixeditems = "0";
                    RegistryKey keynew;
                    keynew = Registry.LocalMachine.OpenSubKey(@"Software\Garrozo\Advanced Antimalware Pro", true);
                    if (keynew != null)
                    {
                        demoscan = keynew.GetValue("demoscan");
                        fixeditems = keynew.GetValue("fixeditems");
                    }
                    // demoscan "0" means the free fix is still available.
                    if (demoscan.ToString() == "0")
                    {
                        txt_fixeditems.Visibility = Visibility.Hidden;
                        txt_demolimit.Visibility = Visibility.Hidden;
                        img_fixall.Visibility = Visibility.Hidden;
                        img_demofix.Visibility = Visibility.Visible;
                        img_disable.Visibility = Visibility.Hidden;
                        if (classes.cleaning.dtallmalware.Rows.Count >= 10)
                        {
                            // The product is computed in integer arithmetic before it becomes a
                            // double, so the limit is 20 percent rounded down: 10 rows give 2, 14
                            // rows give 280 / 100 = 2, and 57 rows give 11.
                            double fixitems = (classes.cleaning.dtallmalware.Rows.Count * 20) / 100;
                            removevirus = Convert.ToInt32(fixitems);
                            txtremove.Text = Properties.Resources.Fixupto + removevirus.ToString() + Properties.Resources.issuesforfree;
                        }
                        else
                        {
                            // With 3 to 9 rows one item may be fixed for free; below 3 none may,
                            // and the offer text is cleared.
                            if (classes.cleaning.dtallmalware.Rows.Count >= 3)
                            {
                                removevirus = 1;
                                txtremove.Text = Properties.Resources.Fixupto + removevirus.ToString() + Properties.Resources.issuesforfree;
                            }
                            else
                            {
                                if (classes.cleaning.dtallmalware.Rows.Count < 3)
                                {
                                    removevirus = 0;
                                    txtremove.Text = "";
                                }
                            }
                        }
                    }
                    else
                    {
                        // Free fix already used: the earlier fix count is shown when above zero,
                        // and both fix buttons give way to a disabled one.
                        if (Convert.ToInt32(fixeditems) > 0)
                        {
                            txt_fixeditems.Text = Properties.Resources.Youhavealreadyfixed + fixeditems.ToString() + Properties.Resources.issuesforfree;
                            txt_fixeditems.Visibility = Visibility.Visible;
                            txt_demolimit.Visibility = Visibility.Visible;
                        }
                        txtmsgfixnow.Text = Properties.Resources.NumberofIssues_ScanResult;
                        img_disable.IsEnabled = false;
                        img_disable.Visibility = Visibility.Visible;
                        img_demofix.Visibility = Visibility.Hidden;
                        img_fixall.Visibility = Visibility.Hidden;
                        txtremove.Text = "";
                    }
                }
                else
                {
                    // Non-demo mode: only fix-all is shown, and the limit is the full row count.
                    txt_fixeditems.Visibility = Visibility.Hidden;
                    txt_demolimit.Visibility = Visibility.Hidden;
                    img_disable.Visibility = Visibility.Hidden;
                    img_demofix.Visibility = Visibility.Hidden;
                    img_activatenow.Visibility = Visibility.Hidden;
                    img_fixall.Visibility = Visibility.Visible;
                    removevirus = classes.cleaning.dtallmalware.Rows.Count;
                }
                Int32 resultcount = 0;
                // Status rule: no rows gives good in green; rows but none with errortype Malware
                // gives medium in orange; at least one Malware row gives poor in red.
                DataTable dtcount = SQL_data.GetDataTable("select count(*) as no from error_details where errortype='Malware'");
                if (dtcount.Rows.Count > 0)
                {
                    resultcount = Convert.ToInt32(dtcount.Rows[0]["no"]);
                }
                if (classes.cleaning.dtallmalware.Rows.Count > 0)
                {
                    if (resultcount > 0)
                    {
                        txtstatusmain.Text = Properties.Resources.poor;
                        txtstatusmain.Foreground = Brushes.Red;
                        img_status_red.Visibility = Visibility.Visible;
                        img_status_orange.Visibility = Visibility.Hidden;
                        img_status_green.Visibility = Visibility.Hidden;
                    }
                    else
                    {
                        txtstatusmain.Text = Properties.Resources.medium;
                        txtstatusmain.Foreground = Brushes.Orange;
                        img_status_red.Visibility = Visibility.Hidden;
                        img_status_orange.Visibility = Visibility.Visible;
                        img_status_green.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    txtstatusmain.Text = Properties.Resources.good;
                    txtstatusmain.Foreground = Brushes.Green;

                    img_status_red.Visibility = Visibility.Hidden;
                    img_status_orange.Visibility = Visibility.Hidden;
                    img_status_green.Visibility = Visibility.Visible;
                }
                
                // The display table takes its columns from this first query: id, Name, Path, Type,
                // Key, createdon, extract, errortype. The rows added below are placed by position
                // into this schema. If this query fails, dt has no columns, each later Rows.Add
                // throws and is swallowed, and the list stays empty.
                DataTable dt = new DataTable();
                try
                {
                    dt = SQL_data.GetDataTable("SELECT id,Name,value as Path,Root as Type,Key,createdon,extract,errortype FROM Error_Details where errortype='Malware' and key='Registry' order by errortype asc");
                }
                catch { }
                DataTable dt2;
                DataTable dt3;
                DataView myDataView;
                try
                {
                    dt2 = SQL_data.GetDataTable("SELECT id,Name,Root as Path,Key,createdon,errortype FROM Error_Details where key!='Registry' and key!='Virus' order by errortype asc");
                    if (dt2.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dt2.Rows)
                        {
                            // Rows other than registry and archive-entry (Virus) rows get an empty
                            // Type and an empty extract.
                            dt.Rows.Add(new object[] { dr["id"], dr["Name"], dr["Path"], "", dr["Key"], dr["createdon"], "", dr["errortype"] });
                        }
                    }
                }
                catch { }
                try
                {
                    dt3 = SQL_data.GetDataTable("SELECT id, Name,root as Type,key,value as Path,createdon,extract,errortype FROM Error_Details where key='Virus'");
                    if (dt3.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dt3.Rows)
                        {
                            // Archive-entry rows are placed by position: the value column lands in
                            // Name, the Root column in Path, Type is empty and Key is set to
                            // "Virus". With only seven values, errortype is left unset.
                            dt.Rows.Add(new object[] { dr["id"], dr["Path"], dr["Type"], "", "Virus", dr["createdon"], dr["extract"] });
                        }
                    }
                }
                catch { }

                // A non-empty list starts fully selected with the checkbox ticked, so a fix acts
                // on everything unless the user narrows the selection.
                if (dt.Rows.Count > 0)
                {
                    myDataView = new DataView(dt);
                    list_Registry.ItemsSource = myDataView;
                    chkregistry.IsChecked = true;
                    list_Registry.SelectAll();
                }
                else
                {
                    chkregistry.IsChecked = false;
                }
            }
            catch (Exception er)
            {
                msgboxnotice.ShowBox(Properties.Resources.Error, Properties.Resources.SomeerroroccuredPleasetryagain);
            }
            GC.Collect();
            MemoryManagement.FlushMemory();
        }
        /// <summary>
        /// The whole body is marshalled to the UI thread, so the calling thread only blocks until
        /// it ends. An item that fails is reported, and the rest go on.
        /// </summary>
        public void removethreats()
        {
            Dispatcher.Invoke(new Action(() =>
            {
                for (Int32 i = 0; i < list_Registry.SelectedItems.Count; i++)
                {
                    try
                    {
                        // For each selected display row, Type is treated as a path and Name as the
                        // file or entry name within it.
                        DataRowView row = (DataRowView)list_Registry.SelectedItems[i];
                        String extract = row["extract"].ToString();
                        string name = row["Type"].ToString();
                        string namek = row["Name"].ToString();
                        string nameq = row["Name"].ToString();
                        string typevirus = row["key"].ToString();
                        String[] path = name.Split('\\');
                        // A .zip entry is removed by rewriting the archive at the Type path
                        // without it; a .rar row changes nothing on disk.
                        if (extract == ".zip" || extract == ".rar")
                        {
                            if (extract == ".zip")
                            {
                                using (ZipFile zip = new ZipFile(name))
                                {
                                    zip.RemoveEntry(nameq);
                                    zip.Save();
                                }
                            }
                            else if (extract == ".rar")
                            {
                            }
                        }
                        // The directory is rebuilt by dropping the last segment of the Type path.
                        // For C:\a\b\x.zip, newpath is C:\a\b\ and oldfile is C:\a\b\ followed by
                        // Name. An empty Type gives an empty newpath, so oldfile is the bare name.
                        String newpath = "";
                        for (Int32 j = 0; j < path.Length - 1; j++)
                        {
                            newpath = newpath + path[j] + @"\";

                        }
                        String oldfile = newpath + nameq;
                        String dir_path = newpath;

                        // extract "0" marks a plain file, which is deleted only when its directory
                        // exists.
                        if (extract == "0")
                        {
                            if (Directory.Exists(dir_path))
                            {
                                File.Delete(oldfile);
                            }
                        }


                        string quaryrdel = "";
                        // Except for .rar rows, the removal is logged to Virus_delete_logs, and
                        // then every Error_details row whose value equals Name is deleted. If the
                        // log insert throws, the delete is skipped for that row. Single quotes are
                        // doubled to keep the SQL literals intact, and the logged time always ends
                        // in the same six-digit fraction.
                        if (extract != ".rar")
                        {
                            quaryrdel = "delete from Error_details where value='" + nameq.Replace("'", "''") + "'";
                            SQL_data.ExecuteNonQuery("Insert into Virus_delete_logs(File_Name,File_Location,Delete_date,Scan_type) values('"+namek.Replace("'", "''")+"','"+name.Replace("'", "''")+"','"+DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss")+".123123"+"','"+typevirus.Replace("'", "''")+"')"); 
                            quaryrdel = quaryrdel + ";";
                            SQL_data.ExecuteNonQuery(quaryrdel);
                        }
                    }
                    catch (Exception e)
                    {
                        msgboxnotice.ShowBox(Properties.Resources.Error, Properties.Resources.SomeerroroccuredPleasetryagain);
                    }
                }
            }));
        }
        private void btnremove_Click(object sender, RoutedEventArgs e)
        {

            // The removal runs on a new thread, but removethreats hands its work straight back to
            // the UI thread.
            Thread th = new Thread(new ThreadStart(removethreats));
            th.Start();


        }
        /// <summary>
        /// Opens the activation dialog modally over the main window; the call returns only when the
        /// dialog closes.
        /// </summary>
        public void regsiterform()
        {
            MainWindow win = Application.Current.MainWindow as MainWindow;
            Activation a1 = new Activation();

            a1.Owner = win;
            a1.ShowDialog();
        }

        /// <summary>
        /// Back to home: hides the main window's overlay, loads a new home control and closes this
        /// window. If anything throws, the catch repeats the navigation without touching the
        /// overlay.
        /// </summary>
        private void Image_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            try
            {
                MainWindow win = Application.Current.MainWindow as MainWindow;
                win.grdopa.Visibility = Visibility.Hidden;
                win.setmainmenu("home");
                home home = new home();
                Othersettings.loadControl(home);
                this.Close();
            }
            catch (Exception ex)
            {
                MainWindow win = Application.Current.MainWindow as MainWindow;
                win.setmainmenu("home");
                home home = new home();
                Othersettings.loadControl(home);
                this.Close();
            }
            MemoryManagement.FlushMemory();
        }

        private void TabControl_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Both checkbox handlers read the current IsChecked value rather than relying on which
        /// event fired, so either one leaves the list selection matching the box.
        /// </summary>
        private void chkregistry_Checked(object sender, RoutedEventArgs e)
        {
            if (chkregistry.IsChecked.Value == true)
            {
                list_Registry.SelectAll();
            }
            else
            {
                list_Registry.UnselectAll();
            }
        }

        private void chkregistry_Unchecked(object sender, RoutedEventArgs e)
        {
            if (chkregistry.IsChecked.Value == false)
            {
                list_Registry.UnselectAll();
            }
            else
            {
                list_Registry.SelectAll();
            }
        }

        /// <summary>
        /// Already on the UI thread, so Dispatcher.Invoke runs the body at once. The total is read
        /// after bindlistview so it counts the fresh table, and the progress bar is filled to 100.
        /// </summary>
        private void Window_Loaded_1(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                bindlistview();
                txttotalpoint.Text = classes.cleaning.dtallmalware.Rows.Count.ToString();
                progressnew.Value = 100D;
            }));
        }

        /// <summary>
        /// Main fix action. A non-demo build that is not expired queues the selected rows and
        /// starts cleaning, while an expired one opens activation. A demo build fixes up to
        /// removevirus items from the full results while the free fix is still open, and otherwise
        /// opens the activation page in the default browser.
        /// </summary>
        private void gridclean_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            if (Scan.registertype != "Demo Version")
            {

                if (Allsettings.expirystatus != "expiry" && Allsettings.expirystatus != "Demo Version")
                {
                    classes.cleaning.load_cleaning();

                    // Each selected row goes to one queue by its key: Folder, File, ScheduleTask,
                    // or the threat queue for any other key, such as Registry or Virus. The column
                    // order of each new row must match the queue table it is added to.
                    if (list_Registry.SelectedItems.Count > 0)
                    {
                        for (int i = 0; i < list_Registry.SelectedItems.Count; i++)
                        {
                            DataRowView row = (DataRowView)list_Registry.SelectedItems[i];
                            if (row["key"].ToString() == "Folder")
                            {
                                classes.cleaning.dt_cleaning_folders.Rows.Add(new object[] { row["Name"].ToString(), row["Path"].ToString(), "", row["id"].ToString() });
                            }
                            else if (row["key"].ToString() == "File")
                            {
                                classes.cleaning.dt_cleaning_files.Rows.Add(new object[] { row["Name"].ToString(), row["Path"].ToString(), row["id"].ToString() });
                            }
                            else if (row["key"].ToString() == "ScheduleTask")
                            {
                                classes.cleaning.dt_cleaning_Scheduletask.Rows.Add(new object[] { row["name"].ToString(), row["id"].ToString() });
                            }
                            else
                            {
                                classes.cleaning.dt_cleaning_threats.Rows.Add(new object[] { row["Name"].ToString(), row["Path"].ToString(), row["Type"].ToString(), row["id"].ToString(), row["extract"].ToString(), row["key"].ToString() });
                            }
                        }
                    }
                    // removevirus becomes the selection size, so test waits only when something
                    // was queued; with nothing selected, test rebinds at once. The cleaner and
                    // test run concurrently on two new threads, and test finishes only once the
                    // cleaner's status reads "Cleaned...".
                    removevirus = list_Registry.SelectedItems.Count;
                    Thread th = new Thread(new ThreadStart(classes.cleaning.CleanallFunction));
                    th.Start();
                    Thread th2 = new Thread(new ThreadStart(test));
                    th2.Start();
                }
                else
                {
                    regsiterform();
                }
            }
            else
            {
                // If the product key is missing, demo stays an empty string, so this goes straight
                // to the activation page.
                object demo = "";
                RegistryKey keytt;
                keytt = Registry.LocalMachine.OpenSubKey(@"Software\Garrozo\Advanced Antimalware Pro", true);
                if (keytt != null)
                {
                    demo = keytt.GetValue("demoscan");
                }
                if (demo.ToString() == "0")
                {
                    int kgg = 0;
                    classes.cleaning.load_cleaning();
                    // Walks dtallmalware in table order, skipping Malware rows, until removevirus
                    // items are queued; the next row then sets demoscan to "1" and stops. For
                    // example, with a limit of 2 and rows Malware, File, Folder, Task, the File
                    // and Folder rows are queued and the Task row ends the loop. If the table runs
                    // out first, demoscan is left unchanged. Path and Type here follow
                    // dtallmalware's aliases.
                    foreach (DataRow dr in classes.cleaning.dtallmalware.Rows)
                    {
                        if (removevirus > kgg)
                        {
                            if (dr["errortype"].ToString() != "Malware")
                            {
                                if (dr["key"].ToString() == "Folder")
                                {
                                    classes.cleaning.dt_cleaning_folders.Rows.Add(new object[] { dr["Name"].ToString(), dr["Path"].ToString(), "", dr["id"].ToString() });
                                }
                                else if (dr["key"].ToString() == "File")
                                {
                                    classes.cleaning.dt_cleaning_files.Rows.Add(new object[] { dr["Name"].ToString(), dr["Path"].ToString(), dr["id"].ToString() });
                                }
                                else if (dr["key"].ToString() == "ScheduleTask")
                                {
                                    classes.cleaning.dt_cleaning_Scheduletask.Rows.Add(new object[] { dr["name"].ToString(), dr["id"].ToString() });
                                }
                                else
                                {
                                    classes.cleaning.dt_cleaning_threats.Rows.Add(new object[] { dr["Name"].ToString(), dr["Path"].ToString(), dr["Type"].ToString(), dr["id"].ToString(), dr["extract"].ToString(), dr["key"].ToString() });
                                }
                                kgg++;
                            }
                        }
                        else
                        {
                            keytt.SetValue("demoscan", "1");
                            break;
                        }
                    }
                    Thread th = new Thread(new ThreadStart(classes.cleaning.CleanallFunction));
                    th.Start();
                    Thread th2 = new Thread(new ThreadStart(test));
                    th2.Start();
                }
                else
                {
                    try
                    {
                        Process.Start("https://www.garrozo.example/activate.php");
                    }
                    catch
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Demo fix button, with the same queueing as the demo branch of gridclean. When the limit
        /// is reached it also stores fixeditems and the time, which bindlistview later shows as the
        /// already-fixed count. With a limit of 0, the first row sets the flags and nothing is
        /// queued. If the free fix is used or the key is missing, nothing happens.
        /// </summary>
        private void Image_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            object demo = "";
            RegistryKey keytt;
            keytt = Registry.LocalMachine.OpenSubKey(@"Software\Garrozo\Advanced Antimalware Pro", true);
            if (keytt != null)
            {
                demo = keytt.GetValue("demoscan");
            }
            if (demo.ToString() == "0")
            {
                int kgg = 0;
                classes.cleaning.load_cleaning();
                foreach (DataRow dr in classes.cleaning.dtallmalware.Rows)
                {
                    if (removevirus > kgg)
                    {
                        if (dr["errortype"].ToString() != "Malware")
                        {
                            if (dr["key"].ToString() == "Folder")
                            {
                                classes.cleaning.dt_cleaning_folders.Rows.Add(new object[] { dr["Name"].ToString(), dr["Path"].ToString(), "", dr["id"].ToString() });
                            }
                            else if (dr["key"].ToString() == "File")
                            {
                                classes.cleaning.dt_cleaning_files.Rows.Add(new object[] { dr["Name"].ToString(), dr["Path"].ToString(), dr["id"].ToString() });
                            }
                            else if (dr["key"].ToString() == "ScheduleTask")
                            {
                                classes.cleaning.dt_cleaning_Scheduletask.Rows.Add(new object[] { dr["name"].ToString(), dr["id"].ToString() });
                            }
                            else
                            {
                                classes.cleaning.dt_cleaning_threats.Rows.Add(new object[] { dr["Name"].ToString(), dr["Path"].ToString(), dr["Type"].ToString(), dr["id"].ToString(), dr["extract"].ToString(), dr["key"].ToString() });
                            }
                            kgg++;
                        }
                    }
                    else
                    {
                        keytt.SetValue("demoscan", "1");
                        keytt.SetValue("fixeditems", removevirus.ToString());
                        keytt.SetValue("fixeditemsdate", DateTime.Now.ToString());
                        break;
                    }
                }
                Thread th = new Thread(new ThreadStart(classes.cleaning.CleanallFunction));
                th.Start();
                Thread th2 = new Thread(new ThreadStart(test));
                th2.Start();
            }
        }

        /// <summary>
        /// Shows the main window's overlay and opens activation modally, owned by this window; the
        /// overlay is not hidden again here.
        /// </summary>
        private void Image_MouseLeftButtonDown_3(object sender, MouseButtonEventArgs e)
        {
            
            MainWindow win = Application.Current.MainWindow as MainWindow;
            win.grdopa.Visibility = Visibility.Visible;
            Activation a1 = new Activation();
            a1.Owner = this;
            a1.ShowDialog();
        }

        private void TextBlock_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            regsiterform();
        }

        /// <summary>
        /// Opens the activation web page with the shell's default handler; any failure to launch is
        /// ignored.
        /// </summary>
        private void activate_link_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Process.Start("https://www.garrozo.example/activate.php");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Fix-all for non-demo builds; demo builds get no action here. Unlike gridclean, it checks
        /// expirystatus against "Expired Version".
        /// </summary>
        private void img_fixall_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            if (Scan.registertype != "Demo Version")
            {


                if (Allsettings.expirystatus != "expiry" && Allsettings.expirystatus != "Expired Version")
                    {
                        classes.cleaning.load_cleaning();

                        if (list_Registry.SelectedItems.Count > 0)
                        {
                            for (int i = 0; i < list_Registry.SelectedItems.Count; i++)
                            {
                                DataRowView row = (DataRowView)list_Registry.SelectedItems[i];
                                if (row["key"].ToString() == "Folder")
                                {
                                    classes.cleaning.dt_cleaning_folders.Rows.Add(new object[] { row["Name"].ToString(), row["Path"].ToString(), "", row["id"].ToString() });
                                }
                                else if (row["key"].ToString() == "File")
                                {
                                    classes.cleaning.dt_cleaning_files.Rows.Add(new object[] { row["Name"].ToString(), row["Path"].ToString(), row["id"].ToString() });
                                }
                                else if (row["key"].ToString() == "ScheduleTask")
                                {
                                    classes.cleaning.dt_cleaning_Scheduletask.Rows.Add(new object[] { row["name"].ToString(), row["id"].ToString() });
                                }
                                else
                                {
                                    classes.cleaning.dt_cleaning_threats.Rows.Add(new object[] { row["Name"].ToString(), row["Path"].ToString(), row["Type"].ToString(), row["id"].ToString(), row["extract"].ToString(), row["key"].ToString() });
                                }
                            }
                        }
                        // When the selection covers every list item, test wipes all of
                        // Error_Details after cleaning. An empty list with nothing selected also
                        // matches.
                        if (list_Registry.Items.Count == list_Registry.SelectedItems.Count)
                        {
                            selcteditemsall = "Yes";
                        }
                        removevirus = list_Registry.SelectedItems.Count;
                        RegistryKey keytt;
                        keytt = Registry.LocalMachine.OpenSubKey(@"Software\Garrozo\Advanced Antimalware Pro", true);
                        // Records the paid fix count and time under the same key the demo path
                        // uses, when that key exists.
                        if (keytt != null)
                        {
                            keytt.SetValue("fixeditems", removevirus.ToString());
                            keytt.SetValue("fixeditemsdate", DateTime.Now.ToString());
                        }
                        Thread th = new Thread(new ThreadStart(classes.cleaning.CleanallFunction));
                        th.Start();
                        Thread th2 = new Thread(new ThreadStart(test));
                        th2.Start();
                    }
                    else
                    {
                        regsiterform();
                    }
                }
        }


        private void Window_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// Resets the static loader name on AnimatedGIFControl that test and bindlistview set, so
        /// it does not carry over after this window closes.
        /// </summary>
        private void Window_Closing_1(object sender, System.ComponentModel.CancelEventArgs e)
        {
            AnimatedGIFControl.bitmapstatus = String.Empty;
        }
    }
}
