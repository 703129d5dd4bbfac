/*
 * Runs a browser-based token login in a fixed-size window. StartAuthorization asks ApiClient for a
 * request token, keeps the two returned values in Result and navigates the embedded browser to the
 * endpoint. WebBrowser_Navigated then inspects each navigation and checks the callback value
 * against the stored one. If they match, it requests an access token with the stored pair, fills a
 * new Result with four decoded values, raises AuthCompleted and closes. A stop key in the query,
 * or any missing access value, closes the form without raising the event.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Threading;
using System.Web;
using System.Windows.Forms;
using HttpApiClient;
using Credentials;
using SettingsManager;
using ResourceStrings;
using Query;
using ClientModels;
using Authentication2;
using Events2;
using Security4;
using Diagnostics2;
using NetworkDeviceInfo;

namespace OAuthLogin
{
	internal class LoginForm : Form
	{
		internal LoginForm()
		{
			this.InitializeComponent();
		}

		public event AuthCompletedHandler AuthCompleted
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			add
			{
				// Lock-free add: the loop retries until no other thread replaced the handler
				// between the read and the compare-exchange, so concurrent subscriptions are not
				// lost.
				for (;;)
				{
					AuthCompletedHandler handler = this.authCompleted;
					AuthCompletedHandler expected = handler;
					AuthCompletedHandler combined = (AuthCompletedHandler)Delegate.Combine(expected, value);
					handler = Interlocked.CompareExchange<AuthCompletedHandler>(ref this.authCompleted, combined, expected);
					if (handler == expected)
					{
						break;
					}
				}
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			remove
			{
				// Same retry loop as add, but removes value instead of combining it.
				for (;;)
				{
					AuthCompletedHandler handler = this.authCompleted;
					AuthCompletedHandler expected = handler;
					AuthCompletedHandler remaining = (AuthCompletedHandler)Delegate.Remove(expected, value);
					handler = Interlocked.CompareExchange<AuthCompletedHandler>(ref this.authCompleted, remaining, expected);
					if (handler == expected)
					{
						break;
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CancelButton_Click(object sender, EventArgs args)
		{
			this.Close();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void StartAuthorization()
		{
			ApiClient apiClient = new ApiClient();
			ApiClient.RequestData requestData = new ApiClient.RequestData();
			requestData.SetRequestMethod(ApiClient.RequestMethod.Request_Token);
			requestData.SetResponseType(ApiClient.ResponseType.None);
			string text = apiClient.GetResponseText(requestData);
			DeviceInfoForm.JvqDZsOTMjA(StringTable.Get(238066) + text);
			Hashtable hashtable = QueryStringParser.ParseQueryString(text);
			// Both request-token values are required. Without either, the browser is never
			// navigated and Result is left unchanged.
			if (hashtable[StringTable.Get(238114)] == null || hashtable[StringTable.Get(238140)] == null)
			{
				return;
			}
			requestData.SetAccessToken(hashtable[StringTable.Get(238114)].ToString());
			requestData.SetRequestBody(hashtable[StringTable.Get(238140)].ToString());
			// Result holds the request-token pair for now. WebBrowser_Navigated depends on it
			// being set here, because it uses the pair to verify the callback and request the
			// access token.
			this.Result = new ClientInfo();
			this.Result.ProductName = hashtable[StringTable.Get(238114)].ToString();
			this.Result.ProductVersion = hashtable[StringTable.Get(238140)].ToString();
			this.webBrowser.Navigate(requestData.GetEndpointUri());
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WebBrowser_Navigated(object sender, WebBrowserNavigatedEventArgs args)
		{
			DeviceInfoForm.JvqDZsOTMjA(StringTable.Get(238180) + args.Url);
			// Only URLs containing this marker string are treated as the callback. Every other
			// navigation is ignored.
			if (args.Url.ToString().IndexOf(StringTable.Get(238224)) == -1)
			{
				return;
			}
			Uri url = this.webBrowser.Url;
			if (url.Query == null)
			{
				return;
			}
			Hashtable hashtable = QueryStringParser.ParseQueryString(url.Query);
			// When this key is present, the flow ends at once and AuthCompleted is not raised.
			if (hashtable[StringTable.Get(238284)] != null)
			{
				this.Close();
				return;
			}
			if (hashtable[StringTable.Get(238316)] == null)
			{
				return;
			}
			// After URL decoding, the callback value must equal the stored request-token value. On
			// a mismatch the form stays open and waits for further navigations.
			if (this.Result.ProductName != HttpUtility.UrlDecode(hashtable[StringTable.Get(238316)].ToString()))
			{
				return;
			}
			ApiClient.RequestData requestData = new ApiClient.RequestData();
			requestData.SetRequestMethod(ApiClient.RequestMethod.Access_Token);
			requestData.SetAccessToken(HttpUtility.UrlDecode(this.Result.ProductName));
			requestData.SetRequestBody(HttpUtility.UrlDecode(this.Result.ProductVersion));
			requestData.SetResponseType(ApiClient.ResponseType.None);
			string text = new ApiClient().GetResponseText(requestData);
			Hashtable hashtable2 = QueryStringParser.ParseQueryString(text);
			// All four access-response values are required. Any missing one closes the form
			// without notifying subscribers.
			if (hashtable2[StringTable.Get(238114)] == null)
			{
				this.Close();
				return;
			}
			if (hashtable2[StringTable.Get(238140)] == null)
			{
				this.Close();
				return;
			}
			if (hashtable2[StringTable.Get(238344)] == null)
			{
				this.Close();
				return;
			}
			if (hashtable2[StringTable.Get(238370)] == null)
			{
				this.Close();
				return;
			}
			// Replaces the request-token pair with the decoded access-response values that
			// subscribers receive.
			this.Result = new ClientInfo();
			this.Result.ProductName = HttpUtility.UrlDecode(hashtable2[StringTable.Get(238114)].ToString());
			this.Result.ProductVersion = HttpUtility.UrlDecode(hashtable2[StringTable.Get(238140)].ToString());
			this.Result.Platform = HttpUtility.UrlDecode(hashtable2[StringTable.Get(238344)].ToString());
			this.Result.Locale = HttpUtility.UrlDecode(hashtable2[StringTable.Get(238370)].ToString());
			// Subscribers run synchronously, before Close, and receive the new Result.
			if (this.authCompleted != null)
			{
				this.authCompleted(new RequestState(CredentialType.OK, this.Result));
			}
			this.Close();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(LoginForm));
			this.webBrowser = new WebBrowser();
			this.cancelButton = new Button();
			base.SuspendLayout();
			this.webBrowser.Location = new Point(12, 12);
			this.webBrowser.MinimumSize = new Size(20, 20);
			this.webBrowser.Name = StringTable.Get(238388);
			this.webBrowser.Size = new Size(830, 416);
			this.webBrowser.TabIndex = 0;
			this.webBrowser.Navigated += new WebBrowserNavigatedEventHandler(this.WebBrowser_Navigated);
			this.cancelButton.Font = new Font(StringTable.Get(53328), 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
			this.cancelButton.Location = new Point(767, 446);
			this.cancelButton.Name = StringTable.Get(61966);
			this.cancelButton.Size = new Size(75, 23);
			this.cancelButton.TabIndex = 1;
			this.cancelButton.Text = StringTable.Get(61992);
			this.cancelButton.UseVisualStyleBackColor = true;
			this.cancelButton.Click += new EventHandler(this.CancelButton_Click);
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(854, 481);
			base.Controls.Add(this.cancelButton);
			base.Controls.Add(this.webBrowser);
			base.FormBorderStyle = FormBorderStyle.FixedSingle;
			base.Icon = (Icon)componentResourceManager.GetObject(StringTable.Get(63526));
			base.Name = StringTable.Get(238410);
			base.StartPosition = FormStartPosition.CenterScreen;
			this.Text = StringTable.Get(238410);
			base.ResumeLayout(false);
		}

		private AuthCompletedHandler authCompleted;

		public ClientInfo Result;

		private IContainer components;

		private WebBrowser webBrowser;

		private Button cancelButton;
	}
}
