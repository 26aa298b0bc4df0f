/*
 * Holds the state the view models share: the open project, the selected axis and the selected
 * wizard view. It raises PropertyChanged by name when any of them changes. The view and the axis
 * are coupled: the Terminal view turns off motor polling on whichever axis is selected, and any
 * other view turns it back on. Projects are loaded and saved through the ISerializerService taken
 * from SimpleIoc, and failures are shown in a dialog instead of being thrown. Cleanup disposes the
 * service, which disconnects each motor of the current project.
 */
using System;
using System.Diagnostics;
using System.Windows;
using GalaSoft.MvvmLight.Ioc;
using MaterialDesignThemes.Wpf;
using File = System.IO.File;
using System.ComponentModel;
using CMIOApp.ViewModel;
using CMIOApp.Model;
using CMIOApp.View.Dialogs;

namespace CMIOApp.Services
{
    public class DataService : IDataService, IDisposable, INotifyPropertyChanged
    {
        // Application data
        private Project project;
        private Axis axis;

        // Application state
        private Views selectedView;

        /// <summary>
        /// Constructor
        /// </summary>
        public DataService()
        {
            try
            {
                // Created first, so a project exists even when the settings reload below throws;
                // ProjectLoad and ProjectNew call Close on it.
                project = new Project(null);

                // If the settings reload throws, the error goes to a message box and construction
                // still completes, with the new project.
                Properties.Settings.Default.Reload();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public Project SelectedProject
        {
            get => project;
            // Private: only ProjectLoad and ProjectNew replace the project, and the change event
            // fires only for a different value.
            private set
            {
                if (project != value)
                {
                    project = value;
                    RaisePropertyChanged("SelectedProject");
                }
            }
        }

        public Axis SelectedAxis
        {
            get => axis;
            set
            {
                // The static Object.Equals handles null on either side, so selecting an axis when
                // none was set, or clearing the selection, both work.
                if (!Object.Equals(axis, value))
                {
                    // The axis left is polled again, and the new one follows the selected view.
                    if (axis != null && axis.InTerminalView)
                    {
                        axis.Motor.EnablePolling = true;
                        axis.InTerminalView = false;
                    }
                    axis = value;
                    // Re-assigning the current view applies its polling rule to the new axis. With
                    // Terminal showing, moving from axis A to B turns polling back on for A
                    // (above) and off for B; with any other view, B is polled.
                    SelectedView = selectedView;
                    // MyViewModelBase compares against this exact name to rebuild its axis-bound
                    // state.
                    RaisePropertyChanged("SelectedAxis");
                }
            }
        }

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Selected View (wizard category)

        public Views SelectedView
        {
            get => selectedView;
            // There is no equality check, so every assignment reapplies the polling rule and
            // raises SelectedView; with no axis selected, only the view is recorded.
            set
            {
                selectedView = value;

                if (SelectedAxis != null)
                {
                    if (selectedView == Views.Terminal)
                    {
                        // disable drive polling for faster connection
                        SelectedAxis.Motor.EnablePolling = false;
                        SelectedAxis.InTerminalView = true;
                    }
                    else
                    {
                        SelectedAxis.Motor.EnablePolling = true;
                        SelectedAxis.InTerminalView = false;
                    }
                }

                RaisePropertyChanged("SelectedView");
            }
        }

        #endregion

        public bool ProjectLoad(string filename)
        {
            try
            {
                // The file is read before the current project is closed, so a failed read leaves
                // the open project untouched.
                Project project = SimpleIoc.Default.GetInstance<ISerializerService>().Load<Project>(filename);

                SelectedProject.Close();
                SelectedProject = project;
                // LoadMotor runs on each loaded axis after the swap; if it throws, false is
                // returned with the loaded project already selected.
                foreach (var axis in SelectedProject.Axes)
                {
                    axis.LoadMotor();
                }
            }
            catch (Exception ex)
            {
                ShowMessage("Load Error", ex.Message);
                return false;
            }
            return true;
        }
        public bool ProjectSave(string filename)
        {
            try
            {
                // The project takes the file's base name before serializing, so "line1.xml" saves
                // a project named "line1".
                SelectedProject.Name = System.IO.Path.GetFileNameWithoutExtension(filename);

                SimpleIoc.Default.GetInstance<ISerializerService>().Save<Project>(filename, SelectedProject);

                return true;
            }
            catch (Exception ex)
            {
                ShowMessage("Save Error", ex.Message);
            }
            return false;
        }
        public bool ProjectNew()
        {
            // Always returns true; the old project is closed before the empty replacement is
            // selected.
            SelectedProject.Close();
            SelectedProject = new Project(null);

            return true;
        }

        public void AddAxis()
        {
            // Names follow the count, so with two axes the new one is "Axis 3"; selecting it also
            // applies the current view's polling rule.
            var axis = new Axis("Axis " + (project.Axes.Count + 1));

            project.Axes.Add(axis);
            SelectedAxis = axis;
        }
        public void DeleteAxis()
        {
            if (axis == null)
                return;

            SelectedProject.RemoveAxis(axis);
        }
        public void DuplicateAxis()
        {
            if (SelectedAxis == null)
                return;

            // The copy comes from Axis's copy constructor and is then added and selected like a
            // new axis.
            var newAxis = new Axis(SelectedAxis);

            project.Axes.Add(newAxis);
            SelectedAxis = newAxis;
        }
        
        public void GetData(Action<DataItem, Exception> callback)
        {
            var item = new DataItem("CMIO App");
            callback(item, null);
        }

        public void ShowMessage(string title, string message)
        {
            // The dialog's Task is discarded, so this returns before the user closes the message;
            // "RootDialog" must name a DialogHost in the window.
            _ = DialogHost.Show(new MessageDialog(title, message), "RootDialog");
        }

        public void Cleanup()
        {
            // Clean up if needed
            Dispose();
        }

        #region IDisposable implementation

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Disconnects the motor of each axis in the current project. Trace.Listeners is
                // process-wide, so clearing it drops every trace listener in the app.
                foreach (var axis in project.Axes)
                {
                    axis.Motor.Disconnect();
                }

                Trace.Listeners.Clear();
            }
        }

        #endregion
    }
}
