namespace CMIOApp.View.Dialogs
{
    /// <summary>
    /// The message dialog that the axis content shows when the attached motor is not a CM3.
    /// </summary>
    public class IncompatibleSeriesDialog : MessageDialog
    {
        public IncompatibleSeriesDialog(string title, string message) : base(title, message)
        {
        }
    }
}
