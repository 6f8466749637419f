/*
 * Loads an experience ladder from a tab-separated resource into a static list the first time the
 * class is used, and maps experience totals or indices to levels. Past the last table row, levels
 * are generated on demand: each gap grows by Constants.LEVEL_INCREMENT_EXP, starting from the last
 * table gap plus one increment, and every generated level awards 3800 coins. The lookup methods
 * share this stepping, so they agree on generated thresholds.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;

public class PlayerLevels {

	public class LevelInfo {
		public string title;
		public long exp;
		public int money;
		public string item;
		public int level;

		private static int levelCnt = 0;

		/// <summary>
		/// Level numbers come from a static counter, so table rows get 1, 2, 3...; a generated
		/// level gets its own number from its caller.
		/// </summary>
		private LevelInfo(string title, long exp, int money, string item) {
			this.exp = exp;
			this.money = money;
			this.item = item;
			this.title = title;

			levelCnt++;
			this.level = levelCnt;
		}

		public static LevelInfo Create(string title, long exp, int money, string item) {
			return new LevelInfo(title, exp, money, item);
		}

		/// <summary>
		/// A coin reward takes precedence. An item is granted only when money is zero or less and
		/// the id resolves to a shop item, which is then marked bought.
		/// </summary>
		public void AddReward() {
			Debug.Log ("reward " + this.money + "/" + this.item);
			if (money > 0) {
				PlayerInfo.Add (PlayerInfo.Param.Coins, money);
			} else {
				ShopItemDescription desc = ShopItemsController.instance.GetItemById (item);
				if (desc != null) {
					desc.Buy ();
				}
			}
		}
	}

	public static List<LevelInfo> list = new List<LevelInfo>();

	public PlayerLevels () {
	}

	static PlayerLevels() {
		ParseData ();
	}

	public static void ParseData() {
		// Column 1 is the title and column 3 the experience threshold; rows whose column 3 is not
		// an integer, such as a header, are skipped.
		TextAsset file = Resources.Load ("Data/playerLevels") as TextAsset;
		if (file != null) {
			string[] lines = file.text.Split ('\n');

			int exp = 0;

			for (int i = 0; i < lines.Length; ++i) {
				string[] wordsLine = lines[i].Trim().Split ('\t');
				if (wordsLine.Length > 3 && int.TryParse (wordsLine [3], out exp)) {
					// Rows with more than six columns carry an item id in column 6 and no coins;
					// shorter rows take coins from column 4, or none when it is missing.
					if (wordsLine.Length > 6) {
						list.Add (LevelInfo.Create (wordsLine[1].Trim(), exp, 0, wordsLine [6]));
					} else {
						list.Add (LevelInfo.Create (wordsLine[1].Trim(), exp, wordsLine.Length > 4 ? int.Parse (wordsLine [4]) : 0, null));
					}

				}
			}
		}
	}

	public static LevelInfo GetLevelById(int id) {
		if (id < 0) {
			return null;
		}

		// Table entries are indexed from zero, so id 0 returns the row numbered level 1.
		if (id < list.Count) {
			return list [id];
		} else {
			LevelInfo lastLevel = list [list.Count-1];
			// Needs at least two table rows. For example, with last thresholds of 900 and 1000 and
			// an increment of 50, inc is 150, and an id equal to the row count yields threshold
			// 350 + 1000 - 200 = 1150, title suffix 1 and level count + 1.
			long inc = list [list.Count-1].exp - list [list.Count-2].exp + Constants.LEVEL_INCREMENT_EXP;

			long curExp = inc;
			int levelCnt = list.Count;
			int exCnt = 1;
			while (levelCnt <= id) {
				inc += Constants.LEVEL_INCREMENT_EXP;
				curExp += inc;
				if (levelCnt == id) {
					LevelInfo ret = LevelInfo.Create (lastLevel.title + " " + exCnt, curExp + lastLevel.exp - inc, 3800, null);
					ret.level = list.Count + exCnt;
					return ret;
				}
				levelCnt++;
				exCnt++;
			}
		}
		return null;
	}

	public static LevelInfo GetLevel(long exp) {
		// Picks the last row whose threshold the experience reaches, or row 0 when none is
		// reached.
		LevelInfo ret = list [0];

		for (int i = 0; i < list.Count; ++i) {
			if (exp >= list [i].exp) {
				if (i > 0) {
					ret = list[i];
				} else {
					ret = list [0];
				}
			}
		}

		LevelInfo lastLevel = list [list.Count-1];
		long inc = list [list.Count-1].exp - list [list.Count-2].exp + Constants.LEVEL_INCREMENT_EXP;

		long curExp = inc;
		int exCnt = 0;
		// Counts generated levels reached. In the example above, 1200 experience passes 1150 but
		// not 1350, so exCnt ends at 1 with curExp 350 and inc 200.
		for (exCnt = 0; exp >= curExp+lastLevel.exp; ++exCnt) {
			inc += Constants.LEVEL_INCREMENT_EXP;
			curExp += inc;
		}

		if (exCnt > 0) {
			ret = LevelInfo.Create (lastLevel.title + " " + exCnt, curExp + lastLevel.exp - inc, 3800, null);
			ret.level = list.Count + exCnt;
		}

		// Stores the resolved level number in a shared constant as a side effect.
		Constants.CURRENT_LEVEL_TMP = ret.level;

		return ret;
	}


	public static LevelInfo GetPrevLevel(long exp) {
		LevelInfo ret = list [0];

		for (int i = 0; i < list.Count; ++i) {
			if (list [i].exp <= exp) {
				if (i > 0) {
					ret = list[i-1];
				} else {
					ret = list [0];
				}
			}
		}

		LevelInfo lastLevel = list [list.Count-1];
		long inc = list [list.Count-1].exp - list [list.Count-2].exp + Constants.LEVEL_INCREMENT_EXP;

		long curExp = inc;
		int exCnt = 0;
		for (exCnt = 0; exp >= curExp+lastLevel.exp; ++exCnt) {
			inc += Constants.LEVEL_INCREMENT_EXP;
			curExp += inc;
		}

		// Steps back one generated level: at 1400 experience exCnt is 2, and undoing the last step
		// gives threshold 1150. When exactly one generated level is reached, the previous level is
		// the last table row.
		if (exCnt > 1) {
			curExp -= inc;
			inc -= Constants.LEVEL_INCREMENT_EXP;
			exCnt--;
			ret = LevelInfo.Create (lastLevel.title + " " + exCnt, curExp + lastLevel.exp - inc, 3800, null);
			ret.level = list.Count + exCnt;
		} else if (exCnt == 1) {
			ret = lastLevel;
		}

		return ret;
	}

	public static LevelInfo GetNextLevel(long exp) {
		LevelInfo ret = list [0];

		bool passedLast = false;
		for (int i = 0; i < list.Count; ++i) {
			if (exp >= list [i].exp) {
				if (i < list.Count-1) {
					ret = list[i+1];
				} else {
					passedLast = true;
				}
			}
		}

		LevelInfo lastLevel = list [list.Count-1];
		long inc = list [list.Count-1].exp - list [list.Count-2].exp + Constants.LEVEL_INCREMENT_EXP;

		long curExp = inc;
		int exCnt = 0;
		for (exCnt = 0; exp >= curExp+lastLevel.exp; ++exCnt) {
			inc += Constants.LEVEL_INCREMENT_EXP;
			curExp += inc;
		}

		// Once the last table row or a generated level is reached, the next level is one more
		// step: 1000 experience gives 1150, and 1200 gives 1350.
		if (exCnt > 0 || passedLast) {
			inc += Constants.LEVEL_INCREMENT_EXP;
			curExp += inc;
			exCnt++;
			ret = LevelInfo.Create (lastLevel.title + " " + exCnt, curExp + lastLevel.exp - inc, 3800, null);
			ret.level = list.Count + exCnt;
		}

		return ret;
	}
}
