/*
 * Runs the main window's project commands, recent-projects list, theme switch and window-size
 * saving, storing these in the application settings. fileNameAndPath is the path Save writes to:
 * Open, Save As and New set it, and Save falls back to Save As while it is empty. Each successful
 * open or save moves that path to the top of a four-entry recent list, which is written to the
 * settings and shown as file names without extension. The dark-mode choice is applied to the
 * Material Design palette and saved; on Cleanup the window size is saved.
 */
using CMIOApp.Services;
using GalaSoft.MvvmLight.CommandWpf;
using MaterialDesignThemes.Wpf;
using System.IO;
using System.Windows;
using WinForms = System.Windows.Forms;
using Properties = CMIOApp.Properties;

namespace CMIOApp.ViewModel
{
    public class MainWindowViewModel : MyViewModelBase
    {
        /// <summary>
        /// rp1 to rp4 hold the full paths of the recent projects, most recent first; RecentFile1 to
        /// RecentFile4 hold their display names.
        /// </summary>
        private string rp1;
        private string rp2;
        private string rp3;
        private string rp4;

        private string fileName;
        private string recentFile1;
        private string recentFile2;
        private string recentFile3;
        private string recentFile4;
        private bool isDrawerOpen;
        private bool isDarkTheme;
        /// <summary>
        /// Empty means no file yet, which makes Save ask for one.
        /// </summary>
        private string fileNameAndPath = "";

        public MainWindowViewModel(IDataService dataService) : base(dataService)
        {
            LoadTheme();
            rp1 = Properties.Settings.Default.RecentProject1;
            rp2 = Properties.Settings.Default.RecentProject2;
            rp3 = Properties.Settings.Default.RecentProject3;
            rp4 = Properties.Settings.Default.RecentProject4;

            ProjectNewCommand = new RelayCommand(ProjectNew);
            ProjectOpenCommand = new RelayCommand(()=>ProjectOpen(), () => true);
            ProjectSaveCommand = new RelayCommand(()=>ProjectSave(), () => true);
            ProjectSaveAsCommand = new RelayCommand(()=>ProjectSaveAs(), () => true);
            // Here fileNameAndPath is still empty, so the list is not reordered; the call only
            // writes the four entries back and fills the display names.
            SaveAndUpdateRecent();

            // The can-execute checks read rp1 to rp4 when evaluated, so they follow later list
            // changes.
            LoadRecent1 = new RelayCommand(() => ProjectOpen(rp1), () => rp1 != "");
            LoadRecent2 = new RelayCommand(() => ProjectOpen(rp2), () => rp2 != "");
            LoadRecent3 = new RelayCommand(() => ProjectOpen(rp3), () => rp3 != "");
            LoadRecent4 = new RelayCommand(() => ProjectOpen(rp4), () => rp4 != "");
        }

        private void LoadTheme()
        {
            // Set on the field so loading doesn't write DarkMode back; the change is raised by
            // hand below.
            this.isDarkTheme = Properties.Settings.Default.DarkMode;
            ModifyTheme(IsDarkTheme);
            // Applied after the base theme, so the contrast settings apply to the chosen light or
            // dark theme.
            ModifyTheme(theme => { if(theme is Theme baseTheme) baseTheme.ColorAdjustment = new ColorAdjustment { DesiredContrastRatio = 4.5f, Contrast = Contrast.High, Colors = ColorSelection.All }; });
            RaisePropertyChanged("IsDarkTheme");
        }

