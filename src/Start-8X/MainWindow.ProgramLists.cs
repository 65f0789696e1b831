/*
 * Builds and maintains the Start menu's left-side lists, plus the images, colors, hover timers and
 * drag-and-drop around them. The user shortcut list lives in the settings XML as shortcut elements
 * under shortcuts, and LoadUserList can also fill the same listbox from a folder. The recent list
 * lives as link elements under mru and is mirrored in aRecentList. Search results arrive one file
 * at a time from a background worker. The XML-backed lists follow one cycle: an Init method seeds
 * a missing section and calls a Load method that rebuilds the listbox, and later edits change the
 * listbox or aRecentList before a Save method rewrites the whole section. GetDisplayName and the
 * shortcut reader supply captions and tooltips, and OpenPath starts whatever path an item's Tag
 * holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;

namespace Start8X
{
    public partial class MainWindow : Window
    {
        #region Menu-Shield

        /// <summary>
        /// Maps any nonzero value to true, so -1 and 2 both give true and only 0 gives false.
        /// </summary>
        private bool IntToBool(int i)
        {
            if (i == 0)
                return false;

            return true;
        }

        /// <summary>
        /// Inverse of IntToBool: false gives 0 and true gives 1.
        /// </summary>
        private int BoolToInt(bool b)
        {
            if (!b)
                return 0;

            return 1;
        }

        /// <summary>
        /// Loads icon index 3 from the system imageres.dll and stores a WPF copy in bsFolder. The
        /// GDI icon is converted to a Bitmap, encoded as PNG into a memory stream, and decoded
        /// again as a BitmapImage.
        /// </summary>
        private void GetFolderIcon()
        {
            // Fixed at false, so the else branch below always runs.
            bool is16Bit = false;

            // One-element array that the native call fills with an icon handle; it stays
            // IntPtr.Zero if nothing is extracted.
            IntPtr[] iconLarge = new IntPtr[1] { IntPtr.Zero };

            // Passing the array in the fourth argument makes it receive the small icon, per the
            // Win32 ExtractIconEx signature of file, index, large array, small array, count.
            if (is16Bit)
                ExtractIconEx(Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\imageres.dll", 3, iconLarge, null, 1);
            else
                ExtractIconEx(Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\imageres.dll", 3, null, iconLarge, 1);

            // Wraps the native handle in a System.Drawing.Icon only when extraction produced one.
            System.Drawing.Icon icon = null;
            if (iconLarge[0] != IntPtr.Zero)
                icon = System.Drawing.Icon.FromHandle(iconLarge[0]);

            System.Drawing.Bitmap bit = icon.ToBitmap();
            BitmapSource bmSource = null;

            System.IO.MemoryStream ms = new System.IO.MemoryStream();

            try
            {
                // Save to a memory stream...
                bit.Save(ms, System.Drawing.Imaging.ImageFormat.Png);

                // Rewind the stream...
                ms.Position = 0;

                // Tell the WPF image to use this stream...
                BitmapImage bi = new BitmapImage();

                // OnLoad makes EndInit decode the whole stream at once, which is why the stream
                // can be disposed right after and the finally block can dispose it again.
                bi.BeginInit();
                bi.StreamSource = ms;
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.EndInit();

                bmSource = bi;
                ms.Dispose();
                bit.Dispose();
            }
            finally
            {
                if (ms != null)
                    ms.Dispose();
            }

            // Clone gives bsFolder its own BitmapSource rather than the local BitmapImage.
            bsFolder = bmSource.Clone();
        }

        /// <summary>
        /// Same PNG round trip as GetFolderIcon, but for icon index 73 of imageres.dll. The result
        /// is stored in bsShield and then shown in the five shield image controls.
        /// </summary>
        private void GetShieldIcon()
        {
            // Fixed at false, so the array is passed in the small-icon position below.
            bool is16Bit = false;

            IntPtr[] iconLarge = new IntPtr[1] { IntPtr.Zero };

            if (is16Bit)
                ExtractIconEx(Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\imageres.dll", 73, iconLarge, null, 1);
            else
                ExtractIconEx(Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\imageres.dll", 73, null, iconLarge, 1);

            System.Drawing.Icon icon = null;
            if (iconLarge[0] != IntPtr.Zero)
                icon = System.Drawing.Icon.FromHandle(iconLarge[0]);

            System.Drawing.Bitmap bit = icon.ToBitmap();
            BitmapSource bmSource = null;

            System.IO.MemoryStream ms = new System.IO.MemoryStream();

            try
            {
                // Save to a memory stream...
                bit.Save(ms, System.Drawing.Imaging.ImageFormat.Png);

                // Rewind the stream...
                ms.Position = 0;

                // Tell the WPF image to use this stream...
                BitmapImage bi = new BitmapImage();

                // OnLoad decodes the data during EndInit, so disposing ms afterwards still leaves
                // bi usable.
                bi.BeginInit();
                bi.StreamSource = ms;
                bi.CacheOption = BitmapCacheOption.OnLoad;
                bi.EndInit();

                bmSource = bi;
                ms.Dispose();
                bit.Dispose();
            }
            finally
            {
                if (ms != null)
                    ms.Dispose();
            }

            // Every shield image below shares this one cloned source instead of converting the
            // icon five times.
            bsShield = bmSource.Clone();

            imgShield1.Source = bsShield;
            imgShield2.Source = bsShield;
            imgShield3.Source = bsShield;
            imgShield4.Source = bsShield;
            imgShield5.Source = bsShield;
        }

        #endregion Menu-Shield

        #region Shell-Events

        /// <summary>
        /// get the real name of an path (like the Explorer does)
        /// </summary>
        /// <param name="path">path to a file</param>
        /// <returns>real name of the file (as Windows Explorer)</returns>
        public static string GetDisplayName(string path)
        {
            // Any exception from the native call or string handling ends in the catch below, and
            // the method then returns null instead of throwing.
            try
            {
                SHFILEINFO shellInfo = new SHFILEINFO();
                // SHGFI_DISPLAYNAME asks the shell for the name Explorer would show, which it
                // writes into szDisplayName.
                SHGetFileInfo(path, FILE_ATTRIBUTE_NORMAL, ref shellInfo, (uint)Marshal.SizeOf(typeof(SHFILEINFO)), SHGFI_DISPLAYNAME);
                string retStr = shellInfo.szDisplayName;
                //remove fileextension (only if Explorer shows it)
                string ext = System.IO.Path.GetExtension(path);
                // The extension is stripped only for files, and only when the shell name really
                // ends with it, so the result matches Explorer with extensions hidden. For
                // C:\a\report.txt shown as "report.txt" the result is "report"; if the shell
                // already shows "report", the name is kept as is.
                if (ext.Length > 0 && !Directory.Exists(path) && retStr.EndsWith(ext, StringComparison.OrdinalIgnoreCase))
                    retStr = retStr.Remove(retStr.Length - ext.Length);

                // The shell name is returned even when no extension was removed.
                return retStr;
            }
            catch { }
            return null;
        }

        /// <summary>
        /// open a file, folder or program (like the Explorer does)
        /// </summary>
        /// <param name="path">path to open; a shell folder (shell:...) opens in the Explorer</param>
        /// <param name="asAdmin">run as administrator</param>
        /// <returns>true if it was started</returns>
        public bool OpenPath(string path, bool asAdmin = false)
        {
            // Any exception from Process.Start, including a failed or refused start, makes the
            // method return false.
            try
            {
                // A plain path is started through the shell, so documents open with their
                // associated program.
                ProcessStartInfo info = new ProcessStartInfo(path);
                // Paths starting with shell: are handed to explorer.exe as its argument instead of
                // being started directly.
                if (path.StartsWith("shell:"))
                    info = new ProcessStartInfo("explorer.exe", path);
                // The runas verb asks Windows to start the target elevated.
                if (asAdmin)
                    info.Verb = "runas";

                Process.Start(info);
                return true;
            }
            catch (Exception ex)
            {
            }
            return false;
        }

        #endregion Shell-Events

        #region Events

        /// <summary>
        /// timerMouseOverBackBtn_Tick is fired after a onMouseOverEvent (countdown)
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event arguments</param>
        private void timerMouseOverBackBtn_Tick(object sender, EventArgs e)
        {
            //don't change menu if the user left the button
            if (bMouseLeaveBackBtn)
                return;

            //left side is switched (programs --> recent)
            bLeftSideSwitched = true;

            // Null sender and args are passed because the handler is reused here only for its
            // effect of switching the left panel.
            btnMenuBack_Click(null, null);

            // Stopped only after the switch, so one completed hover triggers exactly one switch.
            timerMouseOverBackBtn.Stop();

            //stop menu change
            bMouseLeaveBackBtn = false;
        }

        /// <summary>
        /// timerMouseOverProgramsBtn is fired after a onMouseOverEvent (countdown)
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event arguments</param>
        private void timerMouseOverProgramsBtn_Tick(object sender, EventArgs e)
        {
            //don't change menu if the user left the button
            if (bMouseLeaveProgramsBtn)
                return;

            //left side is switched (recent --> programs)
            bLeftSideSwitched = true;

            // Reuses the All Programs button handler to switch the left panel to the program list.
            btnMenuAllPrograms_Click(null, null);

            // Stopping after the click keeps the hover from switching the panel again on the next
            // tick.
            timerMouseOverProgramsBtn.Stop();

            //stop menu change
            bMouseLeaveProgramsBtn = false;
        }

        /// <summary>
        /// timerMouseOverMainBtn_Tick is fired after a onMouseOverEvent (countdown)
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event arguments</param>
        private void timerMouseOverMainBtn_Tick(object sender, EventArgs e)
        {
            // Stopped first, so the early returns below also end the countdown.
            timerMouseOverMainBtn.Stop();

            //don't open the menu if the user left the button
            if (bMouseLeaveMainBtn || currentBtnMenu == null)
                return;

            //the menu takes the mouse, don't open it again when it comes back
            bMainBtnSwitched = true;
            // Opens whichever button menu currentBtnMenu points at; the null check above covers
            // the case where none is set.
            currentBtnMenu.IsOpen = true;
        }

        /// <summary>
        /// timerMouseOverShutdown_Tick is fired after a onMouseOverEvent (countdown)
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event arguments</param>
        private void timerMouseOverShutdown_Tick(object sender, EventArgs e)
        {
            // Stopped before the checks, so this tick runs at most once per hover.
            timerMouseOverShutdown.Stop();

            //don't open the menu if the user left the button
            if (bMouseLeaveShutdown)
                return;

            //the menu takes the mouse, don't open it again when it comes back
            bShutdownSwitched = true;
            // Reuses the shutdown button's click handler to open its menu.
            btnShutdownMenu_Click(null, null);
        }

        #endregion Events

        #region User-Image

        private void GetUserImage()
        {
            try //C:\Users\user\AppData\Local\Temp\domain+user.bmp
            {
                //add to last user picture

                string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Temp\\" + Environment.UserDomainName + "+" + Environment.UserName + ".bmp";

                // Loads the bitmap named after both the domain and user name from the local Temp
                // folder.
                imgUserLogo.Source = new BitmapImage(new Uri(path));
            }
            catch (Exception ex)
            {
            }
            try
            {                
                //add to first user picture
                DirectoryInfo dir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Microsoft\\Windows\\Account Pictures");
                // Takes whatever file GetFiles lists first; an empty folder throws on the index
                // and is ignored by the catch.
                FileInfo[] subFiles = dir.GetFiles();

                // Replaces the earlier picture whenever the Account Pictures folder has a readable
                // image.
                imgUserLogo.Source = new BitmapImage(new Uri(subFiles[0].FullName));
            }
            catch (Exception ex)
            {
            }

            try
            {                
                //add to last user picture
                string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "\\Temp\\" + Environment.UserName + ".bmp";

                // Same Temp location as the first attempt, but named after the user name alone.
                imgUserLogo.Source = new BitmapImage(new Uri(path));
            }
            catch (Exception ex)
            {
            }

            // The picture chosen through cm_RightPanel_ChangeImage_Click is tried last, so it
            // overrides every other source.
            try
            {
                //add user pictures
                string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\EVSAVIA\\Start-8X\\user.accountpicture";

                BitmapImage bitmap = new BitmapImage();
                bitmap.BeginInit();
                // OnLoad reads the whole file during EndInit, so the file is not kept open and
                // cm_RightPanel_ChangeImage_Click can overwrite it later with File.Copy.
                bitmap.CacheOption = BitmapCacheOption.OnLoad;
                bitmap.UriSource = new Uri(path);
                bitmap.EndInit();

                imgUserLogo.Source = bitmap;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// extract icon picture from actual connected icon
        /// </summary>
        /// <param name="icoIcon">Icon to search for vista compatible version</param>
        private System.Drawing.Bitmap ExtractVistaIcon(System.Drawing.Icon icoIcon)
        {
            // Stays null when no entry qualifies, so callers get null both when no entry matches
            // and when parsing throws.
            System.Drawing.Bitmap bmpPngExtractor = null;
            try
            {
                byte[] srcBuf = null;
                using (System.IO.MemoryStream stream = new System.IO.MemoryStream())
                {
                    // Icon.Save writes the icon in ICO file format, which the loop below parses as
                    // raw bytes.
                    icoIcon.Save(stream);
                    srcBuf = stream.ToArray();
                }
                // The ICO header holds the image count as a 16-bit value at byte offset 4, after
                // the reserved and type fields.
                int nCount = BitConverter.ToInt16(srcBuf, 4);
                // Directory entries are 16 bytes each and start at offset 6, so entry i begins at
                // 6 + 16 * i.
                for (int i = 0; i < nCount; i++)
                {
                    // Width and height bytes of 0 mean 256 pixels in ICO files, and the 16-bit
                    // value at +6 is the bit depth. Only a 256x256 image at 32 bits per pixel is
                    // accepted.
                    if (srcBuf[6 + 16 * i + 0] == 0 &&
                        srcBuf[6 + 16 * i + 1] == 0 &&
                        BitConverter.ToInt16(srcBuf, 6 + 16 * i + 6) == 32)
                    {
                        // Bytes +8 and +12 of the entry give the image data's length and its
                        // offset from the start of the file.
                        int dwImageSize = BitConverter.ToInt32(srcBuf, 6 + 16 * i + 8);
                        int dwImageOffset = BitConverter.ToInt32(srcBuf, 6 + 16 * i + 12);
                        System.IO.MemoryStream destStream = new System.IO.MemoryStream();
                        System.IO.BinaryWriter writer = new System.IO.BinaryWriter(destStream);
                        // Copies only that entry's image data into its own stream, so Bitmap
                        // decodes that single image.
                        writer.Write(srcBuf, dwImageOffset, dwImageSize);
                        destStream.Seek(0, System.IO.SeekOrigin.Begin);
                        bmpPngExtractor = new System.Drawing.Bitmap(destStream);
                        // The first qualifying entry is used and any later ones are ignored.
                        break;
                    }
                }
            }
            catch
            {
                // Any parse or decode failure, such as a truncated buffer, yields null instead of
                // an exception.
                return null;
            }
            return bmpPngExtractor;
        }       

        private void imgUserLogo_PreviewMouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clicking the user picture does the same thing as the User Accounts menu entry.
            cm_RightPanel_UserAccounts_Click(sender, e);
        }

        private void cm_RightPanel_UserAccounts_Click(object sender, RoutedEventArgs e)
        {
            // Opens the User Accounts Control Panel page by its canonical name.
            RunCommand("control.exe", "/name Microsoft.UserAccounts");
        }

        /// <summary>
        /// let the user pick a picture, GetUserImage shows it from now on
        /// </summary>
        private void cm_RightPanel_ChangeImage_Click(object sender, RoutedEventArgs e)
        {
            // Any failure, including a failed copy, is caught and leaves the current picture
            // shown.
            try
            {
                Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();
                dialog.Filter = "Images|*.bmp;*.jpg;*.jpeg;*.png;*.gif";
                // ShowDialog returns a nullable bool, so comparing with true treats both cancel
                // and null as no choice.
                if (dialog.ShowDialog() != true)
                    return;

                // Copies the chosen image over the fixed user.accountpicture path, replacing any
                // earlier pick; the file keeps its own format despite the new extension.
                File.Copy(dialog.FileName, Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\EVSAVIA\\Start-8X\\user.accountpicture", true);
                // Reloading runs through all sources again, and the new file wins because it is
                // tried last.
                GetUserImage();
            }
            catch (Exception ex)
            {
            }
        }

        #endregion User-Image

        #region MenuColor

        /// <summary>
        /// setup color of user's colored background
        /// </summary>
        private void ChangeWindowColor()
        {
            // Each of the three rectangles gets its own try block, so a failure on one still lets
            // the others be colored.
            try
            {
                // A custom brush is used only when one is set and window-color mode is off;
                // otherwise the DWM colorization color is read.
                if (sColorValue != null && !bUseWindowColor)
                {
                    rectBackground.Fill = sColorValue;
                }
                else
                {
                    DWMCOLORIZATIONPARAMS dp = new DWMCOLORIZATIONPARAMS();
                    DwmGetColorizationParameters(ref dp);
                    UInt32 colorValue = dp.ColorizationColor;
                    // ColorizationColor is packed as 0xAARRGGBB, so the little-endian bytes come
                    // out as B, G, R, A. For 0xC0336699 the bytes are 99,66,33,C0, giving R=0x33,
                    // G=0x66, B=0x99, and the alpha is replaced by 255.
                    rectBackground.Fill = new SolidColorBrush(Color.FromArgb(255, BitConverter.GetBytes(colorValue)[2], BitConverter.GetBytes(colorValue)[1], BitConverter.GetBytes(colorValue)[0]));
                }

                // 0.6 is the default, kept unless dTransparency lies in (0, 1]; for example 0 or
                // 1.5 leave 0.6, while 0.8 applies.
                rectBackground.Opacity = 0.6;
                if (dTransparency > 0 && dTransparency <= 1)
                    rectBackground.Opacity = dTransparency;
            }
            catch (Exception ex)
            {
            }
            try
            {
                if (sColorValue != null && !bUseWindowColor)
                {
                    rectAfterglow.Fill = sColorValue;
                }
                else
                {
                    DWMCOLORIZATIONPARAMS dp = new DWMCOLORIZATIONPARAMS();
                    DwmGetColorizationParameters(ref dp);
                    // The afterglow rectangle takes the DWM afterglow color instead of the main
                    // colorization color.
                    UInt32 colorValue = dp.ColorizationAfterglow;
                    rectAfterglow.Fill = new SolidColorBrush(Color.FromArgb(255, BitConverter.GetBytes(colorValue)[2], BitConverter.GetBytes(colorValue)[1], BitConverter.GetBytes(colorValue)[0]));
                    // Made visible only on the DWM path; in the custom-brush path its visibility
                    // is left as it was.
                    rectAfterglow.Visibility = Visibility.Visible;
                }

                // Same opacity rule as the background rectangle: 0.6 unless dTransparency is in
                // (0, 1].
                rectAfterglow.Opacity = 0.6;
                if (dTransparency > 0 && dTransparency <= 1)
                    rectAfterglow.Opacity = dTransparency;
            }
            catch (Exception ex)
            {
            }
            try
            {
                if (sColorValue != null && !bUseWindowColor)
                {
                    rectBalance.Fill = sColorValue;
                }
                else
                {
                    DWMCOLORIZATIONPARAMS dp = new DWMCOLORIZATIONPARAMS();
                    DwmGetColorizationParameters(ref dp);
                    // The balance rectangle reuses the main colorization color with the same byte
                    // order as the background.
                    UInt32 colorValue = dp.ColorizationColor;
                    rectBalance.Fill = new SolidColorBrush(Color.FromArgb(255, BitConverter.GetBytes(colorValue)[2], BitConverter.GetBytes(colorValue)[1], BitConverter.GetBytes(colorValue)[0]));
                    rectBalance.Visibility = Visibility.Visible;
                }

                // Same default and range check as the other two rectangles.
                rectBalance.Opacity = 0.6;
                if (dTransparency > 0 && dTransparency <= 1)
                    rectBalance.Opacity = dTransparency;
            }
            catch (Exception ex)
            {
            }
        }

        #endregion Menu-Color

        #region Start-Menu-Search

        /// <summary>
        /// a found item of the search
        /// </summary>
        private struct searchItem
        {
            /// <summary>
            /// Full path, later stored in the list item's Tag and used to start or classify it.
            /// </summary>
            public string path;
            /// <summary>
            /// File name without its last extension, shown as the item's caption.
            /// </summary>
            public string name;
        }

        /// <summary>
        /// bgItemSearch_DoWork starts the item search for the start menu
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event arguments</param>
        private void bgItemSearch_DoWork(object sender, DoWorkEventArgs e)
        {
            // Handles one file per run: the completed handler increments searchProgramsCounter and
            // starts the next run. Once the list is missing or exhausted, no Result is set.
            if (searchProgramsList == null || searchProgramsCounter >= searchProgramsList.Count)
                return;

            // Runs on the worker thread, so this only reads the list and builds the result; all UI
            // work waits for the completed handler.
            FileInfo fi = (FileInfo)searchProgramsList[searchProgramsCounter];

            searchItem temp = new searchItem();

            temp.path = fi.FullName;

            string fileName = fi.Name;
            // Cuts at the last dot, so "Tool.v2.lnk" becomes "Tool.v2"; the name is expected to
            // contain a dot.
            fileName = fileName.Remove(fileName.LastIndexOf("."));
            temp.name = fileName;

            e.Result = temp;
        }

        /// <summary>
        /// bgItemSearch_RunWorkerCompleted is fired after a search for an item is completed
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event arguments</param>
        private void bgItemSearch_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Runs on the UI thread; a null Result, as when DoWork returned early, adds no item
            // but the counter still moves on.
            if (e.Result != null)
            {
                ListViewItem lvi = new ListViewItem();

                lvi.Tag = ((searchItem)e.Result).path;
                lvi.Content = ((searchItem)e.Result).name;
                lvi.Margin = new Thickness(4, 4, 4, 4);

                //add item to correct listbox
                if (((string)lvi.Tag).Contains(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms)) ||
                    ((string)lvi.Tag).Contains(Environment.GetFolderPath(Environment.SpecialFolder.Programs)) ||
                    ((string)lvi.Tag).Contains(Environment.GetFolderPath(Environment.SpecialFolder.System)) ||
                    ((string)lvi.Tag).Contains(Environment.GetFolderPath(Environment.SpecialFolder.Windows)))
                    listboxSearchPrograms.Items.Add(lvi);
                else
                    listboxSearchFiles.Items.Add(lvi);
            }

            // Advanced after every run, including empty ones, so the chain always moves forward
            // and ends.
            ++searchProgramsCounter;

            // The cancel flag is only cleared here; it does not end the chain.
            if (searchCancel)
                searchCancel = false;

            //restart item search       
            if (searchProgramsCounter < searchProgramsList.Count)
                bgItemSearch.RunWorkerAsync();
        }

        #endregion Start-Menu-Search

        #region Shortcut-Menu-Method

        /// <summary>
        /// load the settings files for the shortcuts
        /// create a new one if nothing found
        /// </summary>
        public void InitShortcutList()
        {
            {
                // The extra block scope ends before LoadShortcutList, and the early return inside
                // it means nothing is loaded when the settings file does not exist.
                XmlDocument xmlDocument = new XmlDocument();
                if (File.Exists(settingsXmlPath))
                {
                    xmlDocument.Load(settingsXmlPath);
                    XmlNode xmlNode = xmlDocument.SelectSingleNode("Settings");
                    XmlNode xmlShortcutNode = xmlNode.SelectSingleNode("shortcuts");
                    // A shortcuts section is created only when missing, seeded with one entry, and
                    // saved, so later loads and saves can expect it.
                    if (xmlShortcutNode == null)
                    {
                        xmlNode.AppendChild(xmlDocument.CreateElement("shortcuts"));
                        xmlShortcutNode = xmlNode.SelectSingleNode("shortcuts");

                        // The default entry points at Explorer.exe in the Windows folder.
                        string p = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Windows), "Explorer.exe");

                        //create default shortcut
                        XmlElement element = xmlDocument.CreateElement("shortcut");
                        xmlShortcutNode.AppendChild(element);
                        XmlAttribute attribute = xmlDocument.CreateAttribute("name");
                        attribute.Value = "Explorer";
                        element.Attributes.Append(attribute);
                        XmlAttribute attribute2 = xmlDocument.CreateAttribute("link");
                        attribute2.Value = p;
                        element.Attributes.Append(attribute2);

                        // Saved at once so LoadShortcutList, which reads the file again, sees the
                        // new section.
                        xmlDocument.Save(settingsXmlPath);
                    }
                }
                else
                    return;
            }
            LoadShortcutList();
        }

        /// <summary>
        /// load the shortcuts from the xml file in the listbox
        /// </summary>
        private void LoadShortcutList()
        {
            // Rebuilds listboxUserPrograms from scratch whenever the settings file has a shortcuts
            // section; with no file or no section the current items stay untouched.
            XmlDocument xmldocument = new XmlDocument();
            if (File.Exists(settingsXmlPath))
            {
                xmldocument.Load(settingsXmlPath);
                XmlNode xmlnode = xmldocument.SelectSingleNode("Settings");
                XmlNode xmlShortcutsNode = xmlnode.SelectSingleNode("shortcuts");

                if (xmlShortcutsNode != null)
                {
                    listboxUserPrograms.Items.Clear();

                    // Each child is cast to XmlElement, so the section is expected to hold only
                    // element nodes.
                    foreach (XmlElement node in xmlShortcutsNode.ChildNodes)
                    {
                        // A missing name or link attribute throws here, outside the inner try
                        // blocks.
                        string name = node.Attributes["name"].Value;
                        string shortcutPath = node.Attributes["link"].Value;

                        //get toolips from LNKs 
                        string tt_Description = null;
                        try
                        {

                            // The tooltip comes from the shortcut's description; paths that are
                            // not readable shortcuts just get no tooltip.
                            ShellLinkLib.ShellLink LNKReader = new ShellLinkLib.ShellLink(shortcutPath);
                            tt_Description = LNKReader.Description;
                        }
                        catch
                        {
                        }

                        try
                        {
                            //ListViewItem
                            System.Windows.Controls.ListViewItem item = new System.Windows.Controls.ListViewItem();
                            item.Tag = shortcutPath;
                            //remove .lnk
                            string fileName = name;
                            // Only a trailing .lnk, in any letter case, is cut from the stored
                            // name; other extensions stay visible.
                            if (fileName.ToLower().EndsWith(".lnk"))
                                fileName = fileName.Remove(fileName.LastIndexOf("."));
                            item.Content = fileName;

                            if (tt_Description != null && tt_Description.Length > 0)
                                item.ToolTip = tt_Description;

                            item.Margin = new Thickness(4, 4, 4, 4);

                            listboxUserPrograms.Items.Add(item);
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                }
            }
        }

        /// <summary>
        /// general save method for shortcut list
        /// read items from listbox and write in settings xml file
        /// </summary>
        private void SaveShortcutList()
        {
            // Rewrites the whole shortcuts section from the listbox, so the XML order always
            // matches the list order. The section must already exist, which InitShortcutList
            // ensures.
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.Load(settingsXmlPath);
            XmlElement itemElementShortcuts = null;

            itemElementShortcuts = xmlDocument.DocumentElement;
            itemElementShortcuts = (XmlElement)itemElementShortcuts.GetElementsByTagName("shortcuts")[0];

            // RemoveAll drops every child and attribute of the section before it is rebuilt below.
            itemElementShortcuts.RemoveAll();

            // Items are read as ListBoxItem, which ListViewItem derives from, and Content and Tag
            // must both be strings.
            foreach (System.Windows.Controls.ListBoxItem item in listboxUserPrograms.Items)
            {
                XmlElement element = xmlDocument.CreateElement("shortcut");
                itemElementShortcuts.AppendChild(element);
                XmlAttribute attribute1 = xmlDocument.CreateAttribute("name");
                attribute1.Value = (string)item.Content;
                element.Attributes.Append(attribute1);
                XmlAttribute attribute2 = xmlDocument.CreateAttribute("link");
                attribute2.Value = (string)item.Tag;
                element.Attributes.Append(attribute2);
            }

            xmlDocument.Save(settingsXmlPath);
        }

        /// <summary>
        /// add a single shortcut to the list
        /// </summary>
        /// <param name="path">path to shortcut</param>
        /// <param name="name">name of shortcut</param>
        private void AddShortcutList(string path, string name)
        {
            string tt_Description = null;
            try
            {
                // Reads the shortcut's description for the tooltip; a path that is not a shortcut
                // leaves the tooltip unset.
                ShellLinkLib.ShellLink LNKReader = new ShellLinkLib.ShellLink(path);
                tt_Description = LNKReader.Description;
            }
            catch
            {
            }

            try
            {
                //ListViewItem
                ListViewItem item = new ListViewItem();
                item.Tag = path;
                //remove .lnk
                string fileName = path;
                // Fallback caption: the path without its last extension, used only if
                // GetDisplayName throws.
                if (fileName.Contains("."))
                    fileName = fileName.Remove(fileName.LastIndexOf("."));
                string tt_Name = fileName;
                try
                {
                    // GetDisplayName catches its own errors and returns null, so a failed shell
                    // lookup gives a null caption unless a name is passed in.
                    tt_Name = GetDisplayName(path);
                }
                catch (Exception ex) { }

                item.Content = tt_Name;

                // A non-null name from the caller takes priority over the shell's display name.
                if (name != null)
                    item.Content = name;
                if (tt_Description != null && tt_Description.Length > 0)
                    item.ToolTip = tt_Description;

                item.Margin = new Thickness(4, 4, 4, 4);

                // Only the listbox is updated here; callers persist the change with
                // SaveShortcutList.
                listboxUserPrograms.Items.Add(item);
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// read the shortcut list form the default user path (only once!)
        /// add all items to listbox
        /// </summary>
        public void LoadUserList()
        {
            //clear list first
            try
            {
                // Clearing first means the folder contents fully replace any shortcuts loaded from
                // XML.
                listboxUserPrograms.Items.Clear();
            }
            catch (Exception ex) { }

            // Reads files from the UserShortcuts folder inside the app's ApplicationData settings
            // folder.
            string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\EVSAVIA\\Start-8X\\UserShortcuts";

            DirectoryInfo info = new DirectoryInfo(path);
            if (!info.Exists)
            {//create dir and shortcut to homepage
                // Creating the folder and one default internet shortcut file means a first run
                // still shows one entry.
                Directory.CreateDirectory(path);

                // INI-style text of an internet shortcut file, which the shell opens as a link.
                string content = "[{000214A0-0000-0000-C000-000000000046}]\r\nProp3=19,2\r\n[InternetShortcut]\r\nURL=http://www.evsavia.example/\r\nIDList=\r\n";

                System.IO.File.WriteAllText(System.IO.Path.Combine(path, "EVSAVIA - Homepage.url"), content);
            }

            // Only files directly in the folder are listed; subfolders and their contents are
            // ignored.
            foreach (FileInfo item in info.GetFiles("*.*", SearchOption.TopDirectoryOnly))
            {
                // Hidden and system files are skipped, so shell helper files kept in the folder do
                // not become entries.
                if (item.Attributes.HasFlag(FileAttributes.Hidden) || item.Attributes.HasFlag(FileAttributes.System))
                    continue;

                //get toolips from LNKs 
                string tt_Description = null;
                try
                {
                    ShellLinkLib.ShellLink LNKReader = new ShellLinkLib.ShellLink(item.FullName);
                    tt_Description = LNKReader.Description;
                }
                catch
                {
                }

                try
                {
                    //ListViewItem
                    System.Windows.Controls.ListViewItem lbi = new System.Windows.Controls.ListViewItem();
                    lbi.Tag = item.FullName;
                    //remove .lnk
                    string fileName = item.Name;
                    if (fileName.Contains("."))
                        fileName = fileName.Remove(fileName.LastIndexOf("."));
                    // Fallback caption without the last extension, used only if GetDisplayName
                    // throws.
                    string tt_Name = fileName;
                    try
                    {
                        // The shell display name becomes the caption; a null result leaves an
                        // empty caption.
                        tt_Name = GetDisplayName(item.FullName);
                    }
                    catch (Exception ex) { }

                    lbi.Content = tt_Name;

                    if (tt_Description != null && tt_Description.Length > 0)
                        lbi.ToolTip = tt_Description;

                    lbi.Margin = new Thickness(4, 4, 4, 4);

                    // Items get no name override here, unlike AddShortcutList, and the folder is
                    // not written back to XML.
                    listboxUserPrograms.Items.Add(lbi);
                }
                catch (Exception ex)
                {
                }
            }
        }

        #endregion Shortcut-Menu-Method

        #region DragAndDrop

        /// <summary>
        /// Empty handler; reordering through the drag manager is left to its default behavior.
        /// </summary>
        private void dragMgr_ProcessDrop(object sender, WPF.ListViewDragDropManager.UI.ProcessDropEventArgs<ListViewItem> e)
        {
        }

        private void OnListViewDragEnter(object sender, DragEventArgs e)
        {
            //the items of the list are moved to sort it
            if (e.Data.GetDataPresent(typeof(ListViewItem)))
                e.Effects = DragDropEffects.Move;
        }

        #endregion DragAndDrop

        #region ShortcutListDrag&Drop

        /// <summary>
        /// general drop method for all start-lisboxes
        /// </summary>
        /// <param name="e">event arguments</param>
        private void listboxDrop(DragEventArgs e)
        {
            //stop drag&drop
            if (!bMenusAndDrag)
                return;

            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Only the first dropped path is used; any other files in the same drop are
                // ignored.
                string[] itemPath = (string[])e.Data.GetData(DataFormats.FileDrop);

                //if path is an .lnk file
                if (itemPath[0].Contains(".") && itemPath[0].Substring(itemPath[0].LastIndexOf(".")).ToLower() == ".lnk")
                {
                    string remotePath = null;
                    //read shortcuts (.lnk)
                    try
                    {
                        ShellLinkLib.ShellLink LNKReader = new ShellLinkLib.ShellLink(itemPath[0]);
                        // The list stores the shortcut's target path, not the .lnk file, so the
                        // item opens the target directly.
                        remotePath = LNKReader.Target;

                        FileInfo fi = new FileInfo(itemPath[0]);
                        // The caption comes from the .lnk file name, for example "Notepad.lnk"
                        // gives "Notepad", and it overrides the target's display name.
                        string iName = fi.Name.Replace(fi.Extension, "");

                        AddShortcutList(remotePath, iName);
                    }
                    catch
                    {
                    }
                }
                else //if path is no LNK file
                {
                    //just get display name and create new list item
                    FileInfo fi = new FileInfo(itemPath[0]);
                    // Names without an extension are kept as they are; otherwise the extension
                    // text is removed, so "report.txt" gives "report".
                    string iName = fi.Extension.Length > 0 ? fi.Name.Replace(fi.Extension, "") : fi.Name;

                    AddShortcutList(itemPath[0], iName);
                }

                // Saves after every file drop, including a .lnk whose target could not be read, in
                // which case the list is saved unchanged.
                SaveShortcutList();
            }
        }

        /// <summary>
        /// The recent list, the user list and the left background all route drops to the same
        /// listboxDrop, so every drop ends up in the user shortcut list.
        /// </summary>
        private void listboxRecentPrograms_Drop(object sender, DragEventArgs e)
        {
            listboxDrop(e);
        }

        private void listboxRecentPrograms_DragEnter(object sender, DragEventArgs e)
        {//stop drag&drop

            // Shows a Link cursor when dropping is enabled and None otherwise, matching the check
            // in listboxDrop.
            if (bMenusAndDrag)
                e.Effects = DragDropEffects.Link;
            else
                e.Effects = DragDropEffects.None;

            // Marking the event handled keeps other handlers from changing the effect set here.
            e.Handled = true;
        }

        private void listboxRecentPrograms_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Drops on the user list take the same path as drops on the other targets.
        /// </summary>
        private void listboxUserPrograms_Drop(object sender, DragEventArgs e)
        {
            listboxDrop(e);
        }

        private void listboxUserPrograms_DragEnter(object sender, DragEventArgs e)
        {
        }

        private void listboxUserPrograms_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// Lets files dropped on the panel background be added too.
        /// </summary>
        private void leftBackground_Drop(object sender, DragEventArgs e)
        {
            listboxDrop(e);
        }

        private void leftBackground_DragEnter(object sender, DragEventArgs e)
        {//stop drag&drop

            // Same effect rule as the recent list: Link when enabled, None when disabled.
            if (bMenusAndDrag)
                e.Effects = DragDropEffects.Link;
            else
                e.Effects = DragDropEffects.None;

            e.Handled = true;
        }

        #endregion ShortcutList-DragDrop

        #region UserMenu-Contextmenu

        /// <summary>
        /// Opens the selected user item's Tag path through OpenPath; nothing is saved to the recent
        /// list.
        /// </summary>
        public void cm_UserList_Open_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Controls.ListViewItem lvi = (System.Windows.Controls.ListViewItem)listboxUserPrograms.SelectedItem;

                if (lvi == null)
                {
                    return;
                }

                FileInfo fi = new FileInfo(lvi.Tag.ToString());
                OpenPath(lvi.Tag.ToString());

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same as Open, but OpenPath uses the runas verb to request elevation.
        /// </summary>
        public void cm_UserList_OpenAsAdmin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Controls.ListViewItem lvi = (System.Windows.Controls.ListViewItem)listboxUserPrograms.SelectedItem;

                if (lvi == null)
                {
                    return;
                }

                FileInfo fi = new FileInfo(lvi.Tag.ToString());
                OpenPath(lvi.Tag.ToString(), true);

            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Removes the selected entry and rewrites the shortcuts section so the XML matches the
        /// listbox.
        /// </summary>
        private void cm_UserList_RemoveItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Controls.ListViewItem lvi = (System.Windows.Controls.ListViewItem)listboxUserPrograms.SelectedItem;

                if (lvi == null)
                {
                    return;
                }

                listboxUserPrograms.Items.Remove(lvi);
                SaveShortcutList();
            }
            catch (Exception ex)
            { }
        }

        /// <summary>
        /// Shows the properties of the selected entry's Tag path.
        /// </summary>
        private void cm_UserList_Properties_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Controls.ListViewItem lvi = (System.Windows.Controls.ListViewItem)listboxUserPrograms.SelectedItem;

                if (lvi == null)
                {
                    return;
                }

                ShellLinkLib.FileProperties.ShowFileProperties(lvi.Tag.ToString());
            }
            catch (Exception ex)
            {
            }
        }

        #endregion UserMenu-Contextmenu

        #region Shortcut-Recent-Menu-Method

        /// <summary>
        /// load the settings files for the Recent
        /// create a new one from standard locations if nothing found
        /// </summary>
        public void InitRecentList()
        {
            {
                // Like InitShortcutList, returns without loading anything when the settings file
                // is missing.
                XmlDocument xmlDocument = new XmlDocument();
                if (File.Exists(settingsXmlPath))
                {
                    xmlDocument.Load(settingsXmlPath);
                    XmlNode xmlNode = xmlDocument.SelectSingleNode("Settings");
                    XmlNode xmlMRUNode = xmlNode.SelectSingleNode("mru");
                    // First run only: the mru section is seeded from Start menu shortcuts, and
                    // later runs reuse whatever it holds.
                    if (xmlMRUNode == null)
                    {
                        //load shortcuts from Windows standard locations (program menu)
                        DirectoryInfo mainDir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonPrograms));
                        DirectoryInfo userDir = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.Programs));
                        ArrayList list = new ArrayList();

                        // Common program shortcuts come first, then the user's, each searched
                        // recursively, so the seed favors the shared Start menu.
                        list.AddRange(mainDir.GetFiles("*.lnk", SearchOption.AllDirectories));
                        list.AddRange(userDir.GetFiles("*.lnk", SearchOption.AllDirectories));

                        //add all lnks
                        xmlNode.AppendChild(xmlDocument.CreateElement("mru"));
                        xmlMRUNode = xmlNode.SelectSingleNode("mru");

                        // Takes at most iRecentCount links; with iRecentCount 5 and 40 shortcuts
                        // found, only the first 5 are written.
                        for (int i = 0; i < iRecentCount && i < list.Count; i++)
                        {
                            XmlElement element = xmlDocument.CreateElement("link");
                            element.InnerText = ((FileInfo)list[i]).FullName;
                            xmlMRUNode.AppendChild(element);
                        }

                        // Saved before loading so LoadRecentList reads the seeded section.
                        xmlDocument.Save(settingsXmlPath);
                    }
                }
                else
                    return;
            }
            LoadRecentList();
        }

        /// <summary>
        /// load recent list from settings file
        /// </summary>
        private void LoadRecentList()
        {
            // aRecentList is cleared even when the file is missing, so the in-memory list is then
            // empty while the listbox keeps its old items.
            XmlDocument xmldocument = new XmlDocument();
            aRecentList.Clear();
            if (File.Exists(settingsXmlPath))
            {
                xmldocument.Load(settingsXmlPath);
                XmlNode xmlnode = xmldocument.SelectSingleNode("Settings");
                XmlNode xmlMRUNode = xmlnode.SelectSingleNode("mru");
                if (xmlMRUNode != null)
                {
                    foreach (XmlElement node in xmlMRUNode.ChildNodes)
                    {
                        // Caps the list at iRecentCount, keeping the first entries in file order.
                        if (aRecentList.Count >= iRecentCount)
                            break;
                        aRecentList.Add(node.InnerText);
                    }
                }
            }
            else
                return;

            // The listbox is rebuilt in the same order as aRecentList, so a SelectedIndex can
            // index aRecentList directly.
            listboxRecentPrograms.Items.Clear();

            foreach (string s in aRecentList)
            {
                //get toolips from LNKs 
                string tt_Description = null;
                try
                {
                    ShellLinkLib.ShellLink LNKReader = new ShellLinkLib.ShellLink(s);
                    tt_Description = LNKReader.Description;
                }
                catch
                {
                }

                //ListViewItem
                ListViewItem item = new ListViewItem();

                if (tt_Description != null && tt_Description.Length > 0)
                    item.ToolTip = tt_Description;

                item.Tag = s;
                //remove .lnk
                string fileName = s.Substring(s.LastIndexOf("\\") + 1);
                if (fileName.Contains("."))
                    fileName = fileName.Remove(fileName.LastIndexOf("."));
                string tt_Name = fileName;
                try
                {
                    // The shell display name replaces the fallback unless GetDisplayName throws.
                    tt_Name = GetDisplayName(s);
                }
                catch (Exception ex) { }

                item.Content = tt_Name;
                item.Margin = new Thickness(4, 4, 4, 4);
                listboxRecentPrograms.Items.Add(item);
            }
        }

        /// <summary>
        /// save clicked item in recent list
        /// </summary>
        /// <param name="path">path to shortcut</param>
        public void SaveRecentFile(string path)
        {
            // Rewrites the mru section from aRecentList and reloads the listbox. A null path only
            // rewrites, which the remove and clear handlers use after changing aRecentList.
            XmlDocument xmlDocument = new XmlDocument();

            xmlDocument.Load(settingsXmlPath);
            XmlElement itemElementRecent = null;

            itemElementRecent = xmlDocument.DocumentElement;
            itemElementRecent = (XmlElement)itemElementRecent.GetElementsByTagName("mru")[0];

            // The section's old links are dropped; the loop below writes the current list back.
            itemElementRecent.RemoveAll();

            // A path already in the list is not added again and keeps its existing position.
            if (path != null && !aRecentList.Contains(path))
                aRecentList.Add(path);

            // Removes only the oldest entry: with iRecentCount 5 and 5 entries, adding a sixth
            // drops index 0 and leaves 5.
            if (aRecentList.Count > iRecentCount)
                aRecentList.RemoveAt(0);

            foreach (string s in aRecentList)
            {
                XmlElement element = xmlDocument.CreateElement("link");
                element.InnerText = s;
                itemElementRecent.AppendChild(element);
            }
            xmlDocument.Save(settingsXmlPath);

            // Reloading keeps the listbox in step with what was just saved.
            LoadRecentList();
        }

        /// <summary>
        /// start recent item
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">event arguments</param>
        private void recentItem_Click(object sender, RoutedEventArgs e)
        {
            // The sender is the clicked item itself, not the listbox selection.
            System.Windows.Controls.ListViewItem item = (System.Windows.Controls.ListViewItem)sender;
            if (item == null)
            {
                return;
            }

            try
            {
                FileInfo fi = new FileInfo(item.Tag.ToString());
                // Starts the Tag path directly with Process.Start instead of OpenPath, so shell:
                // paths get no special handling here.
                Process.Start(item.Tag.ToString());

                //write item clicket in search to mru
                if (item.Parent == listboxSearchPrograms)
                    SaveRecentFile(item.Tag.ToString());
            }
            catch (Exception ex)
            {
            }
        }

        #endregion Shortcut-Recent-Menu-Method

        #region RecentMenu-Contextmenu

        /// <summary>
        /// Opens the selected recent entry only if its path exists as a file, so a stale entry does
        /// nothing when clicked.
        /// </summary>
        public void cm_RecentList_Open_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Controls.ListViewItem lvi = (System.Windows.Controls.ListViewItem)listboxRecentPrograms.SelectedItem;

                if (lvi == null)
                {
                    return;
                }

                FileInfo fi = new FileInfo(lvi.Tag.ToString());

                // The exists check passes only for files, so a folder entry is not opened from
                // here.
                if (fi.Exists)
                {
                    OpenPath(lvi.Tag.ToString());
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Same existence check as Open, then starts the path elevated through the runas verb.
        /// </summary>
        public void cm_RecentList_OpenAsAdmin_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Controls.ListViewItem lvi = (System.Windows.Controls.ListViewItem)listboxRecentPrograms.SelectedItem;

                if (lvi == null)
                {
                    return;
                }

                FileInfo fi = new FileInfo(lvi.Tag.ToString());

                if (fi.Exists)
                {
                    OpenPath(lvi.Tag.ToString(), true);
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void cm_RecentList_RemoveItem_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.ListViewItem lvi = (System.Windows.Controls.ListViewItem)listboxRecentPrograms.SelectedItem;

            if (lvi == null)
            {
                return;
            }

            // The listbox index equals the position in aRecentList because LoadRecentList builds
            // both in the same order.
            int index = listboxRecentPrograms.SelectedIndex;

            aRecentList.RemoveAt(index);
            // Passing null rewrites the mru section from the shortened list without adding
            // anything.
            SaveRecentFile(null);
        }

        /// <summary>
        /// Shows the properties of the selected recent entry's Tag path.
        /// </summary>
        private void cm_RecentList_Properties_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                System.Windows.Controls.ListViewItem lvi = (System.Windows.Controls.ListViewItem)listboxRecentPrograms.SelectedItem;

                if (lvi == null)
                {
                    return;
                }

                ShellLinkLib.FileProperties.ShowFileProperties(lvi.Tag.ToString());
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Empties the in-memory list, then saves an empty mru section and reloads an empty
        /// listbox.
        /// </summary>
        private void cm_RecentList_Clear_Click(object sender, RoutedEventArgs e)
        {
            aRecentList.Clear();
            SaveRecentFile(null);
        }

        #endregion RecentMenu-Contextmenu

        #region SearchMenu-Contextmenu

        /// <summary>
        /// open the selected program of the search and save it in the recent list
        /// </summary>
        /// <param name="asAdmin">run as administrator</param>
        private void OpenSearchProgram(bool asAdmin)
        {
            try
            {
                ListViewItem lvi = listboxSearchPrograms.SelectedItem as ListViewItem;

                // The path enters the recent list only when OpenPath reports a successful start,
                // so a refused elevation is not recorded.
                if (lvi != null && OpenPath(lvi.Tag.ToString(), asAdmin))
                    SaveRecentFile(lvi.Tag.ToString());
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Normal open from the search context menu.
        /// </summary>
        public void cm_SearchPrograms_Open_Click(object sender, RoutedEventArgs e)
        {
            OpenSearchProgram(false);
        }

        /// <summary>
        /// Elevated open from the search context menu.
        /// </summary>
        public void cm_SearchPrograms_OpenAsAdmin_Click(object sender, RoutedEventArgs e)
        {
            OpenSearchProgram(true);
        }

        private void cm_SearchPrograms_Properties_Click(object sender, RoutedEventArgs e)
        {
            // The as cast yields null for a missing or non-ListViewItem selection, and then
            // nothing is shown.
            ListViewItem lvi = listboxSearchPrograms.SelectedItem as ListViewItem;

            if (lvi != null)
                ShellLinkLib.FileProperties.ShowFileProperties(lvi.Tag.ToString());
        }

        #endregion SearchMenu-Contextmenu
    }
}
