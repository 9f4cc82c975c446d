using System.Linq;
using System.Windows;

namespace drasara.winForm
{
    public class msgboxnotice
    {
        /// <summary>
        /// A modal notice with one OK, over the active window; returns the value of the button
        /// pressed.
        /// </summary>
        public static string ShowBox(string title, string message)
        {
            popupmsg box = new popupmsg(title, "", message, "", "", Properties.Resources.ok);
            box.Owner = Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w.IsActive && w != box);
            box.ShowDialog();
            return popupmsg.btnvalue;
        }
    }
}
