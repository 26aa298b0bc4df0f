/*
 * Sets up the SimpleIoc container for the app. It registers the data, connection and serializer
 * services by interface and each view model by type, then exposes each one as a property for
 * binding. SimpleIoc creates an instance on first request and returns that same instance
 * afterward, so every screen shares one DataService and one instance of each view model. The
 * static Cleanup tears this down: it cleans every view model, then the two services, and then
 * removes all registrations.
 */
using CommonServiceLocator;
using CMIOApp.Services;
using GalaSoft.MvvmLight.Ioc;

namespace CMIOApp.ViewModel
{
    public class ViewModelLocator
    {
        public ViewModelLocator()
        {

            // ServiceLocator.Current now resolves from SimpleIoc.Default, so getters using either
            // one reach the same container and the same instances.
            ServiceLocator.SetLocatorProvider(() => SimpleIoc.Default);

            // View models that take an IDataService in their constructor receive this DataService,
            // because SimpleIoc fills constructor parameters from the registrations. Nothing is
            // constructed until it is first requested.
            SimpleIoc.Default.Register<IDataService, DataService>();
            SimpleIoc.Default.Register<IConnectionService, ConnectionService>();
            // ProjectLoad and ProjectSave resolve the serializer from the container on each call.
            SimpleIoc.Default.Register<ISerializerService, DataContractSerializationService>();

            // Registered by concrete type; each view model's constructor arguments are resolved
            // from the services above when it is first requested.
            SimpleIoc.Default.Register<MainWindowViewModel>();
            SimpleIoc.Default.Register<AxisListViewModel>();
            SimpleIoc.Default.Register<AxisControlsViewModel>();
            SimpleIoc.Default.Register<ConfigurationViewModel>();
            SimpleIoc.Default.Register<MotorSetupViewModel>();
            SimpleIoc.Default.Register<DataRecordsViewModel>();
            SimpleIoc.Default.Register<MonitoringViewModel>();
            SimpleIoc.Default.Register<TerminalViewModel>();

            SimpleIoc.Default.Register<AxisContentViewModel>();
            SimpleIoc.Default.Register<AxisContentGeneralViewModel>();
            SimpleIoc.Default.Register<AxisContentIOViewModel>();
            SimpleIoc.Default.Register<AxisContentTuningViewModel>();
            SimpleIoc.Default.Register<AxisContentHomingViewModel>();
            SimpleIoc.Default.Register<AxisContentStatusViewModel>();

        }


        /// <summary>
        /// Reads straight from SimpleIoc.Default. The first read constructs DataService, whose
        /// constructor creates an empty project and reloads the settings.
        /// </summary>
        public IDataService DataService
        {
            get
            {
                return SimpleIoc.Default.GetInstance<IDataService>();
            }
        }

        public IConnectionService ConnectionService
        {
            get
            {
                return SimpleIoc.Default.GetInstance<IConnectionService>();
            }
        }

