/*
 * A WPF dialog that guards a user control behind one password kept in the user_details table. The
 * constructor reads that table once and picks one of three modes, which are change, create or
 * authorize, setting labels and visibility to match. The OK grid and the Enter key in either
 * password box all lead to credentialInfo, which checks the input, writes or verifies hashed
 * passwords, and on success calls matchPass to load the control and hide the window.
 * credentialInfo tells the create and authorize modes apart by row count, and the authorize and
 * change modes by the text the constructor put in txtBPwd, so those labels and branches must stay
 * in step.
 */
using drasara.Implementation;
using SQLiteHelper;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

namespace drasara.winForm
{
    /// <summary>
    /// Interaction logic for Security.xaml
    /// </summary>
    public partial class Security : Window
    {
        /// <summary>
        /// The control given to the constructor; matchPass hands it to Othersettings.loadControl
        /// after a successful password step, and it is stored unchanged in every mode, null
        /// included.
        /// </summary>
        private UserControl custom;
        drasara.Implementation.Allsettings als = new Allsettings();
        /// <summary>
        /// SQL_opt is used for SELECTs that return a DataTable, SQL_data for writes that return a
        /// count.
        /// </summary>
        SQLiteOperations SQL_opt = new SQLiteOperations();
        SQLiteDatabase SQL_data = new SQLiteDatabase();
        /// <summary>
        /// A snapshot of user_details taken once in the constructor; it is never reloaded, so
        /// writes made by credentialInfo do not change its row count or the stored value it holds.
        /// </summary>
        DataTable userdetails = new DataTable();
        #region --------------------------- UI --> Main UI Linking -----------------
        public Security(UserControl s, string pass)
        {
            try
            {
                this.InitializeComponent();
                // The query runs before any label is set, so if it throws, the empty catch leaves
                // the window with only the XAML settings.
                userdetails = SQL_opt.operation_Select("select * from user_details");
                txtBPwd.Focusable = true;
                // Change mode needs both a non-null control and "chgpass"; with a null control the
                // same argument falls through to create or authorize.
                if (s != null && pass == "chgpass")
                {
                    txtchpwd.Text = Properties.Resources.ChangeYourPassword;
                    txtcontent.Text = Properties.Resources.passwordstring1;
                    txtsmcont.Visibility = Visibility.Hidden;
                    txtBPwd.Text = Properties.Resources.NewPassword;
                    btnsave.Text = Properties.Resources.Save;
                    txtConfirmPwd.Text = Properties.Resources.ConfirmPassword + ": ";
                    txtchpwd.Text = Properties.Resources.ChangeYourPassword;
                    txtConfirmPwd.Visibility = Visibility.Visible;
                    txtchpwd.Visibility = Visibility.Visible;

                    custom = s;
                }
                else if (!(userdetails.Rows.Count > 0))
                {
                    txtchpwd.Text = Properties.Resources.CreateYourPassword;
                    txtcontent.Text = Properties.Resources.passwordstring4;
                    txtsmcont.Visibility = Visibility.Hidden;
                    // The label matches the authorize mode's, but credentialInfo tests the empty
                    // table first, so this still takes the create branch.
                    txtBPwd.Text = Properties.Resources.EnterPassword;
                    txtConfirmPwd.Visibility = Visibility.Visible;
                    btnsave.Text = "OK";
                    txtchpwd.Visibility = Visibility.Visible;
                    txtConfirmPwd.Text = Properties.Resources.ConfirmPassword + ": ";
                    custom = s;
                }
                else
                {
                    // Nothing here has set txtsmcont yet, so this compares the value given by the
                    // XAML; on a match only the title and visibility change.
                    if (txtsmcont.Text == Properties.Resources.Doyouwanttocontinue)
                    {
                        txtchpwd.Text = Properties.Resources.Authorization;
                        pwdcontxt.Visibility = Visibility.Hidden;
                        txtConfirmPwd.Visibility = Visibility.Hidden;
                        custom = s;
                    }
                    else
                    {
                        // Rows exist on this path, so the dialog asks for the current password in
                        // a single box with an OK button.
                        if (userdetails.Rows.Count > 0)
                        {
                            txtchpwd.Text = Properties.Resources.Authorization;
                            txtcontent.Text = Properties.Resources.passwordstring2;
                            txtsmcont.Text = Properties.Resources.Doyouwanttocontinue;
                            pwdcontxt.Visibility = Visibility.Hidden;
                            txtConfirmPwd.Visibility = Visibility.Hidden;
                            
                            txtBPwd.Text = Properties.Resources.EnterPassword;
                            txtConfirmPwd.Visibility = Visibility.Hidden;
                            btnsave.Text = Properties.Resources.ok;
                            custom = s;
                        }
                        else {
                            txtBPwd.Text = Properties.Resources.EnterPassword;
                            txtConfirmPwd.Visibility = Visibility.Visible;
                            btnsave.Text = Properties.Resources.ok;
                            custom = s;
                            txtchpwd.Visibility = Visibility.Visible;
                            txtConfirmPwd.Visibility = Visibility.Hidden;
                            txtBPwd.Visibility = Visibility.Hidden;
                        }
                    }
                }
            }
            catch (Exception ex) { }
            // Runs whether or not setup threw, since the catch swallows the exception.
            GC.Collect();
            MemoryManagement.FlushMemory();
        }
        #endregion --------------------------- UI --> Main UI Linking -----------------

