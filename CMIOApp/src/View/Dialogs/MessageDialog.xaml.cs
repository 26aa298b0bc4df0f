/*
 * Loads the dialog's XAML, then shows the given title and message in its two text blocks.
 */
using System.Windows.Controls;

namespace CMIOApp.View.Dialogs
{
    public partial class MessageDialog : UserControl
    {
        public MessageDialog(string title, string message)
        {
            InitializeComponent();
            TitleText.Text = title;
            MessageText.Text = message;
        }
    }
}
