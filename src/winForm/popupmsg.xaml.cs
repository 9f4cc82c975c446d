using System.Windows;
using System.Windows.Controls;

namespace drasara.winForm
{
    /// <summary>
    /// Interaction logic for popupmsg.xaml: a message or question with up to two buttons.
    /// </summary>
    public partial class popupmsg : Window
    {
        /// <summary>
        /// The answer: Properties.Resources.ok for the first button, the second button's caption
        /// for the second, empty when the dialog was closed without either.
        /// </summary>
        public static string btnvalue = "";

        public popupmsg(string title, string subtitle, string content, string question, string firstButton, string secondButton)
        {
            InitializeComponent();
            btnvalue = "";
            Title = title;
            ShowText(txttitle, title);
            ShowText(txtsubtitle, subtitle);
            ShowText(txtcontent, content);
            ShowText(txtquestion, question);
            btnfirst.Content = firstButton;
            btnfirst.Visibility = firstButton == string.Empty ? Visibility.Collapsed : Visibility.Visible;
            btnsecond.Content = secondButton;
            btnsecond.Visibility = secondButton == string.Empty ? Visibility.Collapsed : Visibility.Visible;
        }

        private static void ShowText(TextBlock block, string text)
        {
            block.Text = text;
            block.Visibility = text == string.Empty ? Visibility.Collapsed : Visibility.Visible;
        }

        private void btnfirst_Click(object sender, RoutedEventArgs e)
        {
            btnvalue = Properties.Resources.ok;
            Close();
        }

        private void btnsecond_Click(object sender, RoutedEventArgs e)
        {
            btnvalue = btnsecond.Content.ToString();
            Close();
        }
    }
}
