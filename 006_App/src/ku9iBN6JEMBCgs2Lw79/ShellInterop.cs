using System;
using System.Runtime.InteropServices;

namespace ku9iBN6JEMBCgs2Lw79
{
    /// <summary>
    /// The Windows shell's folder dialogs (IFileDialog and SHBrowseForFolder) as FolderPicker uses
    /// them. Windows only: on any other system ComHelper is false and the WinForms dialog is used.
    /// </summary>
    internal static class ShellInterop
    {
        /// <summary>IID of IShellItem, passed by reference to SHCreateItemFromParsingName.</summary>
        internal static Guid GYIdyabqls = new Guid("43826D1E-E718-42EE-BC55-A1E261C37BFE");

        internal delegate int DialogHookProc(IntPtr hwnd, int message, IntPtr lParam, IntPtr data);

        [Flags]
        internal enum FileDialogOptions : uint
        {
            PickFolders = 0x20,
            ForceFileSystem = 0x40,
            NoValidate = 0x100,
            DontAddToRecent = 0x2000000,
            HideMruPlaces = 0x20000
        }

        internal enum ShellItemDisplayName : uint
        {
            FileSysPath = 0x80058000
        }

        internal enum ShareViolationResponse
        {
            Default,
            Accept,
            Refuse
        }

        internal enum FileOverwriteResponse
        {
            Default,
            Accept,
            Refuse
        }

        /// <summary>BROWSEINFOW, in its field order.</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        internal class BrowseInfoStruct
        {
            public IntPtr JcAd37Gvf3;
            public IntPtr umhdfemqWc;
            public IntPtr PvGdBfjjGj;
            public string o6rd9hr0Zg;
            public uint DBNdSaKQXR;
            public DialogHookProc n2jdAoJ2Fv;
            public IntPtr dxwdqTmKoW;
            public int av9dk0LaNU;
        }

