/*
 * Holds the selected project, axis and view, and offers project loading, saving and creation, axis
 * editing, and data retrieval.
 */
using System;
using System.ComponentModel;

using CMIOApp.Model;
using CMIOApp.ViewModel;


namespace CMIOApp.Services {
	public interface IDataService : INotifyPropertyChanged {
		#region Public Properties

		Axis SelectedAxis {get; set;}
		Project SelectedProject {get;}

		Views SelectedView {get; set;}

		#endregion Public Properties

		#region Public Methods

		bool ProjectLoad(string fileName);
		bool ProjectSave(string fileName);
		bool ProjectNew();

		void AddAxis();
		void DeleteAxis();
		void DuplicateAxis();

		/// <summary>
		/// Hands back results through a callback that takes a data item and an exception.
		/// </summary>
		void GetData(Action<DataItem, Exception> callback);

		void Cleanup();

		#endregion Public Methods
	}
}