        public RelayCommand ProjectSaveCommand { get; private set; }
        public RelayCommand ProjectSaveAsCommand { get; private set; }
        public RelayCommand ProjectOpenCommand { get; private set; }
        public RelayCommand ProjectNewCommand { get; private set; }
        public RelayCommand LoadRecent1 { get;  private set; }
        public RelayCommand LoadRecent2 { get; private set; }
        public RelayCommand LoadRecent3 { get; private set; }
        public RelayCommand LoadRecent4 { get; private set; }

        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                Set(ref fileName, value);
                // The path Save uses follows the name set here.
                fileNameAndPath = value;
            }
        }
        public string RecentFile1
        {
            get
            {
                return recentFile1;
            }
            set
            {
                Set(ref recentFile1, value);
            }
        }
        public string RecentFile2
        {
            get
            {
                return recentFile2;
            }
            set
            {
                Set(ref recentFile2, value);
            }
        }
        public string RecentFile3
        {
            get
            {
                return recentFile3;
            }
            set
            {
                Set(ref recentFile3, value);
            }
        }
        public string RecentFile4
        {
            get
            {
                return recentFile4;
            }
            set
            {
                Set(ref recentFile4, value);
            }
        }

        public bool IsDrawerOpen
        {
            get => isDrawerOpen;
            set => Set(ref isDrawerOpen, value);
        }
        public bool IsDarkTheme
        {
            get => isDarkTheme;
            // The palette is always updated, while the setting is saved only when Set reports a
            // change.
            set
            {
                ModifyTheme(value);
                if(Set(ref isDarkTheme, value))
                {
                    Properties.Settings.Default.DarkMode = value;
                    Properties.Settings.Default.Save();
                }
            }
        }

        #region PrivateMethods
        /// <summary>
        /// Reads the current palette theme, swaps only its base between light and dark, and writes
        /// it back.
        /// </summary>
        static private void ModifyTheme(bool isDarkTheme)
        {
            var paletteHelper = new PaletteHelper();

            var theme = paletteHelper.GetTheme();
            theme.SetBaseTheme(isDarkTheme ? Theme.Dark : Theme.Light);

            paletteHelper.SetTheme(theme);
        }
        /// <summary>
        /// Same read, change and write cycle for any theme change; a null action writes the theme
        /// back unchanged.
        /// </summary>
        static private void ModifyTheme(System.Action<ITheme> modificationAction)
        {
            var paletteHelper = new PaletteHelper();

            var theme = paletteHelper.GetTheme();
            modificationAction?.Invoke(theme);

            paletteHelper.SetTheme(theme);
        }

        private void ProjectNew()
        {
            IsDrawerOpen = false;
            // A new project has no file, so the next Save asks for one.
            fileNameAndPath = string.Empty;
            dataService.ProjectNew();
        }
        private void ProjectOpen()
        {
            IsDrawerOpen = false;
            string chosenFile;
            using (var openFD = new WinForms.OpenFileDialog())
            {
                string currentDir = Properties.Settings.Default.ProjectFilePath;
                string filter = Properties.Resources.Application_Ext_Filter;
                // A stored folder that no longer exists is replaced by an empty start folder.
                if (!Directory.Exists(currentDir)) currentDir = string.Empty;

                openFD.Filter = filter;
                openFD.InitialDirectory = currentDir;

                if (openFD.ShowDialog() == WinForms.DialogResult.OK)
                {
                    chosenFile = openFD.FileName;
                }
                else
                {
                    // Cancelling leaves the open project and the stored folder unchanged.
                    return;
                }
            }

            // The chosen folder is stored before the load, so it is kept even if the load fails.
            string saveDir = Path.GetDirectoryName(chosenFile);
            if (Directory.Exists(saveDir))
            {
                Properties.Settings.Default.ProjectFilePath = saveDir;
                Properties.Settings.Default.Save();
            }

            ProjectOpen(chosenFile);
        }
        private void ProjectOpen(string fileName)
        {
            IsDrawerOpen = false;
            // The path Save uses changes only once the file has loaded, so a failed load leaves
            // it on the project still open.
            if (dataService.ProjectLoad(fileName: fileName))
            {
                fileNameAndPath = fileName;
                SaveAndUpdateRecent();
            }
        }
        private void ProjectSave()
        {
            IsDrawerOpen = false;
            // With no path, Save As asks for one and calls back here, where the path is then set.
            if(fileNameAndPath == string.Empty)
            {
                ProjectSaveAs();
                return;
            }
            if (dataService.ProjectSave(fileName: fileNameAndPath)) SaveAndUpdateRecent();
        }
        private void ProjectSaveAs()
        {
            IsDrawerOpen = false;
            string filter;

            using (var saveFileDialog = new WinForms.SaveFileDialog())
            {
                string currentDir = Properties.Settings.Default.ProjectFilePath;
                filter = Properties.Resources.Application_Ext_Filter;
                if (!Directory.Exists(currentDir)) currentDir = string.Empty;

                saveFileDialog.Filter = filter;
                saveFileDialog.InitialDirectory = currentDir;

                if (saveFileDialog.ShowDialog() == WinForms.DialogResult.OK)
                {
                    // The path changes before the save runs, so later saves use it even if this
                    // save fails.
                    fileNameAndPath = saveFileDialog.FileName;
                }
                else
                {
                    // Cancelling keeps the previous path.
                    return;
                }
            }

            string saveDir = Path.GetDirectoryName(fileNameAndPath);
            if (Directory.Exists(saveDir))
            {
                Properties.Settings.Default.ProjectFilePath = saveDir;
                Properties.Settings.Default.Save();
            }

            ProjectSave();
        }
        /// <summary>
        /// Re-reads the stored list, then moves the current path to the top. Example with A, B, C,
        /// D: opening C gives C, A, B, D; opening E gives E, A, B, C and drops D; opening D gives
        /// D, A, B, C.
        /// </summary>
        private void SaveAndUpdateRecent()
        {
            rp1 = Properties.Settings.Default.RecentProject1;
            rp2 = Properties.Settings.Default.RecentProject2;
            rp3 = Properties.Settings.Default.RecentProject3;
            rp4 = Properties.Settings.Default.RecentProject4;
            // A path that isn't an existing file, such as the empty one, leaves the order
            // unchanged.
            if (File.Exists(fileNameAndPath))
            {
                if (fileNameAndPath == rp1) return;
                if (fileNameAndPath == rp2)
                {
                    rp2 = rp1;
                    rp1 = fileNameAndPath;
                }
                else if (fileNameAndPath == rp3)
                {
                    rp3 = rp2;
                    rp2 = rp1;
                    rp1 = fileNameAndPath;
                }
                else
                {
                    rp4 = rp3;
                    rp3 = rp2;
                    rp2 = rp1;
                    rp1 = fileNameAndPath;
                }
            }
            Properties.Settings.Default.RecentProject1 = rp1;
            Properties.Settings.Default.RecentProject2 = rp2;
            Properties.Settings.Default.RecentProject3 = rp3;
            Properties.Settings.Default.RecentProject4 = rp4;
            Properties.Settings.Default.Save();
            RecentFile1 = Path.GetFileNameWithoutExtension(rp1);
            RecentFile2 = Path.GetFileNameWithoutExtension(rp2);
            RecentFile3 = Path.GetFileNameWithoutExtension(rp3);
            RecentFile4 = Path.GetFileNameWithoutExtension(rp4);
        }

        /// <summary>
        /// Nothing here uses the selected axis, so both hooks are empty.
        /// </summary>
        protected override void BeginSelectedAxisChanged()
        {

        }
        protected override void EndSelectedAxisChanged()
        {

        }

        /// <summary>
        /// Save Window Height/Width to the application settings
        /// </summary>
        public override void Cleanup()
        {
            //need to do this here since we have already closed the App by the time MainWindow_Closing event is called
            double window_height = Application.Current.MainWindow.Height;
            double window_width = Application.Current.MainWindow.Width;

            // A height or width of 200 or less keeps the previously saved value.
            if (window_height > 200) Properties.Settings.Default.Appl_Height = window_height;
            if (window_width > 200) Properties.Settings.Default.Appl_Width = window_width;

            Properties.Settings.Default.Save();

            base.Cleanup();
        }
        #endregion
    }
}
