/*
 * Loads a stored code from settings and checks it against the shop's host names, setting
 * `IsRegisted`, `IsExpired`, `StoreUrl` and `ErrorMessage`. The constructor blocks on
 * `RefreshRegisterAsync`, which resets that state, reads the code and, except for two specific
 * codes, calls `QueryAsync`. `QueryAsync` may parse a dated prefix into a key and a shortened
 * code, then tries each store URL and finally the current request host through `_IsValid`.
 */
using Nop.Core;
using Nop.Core.Domain.Stores;
using Nop.Core.Infrastructure;
using Nop.Services.Configuration;
using Nop.Services.Stores;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace MelveVo.Plugin.Misc.MetaTagManager.Logger
{
	public class TestDataPlugin
	{
		private string code;

		public string StoreUrl;
		public bool IsRegisted;
		public bool IsExpired;
		public string ErrorMessage = "";

		public TestDataPlugin()
		{
			// `.Wait()` makes construction finish only after the check completes.
			RefreshRegisterAsync().Wait();
		}

		public async Task RefreshRegisterAsync()
		{
			StoreUrl = "";
			IsRegisted = false;
			IsExpired = false;
			ErrorMessage = "";

			// If the service cannot be resolved, the fields stay at the unregistered defaults set
			// above.
			var _settingService = EngineContext.Current.Resolve<ISettingService>();
			if (_settingService == null)
			{
				return;
			}

			var code = await _settingService.GetSettingByKeyAsync<string>($"{PluginLog.SystemName3}", "", 0, false);
			// Turns a null or blank setting into an empty string, so `Trim` cannot throw.
			if (string.IsNullOrWhiteSpace(code)) { code = ""; }
			this.code = code.Trim();

			// Either of these two codes ends the check here, leaving the object unregistered.
			if(this.code.Equals("LICENSE-CODE-PLACEHOLDER-1"))
			{
				return;
			}
			if (this.code.Equals("LICENSE-CODE-PLACEHOLDER-2"))
			{
				return;
			}

			await QueryAsync();
		}

		private string ToUrlString(string url)
		{
			url = (url ?? "").Trim().ToLower();
			if (url.StartsWith("/")) { url = url.Substring(1); }
			url = url.Replace("https://", "").Replace("http://", "");
			if (url.EndsWith("/")) { url = url.Substring(0, url.Length - 1); }
			if (url.StartsWith("www.")) { url = url.Substring(4, url.Length - 4); }
			if (string.IsNullOrEmpty(url)) { url = ""; }
			return url.Trim();
		}

		private async Task QueryAsync()
		{
			string code = this.code;
			string key = "";

			var storeService = EngineContext.Current.Resolve<IStoreService>();
			IList<Store> stores = await storeService.GetAllStoresAsync();

			// This branch is taken only for codes with this prefix and at least 12 characters.
			// Other codes are compared whole, with an empty key.
			if (!string.IsNullOrWhiteSpace(code) && code.StartsWith("10281-") && code.Length >= 12)
			{
				string f = code.Substring(10, 2);
				if (f.Equals("14") || f.Equals("88"))
				{
					int str_d = 0, str_m = 0, str_y = 0;
					if (!int.TryParse(code.Substring(2, 2), out str_d) || !int.TryParse(code.Substring(4, 2), out str_m) || !int.TryParse(code.Substring(6, 4), out str_y))
					{
						IsRegisted = false;
						ErrorMessage = "Key format error";
					}
					else if (str_d == 0 || str_m == 0 || str_y == 0)
					{
						IsRegisted = false;
						ErrorMessage = "Key format error";
					}
					else
					{
						// Shifts the parsed parts by fixed offsets. An impossible date makes
						// `DateTime` throw, which the catch turns into null.
						str_d = str_d - 36;
						str_m = str_m - 32;
						str_y = str_y - 4136;

						DateTime? registeredDate = null;
						try { registeredDate = new DateTime(str_y, str_m, str_d); }catch { registeredDate = null; }

						if (!registeredDate.HasValue)
						{
							ErrorMessage = "Date format error";
							IsRegisted = false;
						}
						else
						{
							DateTime expiredDate = registeredDate.Value;
							expiredDate = expiredDate.AddYears(1);
							// The code counts as expired when one year plus two days after the
							// decoded date falls before `PluginLog.NopCommerceReleaseDate`.
							if (expiredDate.AddDays(2) < PluginLog.NopCommerceReleaseDate)
							{
								ErrorMessage = "Code expired.";
								IsRegisted = false;
								IsExpired = true;
							}
							else
							{
								// With "88", registration is immediate and keeps the first store's
								// raw, unnormalised URL. If that URL is blank, the code falls
								// through to the comparison.
								if (f.Equals("88"))
								{
									IsRegisted = true;
									var firstStore = stores.FirstOrDefault();
									if (firstStore != null && !string.IsNullOrWhiteSpace(firstStore.Url))
									{
										StoreUrl = firstStore.Url;
										return;
									}
								}

								// Only the text after the first 12 characters is compared, with
								// the date as the key prefix.
								code = code.Substring(12);
								key = registeredDate.Value.ToString("yyyy-MM-dd");
							}
						}
					}
				}
			}

			// Stores without a URL are skipped. When nothing matches, `StoreUrl` keeps the last
			// host that was tried.
			foreach (var store in stores)
			{
				if (!string.IsNullOrWhiteSpace(store.Url))
				{
					StoreUrl = ToUrlString(store.Url);
					if (_IsValid(StoreUrl.ToCharArray(), code, key))
					{
						IsRegisted = true;
						break;
					}
				}
			}

			// Falls back to the host of the current request.
			if (!IsRegisted)
			{
				var url = EngineContext.Current.Resolve<IWebHelper>().GetStoreHost(false);
				StoreUrl = ToUrlString(url);
				if (_IsValid(StoreUrl.ToCharArray(), code, key))
				{
					IsRegisted = true;
				}
			}
		}

		/// <summary>
		/// Each store character is XORed with the matching code character, or with 'F' past the end
		/// of the code. Only the last decimal digit of the result is kept, for example 'a' (97) XOR
		/// 'F' (70) gives 39, so '9' is appended.
		/// </summary>
		private string _Convert(char[] Store, char[] Code)
		{
			StringBuilder s = new StringBuilder();
			for (short i = 0; i < Store.Length; i++)
			{
				string a;
				if (i < Code.Length)
				{
					a = (Store[i] ^ Code[i]).ToString();
				}
				else
				{
					a = (Store[i] ^ 'F').ToString();
				}
				s.Append(a.Last());
			}

			return s.ToString();
		}

		/// <summary>
		/// Accepts either of the two system-name variants, compared case-insensitively.
		/// </summary>
		private bool _IsValid(char[] Store, string Code, string Key)
		{
			if (_Convert(Store, (Key + PluginLog.SystemName2).ToCharArray()).Equals(Code, StringComparison.InvariantCultureIgnoreCase))
			{
				return true;
			}

			if (_Convert(Store, (Key + PluginLog.SystemName2All).ToCharArray()).Equals(Code, StringComparison.InvariantCultureIgnoreCase))
			{
				return true;
			}

			return false;
		}
	}
}
