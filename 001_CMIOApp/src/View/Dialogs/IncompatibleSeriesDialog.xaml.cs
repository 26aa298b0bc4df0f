using System.Windows.Controls;

namespace CMIOApp.View.Dialogs
{
    public partial class IncompatibleSeriesDialog : UserControl
    {
        public IncompatibleSeriesDialog(string title, string message)
        {
            InitializeComponent();
            TitleText.Text = title;
            MessageText.Text = message;
        }
    }
}
