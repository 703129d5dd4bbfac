/*
 * Lets the user choose a folder, either through the COM file-open dialog in folder mode or through
 * a hook-driven legacy browse dialog, and stores the chosen path in selectedPath.
 * ShowFolderBrowser goes through CommonDialog.ShowDialog into RunDialog when ComHelper reports
 * availability, and otherwise uses the stock FolderBrowserDialog. RunDialog picks the dialog style
 * from the new-style flag, the OS version, the visual-style state and the boot mode. In both
 * styles, the callbacks pass each path the user points at to the SelectionValidating handlers, and
 * the handlers' answer sets whether the dialog accepts it.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using ku9iBN6JEMBCgs2Lw79;

namespace FolderPicking;

internal class FolderPicker : CommonDialog, ShellInterop.IFolderPicker
{
	public delegate bool SelectionValidator(string selection);

	/// <summary>
	/// Starts false, so RunDialog uses the legacy dialog until SetUseNewStyle(true) is called.
	/// </summary>
	private bool useNewStyle;

	private string initialDirectory;

	private string description;

	private string selectedPath;

	/// <summary>
	/// Held in a field so the delegate stays reachable while native code can still call it.
	/// RunLegacyDialog clears it when it finishes.
	/// </summary>
	private ShellInterop.DialogHookProc hookProc;

	/// <summary>
	/// Written by Advise in RunVistaDialog and passed back to Unadvise in its finally block.
	/// </summary>
	private uint adviseCookie;

	private SelectionValidator selectionValidating;

	public event SelectionValidator SelectionValidating
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		add
		{
			SelectionValidator current = selectionValidating;
			SelectionValidator comparand;
			// Lock-free subscribe: if another thread replaced the field between the read and the
			// exchange, CompareExchange returns the newer list and the loop combines again against
			// it.
			do
			{
				comparand = current;
				SelectionValidator combined = (SelectionValidator)Delegate.Combine(comparand, value);
				current = Interlocked.CompareExchange(ref selectionValidating, combined, comparand);
			}
			while (!ReferenceEquals(current, comparand));
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		remove
		{
			SelectionValidator current = selectionValidating;
			SelectionValidator comparand;
			// Same retry loop as add, removing the handler instead of combining it.
			do
			{
				comparand = current;
				SelectionValidator remaining = (SelectionValidator)Delegate.Remove(comparand, value);
				current = Interlocked.CompareExchange(ref selectionValidating, remaining, comparand);
			}
			while (!ReferenceEquals(current, comparand));
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public string GetInitialDirectory()
	{
		return initialDirectory;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void SetInitialDirectory(string value)
	{
		initialDirectory = value;
	}

	public string Description
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		get
		{
			return description;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		set
		{
			description = value;
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public string GetSelectedPath()
	{
		return selectedPath;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void SetSelectedPath(string value)
	{
		selectedPath = value;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public override void Reset()
	{
		// Only the path and description are cleared; initialDirectory and the new-style flag keep
		// their values.
		selectedPath = string.Empty;
		description = string.Empty;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public System.Windows.Forms.DialogResult ShowFolderBrowser()
	{
		// ShowDialog runs CommonDialog's path, which ends in RunDialog below.
		if (ComHelper.IsAvailable())
		{
			return ShowDialog();
		}
		using (FolderBrowserDialog dialog = new FolderBrowserDialog())
		{
			dialog.Description = Description;
			// Path and description are copied in and the chosen path is copied back. The copy back
			// happens even when the user cancels.
			dialog.SelectedPath = GetSelectedPath();
			System.Windows.Forms.DialogResult result = dialog.ShowDialog();
			SetSelectedPath(dialog.SelectedPath);
			return result;
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private string GetEffectiveInitialFolder()
	{
		if (!string.IsNullOrEmpty(selectedPath))
		{
			return selectedPath;
		}
		if (!string.IsNullOrEmpty(initialDirectory))
		{
			return initialDirectory;
		}
		return string.Empty;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private bool IsVistaOrLater()
	{
		OperatingSystem operatingSystem = Environment.OSVersion;
		if (operatingSystem == null)
		{
			return false;
		}
		if (operatingSystem.Platform != PlatformID.Win32NT)
		{
			return false;
		}
		// Only Win32NT version 6.0 or higher passes. For example, 5.1 gives false and 6.1 gives
		// true.
		return operatingSystem.Version.CompareTo(new Version(6, 0)) >= 0;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private bool CanUseVistaDialog()
	{
		if (!GetUseNewStyle())
		{
			return false;
		}
		if (!IsVistaOrLater())
		{
			return false;
		}
		// Every check must pass; any failed one falls back to the legacy dialog.
		if (Application.VisualStyleState != VisualStyleState.ClientAndNonClientAreasEnabled)
		{
			return false;
		}
		// The environment permission is asserted only around the BootMode read and is reverted in
		// finally, even if the read throws.
		new EnvironmentPermission(PermissionState.Unrestricted).Assert();
		try
		{
			return SystemInformation.BootMode == BootMode.Normal;
		}
		finally
		{
			CodeAccessPermission.RevertAssert();
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public bool GetUseNewStyle()
	{
		return useNewStyle;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public void SetUseNewStyle(bool value)
	{
		useNewStyle = value;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	protected override bool RunDialog(IntPtr hwndOwner)
	{
		// When cross-thread checks are on, a thread that is not in an STA apartment gets a
		// ThreadStateException before any dialog is built.
		if (Control.CheckForIllegalCrossThreadCalls && Application.OleRequired() != ApartmentState.STA)
		{
			throw new ThreadStateException(ResourceStrings.StringTable.Get(178768));
		}
		new FileDialogPermission(FileDialogPermissionAccess.Open).Demand();
		if (CanUseVistaDialog())
		{
			return RunVistaDialog(hwndOwner);
		}
		return RunLegacyDialog(hwndOwner);
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private bool RunVistaDialog(IntPtr hwndOwner)
	{
		ShellInterop.IFileDialog dialog = new ShellInterop.FileOpenDialogClass() as ShellInterop.IFileDialog;
		ShellInterop.FileDialogOptions options;
		dialog.GetOptions(out options);
		// The existing options are read first and the folder-picking flags are OR-ed onto them, so
		// defaults the dialog already had are kept.
		options |= ShellInterop.FileDialogOptions.PickFolders | ShellInterop.FileDialogOptions.ForceFileSystem | ShellInterop.FileDialogOptions.NoValidate | ShellInterop.FileDialogOptions.HideMruPlaces | ShellInterop.FileDialogOptions.DontAddToRecent;
		dialog.SetOptions(options);
		dialog.SetTitle(description);
		string folder = GetEffectiveInitialFolder();
		ShellInterop.IShellItem folderItem;
		// The starting folder comes from GetEffectiveInitialFolder and is applied only when
		// jAddYjpr3t returns 0 for it.
		if (!string.IsNullOrEmpty(folder) && ShellInterop.jAddYjpr3t(folder, null, ref ShellInterop.GYIdyabqls, out folderItem) == 0)
		{
			dialog.SetFolder(folderItem);
		}
		ShellInterop.IShellItem defaultItem;
		// The default folder always comes from initialDirectory, not from the previous selection.
		if (!string.IsNullOrEmpty(GetInitialDirectory()) && ShellInterop.jAddYjpr3t(GetInitialDirectory(), null, ref ShellInterop.GYIdyabqls, out defaultItem) == 0)
		{
			dialog.SetDefaultFolder(defaultItem);
		}
		// Registers this object for the dialog's events, so the On* methods below are called while
		// Show runs.
		dialog.Advise(this, out adviseCookie);
		try
		{
			// True is returned only when Show, GetResult and GetDisplayName all return 0.
			// Cancelling, or any failure, falls through to false. Unadvise runs on every exit
			// path, including the early return.
			if (dialog.Show(hwndOwner) == 0u)
			{
				ShellInterop.IShellItem result;
				string path;
				if (dialog.GetResult(out result) == 0u && result.GetDisplayName(ShellInterop.ShellItemDisplayName.FileSysPath, out path) == 0u)
				{
					selectedPath = path;
					return true;
				}
			}
		}
		finally
		{
			dialog.Unadvise(adviseCookie);
		}
		return false;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private bool RunLegacyDialog(IntPtr hwndOwner)
	{
		IntPtr pidl = IntPtr.Zero;
		IntPtr displayName = IntPtr.Zero;
		IntPtr path = IntPtr.Zero;
		try
		{
			ShellInterop.BrowseInfoStruct browseInfo = new ShellInterop.BrowseInfoStruct();
			// Each buffer holds 520 bytes, which is 260 UTF-16 characters, and is read back with
			// PtrToStringUni.
			displayName = Marshal.AllocHGlobal(520);
			path = Marshal.AllocHGlobal(520);
			hookProc = new ShellInterop.DialogHookProc(HookProc);
			browseInfo.umhdfemqWc = IntPtr.Zero;
			browseInfo.JcAd37Gvf3 = hwndOwner;
			browseInfo.PvGdBfjjGj = displayName;
			browseInfo.o6rd9hr0Zg = description;
			browseInfo.DBNdSaKQXR = 592u;
			browseInfo.n2jdAoJ2Fv = hookProc;
			browseInfo.dxwdqTmKoW = IntPtr.Zero;
			browseInfo.av9dk0LaNU = 0;
			pidl = ShellInterop.PdqdvwkvPg(browseInfo);
			// A zero result from PdqdvwkvPg means nothing was chosen, so the method returns false
			// and selectedPath is left unchanged.
			if (pidl != IntPtr.Zero)
			{
				ShellInterop.KbYdKV8UbT(pidl, path);
				selectedPath = Marshal.PtrToStringUni(path);
				return true;
			}
		}
		finally
		{
			ShellInterop.ShellItemHandle[] handles = new ShellInterop.ShellItemHandle[1];
			ShellInterop.V8UdOPslKH(handles);
			ShellInterop.ShellItemHandle handle = handles[0];
			// Each native resource is released only if it was obtained, so an exception partway
			// through the setup still frees whatever had been allocated.
			if (pidl != IntPtr.Zero)
			{
				handle.xil7kqUODeT(pidl);
			}
			if (path != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(path);
			}
			if (displayName != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(displayName);
			}
			hookProc = null;
		}
		return false;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private int HookProc(IntPtr hwnd, int message, IntPtr lParam, IntPtr data)
	{
		switch (message)
		{
		// Message 1: when there is a non-empty effective folder, it is sent to the dialog window
		// with MJ3dUWZCxC.
		case 1:
		{
			string folder = GetEffectiveInitialFolder();
			if (!string.IsNullOrEmpty(folder))
			{
				ShellInterop.MJ3dUWZCxC(new HandleRef(null, hwnd), 1127, new IntPtr(1), folder);
			}
			break;
		}
		case 2:
		{
			// Message 2: enable starts false and stays false when lParam is zero or KbYdKV8UbT
			// fails. Otherwise the validators, if any, decide; with several handlers subscribed,
			// the last handler's return value wins.
			bool enable = false;
			if (lParam != IntPtr.Zero)
			{
				IntPtr buffer = Marshal.AllocHGlobal(520);
				enable = ShellInterop.KbYdKV8UbT(lParam, buffer);
				if (enable && selectionValidating != null)
				{
					string selection = Marshal.PtrToStringUni(buffer);
					enable = selectionValidating(selection);
				}
				Marshal.FreeHGlobal(buffer);
			}
			// Sent for every message 2, so the window is told the new enable state each time.
			ShellInterop.JwUdLLoZYv(new HandleRef(null, hwnd), 1125, new IntPtr(0), new IntPtr(enable ? 1 : 0));
			break;
		}
		}
		// Returns 0 for every message, whether or not it was handled.
		return 0;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	private void UpdateOkButton(ShellInterop.IFileDialog dialog, ShellInterop.IShellItem item)
	{
		// A null item, or one without a file-system path, leaves the state disabled. With a path
		// and no validators, the state is enabled.
		bool enable = false;
		string path;
		if (item != null && item.GetDisplayName(ShellInterop.ShellItemDisplayName.FileSysPath, out path) == 0u)
		{
			enable = selectionValidating == null || selectionValidating(path);
		}
		IntPtr window;
		// If the dialog window cannot be obtained, the method returns and nothing changes.
		if ((dialog as ShellInterop.IOleWindow).GetWindow(out window) != 0u)
		{
			return;
		}
		window = ShellInterop.J5ZdQZWFL2(window, 1u);
		if (window != IntPtr.Zero)
		{
			ShellInterop.kmOdoS11uV(window, enable);
		}
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public uint OnFileOk(ShellInterop.IFileDialog pfd)
	{
		// Returning 0 lets the dialog close with its current result.
		return 0u;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public uint OnFolderChanging(ShellInterop.IFileDialog pfd, ShellInterop.IShellItem psiFolder)
	{
		// OnShareViolation and OnOverwrite return this same nonzero code.
		return 2147500033u;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public uint OnFolderChange(ShellInterop.IFileDialog pfd)
	{
		ShellInterop.IShellItem folder;
		pfd.GetFolder(out folder);
		// The state is re-evaluated against the newly entered folder.
		UpdateOkButton(pfd, folder);
		return 0u;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public uint OnSelectionChange(ShellInterop.IFileDialog pfd)
	{
		ShellInterop.IShellItem selection;
		pfd.GetCurrentSelection(out selection);
		// The state is re-evaluated against the item that is now selected.
		UpdateOkButton(pfd, selection);
		return 0u;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public uint OnShareViolation(ShellInterop.IFileDialog pfd, ShellInterop.IShellItem psi, out ShellInterop.ShareViolationResponse pResponse)
	{
		pResponse = default(ShellInterop.ShareViolationResponse);
		return 2147500033u;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public uint OnTypeChange(ShellInterop.IFileDialog pfd)
	{
		return 0u;
	}

	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public uint OnOverwrite(ShellInterop.IFileDialog pfd, ShellInterop.IShellItem psi, out ShellInterop.FileOverwriteResponse pResponse)
	{
		pResponse = default(ShellInterop.FileOverwriteResponse);
		return 2147500033u;
	}
}
