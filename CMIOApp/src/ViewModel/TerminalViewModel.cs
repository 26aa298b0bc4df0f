/*
 * View model for the terminal window of the selected axis. Text in TransmitText is sent to the
 * axis's motor through CML.WriteCML once it holds a carriage return, and it is echoed into the
 * axis's TerminalText. ClearCommand empties that text.
 */
using CMIOApp.Model;
using CMIOApp.Services;
using GalaSoft.MvvmLight.Command;
using CMIOManager;
using System;
using System.Linq;

namespace CMIOApp.ViewModel
{
    public class TerminalViewModel: MyViewModelBase
    {

        private String terminalText;
        private String transmitText;

        public TerminalViewModel(IDataService dataService) : base (dataService)
        {

            ClearCommand = new RelayCommand(() =>
            {
                axis.TerminalText = "";
            });
        }

        public RelayCommand ClearCommand { get; private set; }


        public String TerminalText
        {
            get { return terminalText; }
            set
            {
                this.Set(ref terminalText, value);
            }

        }

        public String TransmitText
        {
            get { return transmitText; }
            set
            {
                this.Set(ref transmitText, value);

                // Typing "ver\r" appends " > ver\r" to the axis text and clears TransmitText; the
                // nested set sees no return and stops. It then writes "ver\r", since value still
                // holds the original string.
                if (value.Contains("\r"))
                {
                    axis.TerminalText = axis.TerminalText + " > " + transmitText;
                    TransmitText = "";

                    axis.Motor.CML.WriteCML(value); // sends to terminal since there was a return in the transmit string

                }
            }

        }

        protected override void BeginSelectedAxisChanged()
        {
           
        }

        protected override void EndSelectedAxisChanged()
        {

        }
    }
}
