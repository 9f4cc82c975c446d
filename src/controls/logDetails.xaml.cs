/*
 * A WPF user control for browsing the program's logs stored in SQLite. Tab handlers pick a log
 * type: each writes its name into the hidden ddLogtype box, shows the matching list view and
 * restyles the tab buttons, without running a query. The search handler turns the date boxes or
 * the period choice into a day range and queries the table for that type. It keeps the result in
 * the shared dataquery field. The export handler writes that same table out as tab-separated text,
 * so a search has to succeed before export has anything to write.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO;
using drasara.Implementation;
using System.Security.Principal;
using drasara.winForm;

namespace drasara.controls
{
    /// <summary>
    /// Interaction logic for logDetails.xaml
    /// </summary>
    public partial class logDetails : UserControl
    {
        SQLiteHelper.SQLiteOperations SQL_opt = new SQLiteHelper.SQLiteOperations();
        /// <summary>
        /// Runs every log query in this control through GetDataTable, which returns a DataTable.
        /// </summary>
        SQLiteHelper.SQLiteDatabase SQL_data = new SQLiteHelper.SQLiteDatabase();
        DataTable dtt;

        public logDetails()
        {
            InitializeComponent();
            // Both boxes start filled, so the search uses these dates and ignores the period
            // choice unless the user clears both boxes.
            fromdate.Text = DateTime.Now.ToString("yyyy-MM-dd");
            todate.Text = DateTime.Now.ToString("yyyy-MM-dd");
        }

        Othersettings objoth = new Othersettings();
        public string colorval = "";
        /// <summary>
        /// Tab handlers reuse this field for each tab image they build, first the highlighted one
        /// and then the plain one.
        /// </summary>
        BitmapImage srcnew = new BitmapImage();
        /// <summary>
        /// Turns hex colour strings such as #34c8ff into brushes for the tab labels.
        /// </summary>
        BrushConverter bc = new BrushConverter();
        /// <summary>
        /// Holds the search button's image, swapped on hover.
        /// </summary>
        BitmapImage srcnew_search = new BitmapImage();

        /// <summary>
        /// Hands a new home control to Othersettings.loadControl and swallows any exception. The
        /// cancel button also calls it, with a null event argument.
        /// </summary>
        private void back_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                home hom = new home();
                Othersettings.loadControl(hom);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Search handler. It first settles a day range as yyyy-MM-dd strings, then queries the
        /// table for the active log type and binds the rows to that type's list view.
        /// </summary>
        private void Border_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Both ends start at today, so today is the range when only one date box is empty,
                // because neither branch below then runs.
                string FROM_DATE = "", END_DATE = "";
                FROM_DATE = DateTime.Now.ToString("yyyy-MM-dd");
                END_DATE = DateTime.Now.ToString("yyyy-MM-dd");
                // The period drop-down counts only when both date boxes are empty.
                if (fromdate.Text == string.Empty && todate.Text == string.Empty)
                {
                    if (periods.Text != "Select")
                    {
                        // A period text that matches none of the four resource strings leaves the
                        // range at today.
                        if (periods.Text == Properties.Resources.Today)
                        {
                            FROM_DATE = DateTime.Now.ToString("yyyy-MM-dd");
                            END_DATE = DateTime.Now.ToString("yyyy-MM-dd");
                        }
                        else if (periods.Text == Properties.Resources.Yesterday)
                        {
                            FROM_DATE = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
                            END_DATE = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
                        }
                        else if (periods.Text == Properties.Resources.Week)
                        {
                            // Week runs from today minus 7 days through today, eight calendar days
                            // in all, because SQL BETWEEN includes both ends.
                            FROM_DATE = DateTime.Now.AddDays(-7).ToString("yyyy-MM-dd");
                            END_DATE = DateTime.Now.ToString("yyyy-MM-dd");
                        }
                        else if (periods.Text == Properties.Resources.Month)
                        {
                            // AddMonths keeps the day of the month and moves it back to the last
                            // day of a shorter month.
                            FROM_DATE = DateTime.Now.AddMonths(-1).ToString("yyyy-MM-dd");
                            END_DATE = DateTime.Now.ToString("yyyy-MM-dd");
                        }
                    }
                    else
                    {
                        // With no period chosen and no dates, the range runs from tomorrow to the
                        // day after. No row dated today or earlier falls inside it.
                        FROM_DATE = DateTime.Now.AddDays(1).ToString("yyyy-MM-dd");
                        END_DATE = DateTime.Now.AddDays(2).ToString("yyyy-MM-dd");
                    }
                }
                else if (fromdate.Text != string.Empty && todate.Text != string.Empty)
                {
                    // Convert.ToDateTime parses with the current culture. Text it cannot parse
                    // throws, and the catch below reports it.
                    FROM_DATE = Convert.ToDateTime(fromdate.Text).ToString("yyyy-MM-dd");
                    END_DATE = Convert.ToDateTime(todate.Text).ToString("yyyy-MM-dd");

                }
                // The hidden ddLogtype box holds the active tab's name as set by the tab handlers.
                // For any value not matched here no query runs and the export is hidden, so the
                // earlier table of another log type is not exported.
                if (ddLogtype.Text == Properties.Resources.ScanLogs)
                {
                    // The yyyy-MM-dd strings compare in date order as text, and strftime cuts each
                    // stored Date down to its day, so whole days match. Scan_Type is the
                    // uppercased Type minus its last four characters; a 9-character Type gives 5
                    // characters. Rows whose LogEntry is 'Scan Start' are left out, and the newest
                    // rows come first.
                    dataquery = SQL_data.GetDataTable("Select SUBSTR(UPPER(Type), 1,LENGTH(UPPER(Type))-4) as Scan_Type,Date,ScanObject as Scan_Object,virus as No_of_Virus,TimeElapsed as Time_Elapsed from LogDetails where LogEntry<>'Scan Start' and strftime('%Y-%m-%d', Date) between '" + FROM_DATE + "' and '" + END_DATE + "' order by  Date desc");
                    // The same DefaultView is set as both DataContext and ItemsSource of the list.
                    Scanlogs_listview.DataContext = dataquery.DefaultView;
                    Scanlogs_listview.ItemsSource = dataquery.DefaultView;
                    // The export button is shown only when the query returned at least one row.
                    if (Scanlogs_listview.Items.Count > 0)
                    {
                        btn_borderexport.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        btn_borderexport.Visibility = Visibility.Hidden;
                    }
                }
                else if (ddLogtype.Text == Properties.Resources.VirusLogs)
                {
                    // Virus rows are sorted oldest first by their full timestamp, unlike the other
                    // log types.
                    dataquery = SQL_data.GetDataTable("Select Name as Virus_Name,Value as File_Name,createdon as Date_Time,Root as File_Location,errortype from Error_Details_logs where strftime('%Y-%m-%d', createdon) between '" + FROM_DATE + "' and '" + END_DATE + "' order by strftime('%Y-%m-%d %H:%M:%S', createdon) asc");
                    virusdetails_listview.DataContext = dataquery.DefaultView;
                    virusdetails_listview.ItemsSource = dataquery.DefaultView;
                    if (virusdetails_listview.Items.Count > 0)
                    {
                        btn_borderexport.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        btn_borderexport.Visibility = Visibility.Hidden;
                    }
                }
                else if (ddLogtype.Text == Properties.Resources.SettingsLogs)
                {
                    // Rows with an empty Type are left out, and the newest rows come first.
                    dataquery = SQL_data.GetDataTable("Select Type as Setting_Type,Createdon as Date from setting_logs where type<>'' and strftime('%Y-%m-%d', Createdon) between '" + FROM_DATE + "' and '" + END_DATE + "' order by strftime('%Y-%m-%d %H:%M:%S', Createdon) desc");
                    settinglogs_listview.DataContext = dataquery.DefaultView;
                    settinglogs_listview.ItemsSource = dataquery.DefaultView;
                    if (settinglogs_listview.Items.Count > 0)
                    {
                        btn_borderexport.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        btn_borderexport.Visibility = Visibility.Hidden;
                    }
                }
                else if (ddLogtype.Text == Properties.Resources.DeletedVirusLogs)
                {
                    // Deleted-file rows are grouped by Scan_type in ascending order, not sorted by
                    // date.
                    dataquery = SQL_data.GetDataTable("Select Scan_type,File_Name as File,Delete_date as Date_Time,File_location from Virus_Delete_logs where strftime('%Y-%m-%d', Delete_date) between '" + FROM_DATE + "' and '" + END_DATE + "' order by Scan_type asc");
                    deletedvirus_listview.DataContext = dataquery.DefaultView;
                    deletedvirus_listview.ItemsSource = dataquery.DefaultView;
                    if (deletedvirus_listview.Items.Count > 0)
                    {
                        btn_borderexport.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        btn_borderexport.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    btn_borderexport.Visibility = Visibility.Hidden;
                }
                // Runs after any search that did not throw, whatever the log type. Each tab
                // handler hides it again.
                btn_exportxc.Visibility = Visibility.Visible;
            }
            catch
            {
                // Covers date text that cannot be parsed and failed queries alike. When the throw
                // comes before dataquery is assigned, the field and the lists keep their earlier
                // content.
                msgboxnotice.ShowBox(Properties.Resources.Error, Properties.Resources.SomeerroroccuredPleasetryagain);
            }
        }
        /// <summary>
        /// Shared between search and export. It stays null until the first search with a known log
        /// type, and it then holds the last table queried.
        /// </summary>
        DataTable dataquery = null;
        private void btn_cancelled_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Cancel does the same as the back button.
            back_Click(this, null);
        }
        private void btn_export_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Uses the WinForms save dialog from within WPF.
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            // The file is named .xls, but WriteDataToFile writes plain tab-separated text.
            saveFileDialog.Filter = "Excel (*.xls)|*.xls";


            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string fileName = saveFileDialog.FileName;
                try
                {
                    // A null dataquery throws in here. The throw is reported below, and the target
                    // file has already been created empty by then.
                    WriteDataToFile(dataquery, fileName);
                }
                catch
                {
                    msgboxnotice.ShowBox(Properties.Resources.Error, Properties.Resources.SomeerroroccuredPleasetryagain);
                    // Returns so that the success popup does not show after a failed write.
                    return;
                }
                // Makes the main window the owner of the modal popup. If the cast gives null, the
                // popup has no owner.
                MainWindow mw = System.Windows.Application.Current.MainWindow as MainWindow;
                popupmsg ins = new popupmsg(Properties.Resources.Successful, "", Properties.Resources.Reporthasbeenexport, "", "", Properties.Resources.ok);
                ins.Owner = mw;
                ins.ShowDialog();
            }
        }
        /// <summary>
        /// Writes a header line of column names, then one line per row, with tab-separated values
        /// and no trailing tab. An existing file is overwritten, and closed even when a write
        /// fails. The table must have at least one column, because the last column is indexed
        /// directly.
        /// </summary>
        public static void WriteDataToFile(DataTable submittedDataTable, string submittedFilePath)
        {
            // Declared outside the loops so that, once a loop ends, index points at the last
            // column. With 3 columns, the loop writes columns 0 and 1 with tabs, exits at 2, and
            // the next write adds column 2 with no tab after it.
            int index = 0;
            // false means an existing file is truncated, not appended to.
            StreamWriter textWriter = new StreamWriter(submittedFilePath, false);
            try
            {
                for (index = 0; index < submittedDataTable.Columns.Count - 1; index++)
                {
                    textWriter.Write(submittedDataTable.Columns[index].ColumnName + "\t");
                }
                textWriter.Write(submittedDataTable.Columns[index].ColumnName);
                textWriter.WriteLine();
                foreach (DataRow objArray in submittedDataTable.Rows)
                {
                    // ItemArray holds one value per column, in the same order as the header. Each
                    // value is written with ToString, so DBNull values come out as empty strings.
                    object[] myObjectArray = objArray.ItemArray;
                    for (index = 0; index < myObjectArray.Length - 1; index++)
                    {
                        textWriter.Write(myObjectArray[index].ToString() + "\t");
                    }
                    textWriter.Write(myObjectArray[index].ToString());
                    textWriter.WriteLine();
                }
            }
            finally
            {
                textWriter.Close();
            }
        }
        /// <summary>
        /// Scan log tab: resets the period to Today, marks this tab active and shows only the scan
        /// list. Results appear only after the user runs a search.
        /// </summary>
        private void sclog_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            btn_exportxc.Visibility = Visibility.Hidden;
            periods.Text = Properties.Resources.Today;
            ddLogtype.Text = Properties.Resources.ScanLogs;
            Scanlogs_listview.Visibility = Visibility.Visible;
            virusdetails_listview.Visibility = Visibility.Hidden;
            deletedvirus_listview.Visibility = Visibility.Hidden;
            Updatelogs_listview.Visibility = Visibility.Hidden;
            settinglogs_listview.Visibility = Visibility.Hidden;

            // The highlighted image goes to this tab only. The plain image built after it is
            // shared by the other three tab images.
            srcnew = new BitmapImage(new Uri(@"../DarkBlue/report/tab-button-hover.png", UriKind.Relative));
            Imgscansett.Source = srcnew;
            txtsclog.Foreground = (System.Windows.Media.Brush)bc.ConvertFrom("#34c8ff");
            srcnew = new BitmapImage(new Uri(@"../DarkBlue/report/tab-button.png", UriKind.Relative));
            Imgvirlog.Source = srcnew;
            Imgsettlog.Source = srcnew;
            ImgDvirlog.Source = srcnew;
            txtvirlog.Foreground = (System.Windows.Media.Brush)bc.ConvertFrom("#fff");
            txtselect.Foreground = (System.Windows.Media.Brush)bc.ConvertFrom("#fff");
            txtDviruslog.Foreground = (System.Windows.Media.Brush)bc.ConvertFrom("#fff");
        }

        /// <summary>
        /// Settings log tab. It follows the scan tab's pattern, with the settings list and its tab
        /// highlighted.
        /// </summary>
        private void settingtlog_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            btn_exportxc.Visibility = Visibility.Hidden;
            periods.Text = Properties.Resources.Today;
            ddLogtype.Text = Properties.Resources.SettingsLogs;
            Scanlogs_listview.Visibility = Visibility.Hidden;
            deletedvirus_listview.Visibility = Visibility.Hidden;
            virusdetails_listview.Visibility = Visibility.Hidden;
            Updatelogs_listview.Visibility = Visibility.Hidden;
            settinglogs_listview.Visibility = Visibility.Visible;

            srcnew = new BitmapImage(new Uri(@"../DarkBlue/report/tab-button-hover.png", UriKind.Relative));
            Imgsettlog.Source = srcnew;
            txtselect.Foreground = (System.Windows.Media.Brush)bc.ConvertFrom("#34c8ff");
            srcnew = new BitmapImage(new Uri(@"../DarkBlue/report/tab-button.png", UriKind.Relative));
            Imgvirlog.Source = srcnew;
            ImgDvirlog.Source = srcnew;
            Imgscansett.Source = srcnew;
            txtvirlog.Foreground = (System.Windows.Media.Brush)bc.ConvertFrom("#fff");
            txtDviruslog.Foreground = (System.Windows.Media.Brush)bc.ConvertFrom("#fff");
            txtsclog.Foreground = (System.Windows.Media.Brush)bc.ConvertFrom("#fff");
        }


        /// <summary>
        /// Writes a literal string instead of a resource and hides every list. It leaves the period
        /// and the tab highlighting unchanged, so a search made from here shows no rows.
        /// </summary>
        private void quanrantinetlog_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            btn_exportxc.Visibility = Visibility.Hidden;
            ddLogtype.Text = "Quarantine Logs";
            Scanlogs_listview.Visibility = Visibility.Hidden;
            virusdetails_listview.Visibility = Visibility.Hidden;
            deletedvirus_listview.Visibility = Visibility.Hidden;
            Updatelogs_listview.Visibility = Visibility.Hidden;
            settinglogs_listview.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Virus log tab. It follows the scan tab's pattern, with the virus details list
        /// highlighted.
        /// </summary>
        private void viruslog_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            btn_exportxc.Visibility = Visibility.Hidden;
            periods.Text = Properties.Resources.Today;
            ddLogtype.Text = Properties.Resources.VirusLogs;
            Scanlogs_listview.Visibility = Visibility.Hidden;
            virusdetails_listview.Visibility = Visibility.Visible;
            deletedvirus_listview.Visibility = Visibility.Hidden;
            Updatelogs_listview.Visibility = Visibility.Hidden;
            settinglogs_listview.Visibility = Visibility.Hidden;

            srcnew = new BitmapImage(new Uri(@"../DarkBlue/report/tab-button-hover.png", UriKind.Relative));
            Imgvirlog.Source = srcnew;
            txtvirlog.Foreground = (System.Windows.Media.Brush)bc.ConvertFrom("#34c8ff");
            srcnew = new BitmapImage(new Uri(@"../DarkBlue/report/tab-button.png", UriKind.Relative));
            Imgsettlog.Source = srcnew;
            ImgDvirlog.Source = srcnew;
            Imgscansett.Source = srcnew;
            txtselect.Foreground = (System.Windows.Media.Brush)bc.ConvertFrom("#fff");
            txtDviruslog.Foreground = (System.Windows.Media.Brush)bc.ConvertFrom("#fff");
            txtsclog.Foreground = (System.Windows.Media.Brush)bc.ConvertFrom("#fff");
        }

        /// <summary>
        /// Deleted virus tab. It follows the scan tab's pattern, with the deleted-files list
        /// highlighted.
        /// </summary>
        private void deleteviruslog_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            btn_exportxc.Visibility = Visibility.Hidden;
            periods.Text = Properties.Resources.Today;
            ddLogtype.Text = Properties.Resources.DeletedVirusLogs;
            Scanlogs_listview.Visibility = Visibility.Hidden;
            virusdetails_listview.Visibility = Visibility.Hidden;
            deletedvirus_listview.Visibility = Visibility.Visible;
            Updatelogs_listview.Visibility = Visibility.Hidden;
            settinglogs_listview.Visibility = Visibility.Hidden;

            srcnew = new BitmapImage(new Uri(@"../DarkBlue/report/tab-button-hover.png", UriKind.Relative));
            ImgDvirlog.Source = srcnew;
            txtDviruslog.Foreground = (System.Windows.Media.Brush)bc.ConvertFrom("#34c8ff");
            srcnew = new BitmapImage(new Uri(@"../DarkBlue/report/tab-button.png", UriKind.Relative));
            Imgvirlog.Source = srcnew;
            Imgsettlog.Source = srcnew;
            Imgscansett.Source = srcnew;
            txtvirlog.Foreground = (System.Windows.Media.Brush)bc.ConvertFrom("#fff");
            txtselect.Foreground = (System.Windows.Media.Brush)bc.ConvertFrom("#fff");
            txtsclog.Foreground = (System.Windows.Media.Brush)bc.ConvertFrom("#fff");
        }


        /// <summary>
        /// Opens on the scan log tab by calling its handler directly with a null event argument.
        /// </summary>
        private void UserControl_Loaded_1(object sender, RoutedEventArgs e)
        {
            sclog_MouseLeftButtonDown(this, null);
            btn_exportxc.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Registry tab. Like the quarantine tab it hides all lists and leaves the period and the
        /// tab highlighting unchanged.
        /// </summary>
        private void registryviruslog_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            btn_exportxc.Visibility = Visibility.Hidden;
            ddLogtype.Text = Properties.Resources.RegistryLogs;
            Scanlogs_listview.Visibility = Visibility.Hidden;
            virusdetails_listview.Visibility = Visibility.Hidden;
            deletedvirus_listview.Visibility = Visibility.Hidden;
            Updatelogs_listview.Visibility = Visibility.Hidden;
            settinglogs_listview.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Temp and browser tab. It resets the period to Today and hides all lists, but leaves the
        /// tab highlighting unchanged.
        /// </summary>
        private void tempandbrowserlog_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            btn_exportxc.Visibility = Visibility.Hidden;
            periods.Text = Properties.Resources.Today;
            ddLogtype.Text = Properties.Resources.TempandBrowser;
            Scanlogs_listview.Visibility = Visibility.Hidden;
            virusdetails_listview.Visibility = Visibility.Hidden;
            deletedvirus_listview.Visibility = Visibility.Hidden;
            Updatelogs_listview.Visibility = Visibility.Hidden;
            settinglogs_listview.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Swaps in the hover image of the search button while the pointer moves over it.
        /// </summary>
        private void btn_cancel_MouseMove(object sender, MouseEventArgs e)
        {
            srcnew_search = new BitmapImage(new Uri(@"../DarkBlue/report/search-button-hover.png", UriKind.Relative));
            img_search.Source = srcnew_search;
        }

        /// <summary>
        /// Puts the plain search button image back when the pointer leaves.
        /// </summary>
        private void btn_cancel_MouseLeave(object sender, MouseEventArgs e)
        {
            srcnew_search = new BitmapImage(new Uri(@"../DarkBlue/report/search-button.png", UriKind.Relative));
            img_search.Source = srcnew_search;
        }

        /// <summary>
        /// Forwards to the handlers above, so that a second element shares the same hover effect.
        /// </summary>
        private void btncancel_MouseMove(object sender, MouseEventArgs e)
        {
            btn_cancel_MouseMove(this, null);
        }

        private void btncancel_MouseLeave(object sender, MouseEventArgs e)
        {
            btn_cancel_MouseLeave(this, null);
        }
    }
}
