using System;
using HtkJSeBvm6As3dyZ716;
using ResourceStrings;

namespace DomainSettings
{
	public class AmazonDomainConfig
	{
		private RegistryWatch.RegistryValueWatcher _registryWatcher;

		private bool _reloadRequired;

		private static AmazonDomainConfig _instance;

		private WelsaRio.AmazonDomain _domain;

		private string _displayName;

		private string _description;

		/// <summary>The stored choice is read on first use, and again whenever the watcher sees it change.</summary>
		public AmazonDomainConfig()
		{
			SetReloadRequired(true);
			_registryWatcher = new RegistryWatch.RegistryValueWatcher(StringTable.Get(12332), new System.Collections.Generic.List<string> { StringTable.Get(46286) }, 1000);
			_registryWatcher.ValueChanged += changed => { if (changed) SetReloadRequired(true); };
		}

		public static AmazonDomainConfig GetInstance()
		{
			if (_instance == null)
			{
				_instance = new AmazonDomainConfig();
			}
			return _instance;
		}

		public static void SetInstance(object e)
		{
			_instance = (AmazonDomainConfig)e;
		}

		public WelsaRio.AmazonDomain GetDomain()
		{
			// Rereads the stored value only while the reload flag is set; otherwise the cached
			// domain is returned unchanged.
			if (_reloadRequired)
			{
				string text = SettingsStore.GetInstance().StringItem(StringTable.Get(46286), string.Empty);
				// No saved choice yet, so fall back to the location-based guess, converted to the
				// same integer text the store holds.
				if (string.IsNullOrEmpty(text))
				{
					text = ((int)ReadDomainFromConfig()).ToString();
				}
				int value = 0;
				// Text that is not a defined enum value leaves the previous domain in place
				// instead of throwing.
				if (int.TryParse(text, out value) && Enum.IsDefined(typeof(WelsaRio.AmazonDomain), value))
				{
					_domain = (WelsaRio.AmazonDomain)Convert.ToInt32(text);
				}
				// Cleared even when parsing failed, so a bad stored value is not reparsed on every
				// call.
				_reloadRequired = false;
			}
			return _domain;
		}

		public void SetDomain(WelsaRio.AmazonDomain e)
		{
			// Writes to the store only on a real change.
			if (_domain == e)
			{
				return;
			}
			_domain = e;
			string settingsName = StringTable.Get(12332);
			string xyzKey = StringTable.Get(46286);
			// Stored as the enum's integer value in text, matching what GetDomain parses.
			int num3 = (int)_domain;
			SettingsStore.quHwK5LFJk(settingsName, xyzKey, num3.ToString());
		}

		public WelsaRio.AmazonDomain ReadDomainFromConfig()
		{
			WelsaRio.AmazonDomain amazonDomain = WelsaRio.AmazonDomain.US;
			// Any failure in the remote lookup ends in US.
			try
			{
				GeoIpModel.GeoIpRecord geoIpRecord = GeoIpModel.GeoIpRecord.FetchFromRemote();
				string text;
				// A null country code also falls to US.
				if ((text = geoIpRecord.CountryCode) != null)
				{
					if (text == StringTable.Get(46318) || text == StringTable.Get(46326))
					{
						amazonDomain = WelsaRio.AmazonDomain.UK;
					}
					else if (text == StringTable.Get(46334))
					{
						amazonDomain = WelsaRio.AmazonDomain.Germany;
					}
					else if (text == StringTable.Get(46342))
					{
						amazonDomain = WelsaRio.AmazonDomain.Austria;
					}
					else
					{
						amazonDomain = WelsaRio.AmazonDomain.US;
					}
				}
				else
				{
					amazonDomain = WelsaRio.AmazonDomain.US;
				}
			}
			catch
			{
				amazonDomain = WelsaRio.AmazonDomain.US;
			}
			return amazonDomain;
		}

		public string GetDisplayName()
		{
			// Rebuilt when empty or when a reload is pending; otherwise the cached text is reused.
			if (_reloadRequired || string.IsNullOrEmpty(_displayName))
			{
				_displayName = string.Format(StringTable.Get(46350), EnumExtensions.EnumAttributeExtensions.GetStringValue(GetDomain()));
			}
			return _displayName;
		}

		public string GetDescription()
		{
			if (_reloadRequired || string.IsNullOrEmpty(_description))
			{
				_description = string.Format(StringTable.Get(46374), EnumExtensions.EnumAttributeExtensions.GetStringValue(GetDomain()));
			}
			return _description;
		}

		/// <summary>
		/// Emptying both cached strings forces the next getters to rebuild them.
		/// </summary>
		private void SetReloadRequired(bool e)
		{
			_reloadRequired = e;
			_description = string.Empty;
			_displayName = string.Empty;
		}
	}
}
