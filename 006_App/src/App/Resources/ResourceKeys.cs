/*
 * Holds a fixed set of named ComponentHandle values as static read-only fields on one abstract
 * class, so code reads each handle through the class name, as in ResourceKeys.SaveButton, without
 * creating an object. Because the fields are readonly, C# lets them be assigned only while the
 * type is initialized, so afterwards every reader sees the same handle.
 */
namespace App.Resources {
using Keys2;

	/// <summary>
	/// Being abstract, the class cannot be created with new; a derived class may still be declared,
	/// and it shares these static fields rather than getting its own copies.
	/// </summary>
	public abstract class ResourceKeys {
		/// <summary>
		/// A caller can read this field but cannot assign it, since readonly static fields reject
		/// writes outside type initialization.
		/// </summary>
		public readonly static ComponentHandle AppTitle;
		public readonly static ComponentHandle SaveButton;
		public readonly static ComponentHandle CancelButton;
		public readonly static ComponentHandle ErrorTitle;
		public readonly static ComponentHandle LoginPrompt;
		public readonly static ComponentHandle LogoutPrompt;
		public readonly static ComponentHandle WelcomeText;
		public readonly static ComponentHandle ProfileLabel;
		public readonly static ComponentHandle SettingsLabel;
		public readonly static ComponentHandle DeleteWarning;
		public readonly static ComponentHandle EmailHint;
		public readonly static ComponentHandle PasswordHint;
		public readonly static ComponentHandle SearchLabel;
		public readonly static ComponentHandle SearchPrompt;
		public readonly static ComponentHandle UploadLabel;
		public readonly static ComponentHandle DownloadLabel;
		public readonly static ComponentHandle SortLabel;
		public readonly static ComponentHandle FilterLabel;
		public readonly static ComponentHandle ExportLabel;
		public readonly static ComponentHandle ImportLabel;
		public readonly static ComponentHandle NoResultsText;
		public readonly static ComponentHandle ConfirmDeleteText;
		public readonly static ComponentHandle ArchiveLabel;
		public readonly static ComponentHandle RestoreLabel;
		public readonly static ComponentHandle HelpLabel;
		public readonly static ComponentHandle StatusLabel;
		public readonly static ComponentHandle TotalLabel;
		public readonly static ComponentHandle PageLabel;
		public readonly static ComponentHandle TimeoutMessage;
		public readonly static ComponentHandle RetryPrompt;
		public readonly static ComponentHandle NetworkError;
		public readonly static ComponentHandle ServerError;
		public readonly static ComponentHandle UnknownError;
		public readonly static ComponentHandle ValidationError;
		/// <summary>
		/// The Item, Group, Order, Customer and Product names each carry a Prefix and a Suffix, but
		/// their other members differ: Customer has Label and Note, and Product has Name, Caption
		/// and Detail.
		/// </summary>
		public readonly static ComponentHandle ItemPrefix;
		public readonly static ComponentHandle ItemSuffix;
		public readonly static ComponentHandle ItemCaption;
		public readonly static ComponentHandle GroupPrefix;
		public readonly static ComponentHandle GroupSuffix;
		public readonly static ComponentHandle GroupCaption;
		public readonly static ComponentHandle OrderPrefix;
		public readonly static ComponentHandle OrderSuffix;
		public readonly static ComponentHandle OrderCaption;
		public readonly static ComponentHandle DateFormatLabel;
		public readonly static ComponentHandle CustomerPrefix;
		public readonly static ComponentHandle CustomerLabel;
		public readonly static ComponentHandle CustomerSuffix;
		public readonly static ComponentHandle CustomerNote;
		public readonly static ComponentHandle CurrencyLabel;
		public readonly static ComponentHandle ProductPrefix;
		public readonly static ComponentHandle ProductName;
		public readonly static ComponentHandle ProductSuffix;
		public readonly static ComponentHandle ProductCaption;
		public readonly static ComponentHandle ProductDetail;
		public readonly static ComponentHandle ReceiptLabel;
		public readonly static ComponentHandle RefundLabel;
		public readonly static ComponentHandle ShippingLabel;
		/// <summary>
		/// Field names must be unique within the class, so adding a duplicate name fails to
		/// compile.
		/// </summary>
		public readonly static ComponentHandle ProductStatus;
	}
}