        /// <summary>
        /// Loads the stored control and then hides rather than closes the window; if loadControl
        /// throws, Hide is skipped and the window stays visible.
        /// </summary>
        public void matchPass()
        {
            try
            {
                Othersettings.loadControl(custom);
                this.Hide();
            }
            catch (Exception ex) { }
                MemoryManagement.FlushMemory();
        }
        #region --------------------------- UI --> Main UI Button Panel-----------------
        private void Button_Click_2(object sender, MouseButtonEventArgs e)
        {

        }
        #endregion --------------------------- UI --> Main UI Button Panel-----------------
        
        #region --------------------------- UI --> Main UI Button Panel-----------------
        private void Button_Click_1(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Enter submits only when the first box is non-empty; an empty confirm box is caught later
        /// by the mismatch check.
        /// </summary>
        private void pwdcontxt_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && pwdtxt.Password != "")
            {
                credentialInfo();
            }
        }

        private void pwdtxt_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return && pwdtxt.Password != "")
            {
                credentialInfo();
            }
        }
        #endregion --------------------------- UI --> Main UI Button Panel-----------------
        /// <summary>
        /// Branches on the snapshot: no rows means create, rows plus the EnterPassword label means
        /// verify, rows plus the NewPassword label means change; any other label does nothing.
        /// </summary>
        public void credentialInfo()
        {
            try
            {
                if (pwdtxt.Password == "")
                {
                    msgboxnotice.ShowBox(Properties.Resources.Warning, Properties.Resources.PleaseEnter + Properties.Resources.Password);
                }
                else {
                    // Create path: both boxes must match before anything is written.
                    if (!(userdetails.Rows.Count > 0))
                    {
                        if (pwdtxt.Password != pwdcontxt.Password)
                        {
                            msgboxnotice.ShowBox(Properties.Resources.Warning, Properties.Resources.Passwordandconfirmpassworddoesnotmatch);
                            return;
                        }
                        else
                        {
                            
                            string pwd = EncryptStrings.HashPassword(pwdtxt.Password);
                            string cnfpwd = EncryptStrings.HashPassword(pwdcontxt.Password);
                            string q = "";
                            // Single quotes are doubled so the hashes stay inside SQL string
                            // literals.
                            q = q + ";Insert into user_details(password,cnf_password) values('" + pwd.Replace("'", "''") + "','" + cnfpwd.Replace("'", "''") + "')";
                            string del_query = "delete from user_details;VACUUM;";
                            // The delete runs first so the table ends with exactly one row; the
                            // result reads "delete from user_details;VACUUM;;;Insert into …", the
                            // extra semicolons leaving empty statements in between.
                            q = del_query + ";" + q;
                            int nQuery = SQL_data.ExecuteNonQuery(q);
                            
                            // Any count of zero or more counts as success; a negative count shows
                            // passwordstring3 and keeps the dialog open.
                            if (nQuery >= 0)
                            {
                                msgboxnotice.ShowBox("", Properties.Resources.PasswordCreateSuccessfully);
                                matchPass();
                            }
                            else
                            {
                                msgboxnotice.ShowBox(Properties.Resources.Warning, Properties.Resources.passwordstring3);
                                return;
                            }
                            // Reached only after matchPass, so the window is hidden first and then
                            // closed.
                            this.Close();
                        }

                    }
                    else if (userdetails.Rows.Count > 0 && txtBPwd.Text == Properties.Resources.EnterPassword)
                    {
                        // The typed password is encrypted with a fixed key so it can be compared
                        // directly with a stored encrypted value.
                        string pwd = EncryptStrings.Encrypt(pwdtxt.Password, "ENCRYPTION_KEY_PLACEHOLDER");
                        DataTable encryptedmatch = new DataTable();
                        // A password stored encrypted, before passwords were hashed, is still found
                        // by its encryption, and is stored hashed from then on.
                        encryptedmatch = SQL_opt.operation_Select("select * from user_details where password='" + pwd.Replace("'", "''") + "'");
                        if (encryptedmatch.Rows.Count > 0)
                        {
                            // The update has no WHERE clause, so every row gets the new hash; @p0
                            // fills both columns.
                            SQL_data.ExecuteNonQuery("update User_details set password=@p0,cnf_password=@p0", EncryptStrings.HashPassword(pwdtxt.Password));
                        }
                        // On a legacy match the hash check is skipped; otherwise the typed
                        // password is verified against the first snapshot row, which still holds
                        // the value read at startup.
                        if (encryptedmatch.Rows.Count > 0 || EncryptStrings.VerifyPassword(pwdtxt.Password, userdetails.Rows[0]["password"].ToString()))
                        {
                            matchPass();
                        }
                        else
                        {
                            msgboxnotice.ShowBox(Properties.Resources.Warning, Properties.Resources.Entervalidpassword);
                            return;
                        }
                    }
                    else if (userdetails.Rows.Count > 0 && txtBPwd.Text == Properties.Resources.NewPassword)
                    {
                        if (pwdtxt.Password != pwdcontxt.Password)
                        {
                            msgboxnotice.ShowBox(Properties.Resources.Warning, Properties.Resources.Passwordandconfirmpassworddoesnotmatch);
                            return;
                        }
                        else
                        {
                            
                            // Only the count of this dictionary is used below; its values are not
                            // read.
                            Dictionary<string, string> pairs = new Dictionary<string, string>();
                            string pwd = EncryptStrings.HashPassword(pwdtxt.Password);
                            string cnfpwd = EncryptStrings.HashPassword(pwdcontxt.Password);
                           
                            pairs.Add("password", pwd);
                            pairs.Add("cnf_password", cnfpwd);
                            string q = "";
                           
                            // With two pairs the loop appends the same update twice, giving
                            // ";update …;update …".
                            for (int i = 0; i < pairs.Count; i++)
                            {
                                q = q + ";" +
                                "update User_details set password='" + pwd.Replace("'", "''") + "',cnf_password='" + cnfpwd.Replace("'", "''") + "'";
                            }
                            // Strips the leading semicolon; q is never empty here because the loop
                            // always runs twice.
                            q = q.Remove(0, 1);
                            int nQuery = SQL_data.ExecuteNonQuery(q);
                            // Same success rule as the create path, but the failure message is the
                            // generic retry text.
                            if (nQuery >= 0)
                            {
                                
                                msgboxnotice.ShowBox("", Properties.Resources.PasswordCreateSuccessfully);
                                matchPass();
                            }
                            else
                            {
                                msgboxnotice.ShowBox(Properties.Resources.Warning, Properties.Resources.SomeerroroccuredPleasetryagain);
                                return;
                            }
                            this.Close();
                        }
                        
                    }
                }
            }
            catch { }
           
        }

        
        /// <summary>
        /// Clicking the OK grid does the same as pressing Enter, and exceptions that escape are
        /// swallowed.
        /// </summary>
        private void grid_ok_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                credentialInfo();
            }
            catch (Exception ex) { }
            MemoryManagement.FlushMemory();
        }

        /// <summary>
        /// Cancel closes without calling matchPass, so the guarded control is never loaded.
        /// </summary>
        private void grid_cancel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Close();
            }
            catch (Exception ex) { }
            MemoryManagement.FlushMemory();
        }
    }
}
