/*
 * Defines a fixed catalog of in-app products and what each does when a purchase completes or
 * fails. Each Purchase keeps store ids, a description, flags for consumable and video-rewarded
 * products, a display price set later through SetPrice, and callbacks that Success, Fail and
 * FailInit invoke only when set. The catalog entries add coins and then show a localized popup
 * through OnSuccess or OnFail.
 */
using UnityEngine;

public class Purchases
{
	public class Purchase {
		public int id;
		public string title;
		public string desc;
		public string appstore_id;
		public string gplay_id;
		public System.Action callback;
		public System.Action failCallback;
		public System.Action failInitCallback;
		public string priceStr = string.Empty;
		public bool consumable;
		public bool forVideo;

		private static int currentId = 0;

		public Purchase(string title,
						string gplay_id,
						string appstore_id,
						string desc,
						bool forVideo,
						bool consumable,
						System.Action callback,
						System.Action failCallback = null,
						System.Action failInitCallback = null
		) {
			this.title = title;
			this.desc = desc;
			this.forVideo = forVideo;
			this.appstore_id = appstore_id;
			this.gplay_id = gplay_id;
			this.consumable = consumable;
			this.callback = callback;
			this.failCallback = failCallback;
			this.failInitCallback = failInitCallback;

			// Ids come from a static counter in construction order, so entries created one after
			// another get consecutive ids.
			id = currentId++;
		}

		public void SetPrice(string price) {
			priceStr = price;
		}

		public void Success() {
			if (callback != null) {
				callback.Invoke ();	
			}			
		}

		public void Fail() {
			if (failCallback != null) {
				failCallback.Invoke ();	
			}
		}

		public void FailInit() {
			if (failInitCallback != null) {
				failInitCallback.Invoke ();	
			}
		}

		public static void OnSuccess(string id) {
			// The localized success_buy template receives the localized product name, and the OK
			// button only hides the popup.
			Dordevel.UI.Popup.Show(Dordevel.UI.PopupBuilder.Create().SetText(string.Format(Localizator.s ("success_buy"), Localizator.s (id))).SetFirstButton("OK", delegate() {Dordevel.UI.Popup.Hide();}));
		}

		public static void OnFail(string id) {
			Dordevel.UI.Popup.Show(Dordevel.UI.PopupBuilder.Create().SetText(string.Format(Localizator.s ("fail_buy"), Localizator.s (id))).SetFirstButton("OK", delegate() {Dordevel.UI.Popup.Hide();}));
		}
	}

	/// <summary>
	/// Every entry uses one id string for its title and both store ids, and is consumable. The
	/// description holds the coin amount its success callback adds, such as 200 for the ad entry.
	/// </summary>
	public static Purchase[] list = new Purchase[] {
		new Purchase(
			"planewarriors.watch_ad", 
			"planewarriors.watch_ad",
			"planewarriors.watch_ad",
			"200",
			true,
			true,
			delegate() {
				// This is the only entry flagged for video; on success it grants 200 coins and
				// then shows the popup.
				PlayerInfo.Add (PlayerInfo.Param.Coins, 200);
				Purchase.OnSuccess("planewarriors.watch_ad");
			},
			delegate() {
				Purchase.OnFail("planewarriors.watch_ad");
			}
		),

		new Purchase(
			"planewarriors.booster_pack", 
			"planewarriors.booster_pack",
			"planewarriors.booster_pack",
			"20000",
			false,
			true,
			delegate() {
				// Coins are added before the popup, so the balance is already updated when the
				// player sees it.
				PlayerInfo.Add (PlayerInfo.Param.Coins, 20000);
				Purchase.OnSuccess("planewarriors.booster_pack");
			},
			delegate() {
				Purchase.OnFail("planewarriors.booster_pack");
			}
		),
		new Purchase(
			"planewarriors.mega_pack", 
			"planewarriors.mega_pack",
			"planewarriors.mega_pack",
			"50000",
			false,
			true,
			delegate() {
				PlayerInfo.Add (PlayerInfo.Param.Coins, 50000);
				Purchase.OnSuccess("planewarriors.mega_pack");
			},
			delegate() {
				Purchase.OnFail("planewarriors.mega_pack");
			}
		),
		new Purchase(
			"planewarriors.ultra_pack", 
			"planewarriors.ultra_pack",
			"planewarriors.ultra_pack",
			"100000",
			false,
			true,
			delegate() {
				PlayerInfo.Add (PlayerInfo.Param.Coins, 100000);
				Purchase.OnSuccess("planewarriors.ultra_pack");
			},
			delegate() {
				Purchase.OnFail("planewarriors.ultra_pack");
			}
		),
		new Purchase(
			"planewarriors.super_pack", 
			"planewarriors.super_pack",
			"planewarriors.super_pack",
			"250000",
			false,
			true,
			delegate() {
				PlayerInfo.Add (PlayerInfo.Param.Coins, 250000);
				Purchase.OnSuccess("planewarriors.super_pack");
			},
			delegate() {
				Purchase.OnFail("planewarriors.super_pack");
			}
		),
		new Purchase(
			"planewarriors.ultimate_pack", 
			"planewarriors.ultimate_pack",
			"planewarriors.ultimate_pack",
			"1000000",
			false,
			true,
			delegate() {
				PlayerInfo.Add (PlayerInfo.Param.Coins, 1000000);
				Purchase.OnSuccess("planewarriors.ultimate_pack");
			},
			delegate() {
				Purchase.OnFail("planewarriors.ultimate_pack");
			}
		)
	};
}
