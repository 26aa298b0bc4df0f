/*
 * A child tree row naming one view of an axis; selecting it tells the list view model which view
 * to show and which axis it belongs to.
 */
using CMIOApp.Model;
using System.Collections.ObjectModel;

namespace CMIOApp.ViewModel
{
    public class AxisViewTreeItem : ObservableObject
    {
        public string Name { get; set; }

        public Views View { get; set; }

        public ObservableCollection<AxisViewTreeItem> AxisViewTreeItems { get; set; }

        private AxisTreeItem treeParent;

        private bool isSelected;

        private AxisListViewModel parent;

        public AxisViewTreeItem(AxisTreeItem treeParent, AxisListViewModel parent)
        {
            this.parent = parent;
            this.treeParent = treeParent;
            isSelected = false;
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // The view is set before the axis, and the flag is stored after both; clearing the
                // selection only stores the flag.
                if (value == true)
                {
                    parent.SelectedAxisView = this.View;
                    parent.SelectedAxis = treeParent.Axis;
                }

                this.Set(ref isSelected, value);
            }
        }
    }
}
