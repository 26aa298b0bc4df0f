/*
 * Code-behind that only loads this control's layout from its XAML.
 */
using System.Windows.Controls;

namespace CMIOApp.View
{
    public partial class AxisControlsView : UserControl
    {
        public AxisControlsView()
        {
            InitializeComponent();
        }
    }
}