        /// <summary>
        /// The first read of any of these getters constructs that view model; for MyViewModelBase
        /// subclasses, this also subscribes it to the data service and the messenger.
        /// </summary>
        public MainWindowViewModel MainWindowViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MainWindowViewModel>();
            }
        }

        public AxisListViewModel AxisListViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<AxisListViewModel>();
            }
        }

        public AxisControlsViewModel AxisControlsViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<AxisControlsViewModel>();
            }
        }

        public ConfigurationViewModel ConfigurationViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<ConfigurationViewModel>();
            }
        }

        public MotorSetupViewModel MotorSetupViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MotorSetupViewModel>();
            }
        }

        public DataRecordsViewModel DataRecordsViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<DataRecordsViewModel>();
            }
        }

        public MonitoringViewModel MonitoringViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<MonitoringViewModel>();
            }

        }

        public TerminalViewModel TerminalViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<TerminalViewModel>();
            }

        }

        public AxisContentViewModel AxisContentViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<AxisContentViewModel>();
            }
        }

        

        public AxisContentGeneralViewModel AxisContentGeneralViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<AxisContentGeneralViewModel>();
            }
        }

        public AxisContentIOViewModel AxisContentIOViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<AxisContentIOViewModel>();
            }
        }

        public AxisContentTuningViewModel AxisContentTuningViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<AxisContentTuningViewModel>();
            }
        }

        public AxisContentHomingViewModel AxisContentHomingViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<AxisContentHomingViewModel>();
            }
        }

        public AxisContentStatusViewModel AxisContentStatusViewModel
        {
            get
            {
                return ServiceLocator.Current.GetInstance<AxisContentStatusViewModel>();
            }
        }



        /// <summary>
        /// Reports whether T has a registration in the container, which holds from construction
        /// until Cleanup unregisters it.
        /// </summary>
        public static bool IsRegistered<T>()
        {
            return SimpleIoc.Default.IsRegistered<T>();
        }



        public static void Cleanup()
        {

            // GetInstance builds any view model not yet created, so each one listed here exists
            // and is cleaned, even if its screen was never opened.
            SimpleIoc.Default.GetInstance<MainWindowViewModel>().Cleanup();
            SimpleIoc.Default.GetInstance<AxisListViewModel>().Cleanup();
            SimpleIoc.Default.GetInstance<AxisControlsViewModel>().Cleanup();
            SimpleIoc.Default.GetInstance<ConfigurationViewModel>().Cleanup();
            SimpleIoc.Default.GetInstance<MotorSetupViewModel>().Cleanup();
            SimpleIoc.Default.GetInstance<DataRecordsViewModel>().Cleanup();
            SimpleIoc.Default.GetInstance<MonitoringViewModel>().Cleanup();
            SimpleIoc.Default.GetInstance<TerminalViewModel>().Cleanup();
            SimpleIoc.Default.GetInstance<AxisContentViewModel>().Cleanup();
            SimpleIoc.Default.GetInstance<AxisContentGeneralViewModel>().Cleanup();
            SimpleIoc.Default.GetInstance<AxisContentIOViewModel>().Cleanup();
            SimpleIoc.Default.GetInstance<AxisContentTuningViewModel>().Cleanup();
            SimpleIoc.Default.GetInstance<AxisContentHomingViewModel>().Cleanup();
            SimpleIoc.Default.GetInstance<AxisContentStatusViewModel>().Cleanup();



            // Services are cleaned after the view models. The data service's Cleanup disposes it,
            // which disconnects each motor of the open project and clears all trace listeners.
            SimpleIoc.Default.GetInstance<IDataService>().Cleanup();
            SimpleIoc.Default.GetInstance<IConnectionService>().Cleanup();

            // Unregistering drops each registration together with its cached instance, so a later
            // request for these types would need them registered again.
            SimpleIoc.Default.Unregister<MainWindowViewModel>();
            SimpleIoc.Default.Unregister<AxisListViewModel>();
            SimpleIoc.Default.Unregister<AxisControlsViewModel>();
            SimpleIoc.Default.Unregister<ConfigurationViewModel>();
            SimpleIoc.Default.Unregister<MotorSetupViewModel>();
            SimpleIoc.Default.Unregister<DataRecordsViewModel>();
            SimpleIoc.Default.Unregister<MonitoringViewModel>();
            SimpleIoc.Default.Unregister<TerminalViewModel>();
            SimpleIoc.Default.Unregister<AxisContentViewModel>();
            SimpleIoc.Default.Unregister<AxisContentGeneralViewModel>();
            SimpleIoc.Default.Unregister<AxisContentIOViewModel>();
            SimpleIoc.Default.Unregister<AxisContentTuningViewModel>();
            SimpleIoc.Default.Unregister<AxisContentHomingViewModel>();
            SimpleIoc.Default.Unregister<AxisContentStatusViewModel>();



            SimpleIoc.Default.Unregister<IDataService>();
            SimpleIoc.Default.Unregister<IConnectionService>();
            // The serializer has no Cleanup call above; it is only unregistered.
            SimpleIoc.Default.Unregister<ISerializerService>();
        }
    }

}
