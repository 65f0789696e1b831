/*
 * Shows the settings dialog and keeps its controls in step with a per-user XML file whose root
 * Settings element holds a "default" and a "user" section. On load it fills the language list from
 * XML files in a Languages folder beside the executable, then restores the controls from the
 * "user" section; Reset restores them from "default" instead. OK and Apply write the controls into
 * "user", then have the main window run LoadXMLSettings and SaveRecentFile(null). On a first start
 * the same save-and-reload runs right after loading. Checkboxes and radio buttons directly inside
 * startMenuStack are stored under their control Name, so renaming one in XAML changes its XML
 * element.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;

using System.IO;
using System.Xml;
using System.Globalization;
using System.Reflection;
using System.Windows.Threading;


using System.Windows.Interop;
using System.Windows.Shell;
using Microsoft.Win32;
using System.Diagnostics;

namespace Start8X
{
    /// <summary>
    /// Interaction logic for SettingsWindow.xaml
    /// </summary>
    public partial class SettingsWindow : Window
    {
        /// <summary>
        /// Main window that is told to reload after a save; it is null if the application's main
        /// window is not a MainWindow.
        /// </summary>
        private MainWindow mainWindow;

        /// <summary>
        /// Full path of Settings.xml, set once in the constructor and used by every load and save.
        /// </summary>
        private String settingsXmlPath;

        private String fallbackXmlPath;
        private int fallbackXmlIndex;
        /// <summary>
        /// Path and combo index of the language chosen by FindLanguages; the index is selected in
        /// the combo once the scan ends.
        /// </summary>
        private String defaultXmlPath;
        private int defaultXmlIndex;

        /// <summary>
        /// True when the dialog is opened for a first start, which makes Window_Loaded write and
        /// apply the settings at once.
        /// </summary>
        private Boolean bFirstStart;

        public SettingsWindow(Boolean firstStart = false)
        {
            InitializeComponent();

            bFirstStart = firstStart;

            mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;

            // set xmlpath
            if (!Directory.Exists(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\EVSAVIA\\Start-8X"))
            {
                // CreateDirectory also makes any missing parent folders, so the later load and
                // save only have to deal with the file itself.
                Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\EVSAVIA\\Start-8X");
            }
            settingsXmlPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\EVSAVIA\\Start-8X\\Settings.xml";

            // translate this dialog

            AssemblyTrademarkAttribute trademarkAtt = (AssemblyTrademarkAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyTrademarkAttribute));
            // The About page text comes from the assembly's metadata; the trademark string also
            // serves as the address that btnHomepage_Click opens.
            btnHomepage.Content = trademarkAtt.Trademark;

            AssemblyTitleAttribute prodAtt = (AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyTitleAttribute));
            txtProduct.Text = prodAtt.Title;

            txtVersionNr.Text =  Assembly.GetExecutingAssembly().GetName().Version.ToString();

            AssemblyCopyrightAttribute cprtAtt = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(Assembly.GetExecutingAssembly(), typeof(AssemblyCopyrightAttribute));
            txtCopyright.Text = cprtAtt.Copyright;

            colorPicker.ColorChanged += new EventHandler(colorPicker_ColorChanged);
        }

		void colorPicker_ColorChanged(object sender, EventArgs e)
		{
		}

        // load window
        void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Every folder icon gets the main window's shared folder image; if mainWindow is null,
            // the exception is swallowed and the icons stay empty.
            try
            {
                imgFolder1.Source = mainWindow.bsFolder;
                imgFolder2.Source = mainWindow.bsFolder;
                imgFolder3.Source = mainWindow.bsFolder;
                imgFolder4.Source = mainWindow.bsFolder;
                imgFolder5.Source = mainWindow.bsFolder;
                imgFolder6.Source = mainWindow.bsFolder;
                imgFolder7.Source = mainWindow.bsFolder;
                imgFolder8.Source = mainWindow.bsFolder;
                imgFolder9.Source = mainWindow.bsFolder;
                imgFolder10.Source = mainWindow.bsFolder;
                imgFolder11.Source = mainWindow.bsFolder;
                imgFolder12.Source = mainWindow.bsFolder;
                imgFolder13.Source = mainWindow.bsFolder;
            }
            catch (Exception)
            {
            }

            // fill combo
            FindLanguages();

            // load settings
            LoadSettings(false);

            // first start; load some stuff
            if (bFirstStart)
            {
                // The file is saved before the main window reloads, so it already has a filled
                // "user" section when MainWindow.LoadXMLSettings runs.
                SaveSettings(false);

                mainWindow.LoadXMLSettings();

                // load start menu stuff
                mainWindow.SaveRecentFile(null);
            }
        }

        // close window
        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        // find all available languages
        private void FindLanguages()
        {
            // clear combo box
            try
            {
                // Clearing first lets the language list be rebuilt without duplicates.
                comboLanguage.Items.Clear();
            }
            catch (Exception)
            {
            }

            // The UI culture's locale ID is matched against each language file's LCID, so the
            // dialog opens in the user's language when a file for it exists.
            int curLanguageID = CultureInfo.CurrentUICulture.LCID;


            // BaseDirectory is an absolute path, so every stored item path is absolute too, which
            // SelectLanguage needs for its absolute Uri.
            String xmlPath = AppDomain.CurrentDomain.BaseDirectory;
            xmlPath += "Languages\\";

            DirectoryInfo dir = new DirectoryInfo(xmlPath);

            // With no Languages folder the combo stays empty and no language is selected.
            if (!dir.Exists)
            {
                return;
            }

            // i tracks each file's position, which is also its index in the combo, because items
            // are added in the same order.
            int i = 0;
            FileInfo[] fileInfos = dir.GetFiles("*.xml");
            foreach (FileInfo fileInfo in fileInfos)
            {
                // read language id
                String languagePath = xmlPath + fileInfo.Name;
                XmlDocument xmlDoc = new XmlDocument();
                // Each file's root element must carry an LCID attribute; a file that does not
                // parse or has no such attribute throws out of this method.
                xmlDoc.Load(languagePath);
                XmlElement root = xmlDoc.DocumentElement;
                XmlNode lcidNode = root.SelectSingleNode("@LCID");
                String languageID = lcidNode.Value;

                // The LCID is read as a decimal number, such as 1033 for US English, and
                // CultureInfo turns it into the display name shown in the combo.
                int languageIdInt = Convert.ToInt32(languageID, 10);
                CultureInfo cultureInfo = new CultureInfo(languageIdInt);
                String languageName = cultureInfo.DisplayName;

                ComboBoxItem item = new ComboBoxItem();
                item.Content = languageName;
                // The Tag holds the file path, which comboLanguage_SelectionChanged loads and
                // SaveSettings writes out as comboLanguagePath.
                item.Tag = languagePath;
                
                this.comboLanguage.Items.Add(item);

                // set fallback and default language
                if(languageIdInt == 1033 && defaultXmlPath == null)
                {
                    // The first US English file (LCID 1033) becomes the choice when nothing better
                    // is found; the null check keeps later 1033 files from taking over this slot.
                    defaultXmlPath = languagePath;
                    defaultXmlIndex = i;
                }
                if (languageIdInt == curLanguageID)
                {
                    // A file matching the UI culture overrides the US English choice. Example: en
                    // at index 0 and de (1031) at index 1 with a German UI culture gives index 1.
                    // If nothing matches at all, the index stays 0, the first file.
                    defaultXmlPath = languagePath;
                    defaultXmlIndex = i;
                }
                i++;
            }
            // Setting SelectedIndex raises SelectionChanged, which loads that file's translations;
            // LoadSettings may then replace this with the saved index.
            this.comboLanguage.SelectedIndex = defaultXmlIndex;
        }

        private void SelectLanguage(String filepath)
        {
            // TranslationDataSource is the XML data provider in the window's resources; giving it
            // a new Source makes it load that file, and bindings to it refresh the dialog's text.
            XmlDataProvider dataProvider = (XmlDataProvider)this.FindResource("TranslationDataSource");
            dataProvider.Source = new Uri(filepath, UriKind.Absolute);
        }

        // load settings from xml file
        void LoadSettings(Boolean loadDefault)
        {
            // Points at the section to read from, either "default" or "user"; every later lookup
            // searches only inside it.
            XmlElement settingsElement = null;
            XmlDocument xmlDoc = new XmlDocument();
            // A missing file or invalid XML lands in the catch below.
            try
            {
                if (loadDefault)
                {
                    xmlDoc.Load(settingsXmlPath);
                    settingsElement = xmlDoc.DocumentElement;
                    settingsElement = (XmlElement)settingsElement.GetElementsByTagName("default")[0];
                }
                else
                {
                    xmlDoc.Load(settingsXmlPath);
                    settingsElement = xmlDoc.DocumentElement;
                    settingsElement = (XmlElement)settingsElement.GetElementsByTagName("user")[0];
                }
            }
            catch (Exception ex)
            {
                // a file that is no valid xml any more is created anew
                if (ex is XmlException)
                    File.Delete(settingsXmlPath);
                // SaveSettings(true) builds the file with empty sections when it is missing, then
                // writes the current control values as defaults. For example, on a first run with
                // no file, Load throws, nothing is deleted, and the file is created with XAML's
                // initial values under "default".
                SaveSettings(true);
                return;
            }

            // save default if no default settings exist yet
            XmlElement defaultElement = (XmlElement)xmlDoc.DocumentElement.GetElementsByTagName("default")[0];
            // An empty "default" section is filled from the controls as they are now and loading
            // stops, so "user" is not read on this pass.
            if (!defaultElement.HasChildNodes)
            {
                SaveSettings(true);
                return;
            }

            // general
            // combo shutdown
            try
            {
                // Each setting has its own try block, so a missing or malformed element leaves
                // only that control unchanged. Here a missing element makes the list index yield
                // null, and the catch skips it.
                XmlNodeList comboShutdownNodeList = settingsElement.GetElementsByTagName("comboShutdown");
                String comboShutdownNode = comboShutdownNodeList[0].InnerText;
                if (comboShutdownNode.Length != 0)
                {
                    this.comboShutdown.SelectedIndex = Convert.ToInt32(comboShutdownNode);
                }
            }
            catch (Exception)
            {
            }
            // recent programs/elements
            try
            {
                XmlNodeList recentsNodeList = settingsElement.GetElementsByTagName("checkRecentPrograms");
                String checkRecentPrograms = recentsNodeList[0].InnerText;
                if (checkRecentPrograms.Length != 0)
                {
                    // Values are stored as 0 or 1; IntToBool treats any nonzero number as checked.
                    this.checkRecentPrograms.IsChecked = IntToBool(Convert.ToInt32(checkRecentPrograms));
                }
                recentsNodeList = settingsElement.GetElementsByTagName("checkRecentElements");
                String checkRecentElements = recentsNodeList[0].InnerText;
                if (checkRecentElements.Length != 0)
                {
                    this.checkRecentElements.IsChecked = IntToBool(Convert.ToInt32(checkRecentElements));
                }
            }
            catch (Exception)
            {
            }

            // provinding language
            try
            {
                // The language is restored by its combo position, so it depends on the order of
                // files in the Languages folder; adding or removing files there can change which
                // language a stored index names.
                XmlNodeList comboLanguageNodeList = settingsElement.GetElementsByTagName("comboLanguage");
                String comboLanguageNode = comboLanguageNodeList[0].InnerText;
                if (comboLanguageNode.Length != 0)
                {
                    this.comboLanguage.SelectedIndex = Convert.ToInt32(comboLanguageNode);
                }
            }
            catch (Exception)
            {
            }

            // start
            foreach (UIElement c in this.startMenuStack.Children)
            {
                // check boxes
                if (c.GetType().ToString() == "System.Windows.Controls.CheckBox")
                {
                    // The exact type name must match, so subclasses of CheckBox are skipped; only
                    // direct children of startMenuStack are visited.
                    try
                    {
                        XmlNodeList checkNodeList = settingsElement.GetElementsByTagName(((CheckBox)c).Name);

                        // Controls with no stored element keep their current state, so controls
                        // added later still load against older files.
                        if (checkNodeList.Count >= 1)
                        {
                            String checkNode = checkNodeList[0].InnerText;
                            if (checkNode.Length != 0)
                            {
                                ((CheckBox)c).IsChecked = IntToBool(Convert.ToInt32(checkNode));
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                // radio buttons
                else if (c.GetType().ToString() == "System.Windows.Controls.RadioButton")
                {
                    // Loading a true value checks this radio button, and WPF then clears the
                    // others in its group.
                    try
                    {
                        XmlNodeList checkNodeList = settingsElement.GetElementsByTagName(((RadioButton)c).Name);

                        if (checkNodeList.Count >= 1)
                        {
                            String checkNode = checkNodeList[0].InnerText;
                            if (checkNode.Length != 0)
                            {
                                ((RadioButton)c).IsChecked = IntToBool(Convert.ToInt32(checkNode));
                            }
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // combo AllProgramsCount
            try
            {
                // Only the index is read back; the displayed value saved as comboProgramCountValue
                // is not read in this window.
                XmlNodeList comboProgramCountNodeList = settingsElement.GetElementsByTagName("comboProgramCount");
                String comboProgramCountNode = comboProgramCountNodeList[0].InnerText;
                if (comboProgramCountNode.Length != 0)
                {
                    this.comboProgramCount.SelectedIndex = Convert.ToInt32(comboProgramCountNode);
                }
            }
            catch (Exception)
            {
            }

            // About
            // Auto Update
            try
            {
                XmlNodeList checkAutoUpdateNodeList = settingsElement.GetElementsByTagName("checkAutoUpdate");
                if (checkAutoUpdateNodeList.Count >= 1)
                {
                    String checkAutoUpdateNode = checkAutoUpdateNodeList[0].InnerText;
                    if (checkAutoUpdateNode.Length != 0)
                    {
                        this.checkAutoUpdate.IsChecked = IntToBool(Convert.ToInt32(checkAutoUpdateNode));
                    }
                }
            }
            catch (Exception)
            {
            }

            // Colors
            // transparent win7
            try
            {
                XmlNodeList transparencyNodeList = settingsElement.GetElementsByTagName("checkTransparency");
                if (transparencyNodeList.Count >= 1)
                {
                    String transparencyNode = transparencyNodeList[0].InnerText;
                    if (transparencyNode.Length != 0)
                    {
                        this.checkTransparency.IsChecked = IntToBool(Convert.ToInt32(transparencyNode));
                    }
                }
            }
            catch (Exception)
            {
            }

            try
            {
                XmlNodeList sliderTransparencyNodeList = settingsElement.GetElementsByTagName("sliderTransparency");
                if (sliderTransparencyNodeList.Count >= 1)
                {
                    String sliderTransparencyNode = sliderTransparencyNodeList[0].InnerText;
                    if (sliderTransparencyNode.Length != 0)
                    {
                        // Convert.ToInt32 accepts only whole-number text, so a stored value like
                        // "42.5" throws, and the catch leaves the slider where it is.
                        this.sliderTransparency.Value = Convert.ToInt32(sliderTransparencyNode);
                    }
                }
            }
            catch (Exception)
            {
            }

            try
            {
                XmlNodeList useColorNodeList = settingsElement.GetElementsByTagName("checkUseWindowColor");
                if (useColorNodeList.Count >= 1)
                {
                    String useColorNode = useColorNodeList[0].InnerText;
                    if (useColorNode.Length != 0)
                    {
                        this.checkUseWindowColor.IsChecked = IntToBool(Convert.ToInt32(useColorNode));
                    }
                }
            }
            catch (Exception)
            {
            }

            try
            {
                XmlNodeList colorNodeList = settingsElement.GetElementsByTagName("colorPicker");
                if (colorNodeList.Count >= 1)
                {
                    String colorNode = colorNodeList[0].InnerText;
                    if (colorNode.Length != 0)
                    {
                        // The text is the #AARRGGBB form written by SaveSettings, such as
                        // #FFFF0000 for opaque red, which BrushConverter turns back into a solid
                        // brush.
                        this.colorPicker.CurrentColor = (SolidColorBrush)new BrushConverter().ConvertFrom(colorNode);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        // save settings to xml file
        void SaveSettings(Boolean saveDefault)
        {

            // Starts from the existing file so the section not being saved is kept as it is.
            XmlDocument xmlDoc = new XmlDocument();

            // Create settings xml file if not already present
            if (File.Exists(settingsXmlPath))
            {
                xmlDoc.Load(settingsXmlPath);
                // The file must have a Settings root, or element is null and the call below throws
                // out of this method.
                XmlNode element = xmlDoc.SelectSingleNode("Settings");

                // delete the settings to save (user or default)
                XmlNode remove = element.SelectSingleNode(saveDefault ? "default" : "user");
                if (remove != null)
                {
                    // The target section is thrown away whole and rebuilt, so elements for
                    // controls that no longer exist drop out and nothing is written twice.
                    element.RemoveChild(remove);
                }
                
                // create them anew
                element.AppendChild(xmlDoc.CreateElement(saveDefault ? "default" : "user"));
            }
            else
            {
                // With no file, a skeleton holding empty "default" and "user" sections is written
                // first; the filled section is then saved over it at the end.
                XmlDeclaration xmldecl = xmlDoc.CreateXmlDeclaration("1.0", "utf-8", null);
                xmlDoc.AppendChild(xmldecl);
                XmlNode root = xmlDoc.AppendChild(xmlDoc.CreateElement("Settings"));
                root.AppendChild(xmlDoc.CreateElement("default"));
                root.AppendChild(xmlDoc.CreateElement("user"));

                xmlDoc.Save(settingsXmlPath);
            }

            // get correct element
            XmlElement rootElement = null;
            if (saveDefault)
            {
                rootElement = xmlDoc.DocumentElement;
                // GetElementsByTagName finds the freshly appended empty section, whichever branch
                // above created it.
                rootElement = (XmlElement)rootElement.GetElementsByTagName("default")[0];
            }
            else
            {
                rootElement = xmlDoc.DocumentElement;
                rootElement = (XmlElement)rootElement.GetElementsByTagName("user")[0];
            }

            // save the default settings
            // combo shutdown
            try
            {
                // Each value is written in its own try block, so one failing control does not stop
                // the rest from being saved.
                XmlElement comboShutdownElement = xmlDoc.CreateElement("comboShutdown");
                comboShutdownElement.InnerText = this.comboShutdown.SelectedIndex.ToString();
                rootElement.AppendChild(comboShutdownElement);
            }
            catch (Exception)
            {
            }
            // recent programs/elements
            try
            {
                XmlElement recentsElement = xmlDoc.CreateElement("checkRecentPrograms");
                // IsChecked is a nullable bool; if it were null the cast would throw and the catch
                // would leave this element out.
                recentsElement.InnerText = BoolToInt((Boolean)this.checkRecentPrograms.IsChecked).ToString();
                rootElement.AppendChild(recentsElement);

                recentsElement = xmlDoc.CreateElement("checkRecentElements");
                recentsElement.InnerText = BoolToInt((Boolean)this.checkRecentElements.IsChecked).ToString();
                rootElement.AppendChild(recentsElement);
            }
            catch (Exception)
            {
            }

            // provinding language
            try
            {
                XmlElement comboLanguageElement = xmlDoc.CreateElement("comboLanguage");
                comboLanguageElement.InnerText = this.comboLanguage.SelectedIndex.ToString();
                rootElement.AppendChild(comboLanguageElement);
            }
            catch (Exception)
            {
            }

            try
            {
                XmlElement comboLanguagePathElement = xmlDoc.CreateElement("comboLanguagePath");
                // The absolute path of the chosen language file is stored beside its index.
                comboLanguagePathElement.InnerText = (String)((ComboBoxItem)this.comboLanguage.SelectedItem).Tag;
                rootElement.AppendChild(comboLanguagePathElement);
            }
            catch (Exception)
            {
            }

            // start
            foreach (UIElement c in this.startMenuStack.Children)
            {
                // check boxes
                if (c.GetType().ToString() == "System.Windows.Controls.CheckBox")
                {
                    try
                    {
                        // The element name is the control's Name, the same key LoadSettings looks
                        // up, so the two loops must keep the same matching rule.
                        XmlElement newElement = xmlDoc.CreateElement(((CheckBox)c).Name);
                        newElement.InnerText = BoolToInt((Boolean)((CheckBox)c).IsChecked).ToString();
                        rootElement.AppendChild(newElement);
                    }
                    catch (Exception)
                    {
                    }
                }
                // radio buttons
                else if (c.GetType().ToString() == "System.Windows.Controls.RadioButton")
                {
                    try
                    {
                        XmlElement newElement = xmlDoc.CreateElement(((RadioButton)c).Name);
                        newElement.InnerText = BoolToInt((Boolean)((RadioButton)c).IsChecked).ToString();
                        rootElement.AppendChild(newElement);
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            // combo AllProgramsCount
            try
            {
                XmlElement newElement = xmlDoc.CreateElement("comboProgramCount");
                newElement.InnerText = this.comboProgramCount.SelectedIndex.ToString();
                rootElement.AppendChild(newElement);
            }
            catch (Exception)
            {
            }

            // value of program count combo box
            try
            {
                XmlElement newElement = xmlDoc.CreateElement("comboProgramCountValue");
                // Text is the value shown in the combo, as opposed to its index saved just above.
                newElement.InnerText = this.comboProgramCount.Text;
                rootElement.AppendChild(newElement);
            }
            catch (Exception)
            {
            }

            // About
            // Auto Update
            try
            {
                XmlElement newElement = xmlDoc.CreateElement("checkAutoUpdate");
                newElement.InnerText = BoolToInt((Boolean)this.checkAutoUpdate.IsChecked).ToString();
                rootElement.AppendChild(newElement);
            }
            catch (Exception)
            {
            }

            // Colors
            // transparent win7
            try
            {
                XmlElement newElement = xmlDoc.CreateElement("checkTransparency");
                newElement.InnerText = BoolToInt((Boolean)this.checkTransparency.IsChecked).ToString();
                rootElement.AppendChild(newElement);
            }
            catch (Exception)
            {
            }

            try
            {
                XmlElement newElement = xmlDoc.CreateElement("sliderTransparency");
                // Slider values are doubles and are written with ToString.
                newElement.InnerText = this.sliderTransparency.Value.ToString();
                rootElement.AppendChild(newElement);
            }
            catch (Exception)
            {
            }

            try
            {
                XmlElement newElement = xmlDoc.CreateElement("checkUseWindowColor");
                newElement.InnerText = BoolToInt((Boolean)this.checkUseWindowColor.IsChecked).ToString();
                rootElement.AppendChild(newElement);
            }
            catch (Exception)
            {
            }

            try
            {
                XmlElement newElement = xmlDoc.CreateElement("colorPicker");
                // Color.ToString writes #AARRGGBB, which LoadSettings converts back with
                // BrushConverter.
                newElement.InnerText = this.colorPicker.CurrentColor.Color.ToString();
                rootElement.AppendChild(newElement);
            }
            catch (Exception)
            {
            }

            // One save at the end writes the file with both sections, the rebuilt one and the one
            // left untouched.
            xmlDoc.Save(settingsXmlPath);
        }

        private void btnGeneral_Customize_Click(object sender, RoutedEventArgs e)
        {
            // Checking the Start menu tab raises tbStartmenu_Checked, which unchecks the other
            // tabs and so switches pages.
            this.tbStartmenu.IsChecked = true;
        }


        private void comboLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The Tag set in FindLanguages holds the file's path; with no item selected the
                // cast throws and the language stays as it was.
                String xmlPath = (String)((ComboBoxItem)this.comboLanguage.SelectedItem).Tag;
                SelectLanguage(xmlPath);
            }
            catch (Exception)
            {
            }
        }

        private void btnHomepage_Click(object sender, RoutedEventArgs e)
        {
            // The button's content, taken from the assembly trademark, is used as the address to
            // open.
            OpenURL((String)btnHomepage.Content);
        }

        private void btnAbout_Update_Click(object sender, RoutedEventArgs e)
        {
            // ShowDialog blocks until the update window is closed.
            UpdateWindow updateWindow = new UpdateWindow();
            updateWindow.ShowDialog();
        }

        private void btnReset_Click(object sender, RoutedEventArgs e)
        {
            // Reset only moves the default values into the controls; nothing reaches the file
            // until OK or Apply.
            LoadSettings(true);
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // save settings
            SaveSettings(false);
            // The file is saved first, so the main window reads the new values when it reloads.
            mainWindow.LoadXMLSettings();

            // reload menu
            mainWindow.SaveRecentFile(null);
            // close window
            this.Close();
        }

        /// <summary>
        /// Settings saved by an earlier Apply stay in the file; only unsaved changes are dropped.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // close window
            this.Close();
        }

        private void btnApply_Click(object sender, RoutedEventArgs e)
        {
            // save settings
            SaveSettings(false);
            // Same save-and-reload as OK, but the dialog stays open.
            mainWindow.LoadXMLSettings();

            // reload menu
            mainWindow.SaveRecentFile(null);
        }


        private void btnDonate_Click(object sender, RoutedEventArgs e)
        {
            System.Diagnostics.Process.Start("http://www.evsavia.example/donate.php");
        }

        // utility functions
        // int to bool
        private Boolean IntToBool(int i)
        {
            // Zero maps to false and every other number to true, so a stored 2 or -1 also loads as
            // checked.
            if (i == 0)
            {
                return false;
            }
            return true;
        }

        // bool to int
        private int BoolToInt(Boolean b)
        {
            // Checked maps to 1 and unchecked to 0, the only two values SaveSettings writes.
            if (b == false)
            {
                return 0;
            }
            return 1;
        }

        // open url in default browser
        private void OpenURL(String sUrl)
        {
            // The address is given as the file to start, so the system opens it with its default
            // handler.
            System.Diagnostics.Process myProcess = new System.Diagnostics.Process();
            myProcess.StartInfo.FileName = sUrl;

            try
            {
                // A launch failure is swallowed so the dialog stays open.
                myProcess.Start();
            }
            catch
            { }
        }

        private void tbGeneral_Checked(object sender, RoutedEventArgs e)
        {
            // intialized earlier
            if (!this.IsInitialized)
            {
                // During InitializeComponent a tab set as checked in XAML raises this event before
                // the other tab fields are assigned, so the method returns until initialization is
                // done.
                return;
            }

            // Unchecking the other tabs raises their Unchecked events, not Checked, so these
            // handlers do not trigger each other and only one tab stays checked.
            this.tbGeneral.IsChecked = true;
            this.tbStartmenu.IsChecked = false;
            this.tbAbout.IsChecked = false;
            this.tbColors.IsChecked = false;
        }
        private void tbStartmenu_Checked(object sender, RoutedEventArgs e)
        {
            // intialized earlier
            if (!this.IsInitialized)
            {
                // Same initialization guard as the General tab.
                return;
            }

            // Selects the Start menu page and unchecks the other three tabs.
            this.tbGeneral.IsChecked = false;
            this.tbStartmenu.IsChecked = true;
            this.tbAbout.IsChecked = false;
            this.tbColors.IsChecked = false;
        }
        private void tbAbout_Checked(object sender, RoutedEventArgs e)
        {
            // intialized earlier
            if (!this.IsInitialized)
            {
                // Same initialization guard as the General tab.
                return;
            }

            // Selects the About page and unchecks the other three tabs.
            this.tbGeneral.IsChecked = false;
            this.tbStartmenu.IsChecked = false;
            this.tbAbout.IsChecked = true;
            this.tbColors.IsChecked = false;
        }
        private void tbColors_Checked(object sender, RoutedEventArgs e)
        {
            // intialized earlier
            if (!this.IsInitialized)
            {
                // Same initialization guard as the General tab.
                return;
            }

            // Selects the Colors page and unchecks the other three tabs.
            this.tbGeneral.IsChecked = false;
            this.tbStartmenu.IsChecked = false;
            this.tbAbout.IsChecked = false;
            this.tbColors.IsChecked = true;
        }

    }
}
