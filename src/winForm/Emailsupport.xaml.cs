/*
 * Collects a sender address, a subject and a message, then hands them to the user's default mail
 * program as a mailto link and closes. The fields are checked in the order sender, subject,
 * message. The first empty one is named in a warning and nothing is sent. However the window
 * closes, Window_Closed hides the main window's grdopa.
 */
using System;
using System.Diagnostics;
using System.Windows;

namespace drasara.winForm
{
    /// <summary>
    /// Interaction logic for Emailsupport.xaml: writes a message to support in the user's mail
    /// program.
    /// </summary>
    public partial class Emailsupport : Window
    {
        public Emailsupport(string title)
        {
            InitializeComponent();
            Title = title;
            txttitle.Text = title;
        }

        private void btnsend_Click(object sender, RoutedEventArgs e)
        {
            // Fields are trimmed first, so input made only of whitespace counts as empty.
            string missing = txtfrom.Text.Trim() == string.Empty ? Properties.Resources.Email
                : txtsubject.Text.Trim() == string.Empty ? "subject"
                : txtmessage.Text.Trim() == string.Empty ? "message"
                : null;
            if (missing != null)
            {
                msgboxnotice.ShowBox(Properties.Resources.Warning, Properties.Resources.PleaseEnter + missing);
                return;
            }
            try
            {
                // EscapeDataString percent-encodes &, ? and line breaks, so the text cannot end
                // the subject or body early. The sender's address is appended to the end of the
                // body.
                Process.Start("mailto:support@vendor.example?subject=" + Uri.EscapeDataString(txtsubject.Text.Trim())
                    + "&body=" + Uri.EscapeDataString(txtmessage.Text.Trim() + "\r\n\r\n" + txtfrom.Text.Trim()));
            }
            catch
            {
            }
            Close();
        }

        private void btncancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            MainWindow main = Application.Current.MainWindow as MainWindow;
            main.grdopa.Visibility = Visibility.Hidden;
        }
    }
}
