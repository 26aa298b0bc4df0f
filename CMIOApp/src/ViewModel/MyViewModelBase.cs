/*
 * Base for view models bound to the selected axis. It listens to the data service, and when
 * SelectedAxis changes it points axis at the new axis, or at a placeholder when none is selected.
 * It then moves its MotorType listener to that axis's LocalMotorParameters, recomputes six
 * visibility flags and raises a change for every public property. Derived classes act on an axis
 * switch through the two abstract hooks, which run before and after the swap. A
 * ReadFromMotorCompleteMessage from the messenger also re-raises every property.
 */
using CMIOApp.Model;
using CMIOApp.Services;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;
using CMIOManager;
using CMIOManager.Motor;
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;

namespace CMIOApp.ViewModel
{
    public abstract class MyViewModelBase : ViewModelBase
    {

        protected readonly IDataService dataService;
        protected PropertyInfo[] publicProperties;

        protected Axis axis;

        private Visibility pTypeVisibility;

        private Visibility ioTypeVisibility;

        private Visibility dTypeVisibility;

        private Visibility dAndIOTypeVisibility;

        private Visibility pAndIOTypeVisibility;

        private Visibility pAndDTypeVisibility;

        protected abstract void EndSelectedAxisChanged();
        protected abstract void BeginSelectedAxisChanged();
        /// <summary>
        /// The cast picks the string constructor over the Axis copy constructor. This placeholder
        /// stands in for axis when nothing is selected, so bindings never see a null axis.
        /// </summary>
        protected Axis dummyAxis = new Axis((string)null);
        /// <summary>
        /// Starts as a fresh instance so the first unsubscribe in SelectedAxisChanged has a
        /// non-null target.
        /// </summary>
        protected MotorParameters motorParameters = new MotorParameters();

        protected MyViewModelBase(IDataService dataService)
        {

            if (dataService == null)
            {
                throw new ArgumentNullException("dataService", "Data Service is null");
            }

            // GetType returns the runtime type, so the list includes the derived view model's
            // public properties as well as this base's.
            publicProperties = this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
            this.dataService = dataService;
            // Until the first axis change arrives through this subscription, the view model shows
            // the placeholder axis.
            dataService.PropertyChanged += DataService_PropertyChanged;
            axis = dummyAxis;

            Messenger.Default.Register(this, (ReadFromMotorCompleteMessage m) =>
            {
                ReadFromMotorComplete();
            });
        }

        public Visibility PTypeVisibility
        {
            get { return pTypeVisibility; }
            set { this.Set(ref pTypeVisibility, value); }
        }

        public Visibility IOTypeVisibility
        {
            get { return ioTypeVisibility; }
            set { this.Set(ref ioTypeVisibility, value); }
        }

        public Visibility DTypeVisibility
        {
            get { return dTypeVisibility; }
            set { this.Set(ref dTypeVisibility, value); }
        }

        public Visibility DAndIOTypeVisibility
        {
            get { return dAndIOTypeVisibility; }
            set { this.Set(ref dAndIOTypeVisibility, value); }
        }

        public Visibility PAndIOTypeVisibility
        {
            get { return pAndIOTypeVisibility; }
            set { this.Set(ref pAndIOTypeVisibility, value); }
        }

        public Visibility PAndDTypeVisibility
        {
            get { return pAndDTypeVisibility; }
            set { this.Set(ref pAndDTypeVisibility, value); }
        }


        private void SelectedAxisChanged()
        {
            // The begin hook still sees the old axis and parameters; the end hook sees the new
            // ones.
            BeginSelectedAxisChanged();
            axis = (dataService.SelectedAxis == null) ? dummyAxis : dataService.SelectedAxis;
            // The handler moves from the previous parameters to the new ones.
            motorParameters.PropertyChanged -= MotorParameters_PropertyChanged;
            motorParameters = axis.LocalMotorParameters;
            motorParameters.PropertyChanged += MotorParameters_PropertyChanged;
            EndSelectedAxisChanged();
            SetVisibility();

            RaiseAllChanged();
        }

        private void MotorParameters_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a MotorType change recomputes the flags; other parameter changes raise nothing
            // here.
            if (e.PropertyName == nameof(motorParameters.MotorType))
            {
                SetVisibility();
            }
        }

        private void DataService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(dataService.SelectedAxis))
            {
                SelectedAxisChanged();
            }
        }

        protected void ReadFromMotorComplete()
        {
            RaiseAllChanged();
        }

        protected void RaiseAllChanged()
        {
            if (publicProperties == null)
            {
                return;
            }
            foreach (PropertyInfo info in publicProperties)
            {
                try
                {
                    // IsDarkTheme is skipped. An exception from one property is written to the
                    // console and the loop goes on with the rest.
                    if (info.Name != "IsDarkTheme")
                        RaisePropertyChanged(info.Name);
                }
                catch (Exception ex)
                {

                    Console.WriteLine(info.Name + ": " + ex.Message);
                }
            }
        }

        protected void SetVisibility()
        {

            // Each flag is visible when the type matches a letter in its name. Type 0 shows P,
            // P-and-IO and P-and-D; type 1 shows IO, P-and-IO and D-and-IO; type 2 shows D,
            // D-and-IO and P-and-D. Any other value leaves the flags as they were.
            if (motorParameters.MotorType == 0)
            {
                PTypeVisibility = Visibility.Visible;
                IOTypeVisibility = Visibility.Collapsed;
                DTypeVisibility = Visibility.Collapsed;
                PAndIOTypeVisibility = Visibility.Visible;
                DAndIOTypeVisibility = Visibility.Collapsed;
                PAndDTypeVisibility = Visibility.Visible;

            }

            else if (motorParameters.MotorType == 1)

            {
                PTypeVisibility = Visibility.Collapsed;
                IOTypeVisibility = Visibility.Visible;
                DTypeVisibility = Visibility.Collapsed;
                PAndIOTypeVisibility = Visibility.Visible;
                DAndIOTypeVisibility = Visibility.Visible;
                PAndDTypeVisibility = Visibility.Collapsed;

            }

            else if (motorParameters.MotorType == 2)

            {
                PTypeVisibility = Visibility.Collapsed;
                IOTypeVisibility = Visibility.Collapsed;
                DTypeVisibility = Visibility.Visible;
                PAndIOTypeVisibility = Visibility.Collapsed;
                DAndIOTypeVisibility = Visibility.Visible;
                PAndDTypeVisibility = Visibility.Visible;



            }

            // Raises every property, so views bound to the flags refresh along with the rest.
            RaiseAllChanged(); 
        }


    }
}
