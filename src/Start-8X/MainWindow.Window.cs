/*
 * Runs a start-menu-style window that pins itself to the bottom-left of the work area, minimizes
 * when it loses activation and resets to the program list each time it is activated. The static
 * constructor sets thread and element cultures before any instance exists. The instance
 * constructor ensures a Settings.xml under the roaming application data folder, recreates it when
 * it no longer parses, and wires hover timers, a background search worker and list drag-and-drop.
 * Window_Loaded then builds the taskbar jump list, runs the shortcut, settings, user image and
 * recent-list loaders in that order, starts an update check when enabled, and opens the settings
 * window on first start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Windows.Shell;
using System.ComponentModel;
using System.Xml;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Media.Animation;
using System.Security.Principal;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using WPF.ListViewDragDropManager.UI;
using EvneRex;
using Microsoft.Win32;
using System.Security.Cryptography;

namespace Start8X
{
    public partial class MainWindow : Window
    {
        private string settingsXmlPath;
        private object dummyNode = null;

        /// <summary>
        /// Each hover timer is paired with a flag for the mouse leaving its control, and some also
        /// with a "switched" flag; the constructor sets the intervals and binds the Tick handlers.
        /// </summary>
        private DispatcherTimer timerMouseOverProgramsBtn = null;
        private bool bMouseLeaveProgramsBtn = false;

        private DispatcherTimer timerMouseOverBackBtn = null;
        private bool bMouseLeaveBackBtn = false;
        private bool bLeftSideSwitched = false;

        private DispatcherTimer timerMouseOverShutdown = null;
        private bool bMouseLeaveShutdown = false;
        private bool bShutdownSwitched = false;

        private DispatcherTimer timerMouseOverMainBtn = null;
        private bool bMouseLeaveMainBtn = false;
        private bool bMainBtnSwitched = false;

        private ContextMenu currentBtnMenu = null;

        private BackgroundWorker bgItemSearch = null;
        public bool bCancelItemSearch = false;

        private ListViewDragDropManager<ListViewItem> dragMgr;

        private LorroLio updater = null;
        private bool bSearchFiles = false;

        public JumpTask jumpTaskList = null;

        private int iRecentCount = 10;
        private Queue<string> qRecentList = new Queue<string>();
        private ArrayList aRecentList = new ArrayList();

        /// <summary>
        /// bAutoUpdate is tested twice: before the update check starts in Window_Loaded, and again
        /// when the result arrives in updater_OnUpdate.
        /// </summary>
        private bool bAutoUpdate = true;
        private bool bSearchPrograms = true;
        public bool bUseLargeIcons = true;
        private bool bMenusAndDrag = true;
        private bool bSortPrograms = true;
        private bool bOpenOnHover = true;

        private double dTransparency = 0.6;
        private SolidColorBrush sColorValue = null;
        private bool bUseWindowColor = true;

        /// <summary>
        /// Set once in the constructor and left false if reading the registry throws for any
        /// reason.
        /// </summary>
        private bool bWin10 = false;
        /// <summary>
        /// True only when the constructor had to create Settings.xml, which also happens right
        /// after an unparsable file was deleted.
        /// </summary>
        private bool bFirstStart = false;

        public BitmapSource bsFolder = null;
        public BitmapSource bsShield = null;

        private bool bDeakktivator = false;

        private ArrayList searchProgramsList;
        private int searchProgramsCounter;
        private string searchString;
        private bool searchCancel;

        /// <summary>
        /// Runs once, before the first instance is built, so the culture settings are in place
        /// before InitializeComponent creates any elements; an exception at any step skips the
        /// remaining steps and leaves the defaults.
        /// </summary>
        static MainWindow()
        {
            try
            {
                InitializeCultures();
            }
            catch (Exception e)
            {

            }
        }

        public MainWindow()
        {
            InitializeComponent();
            ConnectLayoutEvents();

            // Keeps the window 20 units short of the maximized height, e.g. 1040 becomes 1020.
            this.MaxHeight = SystemParameters.MaximizedPrimaryScreenHeight - 20;
            
            try
            {
                bWin10 = MainWindow.IsWindows10();
            }
            catch (Exception e)
            {

            }

            // CreateDirectory also creates the missing EVSAVIA parent folder.
            if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\EVSAVIA\\Start-8X"))
            {
                Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\EVSAVIA\\Start-8X");
            }
            settingsXmlPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\EVSAVIA\\Start-8X\\Settings.xml";

            //a Settings.xml that is no valid xml any more is created anew
            try
            {
                // The loaded document is thrown away; only its parse is used as a validity check.
                // Only XmlException is caught, so an I/O error while reading leaves the
                // constructor.
                if (File.Exists(settingsXmlPath))
                    new XmlDocument().Load(settingsXmlPath);
            }
            catch (XmlException)
            {
                File.Delete(settingsXmlPath);
            }

            //Create a new Settings.xml if one doesn't exist
            //if this is the first start then the settings window will be opened
            XmlDocument doc = new XmlDocument();
            // A fresh file holds just the declaration and a Settings root with empty default and
            // user elements.
            if (!File.Exists(settingsXmlPath))
            {
                XmlDeclaration xDec = doc.CreateXmlDeclaration("1.0", "utf-8", null);
                doc.AppendChild(xDec);

                XmlNode node = doc.AppendChild(doc.CreateElement("Settings"));
                node.AppendChild(doc.CreateElement("default"));
                node.AppendChild(doc.CreateElement("user"));

                doc.Save(settingsXmlPath);

                bFirstStart = true;
            }

            //Timer for "open on hover"
            timerMouseOverProgramsBtn = new DispatcherTimer();
            // The intervals differ per target: 1.5 s for the programs button, 1.0 s for back, 0.5
            // s for shutdown and the main buttons. A DispatcherTimer does not tick until it is
            // started.
            timerMouseOverProgramsBtn.Interval = System.TimeSpan.FromSeconds(1.5);
            timerMouseOverProgramsBtn.Tick += new EventHandler(timerMouseOverProgramsBtn_Tick);

            //Timer for back button
            timerMouseOverBackBtn = new DispatcherTimer();
            timerMouseOverBackBtn.Interval = System.TimeSpan.FromSeconds(1.0);
            timerMouseOverBackBtn.Tick += new EventHandler(timerMouseOverBackBtn_Tick);

            //Timer for shutdown
            timerMouseOverShutdown = new DispatcherTimer();
            timerMouseOverShutdown.Interval = System.TimeSpan.FromSeconds(0.5);
            timerMouseOverShutdown.Tick += new EventHandler(timerMouseOverShutdown_Tick);

            //Timer for mainbuttons
            timerMouseOverMainBtn = new DispatcherTimer();
            timerMouseOverMainBtn.Interval = System.TimeSpan.FromSeconds(0.5);
            timerMouseOverMainBtn.Tick += new EventHandler(timerMouseOverMainBtn_Tick);

            //background worker for the item search
            bgItemSearch = new BackgroundWorker();
            bgItemSearch.DoWork += new DoWorkEventHandler(bgItemSearch_DoWork);
            bgItemSearch.RunWorkerCompleted += new RunWorkerCompletedEventHandler(bgItemSearch_RunWorkerCompleted);

            //sorting and drag+drop
            dragMgr = new ListViewDragDropManager<ListViewItem>(listboxUserPrograms);
            listboxUserPrograms.DragEnter += OnListViewDragEnter;

            GetFolderIcon();
            GetShieldIcon();
        }
                
        /// <summary>
        /// The second element is the only one inspected. For example, ["Start-8X.exe", "settings"]
        /// opens the settings window, which is the argument the settings jump task passes. Because
        /// StartsWith is used, any value beginning with "settings" matches, and errors in this
        /// branch are ignored.
        /// </summary>
        public void CommandLineArgs(IList<string> args)
        {
            int iCount = args.Count;

            if (iCount > 1)
            {
                try
                {
                    string sValue = args[1];

                    if (sValue.StartsWith("settings"))
                    {
                        MenuItemSettings_Click(null, null);
                    }
                }
                catch
                {
                }
            }
        }
        
        #region "Icon Functions"

            [DllImport("shell32.dll")]
            public static extern IntPtr SHGetFileInfo(
                string pszPath,
                uint dwFileAttributes,
                ref SHFILEINFO psfi,
                uint cbSizeFileInfo,
                uint uFlags
            );

            /// <summary>
            /// Sequential Ansi layout with fixed 260- and 80-character buffers, so the marshaled
            /// size matches what SHGetFileInfo expects to fill.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
            public struct SHFILEINFO
            {
                public IntPtr hIcon;
                public int iIcon;
                public uint dwAttributes;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
                public string szDisplayName;
                [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
                public string szTypeName;
            }

            private const uint FILE_ATTRIBUTE_NORMAL = 128; 
    
            //These are the flags we can use to get an icon: 
            private const uint SHGFI_DISPLAYNAME =  0x000000200;
            private const uint SHGFI_PIDL = 0x00000008;
            public const uint SHGFI_ICON = 0x000000100;
            public const uint SHGFI_LARGEICON = 0x000000004;
            public const uint SHGFI_SMALLICON = 0x000000001;

            /// <summary>
            /// Fills the caller's arrays with up to nIcons handles, starting at nIconIndex in the
            /// file's icon resources.
            /// </summary>
            [DllImport("Shell32", CharSet = CharSet.Auto)]
            public static extern int ExtractIconEx(
                [MarshalAs(UnmanagedType.LPTStr)] string lpszFile,
                int nIconIndex,
                IntPtr[] phIconLarge,
                IntPtr[] phIconSmall,
                int nIcons
            );
        #endregion

        #region "Aero Color"
            //Colorization
            public struct DWMCOLORIZATIONPARAMS
            {
                public UInt32 ColorizationColor;
                public UInt32 ColorizationAfterglow;
                public UInt32 ColorizationColorBalance;
                public UInt32 ColorizationAfterglowBalance;
                public UInt32 ColorizationBlurBalance;
                public UInt32 ColorizationGlassReflectionIntensity;
                public UInt32 ColorizationOpaqueBlend;
            }

            /// <summary>
            /// Imported by ordinal rather than by name, so EntryPoint carries the ordinal.
            /// </summary>
            [DllImport("dwmapi.dll", EntryPoint = "#127")]
            static extern void DwmGetColorizationParameters(ref DWMCOLORIZATIONPARAMS dp);
        #endregion

        /// <summary>
        /// The Guid is marshaled as a pointer to the structure, and the path comes back as a
        /// Unicode string.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SHGetKnownFolderPath([MarshalAs(UnmanagedType.LPStruct)] Guid rfid, uint dwFlags, IntPtr hToken, out string pszPath);

        [DllImport("wtsapi32.dll", SetLastError = true)]
        private static extern bool WTSDisconnectSession(IntPtr hServer, int sessionId, bool bWait);

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The shared jumpTaskList field is reused for both tasks and ends up referring to the
            // settings task.
            JumpList jumpList1 = new JumpList();
            jumpTaskList = new JumpTask();
            jumpTaskList.ApplicationPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "explorer.exe");
            jumpTaskList.IconResourcePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "explorer.exe");
            jumpTaskList.Title = "Windows-Explorer";
            jumpList1.JumpItems.Add(jumpTaskList);
            
            jumpTaskList = new JumpTask();
            jumpTaskList.ApplicationPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Start-8X.exe");
            // Launches this program again with "settings", which CommandLineArgs turns into
            // opening the settings window.
            jumpTaskList.Arguments = "settings";
            jumpTaskList.IconResourcePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Start-8X.exe");
            jumpTaskList.Title = "Start-8X Settings";
            jumpList1.JumpItems.Add(jumpTaskList);
            
            JumpList.SetJumpList(Application.Current, jumpList1);
            
            InitShortcutList();
            LoadXMLSettings();
            GetUserImage();
            InitRecentList();

            // If constructing the updater throws, it stays null, and that skips the update check
            // below.
            try
            {
                updater = new LorroLio();
            }
            catch (Exception excep)
            {
                updater = null;
            }

            if (bAutoUpdate && updater != null)
            {
                updater.OnUpdate += new LorroLio.UpdateHandler(updater_OnUpdate);
                updater.RunUpdateCheck();
            }

            // The settings window is shown modeless with the first-start flag, so the start window
            // stays usable.
            if (bFirstStart)
            {
                SettingsWindow settings = new SettingsWindow(bFirstStart);
                settings.Show();
            }

        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Errors while saving the shortcut list are ignored, so they never interrupt closing.
            try
            {
                SaveShortcutList();
            }
            catch (Exception ex)
            {

            }
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // Anchors the window to the left edge, with its bottom on the work area's bottom,
            // using the current rendered height.
            Left = 0;
            Top = SystemParameters.WorkArea.Bottom - this.ActualHeight;
            
            //reset the start window view to all programs
            programsPanel.Visibility = System.Windows.Visibility.Visible;
            scrollSearch.Visibility = System.Windows.Visibility.Collapsed;
            foldersItem.Visibility = System.Windows.Visibility.Collapsed;
            btnMenuAllPrograms.Visibility = System.Windows.Visibility.Visible;
            btnMenuBack.Visibility = System.Windows.Visibility.Collapsed;
            textSearchString.Text = null;
            
            // The colour is refreshed on every activation, after the view has been reset to the
            // all-programs state.
            ChangeWindowColor();
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            //stay on the bottom of the work area
            Top = SystemParameters.WorkArea.Bottom - e.NewSize.Height;
        }

        private void Window_GotFocus(object sender, RoutedEventArgs e)
        {

        }

        private void Window_LostFocus(object sender, RoutedEventArgs e)
        {

        }


        /// <summary>
        /// Clicking anywhere else minimizes the window; the next activation restores the default
        /// view.
        /// </summary>
        private void Window_Deactivated(object sender, EventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }


        private static void InitializeCultures()
        {
            //Sprache des Inputs festlegen
            //throws a XamlParse exception when the language tag couldn't be found
            if (false == string.IsNullOrEmpty(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag))
            {
                // The new CultureInfo is built from the same IETF tag the current culture reports.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag);
            }

            //Sprache der Elemente festlegen
            if (false == string.IsNullOrEmpty(System.Globalization.CultureInfo.CurrentUICulture.ToString()))
            {
                System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(System.Globalization.CultureInfo.CurrentUICulture.ToString());
            }

            //sprache bei fertig erstellen festlegen
            System.Windows.FrameworkElement.LanguageProperty.OverrideMetadata(typeof(System.Windows.FrameworkElement), new System.Windows.FrameworkPropertyMetadata(System.Windows.Markup.XmlLanguage.GetLanguage(
              System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));
        }
        
        private void MenuItemSettings_Click(object sender, RoutedEventArgs e)
        {
            SettingsWindow settings = new SettingsWindow(false);
            settings.Show();
        }

        /// <summary>
        /// Returns true only when the registry ProductName starts with "Windows 10". A missing key
        /// or value throws here, and the constructor's catch handles it.
        /// </summary>
        private static bool IsWindows10()
        {
            RegistryKey reg;
            reg = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion");

            string ProductName = (string)reg.GetValue("ProductName");
            reg.Close();

            return ProductName.StartsWith("Windows 10");
        }

        private void updater_OnUpdate(bool update)
        {
            // The dialog is modal and appears only when auto-update is still enabled and the check
            // reported an update.
            if (bAutoUpdate)
            {
                if (update)
                {
                    UpdateWindow updateDialog = new UpdateWindow();
                    updateDialog.ShowDialog();
                }
            }
        }

    }

}
