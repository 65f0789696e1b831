// Stand-in for the outside library ShellLinkLib (shell links and shell dialogs), which no package registry serves:
// reads .lnk files through the shell's link object, shows a file's Properties dialog and a small Open/Properties menu.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Text;

namespace ShellLinkLib
{
    /// <summary>
    /// Reads a .lnk file's target path and description through the shell's COM link object, opens a
    /// file's Properties dialog through ShellExecuteEx with the "properties" verb, and builds a
    /// two-item Windows Forms menu whose handlers swallow every exception and which disposes itself
    /// once it has closed.
    /// </summary>
    public class ShellLink
    {
        private String description;
        private String target;

        // read the link; throws when the file is no link
        public ShellLink(string path)
        {
            object link = new CShellLink();
            try
            {
                ((IPersistFile)link).Load(path, 0); // STGM_READ

                IShellLinkW shellLink = (IShellLinkW)link;

                StringBuilder sbTarget = new StringBuilder(MAX_PATH);
                shellLink.GetPath(sbTarget, sbTarget.Capacity, IntPtr.Zero, 0);
                target = sbTarget.ToString();

                StringBuilder sbDescription = new StringBuilder(INFOTIPSIZE);
                shellLink.GetDescription(sbDescription, sbDescription.Capacity);
                description = sbDescription.ToString();
            }
            finally
            {
                Marshal.ReleaseComObject(link);
            }
        }

        public string Description
        {
            get { return description; }
        }

        public string Target
        {
            get { return target; }
        }

        private const int MAX_PATH = 260;
        private const int INFOTIPSIZE = 1024;

        // the shell's link object
        [ComImport, Guid("00021401-0000-0000-C000-000000000046")]
        private class CShellLink
        {
        }

        // IShellLinkW, only up to the methods we need (vtable order)
        [ComImport, Guid("000214F9-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IShellLinkW
        {
            void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile, int cch, IntPtr pfd, uint fFlags);
            void GetIDList(out IntPtr ppidl);
            void SetIDList(IntPtr pidl);
            void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszName, int cch);
        }
    }

    public static class FileProperties
    {
        private const uint SEE_MASK_INVOKEIDLIST = 0x0000000C;
        private const int SW_SHOW = 5;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHELLEXECUTEINFO
        {
            public int cbSize;
            public uint fMask;
            public IntPtr hwnd;
            public string lpVerb;
            public string lpFile;
            public string lpParameters;
            public string lpDirectory;
            public int nShow;
            public IntPtr hInstApp;
            public IntPtr lpIDList;
            public string lpClass;
            public IntPtr hkeyClass;
            public uint dwHotKey;
            public IntPtr hIcon;
            public IntPtr hProcess;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool ShellExecuteEx(ref SHELLEXECUTEINFO lpExecInfo);

        // show the Properties dialog of a file or folder
        public static void ShowFileProperties(string path)
        {
            SHELLEXECUTEINFO info = new SHELLEXECUTEINFO();
            info.cbSize = Marshal.SizeOf(info);
            info.fMask = SEE_MASK_INVOKEIDLIST;
            info.lpVerb = "properties";
            info.lpFile = path;
            info.nShow = SW_SHOW;

            ShellExecuteEx(ref info);
        }
    }

    // stand-in for Explorer's own context menu: "Open" and "Properties"
    public class ShellContextMenu
    {
        public void ShowContextMenu(FileInfo[] files, System.Drawing.Point pos)
        {
            System.Windows.Forms.ContextMenuStrip menu = new System.Windows.Forms.ContextMenuStrip();

            System.Windows.Forms.ToolStripMenuItem itemOpen = new System.Windows.Forms.ToolStripMenuItem("Open");
            itemOpen.Click += delegate(object sender, EventArgs e)
            {
                foreach (FileInfo file in files)
                {
                    // Always try to catch exceptions, so that the program doesn't crash
                    try
                    {
                        System.Diagnostics.Process.Start(file.FullName);
                    }
                    catch (Exception)
                    {
                    }
                }
            };
            menu.Items.Add(itemOpen);

            System.Windows.Forms.ToolStripMenuItem itemProperties = new System.Windows.Forms.ToolStripMenuItem("Properties");
            itemProperties.Click += delegate(object sender, EventArgs e)
            {
                foreach (FileInfo file in files)
                {
                    try
                    {
                        FileProperties.ShowFileProperties(file.FullName);
                    }
                    catch (Exception)
                    {
                    }
                }
            };
            menu.Items.Add(itemProperties);

            // free the menu once it is closed and the click is done
            menu.Closed += delegate(object sender, System.Windows.Forms.ToolStripDropDownClosedEventArgs e)
            {
                try
                {
                    menu.BeginInvoke(new Action(menu.Dispose));
                }
                catch (Exception)
                {
                }
            };

            menu.Show(pos);
        }
    }
}
