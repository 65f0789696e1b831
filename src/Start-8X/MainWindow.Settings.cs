/*
 * Applies a user's saved Start-menu settings from an XML file to the window. It loads
 * settingsXmlPath and takes the first user element. Each named setting in it is read either into a
 * field (bAutoUpdate, iRecentCount, the search flags, dTransparency, sColorValue and others) or
 * straight onto the visibility of buttons, expanders, list boxes and shutdown controls. Every read
 * sits in its own try/catch, so a missing, empty or malformed entry leaves only that one field or
 * control as it was, and the rest still load. After the reads, the method derives more UI state
 * from the flags it just set: context menus follow bMenusAndDrag, and the search box and result
 * lists follow bSearchPrograms and bSearchFiles. Those derived steps must stay after the reads
 * that feed them.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Xml;

namespace Start8X
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Reads the settings file and pushes its values onto fields and controls. It touches WPF
        /// elements directly, so it has to run on the window's UI thread after the named controls
        /// exist. Nothing is reset to a default first: any setting that can't be read keeps
        /// whatever value it had before the call. Calling it again after the file changes
        /// re-applies only the entries that parse.
        /// </summary>
        public void LoadXMLSettings()
        {
            // Starts as null so the variable is definitely assigned for the compiler after the
            // try/catch. If loading fails, the method returns before root is used.
            XmlElement root = null;
            try
            {
                XmlDocument xdoc = new XmlDocument();
                // A null resolver stops the parser from fetching external DTDs or entities that
                // the file refers to. Only the file's own content is parsed.
                xdoc.XmlResolver = null;
                // Load throws if the file is missing, locked or not well-formed XML. The catch
                // below then ends the whole method, so no field or control changes.
                xdoc.Load(settingsXmlPath);

                root = xdoc.DocumentElement;
                // GetElementsByTagName searches every descendant, not just direct children, so the
                // first user element at any depth is used. All later lookups are scoped to that
                // element, so same-named tags outside it are ignored. Where a tag appears more
                // than once inside it, the first in document order wins.
                root = (XmlElement)root.GetElementsByTagName("user")[0];
            }
            catch (System.Exception exc)
            {
                // Bails out on any failure to read the file or locate the user element, leaving
                // every setting as it already was.
                return;
            }

            #region Translation Dropdown
            try
            {
                XmlNodeList node;
                // The path stored here must be absolute. A relative path that File.Exists happens
                // to accept makes the Uri constructor throw, and the empty catch skips the
                // language change.
                node = root.GetElementsByTagName("comboLanguagePath");
                string sLanguagePath = node[0].InnerText;

                // Only an existing file replaces the translation source. A stale path keeps the
                // current TranslationDataSource instead of pointing the data provider at nothing.
                if (File.Exists(sLanguagePath))
                {
                    // FindResource throws if the resource key is absent from the window's
                    // resources, and that is also swallowed here. Setting Source makes the
                    // XmlDataProvider reload, so bindings to it pick up the new language.
                    XmlDataProvider xdp = (XmlDataProvider)this.FindResource("TranslationDataSource");
                    xdp.Source = new Uri(sLanguagePath, UriKind.Absolute);
                }
            }
            catch (System.Exception exc)
            {
            }
            #endregion
            #region General Options
            try
            {
                XmlNodeList node;
                // Every check* flag below follows the same rule: only the exact text "0" means
                // false, and anything else means true, including "1", "true" or an empty element.
                // Example: an InnerText of "" sets bAutoUpdate to true, not false.
                node = root.GetElementsByTagName("checkAutoUpdate");
                if (node[0].InnerText == "0")
                {
                    // If the checkAutoUpdate element is missing, node[0] yields no node, InnerText
                    // throws, and the catch leaves bAutoUpdate at its previous value.
                    bAutoUpdate = false;
                }
                else
                {
                    bAutoUpdate = true;
                }
            }
            catch (System.Exception exc)
            {

            }
            try
            {
                XmlNodeList node;
                node = root.GetElementsByTagName("comboProgramCountValue");
                // Convert.ToInt32 throws on non-numeric text or values outside the int range, so
                // "abc" or "99999999999" leaves iRecentCount unchanged. Example: "12" gives 12.
                // Negative numbers are accepted as they stand.
                iRecentCount = Convert.ToInt32(node[0].InnerText);
            }
            catch (System.Exception exc)
            {

            }
            try
            {
                XmlNodeList node;
                node = root.GetElementsByTagName("checkRecentPrograms");
                if (node[0].InnerText == "0")
                {
                    // Hidden rather than Collapsed, so the list box keeps its layout space and
                    // neighbouring elements do not move when recent programs are turned off.
                    listboxRecentPrograms.Visibility = Visibility.Hidden;
                }
                else
                {
                    listboxRecentPrograms.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {

            }
            #endregion
            #region Start Menu Options
            try
            {
                XmlNodeList node;
                // bSearchPrograms and bSearchFiles (set in the next block) are read again after
                // all settings are loaded. There they enable the search box and show or hide each
                // search header and result list.
                node = root.GetElementsByTagName("checkStart_SearchPrograms");
                if (node[0].InnerText == "0")
                {
                    bSearchPrograms = false;
                }
                else
                {
                    bSearchPrograms = true;
                }
            }
            catch (System.Exception exc)
            {
            }
            try
            {
                XmlNodeList node;
                node = root.GetElementsByTagName("checkStart_SearchLibraries");
                if (node[0].InnerText == "0")
                {
                    bSearchFiles = false;
                }
                else
                {
                    bSearchFiles = true;
                }
            }
            catch (System.Exception exc)
            {
            }
            try
            {
                XmlNodeList node;
                // Only stored in bUseLargeIcons here. No icon size changes inside this method.
                node = root.GetElementsByTagName("checkStart_BigIcons");
                if (node[0].InnerText == "0")
                {
                    bUseLargeIcons = false;
                }
                else
                {
                    bUseLargeIcons = true;
                }
            }
            catch (System.Exception exc)
            {
            }
            try
            {
                XmlNodeList node;
                node = root.GetElementsByTagName("checkStart_MenuDragDrop");
                // bMenusAndDrag drives the long block near the end of the method that shows or
                // hides every listed control's context menu. That block runs even if this read
                // fails, and then it uses the previous value.
                if (node[0].InnerText == "0")
                {
                    bMenusAndDrag = false;
                }
                else
                {
                    bMenusAndDrag = true;
                }
            }
            catch (System.Exception exc)
            {
            }
            try
            {
                XmlNodeList node;
                node = root.GetElementsByTagName("checkStart_SortAllPrograms");
                if (node[0].InnerText == "0")
                {
                    bSortPrograms = false;
                }
                else
                {
                    bSortPrograms = true;
                }
            }
            catch (System.Exception exc)
            {
            }
            try
            {
                XmlNodeList node;
                // Stored only. bOpenOnHover has no effect inside this method.
                node = root.GetElementsByTagName("checkStart_MouseOpenMenu");
                if (node[0].InnerText == "0")
                {
                    bOpenOnHover = false;
                }
                else
                {
                    bOpenOnHover = true;
                }
            }
            catch (System.Exception exc)
            {
            }
            try
            {
                // The user button's caption is set first, before any XML lookup, so the login name
                // is applied even when the settings below are missing and the block throws.
                btnMain_User.Content = Environment.UserName;
                XmlNodeList node;
                // The ShowNever keys have the opposite sense to the check* flags: only "1" hides
                // the button, and any other text shows it. Example: "0" or "" leaves btnMain_User
                // visible.
                node = root.GetElementsByTagName("checkStart_User_ShowNever");
                if (node[0].InnerText == "1")
                {
                    btnMain_User.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_User.Visibility = Visibility.Visible;
                }

                // The ShowMenu key uses the "0 hides" rule and controls ExpandPath_User,
                // separately from the button. The two reads share one try, so a missing ShowNever
                // element throws first and leaves ExpandPath_User untouched as well.
                node = root.GetElementsByTagName("checkStart_User_ShowMenu");
                if (node[0].InnerText == "0")
                {
                    ExpandPath_User.Visibility = Visibility.Hidden;
                }
                else
                {
                    ExpandPath_User.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {

            }
            try
            {
                XmlNodeList node;
                // Same pairing as the User entry: ShowNever ("1" hides) sets the button, and
                // ShowMenu ("0" hides) sets its ExpandPath element. A failure in the first read
                // skips the second.
                node = root.GetElementsByTagName("checkStart_Documents_ShowNever");
                if (node[0].InnerText == "1")
                {
                    btnMain_Documents.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_Documents.Visibility = Visibility.Visible;
                }
                node = root.GetElementsByTagName("checkStart_Documents_ShowMenu");
                if (node[0].InnerText == "0")
                {
                    ExpandPath_Documents.Visibility = Visibility.Hidden;
                }
                else
                {
                    ExpandPath_Documents.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {

            }
            try
            {
                XmlNodeList node;
                // Same ShowNever/ShowMenu pair for Pictures. Both reads must succeed in order for
                // both controls to update.
                node = root.GetElementsByTagName("checkStart_Pictures_ShowNever");
                if (node[0].InnerText == "1")
                {
                    btnMain_Pictures.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_Pictures.Visibility = Visibility.Visible;
                }
                node = root.GetElementsByTagName("checkStart_Pictures_ShowMenu");
                if (node[0].InnerText == "0")
                {
                    ExpandPath_Pictures.Visibility = Visibility.Hidden;
                }
                else
                {
                    ExpandPath_Pictures.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {

            }
            try
            {
                XmlNodeList node;
                // Same ShowNever/ShowMenu pair for Music.
                node = root.GetElementsByTagName("checkStart_Music_ShowNever");
                if (node[0].InnerText == "1")
                {
                    btnMain_Music.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_Music.Visibility = Visibility.Visible;
                }
                node = root.GetElementsByTagName("checkStart_Music_ShowMenu");
                if (node[0].InnerText == "0")
                {
                    ExpandPath_Music.Visibility = Visibility.Hidden;
                }
                else
                {
                    ExpandPath_Music.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {

            }
            try
            {
                XmlNodeList node;
                // Same ShowNever/ShowMenu pair for Videos.
                node = root.GetElementsByTagName("checkStart_Videos_ShowNever");
                if (node[0].InnerText == "1")
                {
                    btnMain_Videos.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_Videos.Visibility = Visibility.Visible;
                }
                node = root.GetElementsByTagName("checkStart_Videos_ShowMenu");
                if (node[0].InnerText == "0")
                {
                    ExpandPath_Videos.Visibility = Visibility.Hidden;
                }
                else
                {
                    ExpandPath_Videos.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {

            }
            try
            {
                XmlNodeList node;
                // Same ShowNever/ShowMenu pair for Downloads.
                node = root.GetElementsByTagName("checkStart_Downloads_ShowNever");
                if (node[0].InnerText == "1")
                {
                    btnMain_Downloads.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_Downloads.Visibility = Visibility.Visible;
                }
                node = root.GetElementsByTagName("checkStart_Downloads_ShowMenu");
                if (node[0].InnerText == "0")
                {
                    ExpandPath_Downloads.Visibility = Visibility.Hidden;
                }
                else
                {
                    ExpandPath_Downloads.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {

            }
            try
            {
                XmlNodeList node;
                // Same ShowNever/ShowMenu pair for TVRecords.
                node = root.GetElementsByTagName("checkStart_TVRecords_ShowNever");
                if (node[0].InnerText == "1")
                {
                    btnMain_TVRecords.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_TVRecords.Visibility = Visibility.Visible;
                }
                node = root.GetElementsByTagName("checkStart_TVRecords_ShowMenu");
                if (node[0].InnerText == "0")
                {
                    ExpandPath_TVRecords.Visibility = Visibility.Hidden;
                }
                else
                {
                    ExpandPath_TVRecords.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {

            }
            try
            {
                XmlNodeList node;
                // HomeGroup has a single check key with the "0 hides" rule, and no ExpandPath
                // element is touched for it.
                node = root.GetElementsByTagName("checkStart_HomeGroup");
                if (node[0].InnerText == "0")
                {
                    btnMain_HomeGroup.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_HomeGroup.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {

            }
            try
            {
                XmlNodeList node;
                // Same ShowNever/ShowMenu pair for Games.
                node = root.GetElementsByTagName("checkStart_Games_ShowNever");
                if (node[0].InnerText == "1")
                {
                    btnMain_Games.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_Games.Visibility = Visibility.Visible;
                }
                node = root.GetElementsByTagName("checkStart_Games_ShowMenu");
                if (node[0].InnerText == "0")
                {
                    ExpandPath_Games.Visibility = Visibility.Hidden;
                }
                else
                {
                    ExpandPath_Games.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {

            }
            try
            {
                XmlNodeList node;
                // Same ShowNever/ShowMenu pair for Favorites.
                node = root.GetElementsByTagName("checkStart_Favorites_ShowNever");
                if (node[0].InnerText == "1")
                {
                    btnMain_Favorites.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_Favorites.Visibility = Visibility.Visible;
                }
                node = root.GetElementsByTagName("checkStart_Favorites_ShowMenu");
                if (node[0].InnerText == "0")
                {
                    ExpandPath_Favorites.Visibility = Visibility.Hidden;
                }
                else
                {
                    ExpandPath_Favorites.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {

            }
            try
            {
                XmlNodeList node;
                // The key names use Recent, but the controls updated are btnMain_RecentDocuments
                // and ExpandPath_RecentDocuments.
                node = root.GetElementsByTagName("checkStart_Recent_ShowNever");
                if (node[0].InnerText == "1")
                {
                    btnMain_RecentDocuments.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_RecentDocuments.Visibility = Visibility.Visible;
                }
                node = root.GetElementsByTagName("checkStart_Recent_ShowMenu");
                if (node[0].InnerText == "0")
                {
                    ExpandPath_RecentDocuments.Visibility = Visibility.Hidden;
                }
                else
                {
                    ExpandPath_RecentDocuments.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {

            }
            try
            {
                XmlNodeList node;
                // Same ShowNever/ShowMenu pair for Computer.
                node = root.GetElementsByTagName("checkStart_Computer_ShowNever");
                if (node[0].InnerText == "1")
                {
                    btnMain_Computer.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_Computer.Visibility = Visibility.Visible;
                }
                node = root.GetElementsByTagName("checkStart_Computer_ShowMenu");
                if (node[0].InnerText == "0")
                {
                    ExpandPath_Computer.Visibility = Visibility.Hidden;
                }
                else
                {
                    ExpandPath_Computer.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {

            }
            try
            {
                XmlNodeList node;
                // Network, ConnectTo, Devices, DefaultPrograms and Help each use a single "0
                // hides" key with no expander.
                node = root.GetElementsByTagName("checkStart_Network");
                if (node[0].InnerText == "0")
                {
                    btnMain_Network.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_Network.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {

            }
            try
            {
                XmlNodeList node;
                node = root.GetElementsByTagName("checkStart_ConnectTo");
                if (node[0].InnerText == "0")
                {
                    btnMain_ConnectTo.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_ConnectTo.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {

            }
            try
            {
                XmlNodeList node;
                // Control Panel reads only its ShowNever key. There is no ShowMenu read for it.
                node = root.GetElementsByTagName("checkStart_Control_ShowNever");
                if (node[0].InnerText == "1")
                {
                    btnMain_ControlPanel.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_ControlPanel.Visibility = Visibility.Visible;
                }
                // ExpandPath_ControlPanel is hidden whatever the file says, but only once the
                // ShowNever read above succeeds. If that read throws, this line is skipped and the
                // expander keeps its previous state.
                ExpandPath_ControlPanel.Visibility = Visibility.Hidden;
            }
            catch (System.Exception exc)
            {

            }
            try
            {
                XmlNodeList node;
                node = root.GetElementsByTagName("checkStart_Devices");
                if (node[0].InnerText == "0")
                {
                    btnMain_Devices.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_Devices.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {

            }
            try
            {
                XmlNodeList node;
                // Same ShowNever/ShowMenu pair for AdminTools.
                node = root.GetElementsByTagName("checkStart_AdminTools_ShowNever");
                if (node[0].InnerText == "1")
                {
                    btnMain_AdminTools.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_AdminTools.Visibility = Visibility.Visible;
                }
                node = root.GetElementsByTagName("checkStart_AdminTools_ShowMenu");
                if (node[0].InnerText == "0")
                {
                    ExpandPath_AdminTools.Visibility = Visibility.Hidden;
                }
                else
                {
                    ExpandPath_AdminTools.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {

            }
            try
            {
                XmlNodeList node;
                node = root.GetElementsByTagName("checkStart_DefaultPrograms");
                if (node[0].InnerText == "0")
                {
                    btnMain_DefaultPrograms.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_DefaultPrograms.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {

            }
            try
            {
                XmlNodeList node;
                node = root.GetElementsByTagName("checkStart_Help");
                if (node[0].InnerText == "0")
                {
                    btnMain_Help.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_Help.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {

            }
            try
            {
                XmlNodeList node;
                // From here to the end of the Start Menu Options region, each entry is a single "0
                // hides" key for one button: Run, Personalize, Calculator, Notepad, Paint, Task
                // Manager, Regedit, CMD, MSCONFIG, Explorer, Remote Desktop and PC Info.
                node = root.GetElementsByTagName("checkStart_Run");
                if (node[0].InnerText == "0")
                {
                    btnMain_Run.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_Run.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {
            }
            try
            {
                XmlNodeList node;
                // The key is named ShowPersonalize and the control is btnMain_Personalize. The key
                // and control names in this run don't always share a form, so check both when
                // adding one.
                node = root.GetElementsByTagName("checkStart_ShowPersonalize");
                if (node[0].InnerText == "0")
                {
                    btnMain_Personalize.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_Personalize.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {
            }
            try
            {
                XmlNodeList node;
                node = root.GetElementsByTagName("checkStart_ShowCalculator");
                if (node[0].InnerText == "0")
                {
                    btnMain_Calculator.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_Calculator.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {
            }
            try
            {
                XmlNodeList node;
                node = root.GetElementsByTagName("checkStart_ShowNotepad");
                if (node[0].InnerText == "0")
                {
                    btnMain_Notepad.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_Notepad.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {
            }
            try
            {
                XmlNodeList node;
                node = root.GetElementsByTagName("checkStart_ShowPaint");
                if (node[0].InnerText == "0")
                {
                    btnMain_Paint.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_Paint.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {
            }
            try
            {
                XmlNodeList node;
                node = root.GetElementsByTagName("checkStart_ShowTaskmanager");
                if (node[0].InnerText == "0")
                {
                    btnMain_Taskmanager.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_Taskmanager.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {
            }
            try
            {
                XmlNodeList node;
                node = root.GetElementsByTagName("checkStart_ShowRegedit");
                if (node[0].InnerText == "0")
                {
                    btnMain_Regedit.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_Regedit.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {
            }
            try
            {
                XmlNodeList node;
                // Same single-key rule for btnMain_CMD.
                node = root.GetElementsByTagName("checkStart_ShowCMD");
                if (node[0].InnerText == "0")
                {
                    btnMain_CMD.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_CMD.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {
            }
            try
            {
                XmlNodeList node;
                node = root.GetElementsByTagName("checkStart_ShowMSCONFIG");
                if (node[0].InnerText == "0")
                {
                    btnMain_Msconfig.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_Msconfig.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {
            }
            try
            {
                XmlNodeList node;
                node = root.GetElementsByTagName("checkStart_ShowExplorer");
                if (node[0].InnerText == "0")
                {
                    btnMain_Explorer.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_Explorer.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {
            }
            try
            {
                XmlNodeList node;
                node = root.GetElementsByTagName("checkStart_ShowRemoteDesktop");
                if (node[0].InnerText == "0")
                {
                    btnMain_RemoteDesktop.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_RemoteDesktop.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {
            }
            try
            {
                XmlNodeList node;
                // Last single-key entry. PCInfo is the final button in this region.
                node = root.GetElementsByTagName("checkStart_ShowPCInfo");
                if (node[0].InnerText == "0")
                {
                    btnMain_PCInfo.Visibility = Visibility.Hidden;
                }
                else
                {
                    btnMain_PCInfo.Visibility = Visibility.Visible;
                }
            }
            catch (System.Exception exc)
            {
            }
            try
            {
                // Repeats the caption assignment from the User block, so the name is set even if
                // that earlier block threw before reaching its own assignment.
                btnMain_User.Content = Environment.UserName;
                XmlNodeList node;
                node = root.GetElementsByTagName("comboShutdown");
                // The value is parsed before any control is changed. Non-numeric or missing text
                // throws here and leaves the current shutdown layout intact instead of hiding
                // every button.
                int iShutdown = Convert.ToInt32(node[0].InnerText);
                // Resets to a known state before the switch: all seven direct buttons are hidden
                // and every matching context-menu entry is shown. The switch then exposes one
                // button and hides its duplicate in the menu, so the chosen action never appears
                // twice.
                btnSwitchUser.Visibility = Visibility.Hidden;
                btnLogOff.Visibility = Visibility.Hidden;
                btnLock.Visibility = Visibility.Hidden;
                btnRestart.Visibility = Visibility.Hidden;
                btnSleep.Visibility = Visibility.Hidden;
                btnHibernate.Visibility = Visibility.Hidden;
                btnShutdown.Visibility = Visibility.Hidden;
                cm_ShutDown_SwitchUser.Visibility = Visibility.Visible;
                cm_ShutDown_LogOff.Visibility = Visibility.Visible;
                cm_ShutDown_Lock.Visibility = Visibility.Visible;
                cm_ShutDown_Restart.Visibility = Visibility.Visible;
                cm_ShutDown_Sleep.Visibility = Visibility.Visible;
                cm_ShutDown_Hibernate.Visibility = Visibility.Visible;
                cm_ShutDown_Shutdown.Visibility = Visibility.Visible;
                // The separator is shown by default and hidden only for Restart (case 3), together
                // with the Restart menu entry.
                cm_ShutDown_SeparatorRestart.Visibility = Visibility.Visible;
                // The codes map by position: 0 Switch User, 1 Log Off, 2 Lock, 3 Restart, 4 Sleep,
                // 5 Hibernate, 6 Shut Down. A number outside 0–6 matches no case, so all seven
                // buttons stay hidden and every action is reachable only from the context menu.
                // Example: "6" shows btnShutdown and hides cm_ShutDown_Shutdown.
                switch (iShutdown)
                {
                    case 0:
                        btnSwitchUser.Visibility = Visibility.Visible;
                        cm_ShutDown_SwitchUser.Visibility = Visibility.Hidden;
                        break;
                    case 1:
                        btnLogOff.Visibility = Visibility.Visible;
                        cm_ShutDown_LogOff.Visibility = Visibility.Hidden;
                        break;
                    case 2:
                        btnLock.Visibility = Visibility.Visible;
                        cm_ShutDown_Lock.Visibility = Visibility.Hidden;
                        break;
                    case 3:
                        btnRestart.Visibility = Visibility.Visible;
                        cm_ShutDown_Restart.Visibility = Visibility.Hidden;
                        // Hides the separator along with the Restart entry. For every other choice
                        // the separator stays visible from the reset above.
                        cm_ShutDown_SeparatorRestart.Visibility = Visibility.Hidden;
                        break;
                    case 4:
                        btnSleep.Visibility = Visibility.Visible;
                        cm_ShutDown_Sleep.Visibility = Visibility.Hidden;
                        break;
                    case 5:
                        btnHibernate.Visibility = Visibility.Visible;
                        cm_ShutDown_Hibernate.Visibility = Visibility.Hidden;
                        break;
                    case 6:
                        btnShutdown.Visibility = Visibility.Visible;
                        cm_ShutDown_Shutdown.Visibility = Visibility.Hidden;
                        break;
                }
            }
            catch (System.Exception exc)
            { }
            #endregion
            // This block sits outside any try, so each listed control must already have a
            // ContextMenu assigned. A null ContextMenu on any of them throws out of the method and
            // skips every step after this point. It also uses bMenusAndDrag as it stands, whether
            // or not the read above succeeded.
            if (bMenusAndDrag == false)
            {
                // Hiding the ContextMenu itself, rather than clearing the property, keeps the menu
                // objects attached so the else branch can show them again on a later call.
                btnMain_User.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_Documents.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_Pictures.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_Music.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_Videos.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_TVRecords.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_Downloads.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_HomeGroup.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_Games.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_Favorites.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_RecentDocuments.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_Computer.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_Network.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_ConnectTo.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_ControlPanel.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_Devices.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_AdminTools.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_DefaultPrograms.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_Help.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_Run.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_Calculator.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_Notepad.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_Paint.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_Taskmanager.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_Regedit.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_CMD.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_PCInfo.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_Msconfig.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_Personalize.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_Explorer.ContextMenu.Visibility = Visibility.Hidden;
                btnMain_RemoteDesktop.ContextMenu.Visibility = Visibility.Hidden;
                // Besides the btnMain_* buttons, the same switch covers the user picture, the All
                // Programs and Back buttons, and the user, recent and search program list boxes.
                // listboxSearchFiles is not in either list.
                imgUserLogo.ContextMenu.Visibility = Visibility.Hidden;
                btnMenuAllPrograms.ContextMenu.Visibility = Visibility.Hidden;
                btnMenuBack.ContextMenu.Visibility = Visibility.Hidden;
                listboxUserPrograms.ContextMenu.Visibility = Visibility.Hidden;
                listboxRecentPrograms.ContextMenu.Visibility = Visibility.Hidden;
                listboxSearchPrograms.ContextMenu.Visibility = Visibility.Hidden;
            }
            else
            {
                // Mirror of the hidden list above. A control added to one branch must be added to
                // the other, or its menu keeps whatever state the last call left.
                btnMain_User.ContextMenu.Visibility = Visibility.Visible;
                btnMain_Documents.ContextMenu.Visibility = Visibility.Visible;
                btnMain_Pictures.ContextMenu.Visibility = Visibility.Visible;
                btnMain_Music.ContextMenu.Visibility = Visibility.Visible;
                btnMain_Videos.ContextMenu.Visibility = Visibility.Visible;
                btnMain_TVRecords.ContextMenu.Visibility = Visibility.Visible;
                btnMain_Downloads.ContextMenu.Visibility = Visibility.Visible;
                btnMain_HomeGroup.ContextMenu.Visibility = Visibility.Visible;
                btnMain_Games.ContextMenu.Visibility = Visibility.Visible;
                btnMain_Favorites.ContextMenu.Visibility = Visibility.Visible;
                btnMain_RecentDocuments.ContextMenu.Visibility = Visibility.Visible;
                btnMain_Computer.ContextMenu.Visibility = Visibility.Visible;
                btnMain_Network.ContextMenu.Visibility = Visibility.Visible;
                btnMain_ConnectTo.ContextMenu.Visibility = Visibility.Visible;
                btnMain_ControlPanel.ContextMenu.Visibility = Visibility.Visible;
                btnMain_Devices.ContextMenu.Visibility = Visibility.Visible;
                btnMain_AdminTools.ContextMenu.Visibility = Visibility.Visible;
                btnMain_DefaultPrograms.ContextMenu.Visibility = Visibility.Visible;
                btnMain_Help.ContextMenu.Visibility = Visibility.Visible;
                btnMain_Run.ContextMenu.Visibility = Visibility.Visible;
                btnMain_Calculator.ContextMenu.Visibility = Visibility.Visible;
                btnMain_Notepad.ContextMenu.Visibility = Visibility.Visible;
                btnMain_Paint.ContextMenu.Visibility = Visibility.Visible;
                btnMain_Taskmanager.ContextMenu.Visibility = Visibility.Visible;
                btnMain_Regedit.ContextMenu.Visibility = Visibility.Visible;
                btnMain_CMD.ContextMenu.Visibility = Visibility.Visible;
                btnMain_PCInfo.ContextMenu.Visibility = Visibility.Visible;
                btnMain_Msconfig.ContextMenu.Visibility = Visibility.Visible;
                btnMain_Personalize.ContextMenu.Visibility = Visibility.Visible;
                btnMain_Explorer.ContextMenu.Visibility = Visibility.Visible;
                btnMain_RemoteDesktop.ContextMenu.Visibility = Visibility.Visible;
                imgUserLogo.ContextMenu.Visibility = Visibility.Visible;
                btnMenuAllPrograms.ContextMenu.Visibility = Visibility.Visible;
                btnMenuBack.ContextMenu.Visibility = Visibility.Visible;
                listboxUserPrograms.ContextMenu.Visibility = Visibility.Visible;
                listboxRecentPrograms.ContextMenu.Visibility = Visibility.Visible;
                listboxSearchPrograms.ContextMenu.Visibility = Visibility.Visible;
            }
            // The search box is disabled only when both search kinds are off. If either flag is
            // true, typing stays possible.
            if ((bSearchPrograms == false) && (bSearchFiles == false))
            {
                textSearchString.IsEnabled = false;
            }
            else
            {
                textSearchString.IsEnabled = true;
            }
            // Each search kind shows or hides its own header and result list independently of the
            // text box. Example: programs on and files off leaves the box enabled but hides
            // headerSearchFiles and listboxSearchFiles.
            if (bSearchPrograms == false)
            {
                headerSearchPrograms.Visibility = Visibility.Hidden;
                listboxSearchPrograms.Visibility = Visibility.Hidden;
            }
            else
            {
                headerSearchPrograms.Visibility = Visibility.Visible;
                listboxSearchPrograms.Visibility = Visibility.Visible;
            }
            if (bSearchFiles == false)
            {
                headerSearchFiles.Visibility = Visibility.Hidden;
                listboxSearchFiles.Visibility = Visibility.Hidden;
            }
            else
            {
                headerSearchFiles.Visibility = Visibility.Visible;
                listboxSearchFiles.Visibility = Visibility.Visible;
            }
            try
            {
                XmlNodeList nodeTransparency;
                nodeTransparency = root.GetElementsByTagName("checkTransparency");
                // From here on, the reads check Count and an empty string first. A missing or
                // empty element is skipped without raising an exception, and only unparsable text
                // reaches the catch.
                if (nodeTransparency.Count >= 1)
                {
                    string sTransparency = nodeTransparency[0].InnerText;
                    if (sTransparency != null && sTransparency.Length > 0)
                    {
                        // The stored text must parse as an integer before IntToBool sees it, so
                        // "true" throws and is skipped. A true result hides the solid rectangle
                        // behind the menu, and false shows it.
                        if (IntToBool(Convert.ToInt32(sTransparency)))
                        {
                            rectSolid.Visibility = Visibility.Hidden;
                        }
                        else
                        {
                            rectSolid.Visibility = Visibility.Visible;
                        }
                    }
                }
            }
            catch (System.Exception exc)
            {
            }
            try
            {
                XmlNodeList nodeTransparencyVal;
                nodeTransparencyVal = root.GetElementsByTagName("sliderTransparency");
                if (nodeTransparencyVal.Count >= 1)
                {
                    string sTransparencyVal = nodeTransparencyVal[0].InnerText;
                    if (sTransparencyVal != null && sTransparencyVal.Length > 0)
                    {
                        // Turns a percentage into a fraction. Dividing by 100d forces
                        // floating-point division, since integer division would truncate. Example:
                        // "75" gives 0.75, while 75 / 100 with integer operands would give 0. No
                        // range check is made, so "150" yields 1.5 and "-10" yields -0.1.
                        dTransparency = Convert.ToInt32(sTransparencyVal) / 100d;
                    }
                }
            }
            catch (System.Exception exc)
            {
            }
            try
            {
                XmlNodeList nodeUseWindowColor;
                nodeUseWindowColor = root.GetElementsByTagName("checkUseWindowColor");
                if (nodeUseWindowColor.Count >= 1)
                {
                    string sUseWindowColor = nodeUseWindowColor[0].InnerText;
                    if (sUseWindowColor != null && sUseWindowColor.Length > 0)
                    {
                        // Only the bUseWindowColor field is set. No control changes here.
                        bUseWindowColor = IntToBool(Convert.ToInt32(sUseWindowColor));
                    }
                }
            }
            catch (System.Exception exc)
            {
            }
            try
            {
                XmlNodeList nodeColorPicker;
                nodeColorPicker = root.GetElementsByTagName("colorPicker");
                if (nodeColorPicker.Count >= 1)
                {
                    string sColor = nodeColorPicker[0].InnerText;
                    if (sColor != null && sColor.Length > 0)
                    {
                        // BrushConverter parses color text such as "#FF3366CC" or a named color
                        // like "Red" into a brush, which the code casts to SolidColorBrush. Text
                        // it can't parse throws, and the catch leaves sColorValue unchanged. The
                        // value is only stored and is not applied to any control in this method.
                        sColorValue = (SolidColorBrush)new BrushConverter().ConvertFrom(sColor);
                    }
                }
            }
            catch (System.Exception exc)
            {
            }
        }
    }
}
