/*
 * Watches the selected axis for changes in IsCorrectSeries and shows or hides an incompatible
 * series dialog to match. The PropertyChanged handler is moved from the old axis to the new one
 * around each axis change. Each axis change or matching notification triggers a check posted to
 * the UI dispatcher, which opens the dialog with the attached series name or closes it when the
 * series fits.
 */
using System;
using CMIOApp.View;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using CMIOApp.Model;
using System.Windows;
using CMIOApp.View.Dialogs;
using MaterialDesignThemes.Wpf;
using CMIOApp.Services;

namespace CMIOApp.ViewModel
{
    public class AxisContentViewModel : MyViewModelBase
    {
        private bool _showIncompatible;
        public IncompatibleSeriesDialog IncompatibleSeriesDialog { get; set; }
        public bool ShowIncompatible
        {
            get
            {
                return _showIncompatible;
            }
            set
            {
                Set(ref _showIncompatible, value);
            }
        }

        public AxisContentViewModel(IDataService dataService) : base(dataService)
        {
            // The dialog is built once; its title and message are overwritten each time it is
            // shown.
            IncompatibleSeriesDialog = new IncompatibleSeriesDialog("Title", "Message");
        }

        /// <summary>
        /// Occurs before Selected Axis is changed
        /// </summary>
        protected override void BeginSelectedAxisChanged()
        {
            // Unhooking from the outgoing axis keeps its later notifications from reopening the
            // dialog for an axis no longer selected.
            axis.PropertyChanged -= Axis_PropertyChanged;

            CloseInCompatibleSeriesDialog();
        }

        /// <summary>
        /// Occurs after Selected Axis is changed
        /// </summary>
        protected override void EndSelectedAxisChanged()
        {
            axis.PropertyChanged += Axis_PropertyChanged;

            CheckCorrectSeriesAttached();
        }

        private void Axis_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsCorrectSeries")
            {
                CheckCorrectSeriesAttached();
            }
        }

        private void ShowInCompatibleSeriesDialog(string series)
        {
            string message = $"Incompatible {series} motor detected." +
                $"\r\rMotion Manager is compatible with CM3 motors. Please disconnect and connect a compatible motor.";

            IncompatibleSeriesDialog.TitleText.Text = "Incompatible Series";
            IncompatibleSeriesDialog.MessageText.Text = message;
            ShowIncompatible = true;
        }

        private void CloseInCompatibleSeriesDialog()
        {
            // Closes the DialogHost named ContentDialog only if it is open, then clears the flag
            // either way.
            if (DialogHost.IsDialogOpen("ContentDialog")) DialogHost.Close("ContentDialog");
            ShowIncompatible = false;
        }

        private void CheckCorrectSeriesAttached()
        {
            // BeginInvoke queues the check on the UI thread and returns at once, so the dialog
            // updates after the caller finishes.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (!IsCompatibleSeries())
                {
                    ShowInCompatibleSeriesDialog(Utilities.GetEnumDescription(axis.Motor.AttachedSeries));
                }
                else
                {
                    CloseInCompatibleSeriesDialog();
                }
            }));
        }

        private bool IsCompatibleSeries()
        {
            // No selected axis counts as compatible, so the dialog is not shown in that case.
            return axis == null || axis.IsCorrectSeries;
        }
    }
}
