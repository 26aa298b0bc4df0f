/*
 * Code-behind that only loads this dialog control from its XAML.
 */
using System.Windows.Controls;

namespace CMIOApp.View.Dialogs
{
    public partial class ProgressDialog : UserControl
    {
        public ProgressDialog()
        {
            InitializeComponent();
        }
    }
}
