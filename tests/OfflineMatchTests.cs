/*
 * Plays offline matches against bots in a freshly built Game scene and checks the game's rules
 * through what they leave behind. That includes PlayerInfo counters, MessageBus messages recorded
 * by the fixture, plane and part health, and pooled objects. Each test starts a match, then either
 * holds keys while the simulated player loop runs, or calls hit, pickup, weapon and respawn
 * methods directly and asserts at once. Reflection reaches a private effect object and static kill
 * times, which persist between tests in the same process. Hits from team 0 with the player's id
 * stand for the player's shots, because all bots are on team 1.
 */
using System.Linq;
using System.Reflection;
using Dordevel.Multiplayer;
using UnityEngine;
using Xunit;

public class OfflineMatchTests : GameTest
{
    [Fact]
    public void MatchAgainstBotsPlaysToTheEndAndIsRecorded()
    {
        StartOfflineMatch();
        // One player against three bots, all on team 1; the space key is held so the player fires
        // for the whole match.
        Assert.Equal(4, Game.playerPlanes.Count);
        Assert.Equal(3, Game.playerPlanes.Count(p => p.isBot && p.teamId == 1));
        Input.SetKey(KeyCode.Space, true);

        // The match must end on its own after the offline session length, with slack of 10 s, and
        // record one game with at least one kill or death.
        Assert.True(PlayerLoop.RunUntil(() => PlayerInfo.Get(PlayerInfo.Param.GamesCount) == 1, Constants.OFFLINE_SESSION_LENGTH + 10));
        Assert.True(Time.time >= Constants.OFFLINE_SESSION_LENGTH);
        Assert.True(PlayerInfo.Get(PlayerInfo.Param.KillsResult) + PlayerInfo.Get(PlayerInfo.Param.DeathsResult) > 0);
        Assert.True(scene.menuScreen.gameObject.activeSelf);
        Assert.False(scene.gameScreen.gameObject.activeSelf);
        // After the match the menu is back and the plane list is emptied.
        Assert.Empty(Game.playerPlanes);
    }

    [Fact]
    public void PlaneTurnsBackAtTheMapEdge()
    {
        StartOfflineMatch();
        Rect bounds = MapController.instance.GetCurrentMap().bounds;
        // The player is set half a unit past the right edge and its input is reset; within 0.1 s
        // it must fly left and face left.
        Player.planeInput.SetPosition(new Vector3(bounds.xMax + 0.5f, bounds.center.y, 0), 0);
        Player.planeInput.Reset();

        PlayerLoop.Run(0.1f);
        Assert.True(Player.planeInput.m_Velocity.x < 0);
        Assert.False(Player.planeVisual.isToRight);

        // Past the left edge the stick cannot push further out.
        Player.planeInput.SetPosition(new Vector3(bounds.xMin - 0.5f, bounds.center.y, 0), 0);
        Input.SetKey(KeyCode.LeftArrow, true);
        PlayerLoop.Run(0.5f);
        Input.SetKey(KeyCode.LeftArrow, false);
        // Even with the left arrow held for half a second at the left edge, it must end up flying
        // right and facing right.
        Assert.True(Player.planeInput.m_Velocity.x > 0);
        Assert.True(Player.planeVisual.isToRight);

    }

    [Fact]
    public void MachineGunKeepsItsCooldown()
    {
        StartOfflineMatch();
        // Messages recorded during setup are dropped, so only shots from this one second are
        // counted.
        messages.Clear();
        Input.SetKey(KeyCode.Space, true);
        PlayerLoop.Run(1f);
        Input.SetKey(KeyCode.Space, false);
        int shots = Count(MessageBus.Params.mgShot);
        // Eight to eleven shots in a second fits a cooldown of about a tenth of a second, with
        // slack for where frames fall.
        Assert.InRange(shots, 8, 11);
    }

    [Fact]
    public void ExtraWeaponSpendsItsAmmoThenFallsBackToTheMachineGun()
    {
        StartOfflineMatch();
        Player.planeWeapon.SetWeapon(Constants.WeaponType.RocketGun);
        // A new rocket gun starts with one pack of ammo.
        Assert.Equal(Constants.weaponInPack[(int)Constants.WeaponType.RocketGun], Player.planeWeapon.ammoCount);

        // Pressing the extra button on the machine gun fires nothing extra.
        Input.SetKey(KeyCode.LeftShift, true);
        PlayerLoop.Run(3f);
        Input.SetKey(KeyCode.LeftShift, false);
        // Three seconds of held fire must produce exactly four rocket shots, after which the plane
        // returns to the machine gun and says so in its last weaponChanged message.
        Assert.Equal(4, messages.Count(m => m.Key == MessageBus.Params.extraShot && (Constants.WeaponType)m.Value == Constants.WeaponType.RocketGun));
        Assert.Equal(Constants.WeaponType.MachineGun, Player.planeWeapon.currentWeapon.type);
        Assert.Equal(Constants.WeaponType.MachineGun, (Constants.WeaponType)messages.Last(m => m.Key == MessageBus.Params.weaponChanged).Value);

        // The same type picked up again adds a pack to what is left.
        Player.planeWeapon.SetWeapon(Constants.WeaponType.ShotGun);
        Player.planeWeapon.SetWeapon(Constants.WeaponType.ShotGun);
        // Twelve after two pickups from nothing means a shotgun pack holds six.
        Assert.Equal(12, Player.planeWeapon.ammoCount);
    }

