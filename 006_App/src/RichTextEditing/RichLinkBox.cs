using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
namespace RichTextEditing
{
	/// <summary>
	/// Rich text box whose insert methods mark the inserted text as a link. Character formatting
	/// works on the current selection, so each insert moves the selection and then leaves a
	/// collapsed caret after the text.
	/// </summary>
	class RichLinkBox : RichTextBox 
	{
		// Message that applies character formatting to the selection
		private const int EM_SETCHARFORMAT = 0x444;

		// Message that reads the character formatting of the selection
		private const int EM_GETCHARFORMAT = 0x43A;

		// Declare the SendMessage function from user32.dll
		[DllImport("user32.dll", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
		private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		// We simply need to relay the value directly to the underlying
		// DetectUrls property in the base class
		[DefaultValue(false)]
		public bool AutoDetectLinks 
		{
			// The value lives in the base control, so this property keeps no state of its own.
			get { return base.DetectUrls; }
			set { base.DetectUrls = value; }
		}

		// Inserts text at the current caret position.
		public void InsertAtCaret(string text) 
		{
			// Call the version that takes a character position,
			// and use the current selection start as the insertion point
			this.InsertTextAt(text, this.SelectionStart);
		}


		// Overload that inserts text at a given point
		public void InsertTextAt(string text, int pos) 
		{
			//Since we don't want to allow inserting text
			//beyond the end of the current text string...
			if (pos < 0 || pos > this.Text.Length) 
			{
				//Throw an exception!
				//The ArgumentOutOfRangeException gets the name of the
				//argument that caused the problem
				throw new ArgumentOutOfRangeException("pos");
			}

			// Set the selection point to the insertion point
			this.SelectionStart = pos;

			// Set the selected text to the new string.
			// Note that since this insertion doesn't include
			// control characters to set alignment, it will
			// use whatever the current alignment happens to be
			this.SelectedText = text;

			// Select the newly inserted text and mark it as a link
			this.Select(pos, text.Length);
			// The link effect applies to whatever is selected, so this must come after the Select
			// above. For example, pos 5 and "abc" mark characters 5 to 7, and the caret ends at 8.
			this.SetLinkNotifications(true);

			// Place the caret right after the inserted text
			this.Select(pos + text.Length, 0);
		}

		// Inserts formatted text at the current caret position
		public void SurroundSelection(string text, string justification) 
		{
			// Call the version that takes a character position,
			// and use the current selection start as the insertion point
			this.SurroundSelectionRtf(text, justification, this.SelectionStart);
		}

		// Overload that inserts formatted text at a given point
		public void SurroundSelectionRtf(string text, string justification, int pos) 
		{
			//Since we don't want to allow inserting text
			//beyond the end of the current text string...
			if (pos < 0 || pos > this.Text.Length) 
			{
				//Throw an exception!
				//The ArgumentOutOfRangeException gets the name of the
				//argument that caused the problem
				throw new ArgumentOutOfRangeException("pos");
			}

			// Set the selection point to the insertion point
			this.SelectionStart = pos;

			// Set the SelectedRtf string to RTF text built from both strings: the text shown,
			// then "#" and the link hidden behind it
			this.SelectedRtf = @"{\rtf1\ansi " + text + @"\v #" + justification + @"\v0}";

			// Select the newly inserted text and mark it as a link
			this.Select(pos, text.Length + justification.Length + 1);
			// The length counts the text, the "#" and the link. For example, "ab" and "cd" at
			// pos 5 select 5 characters and leave the caret at 10.
			this.SetLinkNotifications(true);

			// Place the caret right after the inserted text
			this.Select(pos + text.Length + justification.Length + 1, 0);
		}

		// Turns the link effect of the selected text on or off,
		// which makes it clickable within the text box
		public void SetLinkNotifications(bool enable) 
		{
			// Use the link flag both as the mask and as the effect
			this.SetSelectionCharFormat(32u, enable ? 32u : 0u);
		}

		// Determines whether the selected text carries the link effect:
		// 1 when it does, 0 when it doesn't, -1 when the state is unknown
		public int GetLinkNotifications() 
		{
			// With 32 as both mask and effect, the result is 1 only when the returned mask and
			// effects both carry that bit.
			return this.GetSelectionCharFormat(32u, 32u);
		}

		// SendMessage wrapper that applies a character format to the selection
		private void SetSelectionCharFormat(uint mask, uint effects)
		{
			// Allocate a structure to hold the values we're about to send
			NativeCharFormat format = new NativeCharFormat();

			// Set the size equal to the number of bytes in the structure
			format.Size = (uint)Marshal.SizeOf(format);

			// Specify which attributes we want to set
			format.Mask = mask;

			// Specify the effects we want to set
			format.Effects = effects;

			// Allocate an unmanaged memory block
			IntPtr pUnman = Marshal.AllocCoTaskMem(Marshal.SizeOf(format));

			// Convert the structure to the unmanaged memory block
			Marshal.StructureToPtr(format, pUnman, false);

			// Allocate a pointer to 1, meaning that the selection is formatted
			IntPtr pParam = new IntPtr(1);

			// Call the SendMessage method to send EM_SETCHARFORMAT,
			// our 1, and the pointer to the unmanaged memory block
			SendMessage(this.Handle, EM_SETCHARFORMAT, pParam, pUnman);

			// Free the unmanaged memory block
			Marshal.FreeCoTaskMem(pUnman);
		}

		// SendMessage wrapper that checks the character format of the selection
		private int GetSelectionCharFormat(uint mask, uint effects)
		{
			// Allocate a new structure to receive the data
			NativeCharFormat format = new NativeCharFormat();

			// Set the size of the structure equal to the number of bytes
			format.Size = (System.UInt32)Marshal.SizeOf(format);

			// Add space for the face name of the structure
			format.FaceName = new char[32];

			// Allocate an unmanaged block of memory to receive the data
			IntPtr pUnman = Marshal.AllocCoTaskMem(Marshal.SizeOf(format));

			// Convert the structure to the unmanaged memory block
			Marshal.StructureToPtr(format, pUnman, false);

			// Allocate a pointer to 1, meaning that the selection is read
			IntPtr pParam = new IntPtr(1);
			
			// Call the SendMessage method to send EM_GETCHARFORMAT,
			// our 1, and the pointer to the unmanaged memory block
			SendMessage(this.Handle, EM_GETCHARFORMAT, pParam, pUnman);

			// Convert the unmanaged memory block back into a structure
			format = (NativeCharFormat)Marshal.PtrToStructure(pUnman, typeof(NativeCharFormat));

			// Free the unmanaged memory block
			Marshal.FreeCoTaskMem(pUnman);

			// Declare an integer to hold our eventual return value
			int nRet;

			// Check whether the requested attributes are valid at all
			if ((format.Mask & mask) != mask)
			{
				// Make the return value -1
				nRet = -1;
			}
			else if ((format.Effects & effects) == effects)
			{
				// Make the return value 1
				nRet = 1;
			}
			else
			{
				// Make the return value 0
				nRet = 0;
			}

			// Finally return the value...
			return nRet;
		}

		/// <summary>
		/// Sequential layout keeps the fields in declared order. Both messages read and write this
		/// exact layout, so fields must not be reordered, added or retyped.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct NativeCharFormat
		{
			/// <summary>
			/// Set to the marshalled size before each send.
			/// </summary>
			public uint Size;

			public uint Mask;

			/// <summary>
			/// Only the bits named in Mask are applied or reported.
			/// </summary>
			public uint Effects;

			public int HeightTwips;

			public int OffsetTwips;

			public int SpacingTwips;

			public byte FontCharSet;

			public byte PitchAndFamily;

			/// <summary>
			/// SizeConst fixes the array at 32 characters, so Marshal.SizeOf gives the same size on
			/// set and get. The getter supplies a matching 32-element array.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
			public char[] FaceName;

			public ushort Weight;

			public ushort SpacingUnits;

			public int BackColor;

			public int TextColor;

			public int UnderlineType;

			public short Kerning;

			public short Scaling;

			public byte IsBold;

			public byte IsItalic;

			public byte IsStrikeout;

			public byte IsUnderlined;
		}
	}
}
