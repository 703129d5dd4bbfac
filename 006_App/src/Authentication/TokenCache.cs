/*
 * Keeps the account, token and setting read from the settings store in memory and decides when a
 * new token must be fetched through TokenService. Refresh reloads and decrypts the stored values;
 * when any differs from the cached copy it sets lastRefreshed to DateTime.MinValue, so the next
 * interval check treats the token as expired. Reading LastRefreshed itself runs Refresh, so every
 * interval check also reloads the store. A fetch happens when forced or when more than
 * RefreshInterval has passed since the last successful fetch.
 */
namespace Authentication
{
	using ResourceStrings;
	using Diagnostics3;
	using System;
	using System.Runtime.CompilerServices;
	using SecureStorage;
	using HtkJSeBvm6As3dyZ716;

	internal class TokenCache
	{
		/// <summary>
		/// One hour, set in the static constructor.
		/// </summary>
		public static readonly TimeSpan RefreshInterval;

		private DateTime lastRefreshed;

		private string cachedAccount;

		private string cachedToken;

		private string cachedSetting;

		public DateTime LastRefreshed
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Getter side effect: reloads stored credentials first, so a changed store resets
				// the value to MinValue before it is returned.
				string error = string.Empty;
				this.Refresh(out error);
				if (!string.IsNullOrEmpty(error))
				{
					LogWriter.Write(StringTable.Get(200958) + error);
				}
				return this.lastRefreshed;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			private set
			{
				this.lastRefreshed = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool TryLoadToken()
		{
			// Unlike Refresh, this never updates the cached fields, so it keeps returning true for
			// the same change until Refresh runs.
			bool changed = false;

			try
			{
				string account = string.Empty, token = string.Empty, setting = string.Empty;

				// A missing value gives null, which makes Convert.ToBase64String throw; the empty
				// catch then yields false.
				byte[] stored = SettingsStore.GetValue<byte[]>(StringTable.Get(12332), StringTable.Get(117230), null);
				string decrypted = CipherUtil.DecryptWithDefaultKey(Convert.ToBase64String(stored));

				if (!string.IsNullOrEmpty(decrypted))
				{
					// The decrypted text must hold at least two newline-separated parts; otherwise
					// indexing [1] throws and is swallowed.
					account = decrypted.Split('\n')[0];
					token = decrypted.Split('\n')[1];
				}

				setting = SettingsStore.GetValue<string>(StringTable.Get(12332), StringTable.Get(117252), null);

				if (account != this.cachedAccount || token != this.cachedToken || setting != this.cachedSetting)
				{
					this.lastRefreshed = DateTime.MinValue;
					changed = true;
				}
			}
			catch
			{
			}

			return changed;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void ResetSession()
		{
			string error;
			// Any error text from clearing is discarded.
			TokenService.ClearToken(out error);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool TryGetToken(bool force, out string error)
		{
			bool result;

			error = string.Empty;
			this.Refresh(out error);

			// LastRefreshed runs Refresh a second time here. Example: after a store change it is
			// MinValue, so Now minus MinValue is far over one hour and a fetch follows.
			if (force || (DateTime.Now - this.LastRefreshed) > TokenCache.RefreshInterval)
			{
				return this.TryFetchToken(force, this.cachedAccount, this.cachedToken, this.cachedSetting, out error);
			}

			// No fetch was due, so success only means Refresh reported no error.
			result = string.IsNullOrEmpty(error);

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool TryFetchToken(bool force, string account, string token, string setting, out string error)
		{
			error = string.Empty;

			// Re-checked here because this method is public; when neither forced nor due it
			// returns false without fetching, so false does not always mean failure.
			if (force || (DateTime.Now - this.LastRefreshed) > TokenCache.RefreshInterval)
			{
				if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(token))
				{
					error = StringTable.Get(206414);
					return false;
				}

				if (!TokenService.FetchToken(setting, account, token, out error))
				{
					return false;
				}

				// Only a successful fetch restarts the one-hour interval.
				this.LastRefreshed = DateTime.Now;
				return string.IsNullOrEmpty(error);
			}

			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Refresh(out string error)
		{
			string account = string.Empty, token = string.Empty, setting = string.Empty;
			error = string.Empty;

			try
			{
				byte[] stored = SettingsStore.GetValue<byte[]>(StringTable.Get(12332), StringTable.Get(117230), null);
				string decrypted = CipherUtil.DecryptWithDefaultKey(Convert.ToBase64String(stored));

				if (!string.IsNullOrEmpty(decrypted))
				{
					account = decrypted.Split('\n')[0];
					token = decrypted.Split('\n')[1];
				}

				setting = SettingsStore.GetValue<string>(StringTable.Get(12332), StringTable.Get(117252), null);

				if (account != this.cachedAccount || token != this.cachedToken || setting != this.cachedSetting)
				{
					this.lastRefreshed = DateTime.MinValue;
				}

				this.cachedAccount = account;
				this.cachedToken = token;
				this.cachedSetting = setting;
			}
			catch (Exception ex)
			{
				error = StringTable.Get(206542) + ex.Message;
			}
		}

		static TokenCache()
		{
			RefreshInterval = new TimeSpan(1, 0, 0);
		}
	}
}
