/*
 * Runs the right column of the start menu and its power buttons. Each main button opens a folder,
 * shell location or program through OpenPath on click. On mouse enter it hands its folder to
 * MainBtn_MouseEnter, which builds a context menu of that folder's visible entries, or of the
 * drives, and starts timerMouseOverMainBtn. Mouse-leave handlers stop that timer and set
 * bMouseLeaveMainBtn, so that flag and currentBtnMenu track the pending hover menu. Context-menu
 * items open library views, show folder properties, write .url shortcuts onto the desktop or run
 * control panel and rundll32 commands. The shutdown button follows the same hover-timer pattern
 * with its own timer and flags, and failing actions are caught so the menu keeps running without a
 * message.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

/* The right side of the start menu and the power buttons.
 * Always try to catch exceptions, so that the program doesn't crash.
 */

namespace Start8X
{
    public partial class MainWindow : Window
    {
        #region Right-Panel-Helpers

        /// <summary>
        /// Identifier that DownloadsFolder hands to SHGetKnownFolderPath to look up the current
        /// user's Downloads path.
        /// </summary>
        private static readonly Guid FOLDERID_Downloads = new Guid("374DE290-123F-4565-9164-39C4925E467B");

        /// <summary>
        /// the downloads folder (no special folder of .NET knows it)
        /// </summary>
        private string DownloadsFolder()
        {
            // Only the out parameter is used, not the call's return value, and callers pass the
            // result straight on to OpenPath, MainBtn_MouseEnter, PutOnDesktop and
            // ShowFileProperties.
            string path = null;
            SHGetKnownFolderPath(FOLDERID_Downloads, 0, IntPtr.Zero, out path);
            return path;
        }

        /// <summary>
        /// Media Center records to "Recorded TV" in the public folder
        /// </summary>
        private string TVRecordsFolder()
        {
            // PUBLIC names the shared public profile, so for example C:\Users\Public gives
            // C:\Users\Public\Recorded TV; if the variable is not set, concatenating null yields
            // just \Recorded TV.
            return Environment.GetEnvironmentVariable("PUBLIC") + "\\Recorded TV";
        }

