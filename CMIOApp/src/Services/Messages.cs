/*
 * MVVM Light messages. Two carry a value, an Axis or an int, with no notification text. The other
 * two carry nothing beyond their type, which is what recipients register on.
 */
using CMIOApp.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Messaging;

namespace CMIOApp.Services
{
    /// <summary>
    /// Notification message sent by DataService where the SelectedAxis property changes
    /// </summary>
    public class SelectedAxisChangedMessage : GalaSoft.MvvmLight.Messaging.NotificationMessage<Axis>
    {
        /// <summary>
        /// The notification string is null; the axis is the whole payload.
        /// </summary>
        public SelectedAxisChangedMessage(Axis axis) : base(axis, null) { }
    }



    public class SelectedTypeChangedMessage : GalaSoft.MvvmLight.Messaging.NotificationMessage<int>
    {
        public SelectedTypeChangedMessage(int newType) : base(newType, null) { }
    }

  
    public class ReadFromMotorCompleteMessage : GalaSoft.MvvmLight.Messaging.MessageBase { }

    public class SetDefaultsCompleteMessage : GalaSoft.MvvmLight.Messaging.MessageBase { }
}
