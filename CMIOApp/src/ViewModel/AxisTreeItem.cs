/*
 * A tree row for one axis, holding five child rows that open its views: Configuration, Motor
 * Setup, Motion Records, Diagnostics and Graphing, and Terminal Window. Selecting the row makes
 * its axis the list view model's selected axis and opens Configuration. The row's Name is read
 * live from the axis, and the axis's Name change is re-raised so the tree label updates.
 */
using CMIOApp.Model;
using System.Collections.ObjectModel;

namespace CMIOApp.ViewModel
{
    //Helper class for showing Axis list in the TreeView
   
    public class AxisTreeItem:ObservableObject
    {
        private Axis axis;
        private bool isSelected;
        private AxisListViewModel parent;
        private ObservableCollection<AxisViewTreeItem> axisViewTreeItems;

        public AxisTreeItem(Axis axis, AxisListViewModel parent)
        {
            this.axis = axis;
            this.parent = parent;
            isSelected = false;

            // Each child gets this row and the list view model, so selecting a child can report
            // both its view and this row's axis.
            AxisViewTreeItems = new ObservableCollection<AxisViewTreeItem>
            {
             new AxisViewTreeItem(this,this.parent) {Name = "Configuration", View = Views.Configuration},
                new AxisViewTreeItem(this,this.parent) {Name = "Motor Setup", View = Views.Setup},
                new AxisViewTreeItem(this,this.parent) {Name = "Motion Records", View = Views.Records},
                new AxisViewTreeItem(this,this.parent) {Name = "Diagnostics and Graphing", View = Views.Graphing},
                new AxisViewTreeItem(this,this.parent) {Name = "Terminal Window", View = Views.Terminal},
            };

            axis.PropertyChanged += Axis_PropertyChanged;
        }

        private void Axis_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
                this.RaisePropertyChanged("Name");
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                this.Set(ref isSelected, value);
                // Only selection acts on the list view model; clearing the flag just stores it.
                if (value == true)
                {
                    parent.SelectedAxis = axis;
                    parent.SelectedAxisView = Views.Configuration;


                }

            }
        }

        public Axis Axis
        {
            get { return axis; }
        }

        public string Name { get {
                return axis.Name;
            } 
        }

        public ObservableCollection<AxisViewTreeItem> AxisViewTreeItems
        {
            get { return axisViewTreeItems; }
            set
            {
                this.Set(ref axisViewTreeItems, value);
            }
        }


    }
  
}
