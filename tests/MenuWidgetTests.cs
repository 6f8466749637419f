/*
 * Checks the menu and in-game widgets of a freshly built Game scene by acting on them as a player
 * or the game would, then reading back what they show. Each test taps named buttons, holds keys,
 * or sets PlayerInfo and MessageBus values directly. It then advances the simulated player loop by
 * fixed seconds, so timed effects such as fades, flashes and countdowns can be asserted at known
 * points. Tests that need a running match call StartOfflineMatch first, and the online test relies
 * on the fixture's default server address, where no room server answers.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuWidgetTests : GameTest
{
    [Fact]
    public void MenuStartsOnItsFirstScreenAndBackWalksTheStackThenQuits()
    {
        MenuController menu = scene.menu;
        Assert.True(scene.menuScreen.gameObject.activeSelf);
        Assert.False(scene.gameScreen.gameObject.activeSelf);
        // A fresh PlayerPrefs folder must still report the default body part, so the starting
        // equipment is written without any purchase.
        Assert.Equal("body_01", PlayerInfo.GetString(ShopItemDescription.PlanePartType.Body.ToString()));

        scene.Tap("play_offline");
        Assert.True(scene.gameScreen.gameObject.activeSelf);
        // Escape is held for one short run and released for another, so it acts as one back press;
        // it must return to the menu without asking to quit.
        Input.SetKey(KeyCode.Escape, true);
        PlayerLoop.Run(0.04f);
        Input.SetKey(KeyCode.Escape, false);
        PlayerLoop.Run(0.04f);
        Assert.True(scene.menuScreen.gameObject.activeSelf);
        Assert.False(Application.isQuitRequested);

        // Next stops at the last screen; going to the current screen pushes nothing.
        menu.GoNextScreen();
        // From the menu the first Next reaches index 1 and the second must stay there; going to
        // the game screen while on it must not add a stack entry, so one back still lands on the
        // menu.
        menu.GoNextScreen();
        menu.GoToScreen(typeof(GameScreenController));
        Assert.Equal(1, menu.currentScreen);
        scene.Tap("back");
        Assert.True(scene.menuScreen.gameObject.activeSelf);
        Assert.False(Application.isQuitRequested);

        // With the stack emptied, back has no screen to return to, so it requests a quit and
        // leaves the game screen showing.
        menu.GoToScreen(1);
        menu.ClearStack();
        scene.Tap("back");
        Assert.True(Application.isQuitRequested);
        Assert.True(scene.gameScreen.gameObject.activeSelf);
    }

    [Fact]
    public void AimAndMissionMessagesShowForAWhile()
    {
        GameObject aim = scene.menu.aimMessage.gameObject;
        // A plain aim message shows its text without the icon and must be hidden again within 5.1
        // seconds.
        MessageBus.Send(MessageBus.Params.aimMessage, "Watch out");
        Assert.True(aim.activeSelf);
        Assert.Equal("Watch out", scene.menu.aimMessage.text.text);
        Assert.False(scene.menu.aimMessage.icon.enabled);
        PlayerLoop.Run(5.1f);
        Assert.False(aim.activeSelf);

        // A mission id is turned into readable text, with the map index 0 in the id shown to the
        // player as map 1.
        MessageBus.Send(MessageBus.Params.missionComplete, "mission_offline_map_0");
        Assert.True(aim.activeSelf);
        Assert.Equal("Mission completed: Play 1 offline battle on map 1", scene.menu.aimMessage.text.text);
    }

    [Fact]
    public void CoinIconFollowsTheCoinsTextOnEitherSide()
    {
        Text coins = scene.menuScreen.coins;
        RectTransform icon = Object.FindObjectOfType<FollowText>().GetComponent<RectTransform>();
        // A coin change must reach the text within one short run; on the right side the icon sits
        // the text's preferred width plus a 5 unit gap from the anchor.
        PlayerInfo.Set(PlayerInfo.Param.Coins, 12345);
        PlayerLoop.Run(0.04f);
        Assert.Equal("12345", coins.text);
        Assert.Equal(coins.preferredWidth + 5, icon.anchoredPosition.x);

        // On the left of right-aligned text the offset is mirrored: a text 20 wide puts the icon
        // at -(20 + 5) = -25.
        icon.GetComponent<FollowText>().side = FollowText.Side.Left;
        coins.alignment = TextAnchor.MiddleRight;
        PlayerInfo.Set(PlayerInfo.Param.Coins, 7);
        PlayerLoop.Run(0.04f);
        Assert.Equal(-(coins.preferredWidth + 5), icon.anchoredPosition.x);

        // Beside a centred text the icon keeps to the text's end, not the box's.
        coins.alignment = TextAnchor.MiddleCenter;
        PlayerInfo.Set(PlayerInfo.Param.Coins, 42);
        PlayerLoop.Run(0.04f);
        Assert.Equal(-(coins.preferredWidth / 2 + 5), icon.anchoredPosition.x);
    }

    [Fact]
    public void MenuFadesInWhileItsLoaderAndCloudsAnimate()
    {
        // Going back to the menu screen must reset its fader to opaque black; half a second then
        // clears it, about halfway at 0.26 s.
        Image fader = scene.menuScreen.fader.GetComponent<Image>();
        Image shade = Object.FindObjectOfType<FadeIn>().GetComponent<Image>();
        Image loader = Object.FindObjectOfType<LoaderView>().GetComponent<Image>();
        RectTransform clouds = Object.FindObjectOfType<CloudScrollerPreview>().GetComponent<RectTransform>();
        scene.menu.GoToScreen(typeof(MenuScreenController), false);
        Assert.Equal(Color.black, fader.color);
        float cloudX = clouds.anchoredPosition.x;
        float shadeAlpha = shade.color.a;
        PlayerLoop.Run(0.26f);
        Assert.InRange(fader.color.a, 0.4f, 0.6f);
        // Over the same time the shade must grow more opaque but stay under half, and the clouds
        // must move left.
        Assert.True(shade.color.a > shadeAlpha && shade.color.a < 0.5f);
        Assert.True(clouds.anchoredPosition.x < cloudX);
        PlayerLoop.Run(0.26f);
        Assert.Equal(Color.clear, fader.color);

        // The loader fills within 1.2 s and then empties counterclockwise; 0.3 s later it is
        // between 0.6 and 0.8, and it switches back to clockwise at zero.
        Assert.True(PlayerLoop.RunUntil(() => loader.fillAmount >= 1f, 1.2f));
        PlayerLoop.Run(0.3f);
        Assert.False(loader.fillClockwise);
        Assert.InRange(loader.fillAmount, 0.6f, 0.8f);
        Assert.True(PlayerLoop.RunUntil(() => loader.fillClockwise, 1.2f));
        Assert.Equal(0f, loader.fillAmount);

        // The clouds run a width past their start to the left, then wrap to a width right of it.
        Assert.True(PlayerLoop.RunUntil(() => clouds.anchoredPosition.x == -500f, 2f));
        PlayerLoop.Run(0.02f);
        Assert.Equal(500f, clouds.anchoredPosition.x);
    }

    [Fact]
    public void PlayStartFillsTheHealthBarAndADropFlashesTheDamage()
    {
        Image bar = scene.gameScreen.healthBar.GetComponent<Image>();
        // A new match starts at full health, so the bar is full and no damage flash is showing.
        StartOfflineMatch();
        Image damage = Object.FindObjectOfType<DamageController>().GetComponent<Image>();
        Assert.Equal(1f, bar.fillAmount);
        Assert.Equal(Color.clear, damage.color);

        float max = Player.planeBuilder.health;
        // The bar tracks health over the plane's maximum: a quarter of max gives 0.25, and a drop
        // flashes the overlay white, which clears within a second.
        Player.SetHealth(max / 4);
        Assert.Equal(0.25f, bar.fillAmount, 3);
        Assert.Equal(Color.white, damage.color);
        PlayerLoop.Run(1f);
        Assert.Equal(Color.clear, damage.color);

        // Raising health moves the bar to 0.5 without any flash, so only a drop triggers it.
        Player.SetHealth(max / 2);
        Assert.Equal(0.5f, bar.fillAmount, 3);
        Assert.Equal(Color.clear, damage.color);
    }

    [Fact]
    public void PointerSitsAtTheEdgeTowardAnOffScreenEnemyAndParksWhenItDies()
    {
        StartOfflineMatch();
        EnemyPointer[] pointers = scene.gameScreen.enemyPointers;
        // There must be one pointer per bot, targeting them in the order of the match's plane
        // list.
        Assert.Equal(Game.playerPlanes.Where(p => p.isBot).Select(p => p.transform), pointers.Select(p => p.target));
        PlaneController bot = Bot;
        EnemyPointer pointer = pointers.Single(p => p.target == bot.transform);
        RectTransform arrow = pointer.GetComponent<RectTransform>();

        // Placing the player at the camera and the bot 30 units to its right puts the bot off
        // screen, so its pointer must show near the right edge, turned by about 270 degrees.
        bot.planeInput.SetPosition(CameraController.instance.cam.transform.position + new Vector3(30f, 0f, 0f), 0);
        Player.planeInput.SetPosition(CameraController.instance.cam.transform.position, 0);
        PlayerLoop.Run(0.02f);
        Assert.True(pointer.GetComponent<Image>().enabled);
        Assert.InRange(arrow.anchoredPosition.x, 1150f, 1280f);
        Assert.InRange(arrow.anchoredPosition.y, 300f, 420f);
        Assert.InRange(arrow.eulerAngles.z, 260f, 280f);

        // A hit from team 0 equal to the bot's full health kills it; its pointer is then parked at
        // x -1000, off screen.
        bot.body.Hit(0, Me, bot.planeBuilder.health, bot.transform.position);
        PlayerLoop.Run(0.02f);
        Assert.Equal(new Vector2(-1000f, 0f), arrow.anchoredPosition);
    }

    [Fact]
    public void TutorialShowsOnceAndMatchStatCollapsesToTheOwnRow()
    {
        StartOfflineMatch();
        // The tutorial shows on the first match in a fresh PlayerPrefs folder, and one tap on next
        // closes it.
        Assert.True(scene.tutorial.gameObject.activeSelf);
        scene.Tap("tutorial_next");
        Assert.False(scene.tutorial.gameObject.activeSelf);

        RectTransform list = scene.matchStat.list;
        // Four rows, one per plane in the match; expanding collapses the list to the player's own
        // row, 50 high and coloured green.
        Assert.Equal(4, list.childCount);
        scene.Tap("match_expand");
        PlayerLoop.Run(0.02f);
        Assert.Equal(1, list.childCount);
        Assert.Equal(50f, list.sizeDelta.y);
        Assert.Equal(new Color(0, 1, 0, 1), list.GetChild(0).GetChild(0).GetComponent<Text>().color);
        scene.Tap("match_expand");
        PlayerLoop.Run(0.02f);
        Assert.Equal(4, list.childCount);
        // A template kept under the list stays hidden and is not cleared with the rows.
        scene.matchStat.itemTemplate.transform.SetParent(list);
        scene.Tap("match_expand");
        PlayerLoop.Run(0.02f);
        scene.Tap("match_expand");
        PlayerLoop.Run(0.02f);
        Assert.Equal(5, list.childCount);
        Assert.False(scene.matchStat.itemTemplate.activeSelf);

        // Stopping the game and starting again in the same scene must not show the tutorial a
        // second time.
        scene.gameScreen.StopGame(true);
        PlayerLoop.Run(0.1f);
        StartOfflineMatch();
        Assert.False(scene.tutorial.gameObject.activeSelf);
    }

    [Fact]
    public void OnlineWaitCountsDownThenTheEnemyCardShowsForTheStandInMatch()
    {
        // No room server answers the fixture's default address, so the online wait runs down from
        // 00:59 one second at a time.
        scene.Tap("play_online");
        scene.Tap("start");
        Text timer = scene.gameScreen.GetComponentInChildren<SyncTimerController>().timer;
        PlayerLoop.Run(0.02f);
        Assert.Equal("00:59", timer.text);
        PlayerLoop.Run(1f);
        Assert.Equal("00:58", timer.text);

        EnemyInfoController card = scene.gameScreen.enemyInfo;
        Assert.True(PlayerLoop.RunUntil(() => card.gameObject.activeSelf, 62));
        Assert.Equal("", timer.text);
        Assert.Equal("Battle starts in 00:03", card.countdown.text);
        Assert.Equal(Bot.planeInput.nickname, card.nickname.text);
        // The card shows the bot's nickname, a rating between 10 and 499, and a wins/games pair
        // with wins no greater than games, then hides within 5 seconds.
        Assert.InRange(int.Parse(card.rating.text), 10, 499);
        int[] winsOfGames = card.wins.text.Split('/').Select(int.Parse).ToArray();
        Assert.True(winsOfGames[0] <= winsOfGames[1]);
        Assert.NotNull(card.preview.body.sprite);
        Assert.True(PlayerLoop.RunUntil(() => !card.gameObject.activeSelf, 5));
    }
}
