/*
 * Activates a paid licence from a key the user types in. On a worker thread the key is checked
 * against one web service, or a second one if the first call throws. A valid unused key is
 * encrypted along with its install and expiry dates. These values are written as the only row of
 * the local Activation table and as values under the product registry key. The customer details
 * are then reported back to the service, a success dialog is shown, and the application restarts.
 * Every other outcome shows an error dialog, and afterwards the loading image and activate button
 * are hidden.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SQLiteHelper;
using drasara.web_reference.WSPCsecurity;
using drasara.web_reference.WSGarrozoIP;
using drasara.Implementation;
using Microsoft.Win32;
using System.Net.NetworkInformation;

namespace drasara.winForm
{
    /// <summary>
    /// Interaction logic for Activation.xaml
    /// </summary>
    public partial class Activation : Window
    {
        /// <summary>
        /// Digits 1 to 9 only, so generated strings never contain 0.
        /// </summary>
        public const String Alphabet = "123456789";
        string clearText;
        string encryptedstring;
        string encryptedstringdate;
        string encryptedstring_expirydate;
        string encryptedstringvalidity;
        string encryptedstringname;
        string email;
        string name;
        string contactno;
        /// <summary>
        /// Local SQLite access used to replace the Activation table row.
        /// </summary>
        SQLiteDatabase SQL_data = new SQLiteDatabase();
        /// <summary>
        /// Fallback web service, used only when the call on objval_ip throws.
        /// </summary>
        drasara.web_reference.WSPCsecurity.activate objval = new drasara.web_reference.WSPCsecurity.activate();
        /// <summary>
        /// Primary web service, tried first for both registration and record insertion.
        /// </summary>
        drasara.web_reference.WSGarrozoIP.activate objval_ip = new drasara.web_reference.WSGarrozoIP.activate();
        /// <summary>
        /// One shared Random instance, so strings generated in quick succession still differ.
        /// </summary>
        Random rand = new Random();
        string stringsys = "Win32_ComputerSystem";
        /// <summary>
        /// Holds the product key created in registryentry.
        /// </summary>
        RegistryKey Key;
        string DBval = "";
        public Activation()
        {
            // The contact number shown comes from the Tollfree resource string.
            InitializeComponent();
            contno.Text = Properties.Resources.Tollfree;

        }

        /// <summary>
        /// Hides the main window's grdopa overlay before closing. If the application's main window
        /// is not a MainWindow, the null reference is caught and this window stays open.
        /// </summary>
        private void close_Click(object sender, MouseButtonEventArgs e)
        {
            try
            {
                MainWindow _main = System.Windows.Application.Current.MainWindow as MainWindow;
                _main.grdopa.Visibility = Visibility.Hidden;
                this.Close();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Builds a random string of size characters, each drawn from Alphabet; for example, size 4
        /// might give "3917". A size of 0 returns an empty string.
        /// </summary>
        public string GenerateString(int size)
        {
            char[] chars = new char[size];
            for (int i = 0; i < size; i++)
            {
                chars[i] = Alphabet[rand.Next(Alphabet.Length)];
            }
            return new string(chars);
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, for example
        /// O'Brien becomes O''Brien. Null becomes an empty string.
        /// </summary>
        private static string SqlText(string value)
        {
            return value == null ? string.Empty : value.Replace("'", "''");
        }

        /// <summary>
        /// Sends the customer's details and activation key to the primary service, and to the
        /// fallback only if that call throws. A failure on both is swallowed, so activation goes on
        /// regardless.
        /// </summary>
        public void InsertRec(string name, string email, string contact, string ActivationKey, string MacAddress)
        {


            string systemname = System.Environment.MachineName;
            string scantime = "";
            string _info = "";
            // The id is "SO-", then two-digit day, abbreviated month, hour, minute and second,
            // then a dash and four random digits from GenerateString.
            string uid = "SO-" + DateTime.Now.ToString("ddMMMHHmmss") + "-" + GenerateString(4);

            scantime = DateTime.Now.ToString();

            _info = Scan.system_info;


            string Id = "";

            // Id starts empty and is passed to the service as its first argument.
            try
            {
                Id = objval_ip.AAM_InsertNewsRecord(Id, scantime, systemname, "", "", "", email, contact, "", uid, name, ActivationKey, MacAddress).ToString();
            }
            catch
            {
                try
                {
                    Id = objval.AAM_InsertNewsRecord(Id, scantime, systemname, "", "", "", email, contact, "", uid, name, ActivationKey, MacAddress).ToString();
                }
                catch
                {

                }
            }

        }


    
        /// <summary>
        /// Returns the address of the first Ethernet adapter that is up. Wireless and down adapters
        /// are skipped, and null is returned when none matches or enumeration throws.
        /// </summary>
        public static PhysicalAddress GetMacAddress()
        {
            try
            {
                NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();

                foreach (NetworkInterface adapter in nics)
                {
                    if ((adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet) && (adapter.OperationalStatus == OperationalStatus.Up))
                        return adapter.GetPhysicalAddress();
                }
            }
            catch
            {

            }
            return null;
        }
        /// <summary>
        /// Started on a worker thread, but its whole body runs on the UI thread through
        /// Dispatcher.Invoke, so the dialogs here are created on the thread that owns them.
        /// </summary>
        public void activate_now()
        {
            // The pattern variable is set but nothing in this method tests the email against it.
            this.Dispatcher.Invoke(new Action(() =>
            {
                string pattern = "";
                if (rdo_newcustomer.IsChecked == true)
                {
                    pattern = "^[a-zA-Z][\\w\\.-]*[a-zA-Z0-9]@[a-zA-Z0-9][\\w\\.-]*[a-zA-Z0-9]\\.[a-zA-Z][a-zA-Z\\.]*[a-zA-Z]$";
                }
                else
                {
                    pattern = "";
                }
                name = txtname.Text.Trim().ToString();
                email = txtemail.Text.Trim().ToString();
                contactno = txtcontact.Text.Trim().ToString();

                // An empty activation code goes straight to the "please enter activation code"
                // dialog without any network call.
                if (act1.Text != string.Empty)
                {
                    string result;
                    result = Othersettings.WebRequestTest();
                    // Othersettings.WebRequestTest must return exactly "run"; any other text is
                    // treated as no internet connection.
                    if (result == "run")
                    {
                        string act = act1.Text;
                        DataSet ds = new DataSet();
                        // If both services throw, ds stays an empty DataSet. Then ds.Tables[0]
                        // throws below and the catch shows the internet connection error.
                        try
                        {
                            System.Threading.Thread.Sleep(100);
                            ds = objval_ip.AAM_registration(act, "");
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                System.Threading.Thread.Sleep(100);
                                ds = objval.AAM_registration(act, "");
                            }
                            catch (Exception x) { }
                        }

                        try
                        {
                            if (ds.Tables[0].Rows.Count > 0)
                            {

                                // The service's row must echo the same key text, and Status must
                                // be "0". Any other status or key shows no dialog at all and only
                                // hides the loading image and button.
                                if (ds.Tables[0].Rows[0]["Keys"].ToString() == act)
                                {
                                    if (ds.Tables[0].Rows[0]["Status"].ToString() == "0")
                                    {
                                        clearText = ds.Tables[0].Rows[0]["Keys"].ToString();
                                        encryptedstring = EncryptStrings.Encrypt(clearText, "ENCRYPTION_KEY_PLACEHOLDER");
                                        encryptedstringvalidity = ds.Tables[0].Rows[0]["Validity"].ToString();
                                        // In this format hh gives the 12-hour hour, and the digits
                                        // after the dot are copied as literal text rather than
                                        // taken from the clock.
                                        encryptedstringdate = EncryptStrings.Encrypt(DateTime.Now.ToString("yyyy-MM-dd hh:mm:ss.123123"), "ENCRYPTION_KEY_PLACEHOLDER");
                                        // Expiry is today plus Validity days, so Validity "365"
                                        // gives a date 365 days ahead. A non-numeric Validity
                                        // makes Convert.ToInt32 throw, and that exception ends in
                                        // the internet-error dialog.
                                        encryptedstring_expirydate = EncryptStrings.Encrypt(DateTime.Now.AddDays(Convert.ToInt32(encryptedstringvalidity)).ToString("yyyy-MM-dd hh:mm:ss.123123"), "ENCRYPTION_KEY_PLACEHOLDER");
                                        encryptedstringname = EncryptStrings.Encrypt("Paid Version", "ENCRYPTION_KEY_PLACEHOLDER");
                                        // Deleting every row first keeps the Activation table to
                                        // the single row with id 1000 inserted next.
                                        int del = SQL_data.ExecuteNonQuery("delete from Activation");
                                        int i = SQL_data.ExecuteNonQuery("insert into Activation(id,Install_date,Program_Name,Code,Expiry_Date,Status,valid_days,Email,Is_Track,Name,Contact_no) values(1000,'" + SqlText(encryptedstringdate) + "','" + SqlText(encryptedstringname) + "','" + SqlText(encryptedstring) + "','" + SqlText(encryptedstring_expirydate) + "','" + SqlText(ds.Tables[0].Rows[0]["Status"].ToString()) + "','" + SqlText(encryptedstringvalidity) + "','" + SqlText(email) + "','0','" + SqlText(name) + "','" + SqlText(contactno) + "')");
                                        try
                                        {
                                            System.Threading.Thread.Sleep(200);
                                            registryentry();

                                        }
                                        catch (Exception ex)
                                        {

                                        }
                                        // The MAC address argument is passed as an empty string,
                                        // so GetMacAddress is not used here.
                                        InsertRec(name, email, contactno, act, "");
                                        System.Threading.Thread.Sleep(200);
                                        popupmsg objpop = new popupmsg(Properties.Resources.Successful_CS, "", Properties.Resources.GarrozoPCSecurityfullversionisactivated, "", "", Properties.Resources.ok);
                                        objpop.ShowDialog();

                                        // Restart starts a new instance of the executable and
                                        // Shutdown ends this one, so the new licence is read on a
                                        // fresh start.
                                        System.Windows.Forms.Application.Restart();
                                        System.Windows.Application.Current.Shutdown();

                                    }

                                }

                            }
                            else
                            {
                                // Reached when the service returns a table with no rows, meaning
                                // the key is unknown.
                                MainWindow _main = System.Windows.Application.Current.MainWindow as MainWindow;
                                popupmsg objpop = new popupmsg(Properties.Resources.ErrorInvalidlicensekey, "", Properties.Resources.Pleaseenteravalidlicensekey, "", "", Properties.Resources.Close);
                                objpop.Owner = _main;
                                objpop.ShowDialog();
                            }

                        }
                        catch
                        {
                            // Catches every exception in the result handling, including a missing
                            // table or column and a failed database write, and reports all of them
                            // as an internet connection error.
                            MainWindow _main = System.Windows.Application.Current.MainWindow as MainWindow;
                            popupmsg objpop = new popupmsg(Properties.Resources.Alert, "", Properties.Resources.InternetconnectionError, "", "", Properties.Resources.ok);
                            objpop.Owner = _main;
                            objpop.ShowDialog();
                        }


                    }
                    else
                    {
                        // Reached when the connectivity test does not return "run".
                        MainWindow _main = System.Windows.Application.Current.MainWindow as MainWindow;
                        popupmsg objpop = new popupmsg(Properties.Resources.Alert, "", Properties.Resources.Internetconnectionisnotavailable, "", "", Properties.Resources.ok);
                        objpop.Owner = _main;
                        objpop.ShowDialog();

                    }

                }
                else
                {
                    MainWindow _main = System.Windows.Application.Current.MainWindow as MainWindow;
                    popupmsg objpop = new popupmsg(Properties.Resources.Error, "", Properties.Resources.Pleaseenteractivationcode, "", "", Properties.Resources.ok);
                    objpop.Owner = _main;
                    objpop.ShowDialog();
                }
                // Runs after every outcome except a successful restart, so the activate button
                // stays hidden until the window is reopened.
                img_load.Visibility = Visibility.Hidden;
                btn_activate.Visibility = Visibility.Hidden;
            }));
        }

        /// <summary>
        /// Hides the button and shows the loading image before starting the worker, so a second
        /// click cannot start another activation.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            img_load.Visibility = Visibility.Visible;
            btn_activate.Visibility = Visibility.Hidden;
            System.Threading.Thread th = new System.Threading.Thread(activate_now);
            th.Start();
        }
        /// <summary>
        /// Writes the encrypted values from activate_now under HKLM, so it must run after those
        /// fields are set. The email, name and contact values are stored blank.
        /// </summary>
        public void registryentry()
        {
            Key = Registry.LocalMachine.CreateSubKey("Software\\\\Garrozo\\\\Advanced Antimalware Pro");
            Key.SetValue("updated", encryptedstringdate);
            Key.SetValue("Expired", encryptedstring_expirydate);
            Key.SetValue("days", encryptedstringvalidity);
            Key.SetValue("Type", encryptedstringname);
            Key.SetValue("code", encryptedstring);
            Key.SetValue("email", "");
            Key.SetValue("Name", "");
            Key.SetValue("Contact_no", "");
            Key.SetValue("signupdate", "1");
        }

        /// <summary>
        /// The text box Tag holds the hint text, here a sample email address.
        /// </summary>
        private void rdo_newcustomer_Checked_1(object sender, RoutedEventArgs e)
        {
            txtemail.Tag = "eg. name@mail.example";
            lblemail.Text = Properties.Resources.Email;
        }

        /// <summary>
        /// For existing customers the same box asks for a customer ID instead of an email.
        /// </summary>
        private void rdo_existcustomer_Checked_1(object sender, RoutedEventArgs e)
        {
            txtemail.Tag = "eg. AN8787S4444";
            lblemail.Text = Properties.Resources.CustomerID;
        }

        /// <summary>
        /// Opens the activation web page in the default browser; any failure is swallowed.
        /// </summary>
        private void Image_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("http://activation.example/activate.php");
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reuses the activate button handler, which does not read sender or e, so passing null is
        /// accepted.
        /// </summary>
        private void TextBlock_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            Button_Click_1(this, null);
        }

        private void Image_MouseLeftButtonDown_2(object sender, MouseButtonEventArgs e)
        {
            Button_Click_1(this, null);
        }
    }
}