    [Fact]
    public void HitsDamageBreakPartsKillAndTheBotRespawns()
    {
        StartOfflineMatch();
        PlaneController bot = Bot;
        float max = bot.planeBuilder.health;
        float coins = PlayerInfo.Get(PlayerInfo.Param.Coins);
        float exp = PlayerInfo.Get(PlayerInfo.Param.Experience);

        // Own team does no harm.
        Assert.False(bot.tail.Hit(1, "z_1", 10, bot.transform.position));
        // A team 1 shot on a team 1 bot returns false and leaves its health unchanged.
        Assert.Equal(max, bot.health);

        Assert.True(bot.tail.Hit(0, Me, 10, bot.transform.position));
        Assert.Equal(max - 10, bot.health);
        // Damage to a part also comes off the plane: the tail starts with a sixth of max, so 10
        // damage leaves max / 6 - 10 there.
        Assert.Equal(max / 6 - 10, bot.tail.partHealth);

        // The tail breaks off: it no longer collides and falls away; the shooter earns experience.
        Assert.True(bot.tail.Hit(0, Me, max / 6, bot.transform.position));
        Assert.False(bot.tail.GetComponent<PolygonCollider2D>().enabled);
        Assert.Null(bot.tail.transform.parent);
        Assert.Equal(exp + Constants.EXPERIENCE_PART_DESTROYED, PlayerInfo.Get(PlayerInfo.Param.Experience));

        // Smoke shows under half health, engine smoke under a fifth.
        Assert.False(bot.smokeBack.activeSelf);
        // The wing hit adds to the damage taken so far, bringing health under half but not under a
        // fifth.
        bot.wings.Hit(0, Me, max * 0.3f, bot.transform.position);
        Assert.True(bot.smokeBack.activeSelf);
        Assert.False(bot.smokeEngine.activeSelf);

        exp = PlayerInfo.Get(PlayerInfo.Param.Experience);
        // A killing body hit pays a part-destroyed bonus on top of the offline kill experience,
        // and adds one kill to the match stat.
        Assert.True(bot.body.Hit(0, Me, max, bot.transform.position));
        Assert.True(bot.isDead);
        Assert.Equal(coins + Constants.MONEY_OFFLINE_KILL, PlayerInfo.Get(PlayerInfo.Param.Coins));
        Assert.Equal(exp + Constants.EXPERIENCE_PART_DESTROYED + Constants.EXPERIENCE_OFFLINE_KILL, PlayerInfo.Get(PlayerInfo.Param.Experience));
        Assert.Equal(1, MatchStat.instance.GetMyKills());

        // A hit on the falling plane still pays the shooter.
        Assert.True(bot.engine.Hit(0, Me, 1, bot.transform.position));
        Assert.Equal(coins + Constants.MONEY_OFFLINE_KILL + Constants.MONEY_DEAD_HIT, PlayerInfo.Get(PlayerInfo.Param.Coins));

        // It falls below the map, explodes and comes back whole with its parts.
        Assert.True(PlayerLoop.RunUntil(() => !bot.gameObject.activeSelf, 20));
        Assert.True(PlayerLoop.RunUntil(() => bot.gameObject.activeSelf && !bot.isDead, 5));
        Assert.Equal(max, bot.health);
        Assert.True(bot.tail.GetComponent<PolygonCollider2D>().enabled);
        Assert.Equal(bot.transform, bot.tail.transform.parent);

        // Its spawn effect shows for two seconds on every respawn.
        GameObject effect = (GameObject)typeof(PlaneController).GetField("m_Effect", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(bot);
        Assert.True(effect.activeSelf);
        PlayerLoop.Run(2.5f);
        Assert.False(effect.activeSelf);
        GameControllerChooser.instance.Respawn(bot);
        Assert.True(PlayerLoop.RunUntil(() => effect.activeSelf, 5));
    }

    [Fact]
    public void QuickKillsShowDoubleAndTripleKill()
    {
        StartOfflineMatch();
        // The kill times are static and this process ran other matches from time 0.
        foreach (string field in new[] { "lastKill1", "lastKill2" })
            typeof(PlanePartController).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, -10f);
        PlaneController[] bots = Game.playerPlanes.Where(p => p.isBot).ToArray();
        // Three kills within one frame should show the single, double and triple kill texts and
        // send three kill messages.
        foreach (PlaneController bot in bots)
            bot.body.Hit(0, Me, bot.planeBuilder.health, bot.transform.position);
        string[] texts = Object.FindObjectsOfType<ScreenText>().Select(t => t.GetComponentInChildren<UnityEngine.UI.Text>().text).ToArray();
        Assert.Contains(Localizator.s("enemy_destroyed"), texts);
        Assert.Contains(Localizator.s("double_kill"), texts);
        Assert.Contains(Localizator.s("triple_kill"), texts);
        Assert.Equal(3, Count(MessageBus.Params.kill));
    }

