using System.Data;
using System.Windows;
using drasara.classes;
using drasara.winForm;
using SQLiteHelper;

namespace drasara.Implementation
{
    /// <summary>
    /// The settings, software details, licence state and virus signatures that the screens share.
    /// </summary>
    public class Scan
    {
        public static DataTable tbl_settings = new DataTable();
        public static DataTable tbl_software_settings = new DataTable();
        /// <summary>
        /// The virus signatures: Virus_Name, MD5 of the file's content, errortype.
        /// </summary>
        public static DataTable tbl_virus = new DataTable();
        public static string IsCompress = "";
        public static string Isremovabledrivescan = "";
        public static string system_info = "";
        public static string Soft_Version = "";
        public static string registertype = "Demo Version";
        public static string email = "";
        public static string virussignature_running = "";
        public static int signatureupdatestatus = 0;

        /// <summary>
        /// The tables are loaded on first use, so a thread that reads them before the splash's
        /// LoadDataBase thread has run still finds them filled.
        /// </summary>
        static Scan()
        {
            scanning.LoadDataBase();
        }

        public static void getallvirus()
        {
            tbl_virus = new SQLiteDatabase().GetDataTable("select Virus_Name, MD5, errortype from Virus_Signatures");
        }

        /// <summary>
        /// Opens the threat list as a dialog over the main window.
        /// </summary>
        public static void virusdetailswindow()
        {
            MainWindow win = Application.Current.MainWindow as MainWindow;
            win.grdopa.Visibility = Visibility.Visible;
            new virusdetails { Owner = win }.ShowDialog();
            win.grdopa.Visibility = Visibility.Hidden;
        }
    }
}
