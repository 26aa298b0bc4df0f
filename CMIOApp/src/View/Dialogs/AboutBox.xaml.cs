/*
 * Loads the about control and writes the executing assembly's version into VersionText.
 */
using System.Reflection;
using System.Windows.Controls;

namespace CMIOApp.View.Dialogs
{
    public partial class AboutBox : UserControl
    {
        public AboutBox()
        {
            InitializeComponent();
            VersionText.Text = "Version " + Assembly.GetExecutingAssembly().GetName().Version;
        }
    }
}
