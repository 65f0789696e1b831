/*
 * Attaches MainWindow's event handlers to the window itself and to its controls: the left panel
 * lists, the folder tree, the search results, the menu buttons, the right-panel shortcuts and
 * tools, the shutdown controls and the user picture. ConnectLayoutEvents does all of the wiring,
 * partly with direct += subscriptions and partly through two helpers. HookButton attaches a click
 * handler and two hover handlers to a button. HookContextMenu hands its handlers, in order, to the
 * MenuItem entries of an element's context menu. Each subscription appends a handler, so running
 * the wiring a second time would make every handler fire twice per event.
 */
using System.Drawing.Drawing2D;
using System.Management;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Effects;
using System.Windows.Threading;

namespace Start8X
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Subscribes every handler in one pass. The named controls must already exist when this
        /// runs: the helpers skip a null control, but the direct += lines would throw a
        /// NullReferenceException on a null field.
        /// </summary>
        private void ConnectLayoutEvents()
        {
            // Window
            Loaded += Window_Loaded;
            Deactivated += Window_Deactivated;
            Activated += Window_Activated;
            GotFocus += Window_GotFocus;
            SizeChanged += Window_SizeChanged;
            LostFocus += Window_LostFocus;
            Closing += Window_Closing;

            // The same settings handler is also reused further down for the Properties entries of
            // both program-button context menus.
            MenuItemSettings.Click += MenuItemSettings_Click;

            // Left panel
            leftBackground.Drop += leftBackground_Drop;
            // DragOver is raised again and again while a drag moves across the element, not just
            // once on entry, so the handler wired here runs on every move.
            leftBackground.DragOver += leftBackground_DragEnter;

            listboxUserPrograms.Drop += listboxUserPrograms_Drop;
            listboxUserPrograms.DragOver += listboxUserPrograms_DragEnter;
            listboxUserPrograms.SelectionChanged += listboxUserPrograms_SelectionChanged;
            cm_UserList_Open.Click += cm_UserList_Open_Click;
            cm_UserList_OpenAsAdmin.Click += cm_UserList_OpenAsAdmin_Click;
            cm_UserList_RemoveItem.Click += cm_UserList_RemoveItem_Click;
            cm_UserList_Properties.Click += cm_UserList_Properties_Click;

            listboxRecentPrograms.Drop += listboxRecentPrograms_Drop;
            listboxRecentPrograms.DragOver += listboxRecentPrograms_DragEnter;
            listboxRecentPrograms.SelectionChanged += listboxRecentPrograms_SelectionChanged;
            cm_RecentList_Open.Click += cm_RecentList_Open_Click;
            cm_RecentList_OpenAsAdmin.Click += cm_RecentList_OpenAsAdmin_Click;
            cm_RecentList_RemoveItem.Click += cm_RecentList_RemoveItem_Click;
            cm_RecentList_Clear.Click += cm_RecentList_Clear_Click;
            cm_RecentList_Properties.Click += cm_RecentList_Properties_Click;

            // The folder tree reacts to selection changes and to left and right mouse-button
            // releases separately. A click that changes the selection can therefore raise both the
            // selection handler and the click handler.
            foldersItem.SelectedItemChanged += foldersItem_SelectedItemChanged;
            foldersItem.MouseLeftButtonUp += foldersItem_Click;
            foldersItem.MouseRightButtonUp += foldersItem_RightClick;

            // Search results
            scrollSearch.PreviewMouseWheel += scrollSearch_PreviewMouseWheel;
            // The three handlers go, in order, to the first three MenuItem entries of the search
            // list's context menu. The order of this argument list must follow the order of the
            // items in that menu.
            HookContextMenu(listboxSearchPrograms,
                cm_SearchPrograms_Open_Click,
                cm_SearchPrograms_OpenAsAdmin_Click,
                cm_SearchPrograms_Properties_Click);

            // Menu buttons
            btnMenuBack.Click += btnMenuBack_Click;
            // The back button has hover handlers as well as a click handler, the same pattern
            // HookButton applies to the right-panel buttons.
            btnMenuBack.MouseEnter += btnMenuBack_MouseEnter;
            btnMenuBack.MouseLeave += btnMenuBack_MouseLeave;
            // The entries of this context menu reuse the All Programs handlers, so both buttons'
            // menus open the same folders.
            cm_ProgramsBtn_Open.Click += cm_AllProgramsBtn_Open_Click;
            cm_ProgramsBtn_OpenAllUsers.Click += cm_AllProgramsBtn_OpenAllUsers_Click;
            cm_ProgramsBtn_OpenStartup.Click += cm_AllProgramsBtn_OpenStartup_Click;
            cm_ProgramsBtn_OpenStartupAllUsers.Click += cm_AllProgramsBtn_OpenStartupAllUsers_Click;
            // Properties on this menu opens the settings, the same as the settings menu item.
            cm_ProgramsBtn_Properties.Click += MenuItemSettings_Click;

            btnMenuAllPrograms.Click += btnMenuAllPrograms_Click;
            btnMenuAllPrograms.MouseEnter += btnMenuAllPrograms_MouseEnter;
            btnMenuAllPrograms.MouseLeave += btnMenuAllPrograms_MouseLeave;
            cm_AllProgramsBtn_Open.Click += cm_AllProgramsBtn_Open_Click;
            cm_AllProgramsBtn_OpenAllUsers.Click += cm_AllProgramsBtn_OpenAllUsers_Click;
            cm_AllProgramsBtn_OpenStartup.Click += cm_AllProgramsBtn_OpenStartup_Click;
            cm_AllProgramsBtn_OpenStartupAllUsers.Click += cm_AllProgramsBtn_OpenStartupAllUsers_Click;
            cm_AllProgramsBtn_Properties.Click += MenuItemSettings_Click;

            textSearchString.TextChanged += textSearchString_TextChanged;

            // Right panel
            rightPanel.MouseLeave += rightPanel_MouseLeave;

            // HookContextMenu receives the button's own click handler first, so the first MenuItem
            // of each right-panel menu does the same thing as clicking the button.
            HookButton(btnMain_User, btnMain_User_Click, btnMain_User_MouseEnter, btnMain_User_MouseLeave);
            HookContextMenu(btnMain_User,
                btnMain_User_Click,
                cm_RightPanel_User_Library_Click,
                cm_RightPanel_User_OnDesktop_Click);

            HookButton(btnMain_Documents, btnMain_Documents_Click, btnMain_Documents_MouseEnter, btnMain_Documents_MouseLeave);
            HookContextMenu(btnMain_Documents,
                btnMain_Documents_Click,
                cm_RightPanel_Documents_Library_Click,
                cm_RightPanel_Documents_OnDesktop_Click,
                cm_RightPanel_Documents_Properties_Click);

            HookButton(btnMain_Pictures, btnMain_Pictures_Click, btnMain_Pictures_MouseEnter, btnMain_Pictures_MouseLeave);
            HookContextMenu(btnMain_Pictures,
                btnMain_Pictures_Click,
                cm_RightPanel_Pictures_Library_Click,
                cm_RightPanel_Pictures_OnDesktop_Click,
                cm_RightPanel_Pictures_Properties_Click);

            HookButton(btnMain_Music, btnMain_Music_Click, btnMain_Music_MouseEnter, btnMain_Music_MouseLeave);
            HookContextMenu(btnMain_Music,
                btnMain_Music_Click,
                cm_RightPanel_Music_Library_Click,
                cm_RightPanel_Music_OnDesktop_Click,
                cm_RightPanel_Music_Properties_Click);

            HookButton(btnMain_Videos, btnMain_Videos_Click, btnMain_Videos_MouseEnter, btnMain_Videos_MouseLeave);
            HookContextMenu(btnMain_Videos,
                btnMain_Videos_Click,
                cm_RightPanel_Videos_Library_Click,
                cm_RightPanel_Videos_OnDesktop_Click,
                cm_RightPanel_Videos_Properties_Click);

            HookButton(btnMain_TVRecords, btnMain_TVRecords_Click, btnMain_TVRecords_MouseEnter, btnMain_TVRecords_MouseLeave);
            HookContextMenu(btnMain_TVRecords,
                btnMain_TVRecords_Click,
                cm_RightPanel_TVRecords_Library_Click,
                cm_RightPanel_TVRecords_OnDesktop_Click,
                cm_RightPanel_TVRecords_Properties_Click);

            HookButton(btnMain_Downloads, btnMain_Downloads_Click, btnMain_Downloads_MouseEnter, btnMain_Downloads_MouseLeave);
            // Downloads passes no Library handler, so its menu's second MenuItem gets the
            // OnDesktop handler. Every list here has to match the item order of the menu it is
            // attached to.
            HookContextMenu(btnMain_Downloads,
                btnMain_Downloads_Click,
                cm_RightPanel_Downloads_OnDesktop_Click,
                cm_RightPanel_Downloads_Properties_Click);

            HookButton(btnMain_HomeGroup, btnMain_HomeGroup_Click, btnMain_HomeGroup_MouseEnter, btnMain_HomeGroup_MouseLeave);
            HookContextMenu(btnMain_HomeGroup,
                btnMain_HomeGroup_Click,
                cm_RightPanel_HomegroupSettings_Click);

            HookButton(btnMain_Games, btnMain_Games_Click, btnMain_Games_MouseEnter, btnMain_Games_MouseLeave);
            HookContextMenu(btnMain_Games,
                btnMain_Games_Click);

            HookButton(btnMain_Favorites, btnMain_Favorites_Click, btnMain_Favorites_MouseEnter, btnMain_Favorites_MouseLeave);
            HookContextMenu(btnMain_Favorites,
                btnMain_Favorites_Click,
                cm_RightPanel_Favorites_Properties_Click);

            HookButton(btnMain_RecentDocuments, btnMain_RecentDocuments_Click, btnMain_RecentDocuments_MouseEnter, btnMain_RecentDocuments_MouseLeave);
            HookContextMenu(btnMain_RecentDocuments,
                btnMain_RecentDocuments_Click,
                cm_RightPanel_RecentDocuments_Clear_Click,
                cm_RightPanel_RecentDocuments_Properties_Click);

            HookButton(btnMain_Computer, btnMain_Computer_Click, btnMain_Computer_MouseEnter, btnMain_Computer_MouseLeave);
            // Computer and Network share the network-drive connect and disconnect handlers.
            HookContextMenu(btnMain_Computer,
                btnMain_Computer_Click,
                cm_RightPanel_Computer_Manage_Click,
                cm_RightPanel_Netdrive_Connect_Click,
                cm_RightPanel_Netdrive_Disconnect_Click,
                cm_RightPanel_Computer_Properties_Click);

            HookButton(btnMain_Network, btnMain_Network_Click, btnMain_Network_MouseEnter, btnMain_Network_MouseLeave);
            // With Network's list, the connect handler goes to the second MenuItem and disconnect
            // to the third, one position earlier than in the Computer list.
            HookContextMenu(btnMain_Network,
                btnMain_Network_Click,
                cm_RightPanel_Netdrive_Connect_Click,
                cm_RightPanel_Netdrive_Disconnect_Click,
                cm_RightPanel_Network_Properties_Click);

            HookButton(btnMain_ConnectTo, btnMain_ConnectTo_Click, btnMain_ConnectTo_MouseEnter, btnMain_ConnectTo_MouseLeave);
            HookContextMenu(btnMain_ConnectTo,
                btnMain_ConnectTo_Click);

            HookButton(btnMain_ControlPanel, btnMain_ControlPanel_Click, btnMain_ControlPanel_MouseEnter, btnMain_ControlPanel_MouseLeave);
            HookContextMenu(btnMain_ControlPanel,
                btnMain_ControlPanel_Click,
                cm_RightPanel_ControlPanel_OnDesktop_Click);

            HookButton(btnMain_Devices, btnMain_Devices_Click, btnMain_Devices_MouseEnter, btnMain_Devices_MouseLeave);
            HookContextMenu(btnMain_Devices,
                btnMain_Devices_Click);

            HookButton(btnMain_AdminTools, btnMain_AdminTools_Click, btnMain_AdminTools_MouseEnter, btnMain_AdminTools_MouseLeave);
            HookContextMenu(btnMain_AdminTools,
                btnMain_AdminTools_Click);

            HookButton(btnMain_DefaultPrograms, btnMain_DefaultPrograms_Click, btnMain_DefaultPrograms_MouseEnter, btnMain_DefaultPrograms_MouseLeave);
            HookContextMenu(btnMain_DefaultPrograms,
                btnMain_DefaultPrograms_Click);

            HookButton(btnMain_Help, btnMain_Help_Click, btnMain_Help_MouseEnter, btnMain_Help_MouseLeave);
            HookContextMenu(btnMain_Help,
                btnMain_Help_Click);

            HookButton(btnMain_Run, btnMain_Run_Click, btnMain_Run_MouseEnter, btnMain_Run_MouseLeave);
            HookContextMenu(btnMain_Run,
                btnMain_Run_Click);

            // Tools
            HookButton(btnMain_Calculator, btnMain_Calculator_Click, btnMain_Calculator_MouseEnter, btnMain_Calculator_MouseLeave);
            HookContextMenu(btnMain_Calculator,
                btnMain_Calculator_Click);

            HookButton(btnMain_Notepad, btnMain_Notepad_Click, btnMain_Notepad_MouseEnter, btnMain_Notepad_MouseLeave);
            HookContextMenu(btnMain_Notepad,
                btnMain_Notepad_Click);

            HookButton(btnMain_Paint, btnMain_Paint_Click, btnMain_Paint_MouseEnter, btnMain_Paint_MouseLeave);
            HookContextMenu(btnMain_Paint,
                btnMain_Paint_Click);

            HookButton(btnMain_Taskmanager, btnMain_Taskmanager_Click, btnMain_Taskmanager_MouseEnter, btnMain_Taskmanager_MouseLeave);
            HookContextMenu(btnMain_Taskmanager,
                btnMain_Taskmanager_Click);

            HookButton(btnMain_Regedit, btnMain_Regedit_Click, btnMain_Regedit_MouseEnter, btnMain_Regedit_MouseLeave);
            HookContextMenu(btnMain_Regedit,
                btnMain_Regedit_Click);

            HookButton(btnMain_CMD, btnMain_CMD_Click, btnMain_CMD_MouseEnter, btnMain_CMD_MouseLeave);
            // CMD is the only tool whose menu gets a second handler, which runs it as
            // administrator.
            HookContextMenu(btnMain_CMD,
                btnMain_CMD_Click,
                cm_RightPanel_CMD_AsAdmin_Click);

            HookButton(btnMain_PCInfo, btnMain_PCInfo_Click, btnMain_PCInfo_MouseEnter, btnMain_PCInfo_MouseLeave);
            HookContextMenu(btnMain_PCInfo,
                btnMain_PCInfo_Click);

            HookButton(btnMain_Msconfig, btnMain_Msconfig_Click, btnMain_Msconfig_MouseEnter, btnMain_Msconfig_MouseLeave);
            HookContextMenu(btnMain_Msconfig,
                btnMain_Msconfig_Click);

            HookButton(btnMain_Personalize, btnMain_Personalize_Click, btnMain_Personalize_MouseEnter, btnMain_Personalize_MouseLeave);
            HookContextMenu(btnMain_Personalize,
                btnMain_Personalize_Click);

            HookButton(btnMain_Explorer, btnMain_Explorer_Click, btnMain_Explorer_MouseEnter, btnMain_Explorer_MouseLeave);
            HookContextMenu(btnMain_Explorer,
                btnMain_Explorer_Click);

            HookButton(btnMain_RemoteDesktop, btnMain_RemoteDesktop_Click, btnMain_RemoteDesktop_MouseEnter, btnMain_RemoteDesktop_MouseLeave);
            HookContextMenu(btnMain_RemoteDesktop,
                btnMain_RemoteDesktop_Click);

            // Shutdown
            btnShutdown.Click += btnShutdown_Click;
            btnSwitchUser.Click += btnSwitchUser_Click;
            btnLogOff.Click += btnLogOff_Click;
            btnLock.Click += btnLock_Click;
            btnRestart.Click += btnRestart_Click;
            btnSleep.Click += btnSleep_Click;
            btnHibernate.Click += btnHibernate_Click;

            btnShutdownMenu.Click += btnShutdownMenu_Click;
            btnShutdownMenu.MouseEnter += btnShutdownMenu_MouseEnter;
            btnShutdownMenu.MouseLeave += btnShutdownMenu_MouseLeave;
            // The shutdown menu button also listens for LostFocus, on top of its click and hover
            // handlers.
            btnShutdownMenu.LostFocus += btnShutdownMenu_LostFocus;

            cm_ShutDown_SwitchUser.Click += cm_ShutDown_SwitchUser_Click;
            cm_ShutDown_LogOff.Click += cm_ShutDown_LogOff_Click;
            cm_ShutDown_Lock.Click += cm_ShutDown_Lock_Click;
            cm_ShutDown_Restart.Click += cm_ShutDown_Restart_Click;
            cm_ShutDown_Sleep.Click += cm_ShutDown_Sleep_Click;
            cm_ShutDown_Hibernate.Click += cm_ShutDown_Hibernate_Click;
            cm_ShutDown_Shutdown.Click += cm_ShutDown_Shutdown_Click;

            // User logo
            imgUserLogo.PreviewMouseLeftButtonUp += imgUserLogo_PreviewMouseLeftButtonUp;
            // The user picture is an Image, not a Button, which is why HookContextMenu accepts any
            // FrameworkElement.
            HookContextMenu(imgUserLogo,
                cm_RightPanel_ChangeImage_Click,
                cm_RightPanel_UserAccounts_Click);
        }

        /// <summary>
        /// Adds the click, enter and leave handlers to one button. A null button is skipped without
        /// error. The handler arguments themselves are not checked.
        /// </summary>
        private static void HookButton(Button button, RoutedEventHandler click, MouseEventHandler mouseEnter, MouseEventHandler mouseLeave)
        {
            if (button == null)
                return;

            button.Click += click;
            button.MouseEnter += mouseEnter;
            button.MouseLeave += mouseLeave;
        }

        /// <summary>
        /// Assigns handlers by position among the MenuItem entries of the owner's context menu,
        /// ignoring any entry of another type. For example, with items [Open, Separator,
        /// Properties] and handlers (a, b), Open gets a, the Separator is skipped, and Properties
        /// gets b.
        /// </summary>
        private static void HookContextMenu(FrameworkElement owner, params RoutedEventHandler[] handlers)
        {
            // An element with no context menu gets no handlers and raises no error, so passing
            // handlers for a menu that does not exist silently does nothing.
            if (owner == null || owner.ContextMenu == null)
                return;

            // Counts only the handlers already used, not the menu items seen, so entries that are
            // not MenuItems do not use up a handler.
            int index = 0;
            // Only the top-level entries of the menu are visited. MenuItems nested inside a
            // submenu are never reached and get no handler from here.
            foreach (object item in owner.ContextMenu.Items)
            {
                MenuItem menuItem = item as MenuItem;
                // A non-MenuItem entry, or any MenuItem after the handlers run out, is passed
                // over. With 3 handlers and 5 MenuItems, the last two get nothing. With more
                // handlers than MenuItems, the extra handlers are never used.
                if (menuItem == null || index >= handlers.Length)
                    continue;

                // The index is read, then incremented, so the next MenuItem takes the following
                // handler.
                menuItem.Click += handlers[index++];
            }
        }
    }

}