    [Fact]
    public void PilotHitKillsAtOnceAndCountsOneDeath()
    {
        StartOfflineMatch();
        PlaneController bot = Bot;
        // One point of damage to the pilot is enough to kill; a second hit on the dead plane
        // returns false and adds no kill.
        Assert.True(bot.pilot.Hit(0, Me, 1, bot.transform.position));
        Assert.True(bot.isDead);
        Assert.False(bot.pilot.Hit(0, Me, 1, bot.transform.position));
        Assert.Equal(1, MatchStat.instance.GetMyKills());
        Assert.Equal(1, Count(MessageBus.Params.kill));

        // The same rule against the player, with the bot's owner id as shooter, adds one death.
        Assert.True(Player.pilot.Hit(1, bot.planeInput.owner, 1, Player.transform.position));
        Assert.Equal(1, MatchStat.instance.GetMyDeaths());
    }

    [Fact]
    public void PickupsRepairAndGiveWeapons()
    {
        StartOfflineMatch();
        PlaneController player = Player;
        // The player is damaged by 50 first, so a repair of 30 can be seen in full without
        // reaching the cap.
        player.SetHealth(player.health - 50);
        float damaged = player.health;

        // Spawning the pickup at the player's own position means it is taken within one short run.
        WAObjectsManager.instance.InstantiateMultiplayerObject("Pickups/Repair", null, Position(player), null);
        PlayerLoop.Run(0.1f);
        Assert.Equal(damaged + 30, player.health);
        Assert.Equal(1, Count(MessageBus.Params.pickup));

        WAObjectsManager.instance.InstantiateMultiplayerObject("Pickups/Laser", null, Position(player), null);
        PlayerLoop.Run(0.1f);
        Assert.Equal(Constants.WeaponType.LaserGun, player.planeWeapon.currentWeapon.type);
        // Taking the laser pickup switches the current weapon, and no pickup is left in the scene
        // afterwards.
        Assert.Empty(Object.FindObjectsOfType<PickupController>());
    }

    [Fact]
    public void SpawnedPickupsDriftDown()
    {
        StartOfflineMatch();
        // Up to 15 s for the match to spawn a pickup on its own.
        Assert.True(PlayerLoop.RunUntil(() => Object.FindObjectsOfType<PickupController>().Length > 0, 15));
        PickupController pickup = Object.FindObjectsOfType<PickupController>()[0];
        float y = pickup.transform.position.y;
        PlayerLoop.Run(1f);
        // It must fall 0.5 units in one second, but only if it has not been taken or removed
        // meanwhile.
        if (pickup != null && pickup.gameObject.activeSelf)
            Assert.Equal(y - 0.5f, pickup.transform.position.y, 2);
    }

    [Fact]
    public void AutoRocketTurnsToItsTargetAndStopClearsEveryPool()
    {
        StartOfflineMatch();
        // Pausing keeps the rocket still until it is found among the pooled bullets.
        PauseScreenController.isPaused = true;
        Transform target = new GameObject("target").transform;
        target.position = new Vector3(0, 8, 0);
        // The rocket starts at the origin facing right, with the target 8 units above, so a rise
        // of more than 0.3 within 0.4 s shows it turning toward the target.
        WeaponFactory.instance.ShotAutoRocket(new Vector3(0, 0, 0), Vector3.right, target, 0, Me);
        BulletController rocket = Object.FindObjectsOfType<BulletController>().Single(b => b.isBusy);
        PauseScreenController.isPaused = false;
        PlayerLoop.Run(0.4f);
        Assert.True(rocket.transform.position.y > 0.3f);

        // Stopping the game must return every busy bullet to its pool.
        scene.gameScreen.StopGame(true);
        Assert.DoesNotContain(Object.FindObjectsOfType<BulletController>(), b => b.isBusy);
    }

    [Fact]
    public void TimerEndFinishesTheMatchAsARecordedWin()
    {
        StartOfflineMatch();
        // With one second left, 1.5 s of running ends the match; from fresh PlayerPrefs that gives
        // one game, one win and a rating equal to one win's award.
        GameControllerChooser.instance.SetTime(1f);
        PlayerLoop.Run(1.5f);
        Assert.Equal(1, PlayerInfo.Get(PlayerInfo.Param.GamesCount));
        Assert.Equal(1, PlayerInfo.Get(PlayerInfo.Param.WinsCount));
        Assert.Equal(Constants.RATING_WIN, PlayerInfo.Get(PlayerInfo.Param.Rating));
        Assert.True(scene.menuScreen.gameObject.activeSelf);
    }

    /// <summary>
    /// Builds the x and y position data used to spawn a pickup directly on the plane.
    /// </summary>
    static JSONObject Position(PlaneController plane)
    {
        JSONObject data = new JSONObject();
        data.AddField("x", plane.transform.position.x);
        data.AddField("y", plane.transform.position.y);
        return data;
    }
}
