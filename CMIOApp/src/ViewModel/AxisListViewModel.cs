/*
 * Mirrors the selected project's axes as AxisTreeItem entries for the axis tree, while the
 * selected axis and view are stored in the data service. It listens to the project's Axes
 * collection and rebuilds the list when the data service reports a new SelectedProject, moving the
 * collection subscription to the new project. Adding axes selects the last entry. Removing the
 * selected axis moves the selection to the entry above it, or to the first entry, or clears it
 * when the list becomes empty.
 */
using CMIOApp.Model;
using CMIOApp.Services;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace CMIOApp.ViewModel
{
    public class AxisListViewModel : MyViewModelBase
    {
        private ObservableCollection<AxisTreeItem> axisTreeItems;
        private Project selectedProject;

        public AxisListViewModel(IDataService dataService): base(dataService)
        {
            axisTreeItems = new ObservableCollection<AxisTreeItem>();
            AddAxisCommand = new RelayCommand(dataService.AddAxis);
            // Delete and Duplicate act on the data service's selection, so they are enabled only
            // while an axis is selected.
            DeleteAxisCommand = new RelayCommand(dataService.DeleteAxis, () => SelectedAxis != null);
            DuplicateAxisCommand = new RelayCommand(dataService.DuplicateAxis, () => SelectedAxis != null);
            selectedProject = dataService.SelectedProject;
            dataService.PropertyChanged += DataService_PropertyChanged;
            // The subscription is made before the existing axes are loaded. Later additions arrive
            // through Axes_CollectionChanged.
            selectedProject.Axes.CollectionChanged += Axes_CollectionChanged;

            foreach (Axis axis in selectedProject.Axes)
            {
                
                AddAxis(axis);
            }
        }

        private void DataService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectedProject")
            {
                // The old project's collection is unhooked first, so its changes no longer reach
                // this list after the switch.
                selectedProject.Axes.CollectionChanged -= Axes_CollectionChanged;

                selectedProject = dataService.SelectedProject;
                axisTreeItems.Clear();
                // A project change drops the selection and returns to the General view before the
                // list is rebuilt.
                SelectedAxis = null;
                SelectedAxisView = Views.General;                 

                foreach (Axis axis in dataService.SelectedProject.Axes)
                {
                    AddAxis(axis);
                }
                selectedProject.Axes.CollectionChanged += Axes_CollectionChanged;
            }
        }

        protected override void BeginSelectedAxisChanged()
        {
           
        }

        protected override void EndSelectedAxisChanged()
        {
           
        }

        public Axis SelectedAxis 
        { 
            get
            {
                return dataService.SelectedAxis;
            }
            set
            {

                // Only a real change notifies the view and re-queries the two selection-dependent
                // commands.
                if (dataService.SelectedAxis != value)
                {
                    dataService.SelectedAxis = value;
                    RaisePropertyChanged();
                    DeleteAxisCommand.RaiseCanExecuteChanged();
                    DuplicateAxisCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public RelayCommand AddAxisCommand { get; private set; }

        public RelayCommand DeleteAxisCommand { get; private set; }

        public RelayCommand DuplicateAxisCommand { get; private set; }

        public Views SelectedAxisView
        {
            get
            {
                return dataService.SelectedView;
            }
            set
            {
                dataService.SelectedView = value;
            }
        }
        /// <summary>
        /// The setter is private; the constructor creates the collection and later code only clears
        /// and fills it.
        /// </summary>
        public ObservableCollection<AxisTreeItem> AxisTreeItems
        {
            get
            {
                return axisTreeItems;
            }
            private set
            {
                Set<ObservableCollection<AxisTreeItem>>(ref axisTreeItems, value);
            }
        }

        private void Axes_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:

                    foreach(Axis a in e.NewItems)
                    {
                        AddAxis(a);
                    }

                    // After a batch of additions, only the last entry in the list is marked as
                    // selected.
                    if(axisTreeItems.Count > 0)
                        axisTreeItems[axisTreeItems.Count - 1].IsSelected = true;

                    break;

                case NotifyCollectionChangedAction.Remove:


                    foreach (Axis a in e.OldItems)
                    {
                        // priorIndex is the position above the removed entry if that entry was
                        // selected. With A, B, C and B selected, removing B gives 0, so A is
                        // selected. Removing a selected A gives -1, which falls through to entry
                        // 0.
                        int priorIndex = -1;

                        // ToList takes a snapshot so that entries can be removed while iterating.
                        // Every entry whose Axis has this Id is removed.
                        foreach (AxisTreeItem axisTreeItem in axisTreeItems.Where(x => x.Axis.Id.Equals(a.Id)).ToList())
                        {
                            if (axisTreeItem.IsSelected)
                            {
                                priorIndex = axisTreeItems.IndexOf(axisTreeItem) - 1;
                            }

                            axisTreeItem.IsSelected = false;
                            axisTreeItems.Remove(axisTreeItem);
                        }
                    
                        // An empty list clears the selection and returns to General. The break
                        // leaves the loop over the removed axes.
                        if (axisTreeItems.Count == 0)
                        {
                            SelectedAxis = null;
                            SelectedAxisView = Views.General;
                            break;
                       }

                        if (priorIndex >= 0 && priorIndex < axisTreeItems.Count)
                        {
                            axisTreeItems[priorIndex].IsSelected = true;
                            SelectedAxis = axisTreeItems[priorIndex].Axis;
                        }
                        else if(axisTreeItems.Count > 0)
                        {
                            axisTreeItems[0].IsSelected = true;
                            SelectedAxis = axisTreeItems[0].Axis;
                        }
                    }
                    break;
                       
                // Other actions such as Replace, Move and Reset leave the list as it is.
                default:
                    break;
            }
        }

        private void AddAxis(Axis axis)
        {
            // Each item receives this view model along with its axis.
            AxisTreeItem item = new AxisTreeItem(axis, this);
            AxisTreeItems.Add(item);
        }
    }
}