        /// <summary>
        /// start a program with arguments
        /// </summary>
        /// <param name="fileName">program to start</param>
        /// <param name="arguments">its arguments</param>
        private void RunCommand(string fileName, string arguments)
        {
            // Any failure to start the program, such as a file that cannot be found, is caught, so
            // power and control-panel commands never bring the menu down.
            try
            {
                Process.Start(fileName, arguments);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// put a shortcut on the desktop (an url file like the homepage shortcut of LoadUserList)
        /// </summary>
        /// <param name="target">folder or shell folder (shell:...)</param>
        /// <param name="name">name of the shortcut, the display name of the folder if null</param>
        private void PutOnDesktop(string target, string name = null)
        {
            // The display-name lookup, the Uri parse and the write share one try, so a null or
            // unparsable target or a failed write leaves no shortcut and shows no message.
            try
            {
                // Folder callers leave name null so the shortcut is named after the folder's shell
                // display name; the Control Panel item passes its own name and skips this lookup.
                if (name == null)
                    name = GetDisplayName(target);

                string content = "[{000214A0-0000-0000-C000-000000000046}]\r\nProp3=19,2\r\n[InternetShortcut]\r\nURL=" + new Uri(target).AbsoluteUri + "\r\nIDList=\r\n";

                // The file lands in the user's desktop directory as name plus .url; WriteAllText
                // replaces an existing shortcut of the same name, and a name with characters not
                // allowed in file names makes the write fail into the catch.
                File.WriteAllText(System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), name + ".url"), content);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// entering a main button closes the menu of the button before;
        /// a button shown as menu fills currentBtnMenu with the entries of its folder
        /// and the timer opens it
        /// </summary>
        /// <param name="button">the main button</param>
        /// <param name="expandPath">its arrow, visible if it is shown as menu (null: no menu)</param>
        /// <param name="folder">its folder, null for the drives (computer)</param>
        private void MainBtn_MouseEnter(Button button, System.Windows.Shapes.Path expandPath, string folder)
        {
            // With hover-opening turned off, entering a button neither closes a pending menu nor
            // builds a new one.
            if (!this.bOpenOnHover)
                return;

            // Stopping first keeps a timer started for the previous button from firing while its
            // menu is being replaced.
            timerMouseOverMainBtn.Stop();
            // The previous button's menu is closed and dropped, so every early return below leaves
            // no menu pending.
            if (currentBtnMenu != null)
                currentBtnMenu.IsOpen = false;
            currentBtnMenu = null;

            // bMainBtnSwitched is one-shot: it is cleared and only this single entry is skipped,
            // and returning here also leaves bMouseLeaveMainBtn as it was.
            if (bMainBtnSwitched == true)
            {
                // prevent the closed menu from opening again
                bMainBtnSwitched = false;
                return;
            }
            // Buttons without an arrow, or whose arrow is hidden, get no hover menu and only act
            // on click.
            if (expandPath == null || expandPath.Visibility != Visibility.Visible)
                return;

            try
            {
                // The new menu is tied to the button and opens to its right side.
                currentBtnMenu = new ContextMenu();
                currentBtnMenu.PlacementTarget = button;
                currentBtnMenu.Placement = PlacementMode.Right;

                // A null folder stands for the drive list: each drive's root name, for example
                // C:\, serves as both the header and the path opened on click.
                if (folder == null)
                {
                    foreach (DriveInfo drive in DriveInfo.GetDrives())
                        AddBtnMenuItem(drive.Name, drive.Name);
                }
                else
                {
                    // Only the top level of the folder is listed, files and subfolders alike; an
                    // empty folder still produces a menu, with no items, and starts the timer.
                    foreach (FileSystemInfo entry in new DirectoryInfo(folder).GetFileSystemInfos())
                    {
                        // skip hidden and system
                        if (entry.Attributes.HasFlag(FileAttributes.Hidden) || entry.Attributes.HasFlag(FileAttributes.System))
                            continue;

                        // The header is the shell display name while the Tag keeps the full path
                        // for OpenPath.
                        AddBtnMenuItem(GetDisplayName(entry.FullName), entry.FullName);
                    }
                }

                // The timer starts only after the whole menu is filled, so a folder that cannot be
                // read never leaves a pending menu.
                timerMouseOverMainBtn.Start();
            }
            catch (Exception ex)
            {
                // A missing folder, for example a null Downloads path or an absent Recorded TV
                // folder, or an access error drops the half-built menu before the timer was
                // started.
                currentBtnMenu = null;
            }
            // Reached after both success and a caught failure, marking that the pointer is over a
            // main button again.
            bMouseLeaveMainBtn = false;
        }

        /// <summary>
        /// Appends to currentBtnMenu, so it may only be called after MainBtn_MouseEnter has created
        /// that menu.
        /// </summary>
        private void AddBtnMenuItem(string header, string path)
        {
            MenuItem item = new MenuItem();
            item.Header = header;
            item.Tag = path;
            item.Click += new RoutedEventHandler(currentBtnMenu_Item_Click);
            currentBtnMenu.Items.Add(item);
        }

        private void currentBtnMenu_Item_Click(object sender, RoutedEventArgs e)
        {
            // The Tag holds the path AddBtnMenuItem stored for the item, either a drive root or a
            // full file system path.
            OpenPath(((MenuItem)sender).Tag.ToString());
        }

        /// <summary>
        /// Every main button's MouseLeave forwards here, so leaving any button cancels a hover menu
        /// that has not opened yet.
        /// </summary>
        private void rightPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            // don't open the menu, the mouse left
            timerMouseOverMainBtn.Stop();
            // The flag is reset to false only in MainBtn_MouseEnter when the pointer enters a main
            // button again.
            bMouseLeaveMainBtn = true;
        }

        #endregion Right-Panel-Helpers

        #region Main-Buttons
        /// <summary>
        /// Each main button is a triple: Click opens its target, MouseEnter passes the button, its
        /// arrow and the folder to list, and MouseLeave forwards to rightPanel_MouseLeave.
        /// </summary>
        private void btnMain_User_Click(object sender, RoutedEventArgs e)
        {
            OpenPath(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
        }

        private void btnMain_User_MouseEnter(object sender, MouseEventArgs e)
        {
            // The hover menu lists the same UserProfile folder that a click opens.
            MainBtn_MouseEnter(btnMain_User, ExpandPath_User, Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
        }

        private void btnMain_User_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_Documents_Click(object sender, RoutedEventArgs e)
        {
            // Documents, Pictures, Music and Videos below follow the same pattern with their own
            // special folders.
            OpenPath(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
        }

        private void btnMain_Documents_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBtn_MouseEnter(btnMain_Documents, ExpandPath_Documents, Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
        }

        private void btnMain_Documents_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_Pictures_Click(object sender, RoutedEventArgs e)
        {
            OpenPath(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
        }

        private void btnMain_Pictures_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBtn_MouseEnter(btnMain_Pictures, ExpandPath_Pictures, Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
        }

        private void btnMain_Pictures_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_Music_Click(object sender, RoutedEventArgs e)
        {
            OpenPath(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic));
        }

        private void btnMain_Music_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBtn_MouseEnter(btnMain_Music, ExpandPath_Music, Environment.GetFolderPath(Environment.SpecialFolder.MyMusic));
        }

        private void btnMain_Music_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_Videos_Click(object sender, RoutedEventArgs e)
        {
            OpenPath(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos));
        }

        private void btnMain_Videos_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBtn_MouseEnter(btnMain_Videos, ExpandPath_Videos, Environment.GetFolderPath(Environment.SpecialFolder.MyVideos));
        }

        private void btnMain_Videos_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_TVRecords_Click(object sender, RoutedEventArgs e)
        {
            // The Recorded TV path is rebuilt from PUBLIC on every click and hover.
            OpenPath(TVRecordsFolder());
        }

        private void btnMain_TVRecords_MouseEnter(object sender, MouseEventArgs e)
        {
            // If Recorded TV does not exist, the listing in MainBtn_MouseEnter throws and its
            // catch leaves no menu.
            MainBtn_MouseEnter(btnMain_TVRecords, ExpandPath_TVRecords, TVRecordsFolder());
        }

        private void btnMain_TVRecords_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_Downloads_Click(object sender, RoutedEventArgs e)
        {
            OpenPath(DownloadsFolder());
        }

        private void btnMain_Downloads_MouseEnter(object sender, MouseEventArgs e)
        {
            // DownloadsFolder calls SHGetKnownFolderPath again on every hover as well as every
            // click.
            MainBtn_MouseEnter(btnMain_Downloads, ExpandPath_Downloads, DownloadsFolder());
        }

        private void btnMain_Downloads_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_HomeGroup_Click(object sender, RoutedEventArgs e)
        {
            OpenPath("shell:HomeGroupFolder");
        }

        private void btnMain_HomeGroup_MouseEnter(object sender, MouseEventArgs e)
        {
            // HomeGroup passes no arrow and no folder, so it opens no hover menu, though entering
            // it still closes another button's menu.
            MainBtn_MouseEnter(btnMain_HomeGroup, null, null);
        }

        private void btnMain_HomeGroup_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_Games_Click(object sender, RoutedEventArgs e)
        {
            // Click opens the Games shell folder, but the hover menu lists a Games folder under
            // the all-users Start Menu programs, a different location.
            OpenPath("shell:Games");
        }

        private void btnMain_Games_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBtn_MouseEnter(btnMain_Games, ExpandPath_Games, System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms), "Games"));
        }

        private void btnMain_Games_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_Favorites_Click(object sender, RoutedEventArgs e)
        {
            OpenPath(Environment.GetFolderPath(Environment.SpecialFolder.Favorites));
        }

        private void btnMain_Favorites_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBtn_MouseEnter(btnMain_Favorites, ExpandPath_Favorites, Environment.GetFolderPath(Environment.SpecialFolder.Favorites));
        }

        private void btnMain_Favorites_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_RecentDocuments_Click(object sender, RoutedEventArgs e)
        {
            // Click and hover both use the Recent folder, whose entries the Clear item below
            // deletes.
            OpenPath(Environment.GetFolderPath(Environment.SpecialFolder.Recent));
        }

        private void btnMain_RecentDocuments_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBtn_MouseEnter(btnMain_RecentDocuments, ExpandPath_RecentDocuments, Environment.GetFolderPath(Environment.SpecialFolder.Recent));
        }

        private void btnMain_RecentDocuments_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_Computer_Click(object sender, RoutedEventArgs e)
        {
            OpenPath("shell:MyComputerFolder");
        }

        private void btnMain_Computer_MouseEnter(object sender, MouseEventArgs e)
        {
            // A real arrow with a null folder makes MainBtn_MouseEnter list the drives instead of
            // folder contents.
            MainBtn_MouseEnter(btnMain_Computer, ExpandPath_Computer, null);
        }

        private void btnMain_Computer_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_Network_Click(object sender, RoutedEventArgs e)
        {
            OpenPath("shell:NetworkPlacesFolder");
        }

        private void btnMain_Network_MouseEnter(object sender, MouseEventArgs e)
        {
            // Buttons from here on mostly pass a null arrow, so they never open a hover menu.
            MainBtn_MouseEnter(btnMain_Network, null, null);
        }

        private void btnMain_Network_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_ConnectTo_Click(object sender, RoutedEventArgs e)
        {
            OpenPath("shell:ConnectionsFolder");
        }

        private void btnMain_ConnectTo_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBtn_MouseEnter(btnMain_ConnectTo, null, null);
        }

        private void btnMain_ConnectTo_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_ControlPanel_Click(object sender, RoutedEventArgs e)
        {
            OpenPath("shell:ControlPanelFolder");
        }

        private void btnMain_ControlPanel_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBtn_MouseEnter(btnMain_ControlPanel, null, null);
        }

        private void btnMain_ControlPanel_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_Devices_Click(object sender, RoutedEventArgs e)
        {
            // A shell::: target opens a shell object by its class identifier through OpenPath.
            OpenPath("shell:::{A8A91A66-3A7D-4424-8D24-04E180695C7A}");
        }

        private void btnMain_Devices_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBtn_MouseEnter(btnMain_Devices, null, null);
        }

        private void btnMain_Devices_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_AdminTools_Click(object sender, RoutedEventArgs e)
        {
            // The administrative tools folder is the all-users one, both for click and for the
            // hover menu.
            OpenPath(Environment.GetFolderPath(Environment.SpecialFolder.CommonAdminTools));
        }

        private void btnMain_AdminTools_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBtn_MouseEnter(btnMain_AdminTools, ExpandPath_AdminTools, Environment.GetFolderPath(Environment.SpecialFolder.CommonAdminTools));
        }

        private void btnMain_AdminTools_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_DefaultPrograms_Click(object sender, RoutedEventArgs e)
        {
            OpenPath("shell:::{17CD9488-1228-4B2F-88CE-4298E93E0966}");
        }

        private void btnMain_DefaultPrograms_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBtn_MouseEnter(btnMain_DefaultPrograms, null, null);
        }

        private void btnMain_DefaultPrograms_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_Help_Click(object sender, RoutedEventArgs e)
        {
            OpenPath("HelpPane.exe");
        }

        private void btnMain_Help_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBtn_MouseEnter(btnMain_Help, null, null);
        }

        private void btnMain_Help_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_Run_Click(object sender, RoutedEventArgs e)
        {
            OpenPath("shell:::{2559A1F3-21D7-11D4-BDAF-00C04F60B9F0}");
        }

        private void btnMain_Run_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBtn_MouseEnter(btnMain_Run, null, null);
        }

        private void btnMain_Run_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_Calculator_Click(object sender, RoutedEventArgs e)
        {
            // Program buttons pass a bare executable name to OpenPath instead of a folder.
            OpenPath("calc.exe");
        }

        private void btnMain_Calculator_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBtn_MouseEnter(btnMain_Calculator, null, null);
        }

        private void btnMain_Calculator_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_Notepad_Click(object sender, RoutedEventArgs e)
        {
            OpenPath("notepad.exe");
        }

        private void btnMain_Notepad_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBtn_MouseEnter(btnMain_Notepad, null, null);
        }

        private void btnMain_Notepad_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_Paint_Click(object sender, RoutedEventArgs e)
        {
            OpenPath("mspaint.exe");
        }

        private void btnMain_Paint_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBtn_MouseEnter(btnMain_Paint, null, null);
        }

        private void btnMain_Paint_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_Taskmanager_Click(object sender, RoutedEventArgs e)
        {
            OpenPath("taskmgr.exe");
        }

        private void btnMain_Taskmanager_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBtn_MouseEnter(btnMain_Taskmanager, null, null);
        }

        private void btnMain_Taskmanager_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_Regedit_Click(object sender, RoutedEventArgs e)
        {
            OpenPath("regedit.exe");
        }

        private void btnMain_Regedit_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBtn_MouseEnter(btnMain_Regedit, null, null);
        }

        private void btnMain_Regedit_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_CMD_Click(object sender, RoutedEventArgs e)
        {
            OpenPath("cmd.exe");
        }

        private void btnMain_CMD_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBtn_MouseEnter(btnMain_CMD, null, null);
        }

        private void btnMain_CMD_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_PCInfo_Click(object sender, RoutedEventArgs e)
        {
            OpenPath("msinfo32.exe");
        }

        private void btnMain_PCInfo_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBtn_MouseEnter(btnMain_PCInfo, null, null);
        }

        private void btnMain_PCInfo_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_Msconfig_Click(object sender, RoutedEventArgs e)
        {
            OpenPath("msconfig.exe");
        }

        private void btnMain_Msconfig_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBtn_MouseEnter(btnMain_Msconfig, null, null);
        }

        private void btnMain_Msconfig_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_Personalize_Click(object sender, RoutedEventArgs e)
        {
            // Windows 10 has its settings page
            if (bWin10)
                OpenPath("ms-settings:personalization");
            else
                OpenPath("shell:::{ED834ED6-4B5A-4BFE-8F11-A626DCB6A921}");
        }

        private void btnMain_Personalize_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBtn_MouseEnter(btnMain_Personalize, null, null);
        }

        private void btnMain_Personalize_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_Explorer_Click(object sender, RoutedEventArgs e)
        {
            OpenPath("explorer.exe");
        }

        private void btnMain_Explorer_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBtn_MouseEnter(btnMain_Explorer, null, null);
        }

        private void btnMain_Explorer_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        private void btnMain_RemoteDesktop_Click(object sender, RoutedEventArgs e)
        {
            OpenPath("mstsc.exe");
        }

        private void btnMain_RemoteDesktop_MouseEnter(object sender, MouseEventArgs e)
        {
            MainBtn_MouseEnter(btnMain_RemoteDesktop, null, null);
        }

        private void btnMain_RemoteDesktop_MouseLeave(object sender, MouseEventArgs e)
        {
            rightPanel_MouseLeave(sender, e);
        }

        #endregion Main-Buttons

        #region Right-Panel-Contextmenu

        /// <summary>
        /// Library items open the shell library view, OnDesktop items write a .url shortcut and
        /// Properties items show the shell properties dialog of the folder the main button opens.
        /// </summary>
        private void cm_RightPanel_User_Library_Click(object sender, RoutedEventArgs e)
        {
            OpenPath("shell:Libraries");
        }

        private void cm_RightPanel_User_OnDesktop_Click(object sender, RoutedEventArgs e)
        {
            // No name is passed, so the shortcut takes the display name of the profile folder.
            PutOnDesktop(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));
        }

        private void cm_RightPanel_Documents_Library_Click(object sender, RoutedEventArgs e)
        {
            OpenPath("shell:DocumentsLibrary");
        }

        private void cm_RightPanel_Documents_OnDesktop_Click(object sender, RoutedEventArgs e)
        {
            PutOnDesktop(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
        }

        private void cm_RightPanel_Documents_Properties_Click(object sender, RoutedEventArgs e)
        {
            ShellLinkLib.FileProperties.ShowFileProperties(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
        }

        private void cm_RightPanel_Pictures_Library_Click(object sender, RoutedEventArgs e)
        {
            OpenPath("shell:PicturesLibrary");
        }

        private void cm_RightPanel_Pictures_OnDesktop_Click(object sender, RoutedEventArgs e)
        {
            PutOnDesktop(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
        }

        private void cm_RightPanel_Pictures_Properties_Click(object sender, RoutedEventArgs e)
        {
            ShellLinkLib.FileProperties.ShowFileProperties(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures));
        }

        private void cm_RightPanel_Music_Library_Click(object sender, RoutedEventArgs e)
        {
            OpenPath("shell:MusicLibrary");
        }

        private void cm_RightPanel_Music_OnDesktop_Click(object sender, RoutedEventArgs e)
        {
            PutOnDesktop(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic));
        }

        private void cm_RightPanel_Music_Properties_Click(object sender, RoutedEventArgs e)
        {
            ShellLinkLib.FileProperties.ShowFileProperties(Environment.GetFolderPath(Environment.SpecialFolder.MyMusic));
        }

        private void cm_RightPanel_Videos_Library_Click(object sender, RoutedEventArgs e)
        {
            OpenPath("shell:VideosLibrary");
        }

        private void cm_RightPanel_Videos_OnDesktop_Click(object sender, RoutedEventArgs e)
        {
            PutOnDesktop(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos));
        }

        private void cm_RightPanel_Videos_Properties_Click(object sender, RoutedEventArgs e)
        {
            ShellLinkLib.FileProperties.ShowFileProperties(Environment.GetFolderPath(Environment.SpecialFolder.MyVideos));
        }

        private void cm_RightPanel_TVRecords_Library_Click(object sender, RoutedEventArgs e)
        {
            // The Recorded TV library view is opened by shell name, independent of
            // TVRecordsFolder.
            OpenPath("shell:RecordedTVLibrary");
        }

        private void cm_RightPanel_TVRecords_OnDesktop_Click(object sender, RoutedEventArgs e)
        {
            PutOnDesktop(TVRecordsFolder());
        }

        private void cm_RightPanel_TVRecords_Properties_Click(object sender, RoutedEventArgs e)
        {
            // ShowFileProperties gets the built path even when that folder does not exist.
            ShellLinkLib.FileProperties.ShowFileProperties(TVRecordsFolder());
        }

        private void cm_RightPanel_Downloads_OnDesktop_Click(object sender, RoutedEventArgs e)
        {
            PutOnDesktop(DownloadsFolder());
        }

        private void cm_RightPanel_Downloads_Properties_Click(object sender, RoutedEventArgs e)
        {
            // Whatever DownloadsFolder returns, including null, is handed on unchanged.
            ShellLinkLib.FileProperties.ShowFileProperties(DownloadsFolder());
        }

        private void cm_RightPanel_HomegroupSettings_Click(object sender, RoutedEventArgs e)
        {
            // control.exe /name opens a Control Panel item by its canonical name.
            RunCommand("control.exe", "/name Microsoft.HomeGroup");
        }

        private void cm_RightPanel_Favorites_Properties_Click(object sender, RoutedEventArgs e)
        {
            ShellLinkLib.FileProperties.ShowFileProperties(Environment.GetFolderPath(Environment.SpecialFolder.Favorites));
        }

        private void cm_RightPanel_RecentDocuments_Clear_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only files at the top level of the Recent folder are deleted, subfolders stay;
                // the outer catch covers a folder that cannot be listed, in which case nothing is
                // deleted.
                foreach (FileInfo file in new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Recent)).GetFiles())
                {
                    // skip hidden and system (desktop.ini)
                    if (file.Attributes.HasFlag(FileAttributes.Hidden) || file.Attributes.HasFlag(FileAttributes.System))
                        continue;

                    // an entry in use stays; the others are deleted
                    try
                    {
                        file.Delete();
                    }
                    catch (Exception ex)
                    {
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void cm_RightPanel_RecentDocuments_Properties_Click(object sender, RoutedEventArgs e)
        {
            ShellLinkLib.FileProperties.ShowFileProperties(Environment.GetFolderPath(Environment.SpecialFolder.Recent));
        }

        private void cm_RightPanel_Computer_Manage_Click(object sender, RoutedEventArgs e)
        {
            // OpenPath is called here with true as its second argument, as the command prompt
            // administrator item below is, unlike the one-argument calls.
            OpenPath("compmgmt.msc", true);
        }

        private void cm_RightPanel_Netdrive_Connect_Click(object sender, RoutedEventArgs e)
        {
            // rundll32 runs the shell32 entry point with Connect here and Disconnect in the next
            // item; both go through RunCommand, so a failure is silent.
            RunCommand("rundll32.exe", "shell32.dll,SHHelpShortcuts_RunDLL Connect");
        }

        private void cm_RightPanel_Netdrive_Disconnect_Click(object sender, RoutedEventArgs e)
        {
            RunCommand("rundll32.exe", "shell32.dll,SHHelpShortcuts_RunDLL Disconnect");
        }

        private void cm_RightPanel_Computer_Properties_Click(object sender, RoutedEventArgs e)
        {
            RunCommand("control.exe", "/name Microsoft.System");
        }

        private void cm_RightPanel_Network_Properties_Click(object sender, RoutedEventArgs e)
        {
            RunCommand("control.exe", "/name Microsoft.NetworkAndSharingCenter");
        }

        private void cm_RightPanel_ControlPanel_OnDesktop_Click(object sender, RoutedEventArgs e)
        {
            // The explicit name skips GetDisplayName, so the file is written as Control Panel.url.
            PutOnDesktop("shell:ControlPanelFolder", "Control Panel");
        }

        private void cm_RightPanel_CMD_AsAdmin_Click(object sender, RoutedEventArgs e)
        {
            OpenPath("cmd.exe", true);
        }

        #endregion Right-Panel-Contextmenu

        #region Shutdown

        /// <summary>
        /// Windows Forms SetSuspendState is called with force and disableWakeEvent both false; any
        /// exception is swallowed like the other power actions.
        /// </summary>
        private void SetSuspendState(System.Windows.Forms.PowerState state)
        {
            try
            {
                System.Windows.Forms.Application.SetSuspendState(state, false, false);
            }
            catch (Exception ex)
            {
            }
        }

        private void btnShutdown_Click(object sender, RoutedEventArgs e)
        {
            // shutdown.exe /s shuts down and /r restarts, both with /t 0 for no countdown; /l
            // below logs off at once.
            RunCommand("shutdown.exe", "/s /t 0");
        }

        private void btnRestart_Click(object sender, RoutedEventArgs e)
        {
            RunCommand("shutdown.exe", "/r /t 0");
        }

        private void btnLogOff_Click(object sender, RoutedEventArgs e)
        {
            RunCommand("shutdown.exe", "/l");
        }

        private void btnLock_Click(object sender, RoutedEventArgs e)
        {
            // rundll32 runs user32's LockWorkStation in a separate process.
            RunCommand("rundll32.exe", "user32.dll,LockWorkStation");
        }

        private void btnSleep_Click(object sender, RoutedEventArgs e)
        {
            SetSuspendState(System.Windows.Forms.PowerState.Suspend);
        }

        private void btnHibernate_Click(object sender, RoutedEventArgs e)
        {
            SetSuspendState(System.Windows.Forms.PowerState.Hibernate);
        }

        /// <summary>
        /// The try only catches exceptions thrown by the native call; its return value is not used.
        /// </summary>
        private void btnSwitchUser_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // disconnect this session (current server, current session), Windows shows the users
                WTSDisconnectSession(IntPtr.Zero, -1, false);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The shutdown context-menu items only forward to the matching button handlers, so each
        /// action is defined once.
        /// </summary>
        private void cm_ShutDown_SwitchUser_Click(object sender, RoutedEventArgs e)
        {
            btnSwitchUser_Click(sender, e);
        }

        private void cm_ShutDown_LogOff_Click(object sender, RoutedEventArgs e)
        {
            btnLogOff_Click(sender, e);
        }

        private void cm_ShutDown_Lock_Click(object sender, RoutedEventArgs e)
        {
            btnLock_Click(sender, e);
        }

        private void cm_ShutDown_Restart_Click(object sender, RoutedEventArgs e)
        {
            btnRestart_Click(sender, e);
        }

        private void cm_ShutDown_Sleep_Click(object sender, RoutedEventArgs e)
        {
            btnSleep_Click(sender, e);
        }

        private void cm_ShutDown_Hibernate_Click(object sender, RoutedEventArgs e)
        {
            btnHibernate_Click(sender, e);
        }

        private void cm_ShutDown_Shutdown_Click(object sender, RoutedEventArgs e)
        {
            btnShutdown_Click(sender, e);
        }

        private void btnShutdownMenu_Click(object sender, RoutedEventArgs e)
        {
            // A ContextMenu opened by setting IsOpen has no placement target of its own, so the
            // button is set first to place the menu against it.
            btnShutdownMenu.ContextMenu.PlacementTarget = btnShutdownMenu;
            btnShutdownMenu.ContextMenu.IsOpen = true;
        }

        private void btnShutdownMenu_MouseEnter(object sender, MouseEventArgs e)
        {
            // Same hover gate as the main buttons: with hover-opening off, no timer is started.
            if (!this.bOpenOnHover)
                return;
            // bShutdownSwitched is one-shot like bMainBtnSwitched: it is cleared, only this entry
            // is skipped and bMouseLeaveShutdown keeps its value.
            if (bShutdownSwitched == true)
            {
                // prevent the closed menu from opening again
                bShutdownSwitched = false;
                return;
            }
            // No menu is built here; only the shutdown timer starts and the leave flag is cleared.
            timerMouseOverShutdown.Start();
            bMouseLeaveShutdown = false;
        }

        private void btnShutdownMenu_MouseLeave(object sender, MouseEventArgs e)
        {
            // Leaving stops a pending hover-open and records that the pointer is gone.
            timerMouseOverShutdown.Stop();
            bMouseLeaveShutdown = true;
        }

        private void btnShutdownMenu_LostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus cancels a pending hover-open as well, but leaves bMouseLeaveShutdown
            // unchanged.
            timerMouseOverShutdown.Stop();
        }

        #endregion Shutdown
    }
}
