/*
 * Observable model with only a parameterless constructor and no state.
 */
using GalaSoft.MvvmLight;

using CMIOManager.Connections;

namespace CMIOApp.Model
{
    public class Connection : ObservableObject
    {
        public Connection() { }
    }
}
