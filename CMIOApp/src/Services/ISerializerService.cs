/*
 * Saves models to a path, loads them back, and copies them.
 */
namespace CMIOApp.Services {
	public interface ISerializerService {
		#region Public Methods

		void Save<T>(string path, T model);
		T Load<T>(string path);
		T Clone<T>(T model);

		#endregion Public Methods
	}
}
