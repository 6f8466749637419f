/*
 * Tests the shop, plane parts, profile values, levels and missions, all read from and written to
 * the player's saved data. The shop tests cover the listing order and buying, plus equipping and
 * sprite cropping. The plane tests build a plane from the equipped parts and refill only the empty
 * slots with defaults. The profile tests check values, nicknames and level-up messages against the
 * level table and a temporary table file, and the mission tests follow current missions through
 * rewards, skips, refills and a rebuilt scene. Application.persistentDataPath selects whose saved
 * data is read, so pointing it at another folder gives an empty profile.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using P = PlayerInfo.Param;
using Part = ShopItemDescription.PlanePartType;
using Price = ShopItemDescription.PlanePartPriceType;

public class ShopProfileMissionTests : GameTest
{
    static ShopItemsController Shop
    {
        get { return ShopItemsController.instance; }
    }

    [Fact]
    public void ShopListsBuysEquipsAndCropsItems()
    {
        // Body parts are listed in order, the first six of all items are the "_01" parts, and
        // passing true keeps only the coin-priced items in their original order.
        Assert.Equal(new[] { "body_01", "body_02" }, Shop.GetItemsOfType(Part.Body).Select(i => i.titleId));
        Assert.All(Shop.GetAllItems(false).Take(6), i => Assert.EndsWith("_01", i.titleId));
        Assert.Equal(Shop.GetAllItems(false).Where(i => i.priceType == Price.Coins), Shop.GetAllItems(true));

        ShopItemDescription body1 = Shop.GetItemById("body_01"), body2 = Shop.GetItemById("body_02");
        // At the start body_01 is owned and equipped, and body_02 is neither.
        Assert.True(body1.IsBuyed() && body1.IsEquipped());
        Assert.False(body2.IsBuyed() || body2.IsEquipped());
        // The start's Equip button equips only a part the player owns.
        scene.Tap("equip", "body_02");
        Assert.Equal("body_01", PlayerInfo.GetString(Part.Body.ToString()));
        body2.Buy();
        scene.Tap("equip", "body_02");
        Assert.True(body2.IsBuyed() && body2.IsEquipped());
        Assert.False(body1.IsEquipped());
        // Once equipped, body_02's cropped sprite is its first sprite, the same instance.
        Assert.Same(body2.sprites[0], body2.GetCroppedSprite());

        // Crop keeps the last empty row and column around the pixels; alpha 0 counts as empty.
        var texture = new Texture2D(10, 8);
        // With no pixels the result is x 9, y 7 (width and height minus one) and size -9, -7, so x
        // plus width and y plus height both come to 0.
        Assert.Equal(new Rect(9, 7, -9, -7), body1.Crop(texture));
        texture.SetPixel(3, 2, Color.white);
        texture.SetPixel(6, 5, Color.white);
        texture.SetPixel(8, 7, new Color(1, 0, 0, 0));
        // Pixels at (3,2) and (6,5), with (8,7) ignored as fully transparent, give x = 3 - 1 = 2,
        // y = 2 - 1 = 1, width = 6 + 1 - 2 = 5 and height = 5 + 1 - 1 = 5.
        Assert.Equal(new Rect(2, 1, 5, 5), body1.Crop(texture));
        // Pixels on the last row and column reach the texture's end.
        texture.SetPixel(9, 7, Color.white);
        // The pixel at (9,7) would put the margin at 10 and 8, past the texture, so the right and
        // top edges stop at the width and height: 10 - 2 = 8 and 8 - 1 = 7.
        Assert.Equal(new Rect(2, 1, 8, 7), body1.Crop(texture));
    }

    [Fact]
    public void EquippedPartsAreThePlaneFlownAndDefaultsFillOnlyEmptySlots()
    {
        // Equip sets these parts without buying them. The body slot is then cleared both in its
        // owned flag and in the equipped key.
        foreach (string id in new[] { "tail_02", "engine_02", "engineCover_02", "wings_02" })
            Shop.GetItemById(id).Equip();
        PlayerPrefs.SetInt("ShopItemDescription_body_01", 0);
        PlayerInfo.Set(Part.Body.ToString(), "");
        StartOfflineMatch();
        // Only the empty body slot takes the default, body_01, which is bought and equipped again;
        // the equipped tail stays unbought.
        Assert.Equal("body_01~tail_02~engine_02~engineCover_02~wings_02", Player.planeBuilder.GetStringData());
        Assert.Equal(100, Player.health);
        Assert.True(Shop.GetItemById("body_01").IsBuyed() && Shop.GetItemById("body_01").IsEquipped());
        Assert.False(Shop.GetItemById("tail_02").IsBuyed());

        // A saved body weaker than the default one flies with its own health.
        Shop.GetItemById("body_02").health = 50;
        // A built plane takes its health from the shop item, so lowering body_02's health to 50
        // lowers the plane's.
        Assert.Equal(50, PlaneBuilder.CreateFromStringData("body_02").health);
    }

    [Fact]
    public void ProfileValuesNicknameAndLevelUps()
    {
        // In this fresh profile, Rating read with true as the second argument gives -1.
        Assert.Equal(-1, PlayerInfo.Get(P.Rating, true));
        PlayerInfo.Set(P.Coins, 40);
        // Add returns the new total (40 + 5 = 45), and the menu's coin label follows it.
        Assert.Equal(45, PlayerInfo.Add(P.Coins, 5));
        Assert.Equal("45", scene.menuScreen.coins.text);

        // 299 experience is one short of level 2 at 300. The later jump to 12200 goes straight to
        // level 9, so the levelUp messages carry only 2 and 9.
        PlayerInfo.Add(P.Experience, 299);
        Assert.Equal(0, Count(MessageBus.Params.levelUp));
        PlayerInfo.Add(P.Experience, 1);
        PlayerInfo.Add(P.Experience, 12200 - 300);
        Assert.Equal(new object[] { 2, 9 }, messages.Where(m => m.Key == MessageBus.Params.levelUp).Select(m => m.Value));
        Assert.Equal("Level 9: Ace 1", scene.menuScreen.level.text);

        PlayerInfo.SetE(P.CoinsResult, "5");
        // The E values are numbers kept as text: "5" plus 2.5 gives 7.5, which is stored as "7.5".
        // KillsResult, not set here, fails to parse.
        Assert.Equal(7.5f, PlayerInfo.AddE(P.CoinsResult, 2.5f));
        Assert.Equal("7.5", PlayerInfo.GetE(P.CoinsResult));
        Assert.Throws<FormatException>(() => PlayerInfo.AddE(P.KillsResult, 1));

        string nick = PlayerInfo.GetNickname();
        // A generated nickname is letters followed by a two- or three-digit number that does not
        // start with 0. It stays the same across calls, and an empty nickname is replaced with a
        // generated one.
        Assert.Matches("^[A-Za-z]+[1-9][0-9]{1,2}$", nick);
        Assert.Equal(nick, PlayerInfo.GetNickname());
        PlayerInfo.SetNickname("");
        Assert.NotEmpty(PlayerInfo.GetNickname());
        PlayerInfo.SetNickname("Bob");
        Assert.Equal("Bob", PlayerInfo.GetNickname());
    }

    [Fact]
    public void LevelsFollowTheTableThenGrowPastIt()
    {
        // 299, 300 and 12199 experience fall in levels 1, 2 and 8, and the table ends at level 8.
        Assert.Equal(new[] { 1, 2, 8 }, new[] { 299, 300, 12199 }.Select(e => PlayerLevels.GetLevel(e).level));
        Assert.Equal(8, Constants.CURRENT_LEVEL_TMP);
        // Past the table each step grows by LEVEL_INCREMENT_EXP: 9000 + 3200 = 12200, then + 3400 = 15600.
        PlayerLevels.LevelInfo level9 = PlayerLevels.GetLevel(12200);
        Assert.Equal(new object[] { 9, "Ace 1", 3800 }, new object[] { level9.level, level9.title, level9.money });

        // GetPrevLevel gives the level before the one the experience reaches: 300 is Cadet, so it
        // gives Rookie, and 12200 is Ace 1, so it gives Ace.
        Assert.Equal("Rookie", PlayerLevels.GetPrevLevel(300).title);
        Assert.Equal("Ace", PlayerLevels.GetPrevLevel(12200).title);
        Assert.Equal(12200, PlayerLevels.GetPrevLevel(15600).exp);
        // 9000 is level 8's threshold, so the next level starts at 12200.
        Assert.Equal(12200, PlayerLevels.GetNextLevel(9000).exp);
        Assert.Equal(10, PlayerLevels.GetNextLevel(12200).level);
        Assert.Equal(15600, PlayerLevels.GetLevelById(9).exp);
        Assert.Equal(new[] { 10, 10 }, new[] { PlayerLevels.GetLevelById(9).level, PlayerLevels.GetLevelById(9).level });

        // Reaching Cadet pays 100 coins, reaching Wingman (past Pilot) gives body_02.
        PlayerInfo.Add(P.Experience, 300);
        PlayerInfo.Add(P.Experience, 1200);
        Assert.Equal(100, PlayerInfo.Get(P.Coins));
        Assert.Equal("100", scene.menuScreen.coins.text);
        Assert.True(Shop.GetItemById("body_02").IsBuyed());

        // A row whose trailing coins or item id were trimmed away is a level with no reward.
        string file = Path.Combine(AppContext.BaseDirectory, "Resources", "Data", "playerLevels.txt");
        string table = File.ReadAllText(file);
        List<PlayerLevels.LevelInfo> levels = PlayerLevels.list;
        try
        {
            // Rookie's row ends after its experience. Cadet's row fills the reward column but not
            // the item one, and both parse with 0 money and an empty item.
            File.WriteAllText(file, "level\ttitle\tnote\texp\tcoins\treward\titem\n1\tRookie\t\t0\n2\tCadet\t\t300\t0\titem\n");
            // Parsing starts from an empty list, so only these two rows are in it.
            PlayerLevels.list = new List<PlayerLevels.LevelInfo>();
            PlayerLevels.ParseData();
            Assert.Equal(new[] { "Rookie0", "Cadet0" }, PlayerLevels.list.Select(l => l.title + l.money + l.item));
        }
        finally
        {
            File.WriteAllText(file, table);
            PlayerLevels.list = levels;
        }
    }

    [Fact]
    public void ProgressAndCurrentMissionsSurviveANewScene()
    {
        string folder = Application.persistentDataPath;
        PlayerInfo.Set(P.Coins, 321);
        Missions.MissionInfo[] current = Missions.GetCurrent();
        // The menu shows each current mission's localized title, formatted with its target value,
        // one per line.
        Assert.Equal(string.Join("\n", current.Select(m => string.Format(Localizator.s(m.title), (int)m.GetValue()))), scene.menuScreen.missions.text);

        Application.persistentDataPath = Path.Combine(folder, "other");
        // A different data folder has a profile with 0 coins.
        Assert.Equal(0, PlayerInfo.Get(P.Coins));
        Application.persistentDataPath = folder;
        // The loop is cleared before a new scene is built on the original folder, so the new scene
        // starts from the saved coins and missions.
        PlayerLoop.Clear();
        scene = GameScene.Build("127.0.0.1:9");
        PlayerLoop.Run(0.1f);
        Assert.Equal("321", scene.menuScreen.coins.text);
        // Compared by id, because the current missions may come back in a different order.
        Assert.Equal(current.OrderBy(m => m.id), Missions.GetCurrent().OrderBy(m => m.id));
        // Only the new scene's menu pays the Cadet reward.
        PlayerInfo.Add(P.Experience, 300);
        Assert.Equal(421, PlayerInfo.Get(P.Coins));
    }

    [Fact]
    public void OfflineMatchCompletesItsMapMissionOneSecondAfterPlayStarts()
    {
        // Both offline map missions are made current, so whichever map the match picks has a
        // mission to complete.
        Missions.GetByTitle("mission_offline_map_0").SetCurrent();
        Missions.GetByTitle("mission_offline_map_1").SetCurrent();
        StartOfflineMatch();
        int map = MapController.instance.GetCurrentMapId();
        // At 0.8 s after play starts nothing has completed; by 1.2 s exactly the mission for the
        // played map has.
        PlayerLoop.Run(0.8f);
        Assert.Equal(0, Count(MessageBus.Params.missionComplete));
        PlayerLoop.Run(0.4f);
        Assert.Equal(new object[] { "mission_offline_map_" + map }, messages.Where(m => m.Key == MessageBus.Params.missionComplete).Select(m => m.Value));
        // With maps 0 and 1, 1 - map is the one not played, and its mission stays open.
        Assert.False(Missions.GetByTitle("mission_offline_map_" + (1 - map)).IsCompleted());
        // The message numbers maps from 1, so map 0 is "map 1".
        Assert.Equal("Mission completed: Play 1 offline battle on map " + (map + 1), scene.menu.aimMessage.text.text);
    }

    [Fact]
    public void MissionTargetUsesTheLevelStoredWhenItBecameCurrent()
    {
        // A fresh data folder, so no mission state from other tests is stored.
        Application.persistentDataPath = Path.Combine(Application.persistentDataPath, "fresh");
        // The target comes out as the second argument times the level plus the third: with level 4
        // at 1500 experience, 2 * 4 + 3 = 11.
        Missions.MissionInfo kills = Missions.MissionInfo.Create("test_kills", 100, 2, 3);
        PlayerLevels.GetLevel(1500);
        kills.SetCurrent();
        Assert.Equal(2 * 4 + 3, kills.GetValue());
        Assert.False(kills.CheckMission(10));
        // The mission is met at the target, not above it: 10 fails and 11 passes.
        Assert.True(kills.CheckMission(11));

        // At 9000 experience (level 8), setting kills current again keeps its target at 11, while
        // a new mission is computed with level 8: 1 * 8 + 1 = 9.
        PlayerLevels.GetLevel(9000);
        kills.SetCurrent();
        Assert.Equal(11, kills.GetValue());
        Assert.Equal(1 * 8 + 1, Missions.MissionInfo.Create("test_other", 100, 1, 1).GetValue());
    }

    [Fact]
    public void CurrentMissionsAreToppedUpToThreeAndPayOnce()
    {
        // GetById returns the same instance as the mission list.
        Assert.Same(Missions.GetMissions()[3], Missions.GetById(Missions.GetMissions()[3].id));
        Missions.MissionInfo[] current = Missions.GetCurrent();
        Assert.Equal(3, current.Length);
        Assert.Equal(current, Missions.GetCurrent());
        Assert.Null(Missions.CreateNewCurrent());
        // With three current missions, exactly one other mission exists, and CreateNewCurrent has
        // nothing to add.
        Missions.MissionInfo fourth = Missions.GetMissions().Single(m => !m.IsCurrent());
        // Completing a mission that is not current does nothing. A current one pays only the first
        // time, here 100 coins and 100 experience.
        Assert.False(Missions.SetCompleted(fourth.title));
        Assert.True(Missions.SetCompleted(current[0].title));
        Assert.False(Missions.SetCompleted(current[0].title));
        Assert.Equal(new[] { 100f, 100f }, new[] { PlayerInfo.Get(P.Coins), PlayerInfo.Get(P.Experience) });
        Assert.Equal(3, Missions.GetNotCompleted().Length);
        // A completed mission stays in GetCurrentAndCompleted until it is marked viewed.
        Assert.Contains(current[0], Missions.GetCurrentAndCompleted());
        current[0].SetViewed();
        Assert.DoesNotContain(current[0], Missions.GetCurrentAndCompleted());

        // The menu refreshed on the reward and topped the current missions up with the fourth.
        Assert.True(fourth.IsCurrent());
        current = Missions.GetCurrent();
        Assert.Equal(3, current.Length);

        // A skipped mission pays nothing and frees a slot; one set back from current is the one left to fill it.
        Assert.True(Missions.SetCompleted(current[0].title, true));
        Assert.Equal(100, PlayerInfo.Get(P.Coins));
        Assert.Null(Missions.CreateNewCurrent());
        // The only uncompleted mission that is not current is the one set back, so
        // CreateNewCurrent returns it once and then null.
        current[1].SetCurrent(false);
        Assert.Same(current[1], Missions.CreateNewCurrent());
        Assert.Null(Missions.CreateNewCurrent());
        Assert.Equal(1, Count(MessageBus.Params.missionComplete));

        Assert.Equal(2, Missions.GetCurrent().Length);
        Assert.False(Missions.GetRandomMission().IsCompleted());
        // After these two skips all four missions are completed (the first by reward, the other
        // three by skipping), so no random mission is left.
        Missions.SetCompleted(current[1].title, true);
        Missions.SetCompleted(current[2].title, true);
        Assert.Null(Missions.GetRandomMission());
    }
}
