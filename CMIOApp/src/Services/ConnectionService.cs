/*
 * Exposes the shared connection manager's available COM ports to the app, alongside this service's
 * own observable list of connections. The constructor subscribes to the singleton's property
 * changes, and the handler re-raises the port-list change under the same name so bindings refresh.
 * Cleanup and Dispose remove that subscription, which otherwise keeps this service reachable from
 * the singleton.
 */
using System;
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Ioc;
using CMIOApp.Model;
using CMIOManager.Connections;

namespace CMIOApp.Services
{
    public class ConnectionService : ObservableObject, IConnectionService, IDisposable
    {
        private ObservableCollection<Connection> connections;
        public ObservableCollection<Connection> Connections { get => connections; set => Set(ref connections, value); }
        /// <summary>
        /// Not stored here: each read goes to the singleton, so only the forwarded notification
        /// tells bindings to re-read it.
        /// </summary>
        public ObservableCollection<string> AvailableCOMPorts { get => CMIOManager.Connections.Connections.Instance.AvailableCOMPorts; }

        public ConnectionService()
        {
            Connections = new ObservableCollection<Connection>();

            CMIOManager.Connections.Connections.Instance.PropertyChanged += Instance_PropertyChanged;
        }

        private void Instance_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Every other property change on the singleton is ignored.
            if (e.PropertyName == "AvailableCOMPorts")
            {
                // forward it for the app ConnectionView binding
                RaisePropertyChanged("AvailableCOMPorts");
            }
        }

        public void Connect(Axis axis, bool broadcast = true)
        {
        }

        public void Disconnect(Axis axis, bool broadcast = true)
        {
        }

        public void Cleanup()
        {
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
            CMIOManager.Connections.Connections.Instance.PropertyChanged -= Instance_PropertyChanged;
        }

        #endregion
    }
}
