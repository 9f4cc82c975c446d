/*
 * Fills the about panel from static scan values: the version, a registration label and a contact
 * email that falls back to a fixed address. The registration string is then swapped for localized
 * resource text. Clicking the domain name opens a fixed web page.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics;

namespace drasara.controls
{
    /// <summary>
    /// Interaction logic for about.xaml
    /// </summary>
    public partial class about : UserControl
    {
        public about()
        {
            InitializeComponent();
            txtversion.Text = Implementation.Scan.Soft_Version;
            registerdtype.Text = Implementation.Scan.registertype;

            if (Implementation.Scan.email != string.Empty)
                txtemail.Text = Implementation.Scan.email;
            else
                txtemail.Text = "support@vendor.example";

            // Any value other than the three known strings shows the expired-version text.
            if (registerdtype.Text == "Paid Version")
            { registerdtype.Text = Properties.Resources.PaidVersion; }
            else if (registerdtype.Text == "Demo Version")
            { registerdtype.Text = Properties.Resources.DemoVersion; }
            else if (registerdtype.Text == "Evaluation Version")
            { registerdtype.Text = Properties.Resources.EvaluationVersion; }
            else
            { registerdtype.Text = Properties.Resources.ExpiredVersion; }


        }

        private void domainname_MouseLeftButtonDown_1(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Any exception from launching is swallowed, so a failed launch does nothing
                // visible.
                Process.Start("https://www.vendor.example/");
            }
            catch { }
        }


    }
}