        [ComImport, Guid("DC1C5A9C-E88A-4DDE-A5A1-60F82A20AEF7")]
        internal class FileOpenDialogClass
        {
        }

        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("43826D1E-E718-42EE-BC55-A1E261C37BFE")]
        internal interface IShellItem
        {
            [PreserveSig] uint BindToHandler(IntPtr pbc, ref Guid bhid, ref Guid riid, out IntPtr ppv);
            [PreserveSig] uint GetParent(out IShellItem ppsi);
            [PreserveSig] uint GetDisplayName(ShellItemDisplayName sigdnName, [MarshalAs(UnmanagedType.LPWStr)] out string ppszName);
            [PreserveSig] uint GetAttributes(uint sfgaoMask, out uint psfgaoAttribs);
            [PreserveSig] uint Compare(IShellItem psi, uint hint, out int piOrder);
        }

        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("00000114-0000-0000-C000-000000000046")]
        internal interface IOleWindow
        {
            [PreserveSig] uint GetWindow(out IntPtr phwnd);
            [PreserveSig] uint ContextSensitiveHelp(bool fEnterMode);
        }

        /// <summary>IFileDialogEvents.</summary>
        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("973510DB-7D7F-452B-8975-74A85828D354")]
        internal interface IFolderPicker
        {
            [PreserveSig] uint OnFileOk(IFileDialog pfd);
            [PreserveSig] uint OnFolderChanging(IFileDialog pfd, IShellItem psiFolder);
            [PreserveSig] uint OnFolderChange(IFileDialog pfd);
            [PreserveSig] uint OnSelectionChange(IFileDialog pfd);
            [PreserveSig] uint OnShareViolation(IFileDialog pfd, IShellItem psi, out ShareViolationResponse pResponse);
            [PreserveSig] uint OnTypeChange(IFileDialog pfd);
            [PreserveSig] uint OnOverwrite(IFileDialog pfd, IShellItem psi, out FileOverwriteResponse pResponse);
        }

        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("42F85136-DB7E-439C-85F1-E4075D135FC8")]
        internal interface IFileDialog
        {
            [PreserveSig] uint Show(IntPtr parent);
            [PreserveSig] uint SetFileTypes(uint cFileTypes, IntPtr rgFilterSpec);
            [PreserveSig] uint SetFileTypeIndex(uint iFileType);
            [PreserveSig] uint GetFileTypeIndex(out uint piFileType);
            [PreserveSig] uint Advise(IFolderPicker pfde, out uint pdwCookie);
            [PreserveSig] uint Unadvise(uint dwCookie);
            [PreserveSig] uint SetOptions(FileDialogOptions fos);
            [PreserveSig] uint GetOptions(out FileDialogOptions pfos);
            [PreserveSig] uint SetDefaultFolder(IShellItem psi);
            [PreserveSig] uint SetFolder(IShellItem psi);
            [PreserveSig] uint GetFolder(out IShellItem ppsi);
            [PreserveSig] uint GetCurrentSelection(out IShellItem ppsi);
            [PreserveSig] uint SetFileName([MarshalAs(UnmanagedType.LPWStr)] string pszName);
            [PreserveSig] uint GetFileName([MarshalAs(UnmanagedType.LPWStr)] out string pszName);
            [PreserveSig] uint SetTitle([MarshalAs(UnmanagedType.LPWStr)] string pszTitle);
            [PreserveSig] uint SetOkButtonLabel([MarshalAs(UnmanagedType.LPWStr)] string pszText);
            [PreserveSig] uint SetFileNameLabel([MarshalAs(UnmanagedType.LPWStr)] string pszLabel);
            [PreserveSig] uint GetResult(out IShellItem ppsi);
        }

        /// <summary>IMalloc, to free what SHBrowseForFolder returns.</summary>
        [ComImport, InterfaceType(ComInterfaceType.InterfaceIsIUnknown), Guid("00000002-0000-0000-C000-000000000046")]
        internal interface ShellItemHandle
        {
            [PreserveSig] IntPtr Alloc(int cb);
            [PreserveSig] IntPtr Realloc(IntPtr pv, int cb);
            [PreserveSig] void xil7kqUODeT(IntPtr pv);
        }

        /// <summary>SHCreateItemFromParsingName.</summary>
        [DllImport("shell32.dll", EntryPoint = "SHCreateItemFromParsingName", CharSet = CharSet.Unicode)]
        internal static extern int jAddYjpr3t(string pszPath, [MarshalAs(UnmanagedType.Interface)] object pbc, ref Guid riid, out IShellItem ppv);

        /// <summary>SHBrowseForFolderW.</summary>
        [DllImport("shell32.dll", EntryPoint = "SHBrowseForFolderW", CharSet = CharSet.Unicode)]
        internal static extern IntPtr PdqdvwkvPg([In] BrowseInfoStruct lpbi);

        /// <summary>SHGetPathFromIDListW.</summary>
        [DllImport("shell32.dll", EntryPoint = "SHGetPathFromIDListW", CharSet = CharSet.Unicode)]
        internal static extern bool KbYdKV8UbT(IntPtr pidl, IntPtr pszPath);

        /// <summary>SHGetMalloc.</summary>
        [DllImport("shell32.dll", EntryPoint = "SHGetMalloc")]
        internal static extern int V8UdOPslKH([Out, MarshalAs(UnmanagedType.LPArray)] ShellItemHandle[] ppMalloc);

        /// <summary>SendMessageW with a text parameter.</summary>
        [DllImport("user32.dll", EntryPoint = "SendMessageW", CharSet = CharSet.Unicode)]
        internal static extern IntPtr MJ3dUWZCxC(HandleRef hWnd, int msg, IntPtr wParam, string lParam);

        /// <summary>SendMessageW.</summary>
        [DllImport("user32.dll", EntryPoint = "SendMessageW")]
        internal static extern IntPtr JwUdLLoZYv(HandleRef hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>GetDlgItem: the dialog's control with that id (1 is OK).</summary>
        [DllImport("user32.dll", EntryPoint = "GetDlgItem")]
        internal static extern IntPtr J5ZdQZWFL2(IntPtr hDlg, uint nIDDlgItem);

        /// <summary>EnableWindow.</summary>
        [DllImport("user32.dll", EntryPoint = "EnableWindow")]
        internal static extern bool kmOdoS11uV(IntPtr hWnd, bool bEnable);
    }
}
