/*
 * Builds the main window, restores its saved size, runs view-model cleanup on close, and opens a
 * project passed on the command line through the data service, copying its path into the view
 * model. The About button shows a dialog in the "RootDialog" host.
 */
using CMIOApp.View.Dialogs;
using CMIOApp.ViewModel;
using CommonServiceLocator;
using MaterialDesignThemes.Wpf;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using CMIOApp.Services;
using Xceed.Wpf.Toolkit;

namespace CMIOApp.View
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            Licenser.LicenseKey = "YOUR-XCEED-LICENSE-KEY";

            InitializeComponent();

            double width = Properties.Settings.Default.Appl_Width;
            double height = Properties.Settings.Default.Appl_Height;
            // Saved sizes of 200 or less, including an unset zero, are ignored, leaving the XAML
            // default size.
            if (width > 200)
                Width = width;
            if (height > 200)
                Height = height;

            Closing += (s, e) => ViewModelLocator.Cleanup();

            // Project file sent via command line
            string[] args = Environment.GetCommandLineArgs();
            if (args.Length != 0)
            {
                // The first argument is the executable path, which has a different extension, so
                // it is skipped by the check below.
                foreach (string file in args)
                {
                    FileInfo finfo = new FileInfo(file);
                    if (finfo.Exists && Equals(finfo.Extension, Properties.Resources.Application_Ext))
                    {
                        // Only the first existing file with the application extension is tried;
                        // the break ends the search even if loading fails.
                        bool loaded = ServiceLocator.Current.GetInstance<IDataService>().ProjectLoad(finfo.FullName);
                        // Apply filename to main model
                        if (loaded && DataContext is MainWindowViewModel mvm)
                        {
                            mvm.FileName = finfo.FullName;
                        }
                        break;
                    }
                }
            }
        }
        private async void About_Button_Click(object sender, RoutedEventArgs e)
        {
            // The await completes only when the About dialog is closed.
            await DialogHost.Show(new AboutBox(), "RootDialog");
        }
    }
}
