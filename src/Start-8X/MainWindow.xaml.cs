/*
 * Drives the window's programs area, which switches between programsPanel, the All Programs tree
 * in foldersItem and the search view in scrollSearch. FillAllPrograms builds the tree's top level
 * from the common and per-user Start Menu and Programs folders. It gives each folder node a
 * dummyNode child so that folder_Expanded can fill the node on first expansion, merging the same
 * relative folder from both Programs roots. Non-empty search text hides the other views, fills
 * searchProgramsList before starting bgItemSearch and, when file search is on, lists matching
 * Recent items. The button clicks switch views and set bLeftSideSwitched, which the enter handlers
 * consume before starting their hover timers; clicks in the tree launch shortcuts or toggle
 * folders.
 */
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media;

/* Always try to catch exceptions,
 * so that the program doesn't crash.
 */

namespace Start8X
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        #region search programs
        /// <summary>
        /// Rebuilds searchProgramsList from the current search text, then starts the item search
        /// worker. Source folders are tried in a fixed order, and a folder is read only while the
        /// list holds fewer than 40 entries. One folder can add many files at once, so the list is
        /// trimmed to 40 afterwards. Nothing here catches exceptions, so an unreadable subfolder or
        /// a text GetFiles rejects as a pattern ends the method before the worker is started.
        /// </summary>
        private void SearchPrograms()
        {
            // The search result lists are emptied before any folder is read; listboxSearchPrograms
            // is cleared once more right before the worker run.
            listboxSearchPrograms.Items.Clear();
            listboxSearchFiles.Items.Clear();

            // search in all user dirs
            System.IO.DirectoryInfo dinfo1 = new System.IO.DirectoryInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonPrograms));

            // then search in users dirs
            System.IO.DirectoryInfo dinfo2 = new System.IO.DirectoryInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Programs));

            // then search in system32
            System.IO.DirectoryInfo dinfo3 = new System.IO.DirectoryInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.System));

            // then search in windows
            System.IO.DirectoryInfo dinfo4 = new System.IO.DirectoryInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Windows));

            // then search in user profile dir
            System.IO.DirectoryInfo dinfo6 = new System.IO.DirectoryInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile));

            // then search in user desktop dir
            System.IO.DirectoryInfo dinfo7 = new System.IO.DirectoryInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop));

            // then search in user documents
            System.IO.DirectoryInfo dinfo9 = new System.IO.DirectoryInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal));

            // then search in pictures
            System.IO.DirectoryInfo dinfo10 = new System.IO.DirectoryInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyPictures));

            // then search in music
            System.IO.DirectoryInfo dinfo11 = new System.IO.DirectoryInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyMusic));

            // then search in videos
            System.IO.DirectoryInfo dinfo12 = new System.IO.DirectoryInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyVideos));

            // A new list object replaces the previous one on every call instead of the old one
            // being cleared.
            searchProgramsList = new ArrayList();

            // The program search reads the two Programs trees recursively, but System and Windows
            // only at their top level. The text is wrapped in wildcards, so typing calc gives the
            // pattern *calc*.exe, which matches any exe whose name contains calc.
            if (bSearchPrograms)
            {
                // search in all user dirs
                if (searchProgramsList.Count < 40)
                {
                    searchProgramsList.AddRange(dinfo1.GetFiles("*" + textSearchString.Text + "*.exe", System.IO.SearchOption.AllDirectories));
                }

                // search in users dirs
                if (searchProgramsList.Count < 40)
                {
                    searchProgramsList.AddRange(dinfo2.GetFiles("*" + textSearchString.Text + "*.exe", System.IO.SearchOption.AllDirectories));
                }

                // search in system32
                if (searchProgramsList.Count < 40)
                {
                    searchProgramsList.AddRange(dinfo3.GetFiles("*" + textSearchString.Text + "*.exe", System.IO.SearchOption.TopDirectoryOnly));
                }

                // search in windows dir
                if (searchProgramsList.Count < 40)
                {
                    searchProgramsList.AddRange(dinfo4.GetFiles("*" + textSearchString.Text + "*.exe", System.IO.SearchOption.TopDirectoryOnly));
                }
            }
            
            // The file search appends to the same list behind the same 40-entry gate, so file hits
            // come after program hits, and none of these folders is read once program results
            // already fill the list. Each folder is searched only at its top level with *text*.*.
            if (bSearchFiles)
            {
                // search in user desktop dir
                if (searchProgramsList.Count < 40)
                {
                    searchProgramsList.AddRange(dinfo7.GetFiles("*" + textSearchString.Text + "*.*", System.IO.SearchOption.TopDirectoryOnly));
                }

                // search in user profile dir
                if (searchProgramsList.Count < 40)
                {
                    searchProgramsList.AddRange(dinfo6.GetFiles("*" + textSearchString.Text + "*.*", System.IO.SearchOption.TopDirectoryOnly));
                }

                // search in user documents
                if (searchProgramsList.Count < 40)
                {
                    searchProgramsList.AddRange(dinfo9.GetFiles("*" + textSearchString.Text + "*.*", System.IO.SearchOption.TopDirectoryOnly));
                }

                // search in pictures
                if (searchProgramsList.Count < 40)
                {
                    searchProgramsList.AddRange(dinfo10.GetFiles("*" + textSearchString.Text + "*.*", System.IO.SearchOption.TopDirectoryOnly));
                }

                // search in music
                if (searchProgramsList.Count < 40)
                {
                    searchProgramsList.AddRange(dinfo11.GetFiles("*" + textSearchString.Text + "*.*", System.IO.SearchOption.TopDirectoryOnly));
                }

                // search in videos
                if (searchProgramsList.Count < 40)
                {
                    searchProgramsList.AddRange(dinfo12.GetFiles("*" + textSearchString.Text + "*.*", System.IO.SearchOption.TopDirectoryOnly));
                }
            }
            
            // Example: with 38 entries before the System folder and 5 matches there, the count
            // reaches 43, every later gate is closed, and RemoveRange(40, 3) drops the tail so the
            // earlier sources keep their places.
            if (searchProgramsList.Count > 40)
            {
                searchProgramsList.RemoveRange(40, searchProgramsList.Count - 40);
            }

            // A new run starts only when the worker is idle; while it is still busy, this call
            // rebuilds the list but starts no run. searchString and searchProgramsCounter are set
            // just before the run begins.
            if (!bgItemSearch.IsBusy)
            {
                searchString = textSearchString.Text;
                searchProgramsCounter = 0;
                listboxSearchPrograms.Items.Clear();

                bgItemSearch.RunWorkerAsync();
            }

        }

        /// <summary>
        /// Subtracting Delta makes a wheel turn away from the user, which gives a positive Delta of
        /// 120 per notch on a standard wheel, move the view up: an offset of 300 becomes 180.
        /// </summary>
        private void scrollSearch_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // the lists in the search swallow the wheel, so scroll the whole search
            scrollSearch.ScrollToVerticalOffset(scrollSearch.VerticalOffset - e.Delta);
            e.Handled = true;
        }
        #endregion

        #region search files
        /// <summary>
        /// Recursively collects files matching *text*.* from every subfolder below folderpath, but
        /// not from folderpath itself, reading each subfolder's top level and then descending into
        /// it, depth first. Subfolders whose name ends in .zip (a case-sensitive check), hidden
        /// ones and system ones are skipped together with everything beneath them. The 100-file
        /// limit only breaks the loop of the level that crosses it, so each parent level adds one
        /// more folder's files before checking, and the list can end above 100.
        /// </summary>
        private void DirSearch(string folderpath, ref System.Collections.Generic.List<System.IO.FileInfo> fileinfos)
        {
            // Directory.GetDirectories is outside the try, so a folder that cannot be listed
            // throws out of this call and, through the recursive call below, out of every level
            // above it.
            foreach (string d in Directory.GetDirectories(folderpath))
            {
                try
                {
                    System.IO.DirectoryInfo dinfo = new System.IO.DirectoryInfo(d);

                    // skip zip folders
                    if (dinfo.Name.EndsWith(".zip"))
                        continue;
                    // skip hidden
                    if (dinfo.Attributes.HasFlag(System.IO.FileAttributes.Hidden))
                        continue;
                    // skip system
                    if (dinfo.Attributes.HasFlag(System.IO.FileAttributes.System))
                        continue;

                    fileinfos.AddRange(dinfo.GetFiles("*" + textSearchString.Text + "*.*", System.IO.SearchOption.TopDirectoryOnly));
                    if (fileinfos.Count >= 100)
                        break;
                }
                catch (System.Exception)
                {
                    // A subfolder that fails inside the try is neither added nor descended into,
                    // because continue also skips the recursive call.
                    continue;
                }

                DirSearch(d, ref fileinfos);
            }
        }

        /// <summary>
        /// Fills listboxSearchFiles only from the Recent folder, making one ListViewItem per
        /// visible, non-system entry whose name contains the search text, with the entry's full
        /// path as its Tag. GetFiles sits outside any try here, so a failure reading the Recent
        /// folder reaches the caller.
        /// </summary>
        private void SearchFiles()
        {
            try
            {
                this.listboxSearchFiles.Items.Clear();
            }
            catch (System.Exception)
            {
            }

            System.IO.DirectoryInfo dinfo8 = new System.IO.DirectoryInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Recent));

            foreach (System.IO.FileInfo finfo in dinfo8.GetFiles("*.*", System.IO.SearchOption.TopDirectoryOnly))
            {
                // skip hidden
                if (finfo.Attributes.HasFlag(System.IO.FileAttributes.Hidden))
                    continue;
                // skip system
                if (finfo.Attributes.HasFlag(System.IO.FileAttributes.System))
                    continue;

                // Both sides are lowered and only the file name is tested, so the text calc
                // matches Calculator.lnk.
                if (finfo.Name.ToLower().Contains(textSearchString.Text.ToLower()))
                {
                    try
                    {
                        // Create new item
                        ListViewItem newItem = new ListViewItem();

                        // Set header and content etc.
                        newItem.Tag = finfo.FullName;
                        string itemname = finfo.Name;
                        // Only the part from the last dot on is cut, so foo.docx.lnk shows as
                        // foo.docx. A name without a dot gives LastIndexOf -1, Remove then throws,
                        // and the catch below drops that entry while the loop goes on.
                        itemname = itemname.Remove(itemname.LastIndexOf("."));
                        newItem.Content = itemname;
                        newItem.Margin = new Thickness(4);

                        // Add new item to listview
                        this.listboxSearchFiles.Items.Add(newItem);
                    }
                    catch (System.Exception)
                    {
                    }
                }
            }
        }
        #endregion

        #region create tree
        /// <summary>
        /// Rebuilds the top level of the foldersItem tree on each call. Shortcut files come first,
        /// from CommonStartMenu, StartMenu, CommonPrograms and Programs in that order, followed by
        /// the subfolders of CommonPrograms and Programs. From the second source on, a file whose
        /// Tag has the same text after its last backslash as an existing item is dropped, so the
        /// earliest source wins. Every outer try covers one source, so a folder that cannot be read
        /// skips only that source.
        /// </summary>
        private void FillAllPrograms()
        {
            try
            {
                this.foldersItem.Items.Clear();
            }
            catch (System.Exception)
            {
            }

            // 1. All programs shortcuts
            {
                // Entries from the common Start Menu root are added without a duplicate check,
                // since they are the first items after the clear.
                System.IO.DirectoryInfo dinfo = new System.IO.DirectoryInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonStartMenu));
                try
                {
                    foreach (System.IO.FileInfo finfo in dinfo.GetFiles("*.*", System.IO.SearchOption.TopDirectoryOnly))
                    {
                        // skip hidden
                        if (finfo.Attributes.HasFlag(System.IO.FileAttributes.Hidden))
                            continue;
                        // skip system
                        if (finfo.Attributes.HasFlag(System.IO.FileAttributes.System))
                            continue;

                        // When constructing the ShellLink or reading its Description throws,
                        // description stays null and the item gets no tooltip.
                        string description = null;
                        try
                        {
                                ShellLinkLib.ShellLink link = new ShellLinkLib.ShellLink(finfo.FullName);
                                description = link.Description;
                        }
                        catch
                        {
                        }

                        // The label starts as the file name without its extension, so Notes.lnk
                        // gives Notes, and GetDisplayName replaces it whenever that call does not
                        // throw, which makes the plain name only a fallback.
                        string itemname = finfo.Name;
                        itemname = itemname.Remove(finfo.Name.Length - finfo.Extension.Length);
                        try
                        {
                            itemname = GetDisplayName(finfo.FullName);
                        }
                        catch (System.Exception)
                        {
                        }

                        try
                        {
                            System.Windows.Controls.TreeViewItem newItem = new System.Windows.Controls.TreeViewItem();

                            newItem.Header = itemname;
                            // The full path in Tag is what foldersItem_Click launches and what the
                            // duplicate checks compare by its last segment.
                            newItem.Tag = finfo.FullName;
                            newItem.FontWeight = FontWeights.Normal;
                            if (description != null && description.Length > 0)
                            {
                                newItem.ToolTip = description;
                            }
                            // Expanded is attached even to shortcut items. TreeViewItem.Expanded
                            // bubbles, so a child folder's expansion also reaches its ancestors'
                            // handlers, and folder_Expanded ignores those because the ancestors no
                            // longer hold only dummyNode.
                            newItem.Expanded += new System.Windows.RoutedEventHandler(folder_Expanded);

                            this.foldersItem.Items.Add(newItem);
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
                catch (System.Exception)
                {
                }
            }

            // 2. Shortcuts in start menu
            {
                // Per-user Start Menu root; from here on, each new entry is checked against
                // everything already in foldersItem.
                System.IO.DirectoryInfo dinfo = new System.IO.DirectoryInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.StartMenu));
                try
                {
                    foreach (System.IO.FileInfo finfo in dinfo.GetFiles("*.*", System.IO.SearchOption.TopDirectoryOnly))
                    {
                        // skip hidden
                        if (finfo.Attributes.HasFlag(System.IO.FileAttributes.Hidden))
                            continue;
                        // skip system
                        if (finfo.Attributes.HasFlag(System.IO.FileAttributes.System))
                            continue;

                        string description = null;
                        try
                        {
                                ShellLinkLib.ShellLink link = new ShellLinkLib.ShellLink(finfo.FullName);
                                description = link.Description;
                        }
                        catch
                        {
                        }

                        string itemname = finfo.Name;
                        itemname = itemname.Remove(finfo.Name.Length - finfo.Extension.Length);
                        try
                        {
                            itemname = GetDisplayName(finfo.FullName);
                        }
                        catch (System.Exception)
                        {
                        }

                        try
                        {
                            System.Windows.Controls.TreeViewItem newItem = new System.Windows.Controls.TreeViewItem();

                            newItem.Header = itemname;
                            newItem.Tag = finfo.FullName;
                            newItem.FontWeight = FontWeights.Normal;
                            if (description != null && description.Length > 0)
                            {
                                newItem.ToolTip = description;
                            }
                            newItem.Expanded += new System.Windows.RoutedEventHandler(folder_Expanded);

                            // check if alrdy exists
                            bool bAlreadyAdded = false;
                            foreach (TreeViewItem item in this.foldersItem.Items)
                            {
                                // Two entries count as the same when the text after the last
                                // backslash of their Tag paths matches exactly, case included: a
                                // per-user Notes.lnk is dropped when an earlier source already
                                // listed Notes.lnk, while notes.lnk would be kept.
                                if (((string)item.Tag).Remove(0, ((string)item.Tag).LastIndexOf(@"\") + 1) == ((string)newItem.Tag).Remove(0, ((string)newItem.Tag).LastIndexOf(@"\") + 1))
                                {
                                    bAlreadyAdded = true;
                                }
                            }
                            if (!bAlreadyAdded) 
                                this.foldersItem.Items.Add(newItem);
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
                catch (System.Exception)
                {
                }

                // 3. Shortcuts in all users programs dir
                {
                    // Top-level shortcuts of the common Programs folder, compared by file name
                    // with the two Start Menu roots and with each other.
                    System.IO.DirectoryInfo dinfo2 = new System.IO.DirectoryInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonPrograms));
                    try
                    {
                        foreach (System.IO.FileInfo finfo in dinfo2.GetFiles("*.*", System.IO.SearchOption.TopDirectoryOnly))
                        {
                            // skip hidden
                            if (finfo.Attributes.HasFlag(System.IO.FileAttributes.Hidden))
                                continue;
                            // skip system
                            if (finfo.Attributes.HasFlag(System.IO.FileAttributes.System))
                                continue;

                            string description = null;
                            try
                            {
                                    ShellLinkLib.ShellLink link = new ShellLinkLib.ShellLink(finfo.FullName);
                                    description = link.Description;
                            }
                            catch
                            {
                            }

                            string itemname = finfo.Name;
                            itemname = itemname.Remove(finfo.Name.Length - finfo.Extension.Length);
                            try
                            {
                                itemname = GetDisplayName(finfo.FullName);
                            }
                            catch (System.Exception)
                            {
                            }

                            try
                            {
                                System.Windows.Controls.TreeViewItem newItem = new System.Windows.Controls.TreeViewItem();

                                newItem.Header = itemname;
                                newItem.Tag = finfo.FullName;
                                newItem.FontWeight = FontWeights.Normal;
                                if (description != null && description.Length > 0)
                                {
                                    newItem.ToolTip = description;
                                }
                                newItem.Expanded += new System.Windows.RoutedEventHandler(folder_Expanded);

                                // check if alrdy exists
                                bool bAlreadyAdded = false;
                                foreach (System.Windows.Controls.TreeViewItem item in this.foldersItem.Items)
                                {
                                    if (((string)item.Tag).Remove(0, ((string)item.Tag).LastIndexOf(@"\") + 1) == ((string)newItem.Tag).Remove(0, ((string)newItem.Tag).LastIndexOf(@"\") + 1))
                                    {
                                        bAlreadyAdded = true;
                                    }
                                }
                                if (!bAlreadyAdded) 
                                    this.foldersItem.Items.Add(newItem);
                            }
                            catch (System.Exception)
                            {
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                    }

                    // 4. Shortcuts in users programs dir
                    {
                        // Top-level shortcuts of the per-user Programs folder, compared by file
                        // name with all three earlier sources.
                        System.IO.DirectoryInfo dinfo3 = new System.IO.DirectoryInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Programs));
                        try
                        {
                            foreach (System.IO.FileInfo finfo in dinfo3.GetFiles("*.*", System.IO.SearchOption.TopDirectoryOnly))
                            {
                                // skip hidden
                                if (finfo.Attributes.HasFlag(System.IO.FileAttributes.Hidden))
                                    continue;
                                // skip system
                                if (finfo.Attributes.HasFlag(System.IO.FileAttributes.System))
                                    continue;

                                string description = null;
                                {
                                    try
                                    {
                                            ShellLinkLib.ShellLink link = new ShellLinkLib.ShellLink(finfo.FullName);
                                            description = link.Description;
                                    }
                                    catch
                                    {
                                    }
                                }
                                string itemname = finfo.Name;
                                itemname = itemname.Remove(finfo.Name.Length - finfo.Extension.Length);
                                try
                                {
                                    itemname = GetDisplayName(finfo.FullName);
                                }
                                catch (System.Exception)
                                {
                                }

                                try
                                {
                                    System.Windows.Controls.TreeViewItem newItem = new System.Windows.Controls.TreeViewItem();

                                    newItem.Header = itemname;
                                    newItem.Tag = finfo.FullName;
                                    newItem.FontWeight = FontWeights.Normal;
                                    if (description != null && description.Length > 0)
                                    {
                                        newItem.ToolTip = description;
                                    }
                                    newItem.Expanded += new System.Windows.RoutedEventHandler(folder_Expanded);

                                    // check if alrdy exists
                                    bool bAlreadyAdded = false;
                                    foreach (System.Windows.Controls.TreeViewItem item in this.foldersItem.Items)
                                    {
                                        if (((string)item.Tag).Remove(0, ((string)item.Tag).LastIndexOf(@"\") + 1) == ((string)newItem.Tag).Remove(0, ((string)newItem.Tag).LastIndexOf(@"\") + 1))
                                        {
                                            bAlreadyAdded = true;
                                        }
                                    }
                                    if (!bAlreadyAdded) 
                                        this.foldersItem.Items.Add(newItem);
                                }
                                catch (System.Exception)
                                {
                                }
                            }
                        }
                        catch (System.Exception)
                        {
                        }

                        // directories in all users programs dir
                        try
                        {
                            // Folders of the common Programs root are added without a duplicate
                            // check. Their Tag is the full folder path, which folder_Expanded
                            // later turns back into a path relative to either Programs root.
                            foreach (string folderpath in System.IO.Directory.GetDirectories(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonPrograms)))
                            {
                                // The fallback label is the last path segment; GetDisplayName
                                // replaces it when the call succeeds.
                                string folderShownName = folderpath.Substring(folderpath.LastIndexOf(@"\") + 1);
                                
                                    try
                                    {
                                        folderShownName = GetDisplayName(folderpath);
                                    }
                                    catch (System.Exception)
                                    {
                                    }

                                System.Windows.Controls.TreeViewItem newItem = new System.Windows.Controls.TreeViewItem();
                                newItem.Header = folderShownName;
                                newItem.Tag = folderpath;
                                newItem.FontWeight = FontWeights.Normal;
                                // With dummyNode as its only child, the folder shows an expander
                                // before its contents are read; folder_Expanded looks for exactly
                                // this instance to tell that the folder is still unfilled.
                                newItem.Items.Add(dummyNode);
                                newItem.Expanded += new System.Windows.RoutedEventHandler(folder_Expanded);
                                this.foldersItem.Items.Add(newItem);
                            }
                        }
                        catch (System.Exception)
                        {
                        }

                        // directories in users programs dir
                        try
                        {

                            foreach (string folderpath in System.IO.Directory.GetDirectories(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Programs)))
                            {
                                string folderShownName = folderpath.Substring(folderpath.LastIndexOf(@"\") + 1);

                                    try
                                    {
                                        folderShownName = GetDisplayName(folderpath);
                                    }
                                    catch (System.Exception)
                                    {
                                    }

                                TreeViewItem newItem = new TreeViewItem();
                                newItem.Header = folderShownName;
                                newItem.Tag = folderpath;
                                newItem.FontWeight = FontWeights.Normal;
                                newItem.Items.Add(dummyNode);
                                newItem.Expanded += new System.Windows.RoutedEventHandler(folder_Expanded);

                                // check if alrdy exists
                                bool bAlreadyAdded = false;
                                foreach (TreeViewItem item in this.foldersItem.Items)
                                {
                                    // Per-user folders are compared by last path segment in lower
                                    // case, so a user folder named accessories is dropped when the
                                    // common root already has Accessories. Its files still appear
                                    // under the common entry, because folder_Expanded reads the
                                    // same relative path under both roots.
                                    if (((string)item.Tag).Remove(0, ((string)item.Tag).LastIndexOf(@"\") + 1).ToLower() ==
                                        ((string)newItem.Tag).Remove(0, ((string)newItem.Tag).LastIndexOf(@"\") + 1).ToLower())
                                    {
                                        bAlreadyAdded = true;
                                    }
                                }
                                if (!bAlreadyAdded) 
                                    this.foldersItem.Items.Add(newItem);
                            }
                        }
                        catch (System.Exception)
                        {
                        }

                        // sorting
                        if (this.bSortPrograms)
                        {
                            // Items without children, which are the shortcuts, sort before
                            // folders, which hold dummyNode or loaded children, because HasItems
                            // is ascending; Header then orders each group alphabetically. The
                            // property names refer to TreeViewItem members. Items.Clear does not
                            // remove SortDescriptions, so clearing them first keeps repeated calls
                            // from stacking duplicate keys.
                            this.foldersItem.Items.SortDescriptions.Clear();
                            this.foldersItem.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("HasItems", System.ComponentModel.ListSortDirection.Ascending));
                            this.foldersItem.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("Header", System.ComponentModel.ListSortDirection.Ascending));
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Fills a folder node the first time it is expanded, which it detects by the node's only
        /// child being the dummyNode instance. Any later Expanded event, including events bubbling
        /// up from child folders, finds other children and does nothing. The Tag is turned into a
        /// path relative to the Programs root that contains it, and files and subfolders are then
        /// read from that relative path under both the common and the per-user root, so same-named
        /// folders from the two roots appear merged in one node.
        /// </summary>
        private void folder_Expanded(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)sender;
            if (item.Items.Count == 1 && item.Items[0] == dummyNode)
            {
                // A folder that turns out empty keeps no children after this Clear, so it loses
                // its expander and is never rescanned.
                item.Items.Clear();
                // Tag is the absolute folder path set when the node was created, either in
                // FillAllPrograms or in an earlier expansion.
                string folderpath = item.Tag.ToString();

                // prepare the folderpath for switching environment paths
                if (folderpath.Contains(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonPrograms)))
                {
                    // Replace removes the root wherever it occurs. Example: a Tag made of the
                    // common Programs path followed by \Tools\Admin becomes \Tools\Admin, which is
                    // then appended to each root below. Both roots are tested because subfolder
                    // Tags can come from either one.
                    folderpath = folderpath.Replace(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonPrograms), "");
                }
                if (folderpath.Contains(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Programs)))
                {
                    folderpath = folderpath.Replace(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Programs), "");
                }

                // 1. Shortcuts in folders from all users programs dir
                try
                {
                    // Common-root files are added with no duplicate check. When the folder exists
                    // only under the per-user root, GetFiles throws and the catch skips just this
                    // section.
                    System.IO.DirectoryInfo dinfo = new System.IO.DirectoryInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonPrograms)+folderpath);
                    foreach (System.IO.FileInfo finfo in dinfo.GetFiles("*.*", System.IO.SearchOption.TopDirectoryOnly))
                    {
                        // skip hidden
                        if (finfo.Attributes.HasFlag(System.IO.FileAttributes.Hidden))
                            continue;
                        // skip system
                        if (finfo.Attributes.HasFlag(System.IO.FileAttributes.System))
                            continue;

                        string description = null;
                        try
                        {
                                ShellLinkLib.ShellLink link = new ShellLinkLib.ShellLink(finfo.FullName);
                                description = link.Description;
                        }
                        catch
                        {
                        }

                        string itemname = finfo.Name;
                        itemname = itemname.Remove(finfo.Name.Length - finfo.Extension.Length);
                        try
                        {
                            itemname = GetDisplayName(finfo.FullName);
                        }
                        catch (System.Exception)
                        {
                        }
                        try
                        {
                            System.Windows.Controls.TreeViewItem newItem = new System.Windows.Controls.TreeViewItem();
                            newItem.Header = itemname;
                            newItem.Tag = finfo.FullName;
                            newItem.FontWeight = FontWeights.Normal;
                            if (description != null && description.Length > 0)
                            {
                                newItem.ToolTip = description;
                            }
                            newItem.Expanded += new System.Windows.RoutedEventHandler(folder_Expanded);
                            item.Items.Add(newItem);
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
                catch (System.Exception)
                {
                }
                // 2. Shortcuts in folders from users programs dir
                {
                // Per-user files are kept only when no child already has the same file name in
                // exact case, so a shortcut present under both roots is shown once, from the
                // common root.
                System.IO.DirectoryInfo dinfo2 = new System.IO.DirectoryInfo(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Programs)+folderpath);
                try
                {
                    foreach (System.IO.FileInfo finfo in dinfo2.GetFiles("*.*", System.IO.SearchOption.TopDirectoryOnly))
                    {
                        // skip hidden
                        if (finfo.Attributes.HasFlag(System.IO.FileAttributes.Hidden))
                            continue;
                        // skip system
                        if (finfo.Attributes.HasFlag(System.IO.FileAttributes.System))
                            continue;

                            string description = null;
                            try
                            {
                                    ShellLinkLib.ShellLink link = new ShellLinkLib.ShellLink(finfo.FullName);
                                    description = link.Description;
                            }
                            catch
                            {
                            }

                        string itemname = finfo.Name;
                        itemname = itemname.Remove(finfo.Name.Length - finfo.Extension.Length);
                        try
                        {
                            itemname = GetDisplayName(finfo.FullName);
                        }
                        catch (System.Exception)
                        {
                        }
                        try
                        {
                            TreeViewItem newItem = new TreeViewItem();
                            newItem.Header = itemname;
                            newItem.Tag = finfo.FullName;
                            newItem.FontWeight = FontWeights.Normal;
                            if (description != null && description.Length > 0)
                            {
                                newItem.ToolTip = description;
                            }
                            newItem.Expanded += new System.Windows.RoutedEventHandler(folder_Expanded);

                            // check if alrdy exists
                            bool bAlreadyAdded = false;
                            foreach (System.Windows.Controls.TreeViewItem titem in item.Items)
                            {
                                if (((string)titem.Tag).Remove(0, ((string)titem.Tag).LastIndexOf(@"\") + 1) ==
                                    ((string)newItem.Tag).Remove(0, ((string)newItem.Tag).LastIndexOf(@"\") + 1))
                                {
                                    bAlreadyAdded = true;
                                }
                            }
                            if (!bAlreadyAdded) 
                                item.Items.Add(newItem);
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                }
                catch (System.Exception)
                {
                }

                // sorting
                if (this.bSortPrograms)
                {
                    // Inside folders the sort uses Header alone, so subfolders and shortcuts
                    // interleave alphabetically, while at the top level shortcuts come first. The
                    // sort is set before subfolders are added, and the sorted view places those
                    // later additions in order as well.
                    item.Items.SortDescriptions.Clear();
                    item.Items.SortDescriptions.Add(new System.ComponentModel.SortDescription("Header", System.ComponentModel.ListSortDirection.Ascending));
                }

                // 3. Directories in folders from all user programs dir
                try
                {
                    // Subfolders from the common root each get their own dummyNode, and their full
                    // paths become Tags, so the next expansion repeats the prefix stripping one
                    // level deeper.
                    foreach (System.String dirpath in System.IO.Directory.GetDirectories(System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonPrograms)+folderpath))
                    {
                        string folderShownName = dirpath.Substring(dirpath.LastIndexOf(@"\") + 1);
                        
                            try
                            {
                                folderShownName = GetDisplayName(dirpath);
                            }
                            catch (System.Exception)
                            {
                            }

                        TreeViewItem newItem = new TreeViewItem();
                        newItem.Header = folderShownName;
                        newItem.Tag = dirpath;
                        newItem.FontWeight = FontWeights.Normal;
                        newItem.Items.Add(dummyNode);
                        newItem.Expanded += new System.Windows.RoutedEventHandler(folder_Expanded);
                        item.Items.Add(newItem);
                    }
                }
                catch (System.Exception)
                {
                }

                // 4. Directories in folders from users programs dir
                try
                {

                    foreach (System.String dirpath in System.IO.Directory.GetDirectories(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Programs)+folderpath))
                    {
                        string folderShownName = dirpath.Substring(dirpath.LastIndexOf(@"\") + 1);

                            try
                            {
                                folderShownName = GetDisplayName(dirpath);
                            }
                            catch (System.Exception)
                            {
                            }

                        TreeViewItem newItem = new TreeViewItem();
                        newItem.Header = folderShownName;
                        newItem.Tag = dirpath;
                        newItem.FontWeight = FontWeights.Normal;
                        newItem.Items.Add(dummyNode);
                        newItem.Expanded += new System.Windows.RoutedEventHandler(folder_Expanded);

                        // check if alrdy exists
                        bool bAlreadyAdded = false;
                        // Per-user subfolders are compared with all children by exact-case name,
                        // while the top-level folder check in FillAllPrograms ignores case; a user
                        // folder named tools beside a common Tools is therefore kept here as a
                        // second node.
                        foreach (TreeViewItem titem in item.Items)
                        {
                            if (((string)titem.Tag).Remove(0, ((string)titem.Tag).LastIndexOf(@"\") + 1) ==
                                ((string)newItem.Tag).Remove(0, ((string)newItem.Tag).LastIndexOf(@"\") + 1))
                            {
                                bAlreadyAdded = true;
                            }
                        }
                        if (!bAlreadyAdded) 
                            item.Items.Add(newItem);
                    }
                }
                catch (System.Exception)
                {
                }
                }
            }
        }

        private void foldersItem_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            
        }

        /// <summary>
        /// Acts on the tree's selected item, not on the clicked element. FileInfo.Exists is false
        /// for directories, so shortcut files are recorded with SaveRecentFile and passed to
        /// Process.Start, while folders toggle IsExpanded. Setting IsExpanded to true raises
        /// Expanded, which lets folder_Expanded load the folder. e.Handled is set even when the
        /// launch throws, but not when nothing is selected.
        /// </summary>
        private void foldersItem_Click(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)this.foldersItem.SelectedItem;
            if (item == null)
                return;

            try
            {
                System.IO.FileInfo finfo = new System.IO.FileInfo(item.Tag.ToString());
                if (finfo.Exists)
                {
                    // save path to recent paths 
                    this.SaveRecentFile(item.Tag.ToString());

                    // execute item
                    System.Diagnostics.Process.Start(item.Tag.ToString());
                }
                else
                {
                    if (item.IsExpanded)
                    {
                        item.IsExpanded = false;
                    }
                    else
                    {
                        item.IsExpanded = true;
                    }
                }
            }
            catch (System.Exception)
            {
            }
            e.Handled = true;
        }

        /// <summary>
        /// e.Source is cast to TreeViewItem, and any other kind of source throws in that cast,
        /// which the catch swallows. The item's Tag path, whether file or folder, is wrapped in a
        /// FileInfo and handed to ShellLinkLib.ShellContextMenu together with
        /// Control.MousePosition, the cursor position in screen coordinates.
        /// </summary>
        private void foldersItem_RightClick(object sender, RoutedEventArgs e)
        {
            try
            {
                TreeViewItem item = (TreeViewItem)e.Source;
                if (item == null)
                    return;

                ShellLinkLib.ShellContextMenu cm = new ShellLinkLib.ShellContextMenu();
                cm.ShowContextMenu(new System.IO.FileInfo[] { new System.IO.FileInfo(item.Tag.ToString()) },
                    System.Windows.Forms.Control.MousePosition);
            }
            catch (System.Exception)
            {
            }

            e.Handled = true;
        }

        private void foldersItem_MouseEnter(object sender, MouseEventArgs e)
        {
            
        }

        /// <summary>
        /// Climbs from source through VisualTreeHelper.GetParent until it reaches a TreeViewItem,
        /// and returns null once it passes the root without finding one. A TextBlock in an item's
        /// header leads to the nearest enclosing TreeViewItem, which is the innermost one when
        /// items are nested. GetParent accepts only Visual or Visual3D objects, so source must be
        /// one of those.
        /// </summary>
        private static TreeViewItem VisualUpwardSearch(DependencyObject source)
        {
            while (source != null && !(source is TreeViewItem))
                source = System.Windows.Media.VisualTreeHelper.GetParent(source);

            return source as TreeViewItem;
        }

        /// <summary>
        /// With hover opening enabled, entering the button starts timerMouseOverProgramsBtn and
        /// clears bMouseLeaveProgramsBtn. bLeftSideSwitched is a one-shot flag set by both click
        /// handlers: the first enter on either button after a click consumes it and starts no
        /// timer, which covers the button that becomes visible under the cursor after a switch.
        /// </summary>
        private void btnMenuAllPrograms_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!this.bOpenOnHover)
                return;
            if (timerMouseOverProgramsBtn == null)
                return;
            if (bLeftSideSwitched == true)
            {
                // prevent mouse leave events from switching back
                bLeftSideSwitched = false;
                return;
            }
            try
            {
                timerMouseOverProgramsBtn.Start();
            }
            catch (System.Exception)
            {
            }
            bMouseLeaveProgramsBtn = false;
        }

        /// <summary>
        /// Stopping the timer when the pointer leaves ends a hover that is shorter than the timer's
        /// interval, and bMouseLeaveProgramsBtn records that the pointer is gone.
        /// </summary>
        private void btnMenuAllPrograms_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!this.bOpenOnHover)
                return;
                timerMouseOverProgramsBtn.Stop();
                bMouseLeaveProgramsBtn = true;
        }

        /// <summary>
        /// Same hover logic as the All Programs button, with its own timer and leave flag, but it
        /// shares bLeftSideSwitched, so a click on either button suppresses the next enter on
        /// either one.
        /// </summary>
        private void btnMenuBack_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!this.bOpenOnHover)
                return;
            if (timerMouseOverBackBtn == null)
                return;
            if (bLeftSideSwitched == true)
            {
                // prevent mouse leave events from switching back
                bLeftSideSwitched = false;
                return;
            }
            try
            {
                timerMouseOverBackBtn.Start();
            }
            catch (System.Exception)
            {
            }
            bMouseLeaveBackBtn = false;
        }

        /// <summary>
        /// The Back button's counterpart of the leave handler above: its timer is stopped and
        /// bMouseLeaveBackBtn is raised.
        /// </summary>
        private void btnMenuBack_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!this.bOpenOnHover)
                return;
            timerMouseOverBackBtn.Stop();
            bMouseLeaveBackBtn = true;
        }

        /// <summary>
        /// Switches to the programs tree. When the box held text, setting it to null raises
        /// TextChanged, whose empty-text branch shows programsPanel and resets the buttons; the
        /// lines below run after that handler and override its settings. The tree takes the panel's
        /// ActualHeight, which is read before the panel is collapsed.
        /// </summary>
        private void btnMenuAllPrograms_Click(object sender, RoutedEventArgs e)
        {
            textSearchString.Text = null;

            // show programs list
            this.foldersItem.Height = this.programsPanel.ActualHeight;
            this.foldersItem.Visibility = Visibility.Visible;

            this.programsPanel.Visibility = Visibility.Collapsed;

            this.btnMenuAllPrograms.Visibility = Visibility.Collapsed;
            this.btnMenuBack.Visibility = Visibility.Visible;

            // Arms the one-shot flag that the next enter handler consumes.
            bLeftSideSwitched = true;

            // close search , if user searched for programs
            scrollSearch.Visibility = Visibility.Collapsed;
            
            // fill programs list
            FillAllPrograms();
        }

        /// <summary>
        /// Returns to programsPanel and leaves the tree's items in place, but the next All Programs
        /// click rebuilds them through FillAllPrograms regardless.
        /// </summary>
        private void btnMenuBack_Click(object sender, RoutedEventArgs e)
        {
            // clear search textfield
            this.textSearchString.Text = null;

            // collapse or show items
            this.foldersItem.Visibility = Visibility.Collapsed;
            this.programsPanel.Visibility = Visibility.Visible;
            this.btnMenuAllPrograms.Visibility = Visibility.Visible;
            this.btnMenuBack.Visibility = Visibility.Collapsed;

            bLeftSideSwitched = true;
            
            // close search , if user searched for programs
            scrollSearch.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Runs on every edit of the search box and does nothing while both search kinds are off.
        /// searchCancel is raised on every change, empty text included. Empty text restores the
        /// hint, programsPanel and the All Programs button but leaves foldersItem collapsed, so
        /// clearing a search started from the tree lands on the panel. Any other text opens the
        /// search view and runs SearchPrograms, then SearchFiles when enabled, synchronously in
        /// this handler; an exception from SearchPrograms also skips SearchFiles.
        /// </summary>
        private void textSearchString_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!this.bSearchPrograms && !this.bSearchFiles)
                return;

            searchCancel = true;

            if (textSearchString == null || textSearchString.GetLineLength(0) == 0)
            {
                this.txtSearchInfo.Visibility = Visibility.Visible;
                this.imgSearchInfo.Visibility = Visibility.Visible;
 
                this.programsPanel.Visibility = Visibility.Visible;

                // close search , if user searched for programs
                scrollSearch.Visibility = Visibility.Collapsed;

                this.btnMenuAllPrograms.Visibility = Visibility.Visible;
                this.btnMenuBack.Visibility = Visibility.Collapsed;
                return;
            }

            this.txtSearchInfo.Visibility = Visibility.Collapsed;
            this.imgSearchInfo.Visibility = Visibility.Collapsed;
            

            // adjust searchlist height
            if (this.scrollSearch.Visibility != Visibility.Visible)
            {
                if (this.programsPanel.Visibility == Visibility.Visible)
                {
                    this.scrollSearch.Height = this.programsPanel.ActualHeight;
                }

                if (this.foldersItem.Visibility == Visibility.Visible)
                {
                    this.scrollSearch.Height = this.foldersItem.ActualHeight;
                }
            }

            this.foldersItem.Visibility = Visibility.Collapsed;
            this.programsPanel.Visibility = Visibility.Collapsed;
            
            // open search , if user searched for programs
            scrollSearch.Visibility = Visibility.Visible;

            try
            {
                this.SearchPrograms();
                if (this.bSearchFiles)
                    this.SearchFiles();
            }
            catch (System.Exception)
            {
            }
        }
        #endregion

        /// <summary>
        /// These four context-menu handlers each resolve one special folder (per-user Programs,
        /// common Programs, per-user Startup, common Startup) and pass it to OpenPath with false as
        /// the second argument.
        /// </summary>
        public void cm_AllProgramsBtn_Open_Click(object sender, RoutedEventArgs e)
        {
            string strPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Programs);
            OpenPath(strPath, false);
        }

        public void cm_AllProgramsBtn_OpenAllUsers_Click(object sender, RoutedEventArgs e)
        {
            string strPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonPrograms);
            OpenPath(strPath, false);
        }

        private void cm_AllProgramsBtn_OpenStartup_Click(object sender, RoutedEventArgs e)
        {
            string strPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Startup);
            OpenPath(strPath, false);
        }

        private void cm_AllProgramsBtn_OpenStartupAllUsers_Click(object sender, RoutedEventArgs e)
        {
            string strPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.CommonStartup);
            OpenPath(strPath, false);
        }
    }
}
