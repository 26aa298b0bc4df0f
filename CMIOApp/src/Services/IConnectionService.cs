/*
 * Tracks connections and available COM port names, lets callers connect or disconnect an axis, and
 * notifies bindings of property changes.
 */
using System.ComponentModel;
using System.Collections.ObjectModel;

using CMIOApp.Model;
using CMIOApp.ViewModel;


namespace CMIOApp.Services {
	public interface IConnectionService : INotifyPropertyChanged {
		#region Public Properties

		ObservableCollection<Connection> Connections {get; set;}
		ObservableCollection<string> AvailableCOMPorts {get;}

		#endregion Public Properties

		#region Public Methods

		void Connect(Axis axis, bool broadcast = true);
		void Disconnect(Axis axis, bool broadcast = true);
		void Cleanup();

		#endregion Public Methods
	}
}
