/*
 * Builds a playable copy of the Game scene from code and lets callers press its buttons by name.
 * Build creates one blank sprite, registers every prefab template, then creates the scene's
 * top-level objects through Root, each of them inactive. It wires the components' fields and cross
 * references and only then activates the roots, so every Awake and OnEnable finds its fields
 * already set. BuildCanvas fills most of the public controller fields, and BuildScene reads
 * menuScreen only after BuildCanvas has run. Tap needs a scene returned by Build, because every
 * button it handles calls into those fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Dordevel.Multiplayer;
using Dordevel.Advertisement;
using Dordevel.UI;

/// <summary>
/// The Game scene and its prefabs, built in code as Unity would load them: each object's fields are set while it is
/// inactive, then it is activated. Tap names are the scene's buttons, calling what their onClick would.
/// </summary>
public class GameScene
{
    /// <summary>
    /// BuildCanvas sets these fields, except invite, which BuildScene sets after the canvas exists;
    /// Tap reads them.
    /// </summary>
    public MenuController menu;
    public MenuScreenController menuScreen;
    public GameScreenController gameScreen;
    public MultiplayerNotificationMessage invite;
    public Popup popup;
    public TutorialController tutorial;
    public MatchStat matchStat;
    public LockFire lockFire;

    /// <summary>
    /// Holds every top-level scene object in creation order, so Build activates them in that same
    /// order.
    /// </summary>
    readonly List<GameObject> roots = new List<GameObject>();
    /// <summary>
    /// One shared sprite for every image, sprite renderer, shop item and arrow; Build must create
    /// it before BuildPrefabs, because Plane, Part, Bullet and Pickup read it.
    /// </summary>
    Sprite blank;

    /// <summary>
    /// Only equip and buy_coins use argument, as a shop item id or a purchase title; an unknown
    /// name logs a warning and changes nothing.
    /// </summary>
    public void Tap(string name, string argument = null)
    {
        switch (name)
        {
            case "play_offline": menuScreen.ButtonPlayOffline(); break;
            case "play_online": menuScreen.ButtonPlay(MatchInfo.ConnectionType.Online); break;
            case "start": gameScreen.TappedOnStart(); break;
            case "lock_fire": lockFire.Toggle(); break;
            case "invite_join": invite.TryConnect(); break;
            case "invite_close": invite.Hide(); break;
            case "popup_ok": popup.FirstButtonClick(); break;
            case "tutorial_next": tutorial.NextStep(); break;
            case "match_expand": matchStat.ToggleExpand(); break;
            case "back": menu.GoPrevScreen(); break;
            case "equip": Equip(argument); break;
            case "buy_coins": BuyCoins(argument); break;
            default: Debug.LogWarning("No button " + name); break;
        }
    }

    // An owned part's Equip button.
    static void Equip(string id)
    {
        ShopItemDescription item = ShopItemsController.instance.GetItemById(id);
        // An id that finds no item and an item not yet bought both end in the warning; nothing is
        // bought from here.
        if (item != null && item.IsBuyed())
            item.Equip();
        else
            Debug.LogWarning("No owned part " + id);
    }

    // A coin pack's button: the video pack plays the rewarded video, the others go to the store.
    static void BuyCoins(string id)
    {
        // Array.Find yields null when no purchase has that title.
        Purchases.Purchase purchase = Array.Find(Purchases.list, p => p.title == id);
        // A missing title or one with forVideo false goes to Purchaser with the id unchanged; only
        // a found video pack plays the ad, and its Success runs from the ad callback, whose item
        // argument is ignored.
        if (purchase != null && purchase.forVideo)
            UnityAdvertisments.instance.PlayVideoAd(purchase.title, item => purchase.Success());
        else
            Purchaser.instance.BuyProductID(id);
    }

    public static GameScene Build(string server = "127.0.0.1:4567")
    {
        GameScene scene = new GameScene();
        // A 64 by 32 texture at 64 pixels per unit gives a sprite 1 by 0.5 world units, pivoted at
        // its center.
        scene.blank = Sprite.Create(new Texture2D(64, 32), new Rect(0, 0, 64, 32), new Vector2(0.5f, 0.5f), 64);
        scene.BuildPrefabs();
        // The prefabs are registered before any scene object exists, so nothing built here looks
        // up a name that is not there yet.
        scene.BuildScene(server);
        // Activation comes last: CameraController.Awake, for example, reads cam.transform and
        // would fail if its root woke before cam was assigned.
        foreach (GameObject root in scene.roots)
            root.SetActive(true);
        return scene;
    }

    // Objects

    GameObject Root(string name)
    {
        // Children made with Child under this inactive root are inactive in the hierarchy as well,
        // so none of their components wake before Build activates the root.
        GameObject go = new GameObject(name);
        go.SetActive(false);
        roots.Add(go);
        return go;
    }

    /// <summary>
    /// SetParent with worldPositionStays false places the object in the parent's local space;
    /// localPosition defaults to the parent's origin.
    /// </summary>
    static GameObject Child(GameObject parent, string name, Vector3 localPosition = default(Vector3))
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    /// <summary>
    /// Unlike Root, this is not added to roots, so it stays inactive as a template that Build never
    /// activates.
    /// </summary>
    static GameObject Prefab(string name)
    {
        GameObject go = new GameObject(name);
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// Adding a RectTransform to a plain GameObject replaces its Transform, keeping the parent that
    /// Child set, and gives it a UI size in place of a scale.
    /// </summary>
    static GameObject Ui(GameObject parent, string name, float width = 100, float height = 40)
    {
        GameObject go = Child(parent, name);
        go.AddComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        return go;
    }

    /// <summary>
    /// Every text gets a 300 by 40 rect and font size 20 whatever its name; only the alignment
    /// varies.
    /// </summary>
    static Text UiText(GameObject parent, string name, TextAnchor alignment = TextAnchor.MiddleCenter)
    {
        Text text = Ui(parent, name, 300, 40).AddComponent<Text>();
        text.alignment = alignment;
        text.fontSize = 20;
        return text;
    }

    /// <summary>
    /// This is an instance method because it reads the shared blank sprite.
    /// </summary>
    Image UiImage(GameObject parent, string name, float width = 100, float height = 100)
    {
        Image image = Ui(parent, name, width, height).AddComponent<Image>();
        image.sprite = blank;
        return image;
    }

    static ParticleSystem Particles(GameObject parent, string name)
    {
        return Child(parent, name).AddComponent<ParticleSystem>();
    }

    /// <summary>
    /// Each collider made here is a trigger, so contacts arrive as trigger messages such as
    /// BulletController.OnTriggerEnter2D rather than as physical collisions.
    /// </summary>
    T Collider<T>(GameObject go, float width, float height) where T : Collider2D
    {
        T collider = go.AddComponent<T>();
        collider.size = new Vector2(width, height);
        collider.isTrigger = true;
        return collider;
    }

    // Prefabs

    void BuildPrefabs()
    {
        Resources.Register("PlayerPlane", Plane("PlayerPlane", false));
        Resources.Register("BotPlane", Plane("BotPlane", true));
        // The arguments run speed, damage, lifeTime and extra: a Rocket, for example, moves 0.15
        // per fixed step, deals 40, frees itself after 3 seconds and counts as an extra weapon.
        Resources.Register("Bullet", Bullet("Bullet", 0.25f, 10f, 1.5f, false));
        Resources.Register("Rocket", Bullet("Rocket", 0.15f, 40f, 3f, true));
        Resources.Register("AutoRocket", Bullet("AutoRocket", 0.12f, 40f, 4f, true));
        // The laser gets speed 0 here, and Bullet gives it an 8-unit-long collider in place of
        // 0.2.
        Resources.Register("Laser", Bullet("Laser", 0f, 5f, 0.5f, true));
        // One pickup template per enum value, named Pickups/ plus the value's name; BuildScene
        // builds PickupSpawner's template list with the same loop, so the two lists match.
        foreach (PickupController.PickupType type in Enum.GetValues(typeof(PickupController.PickupType)))
            Resources.Register("Pickups/" + type, Pickup(type));
        Resources.Register("SpawnEffect", Effect("SpawnEffect"));
        Resources.Register("PickUpEffect", Effect("PickUpEffect"));
        foreach (ExplosionController.ExplosionType type in Enum.GetValues(typeof(ExplosionController.ExplosionType)))
        {
            // Each explosion template carries its own type, and is registered under Explosions/
            // plus that type's name.
            GameObject explosion = Effect("Explosion" + type);
            explosion.AddComponent<ExplosionController>().type = type;
            Resources.Register("Explosions/" + type, explosion);
        }
        // There is no parent, so the RectTransform is added directly rather than through Ui.
        GameObject screenText = Prefab("ScreenText");
        screenText.AddComponent<RectTransform>().sizeDelta = new Vector2(300, 40);
        screenText.AddComponent<Text>();
        screenText.AddComponent<ScreenText>();
        Resources.Register(Constants.SCREEN_TEXT_PREFAB, screenText);
    }

    GameObject Plane(string name, bool bot)
    {
        GameObject root = Prefab(name);
        // A kinematic Rigidbody2D on the root lets the trigger colliders of the child parts report
        // bullet contacts without physics moving the plane; bullets carry no body of their own.
        root.AddComponent<Rigidbody2D>().isKinematic = true;
        PlaneController plane = root.AddComponent<PlaneController>();
        // The cast gives both branches of the conditional one type, so either input is set through
        // IPlaneInput.
        IPlaneInput input = bot ? (IPlaneInput)root.AddComponent<BotPlaneInput>() : root.AddComponent<PlayerPlaneInput>();
        input.nickname = "";
        input.owner = "";
        input.id = "";
        root.AddComponent<PlaneWeapon>();
        PlaneVisual visual = root.AddComponent<PlaneVisual>();

        // Each part gets a blank sprite, a trigger polygon sized width by height and a
        // PlanePartController, the component BulletController checks first on a hit.
        plane.body = Part(root, "body", 1.2f, 0.4f);
        plane.tail = Part(root, "tail", 0.5f, 0.4f);
        plane.engine = Part(root, "engine", 0.4f, 0.4f);
        plane.engineCover = Part(root, "engineCover", 0.4f, 0.4f);
        plane.wings = Part(root, "wings", 0.6f, 0.3f);
        plane.cabin = Part(root, "cabin", 0.3f, 0.3f);
        // The pilot is a separate trigger target; BulletController falls back to PilotController
        // when a collider has no PlanePartController.
        GameObject pilot = Child(root, "pilot");
        pilot.AddComponent<SpriteRenderer>();
        Collider<PolygonCollider2D>(pilot, 0.15f, 0.15f);
        plane.pilot = pilot.AddComponent<PilotController>();

        // smokeBack and smokeEngine hold a holder object with a particles child, whereas the nitro
        // and slower fields hold the ParticleSystem directly.
        plane.smokeBack = Child(root, "smokeBack");
        Particles(plane.smokeBack, "particles");
        plane.smokeEngine = Child(root, "smokeEngine");
        Particles(plane.smokeEngine, "particles");
        plane.smokeNitro1 = Particles(root, "smokeNitro1");
        plane.smokeNitro2 = Particles(root, "smokeNitro2");
        plane.smokeSlower = Particles(root, "smokeSlower");
        // The gun sits 0.8 units along local x, the axis that BulletController aligns with the
        // flight direction through Atan2(y, x); the propeller sits 0.7 along it.
        plane.gunPosition = Child(root, "gunPosition", new Vector3(0.8f, 0f, 0f)).transform;

        GameObject propeller = Child(root, "propeller", new Vector3(0.7f, 0f, 0f));
        propeller.AddComponent<SpriteRenderer>();
        visual.propeller = propeller.AddComponent<Propeller>();
        visual.targetLock = Child(root, "targetLock");
        visual.targetLock.AddComponent<SpriteRenderer>().sprite = blank;
        return root;
    }

    PlanePartController Part(GameObject plane, string name, float width, float height)
    {
        GameObject part = Child(plane, name);
        part.AddComponent<SpriteRenderer>().sprite = blank;
        Collider<PolygonCollider2D>(part, width, height);
        return part.AddComponent<PlanePartController>();
    }

    GameObject Bullet(string name, float speed, float damage, float lifeTime, bool extra)
    {
        GameObject go = Prefab(name);
        go.AddComponent<SpriteRenderer>().sprite = blank;
        // The collider is 8 by 0.1 for Laser and 0.2 by 0.1 for the other projectiles.
        Collider<BoxCollider2D>(go, name == "Laser" ? 8f : 0.2f, 0.1f);
        BulletController bullet = go.AddComponent<BulletController>();
        bullet.speed = speed;
        bullet.damage = damage;
        bullet.lifeTime = lifeTime;
        bullet.isExtraWeapon = extra;
        // Only AutoRocket turns, 3 degrees per fixed step; the others get 0, so BulletController's
        // Min(turnSpeed, angle) is 0 and they fly straight even when given a target.
        bullet.turnSpeed = name == "AutoRocket" ? 3f : 0f;
        return go;
    }

    GameObject Pickup(PickupController.PickupType type)
    {
        GameObject go = Prefab("Pickup" + type);
        go.AddComponent<SpriteRenderer>().sprite = blank;
        // A kinematic body lets this trigger circle report overlaps without being pushed.
        go.AddComponent<Rigidbody2D>().isKinematic = true;
        Collider<CircleCollider2D>(go, 0.6f, 0.6f);
        PickupController pickup = go.AddComponent<PickupController>();
        pickup.type = type;
        pickup.owner = "";
        pickup.id = "";
        // Every pickup type gets the same value, 30.
        pickup.value = 30f;
        return go;
    }

    static GameObject Effect(string name)
    {
        GameObject go = Prefab(name);
        go.AddComponent<ParticleSystem>();
        return go;
    }

    // Scene

    void BuildScene(string server)
    {
        GameObject camera = Root("Main Camera");
        Camera cam = camera.AddComponent<Camera>();
        cam.orthographic = true;
        // With orthographic size 5 the view is 10 world units tall, and CameraController.GetBounds
        // derives its width from the aspect.
        cam.orthographicSize = 5f;
        // cam must be assigned before activation, since CameraController.Awake reads its position.
        camera.AddComponent<CameraController>().cam = cam;

        BuildShop(Root("ShopItems"));

        GameObject network = Root("WANetworkManager");
        WANetworkManager manager = network.AddComponent<WANetworkManager>();
        manager.localServerUrl = server;
        // The server string given to Build becomes the local server address, and useLocalServer
        // makes that address the one in use.
        manager.useLocalServer = true;

        GameObject controllers = Root("GameControllers");
        GameControllerChooser chooser = controllers.AddComponent<GameControllerChooser>();
        // The chooser and both game controllers share one object, so the chooser holds them as
        // direct references.
        chooser.offlineGameController = controllers.AddComponent<OfflineGameController>();
        chooser.networkGameController = controllers.AddComponent<NetworkGameController>();

        NetworkSync sync = Root("NetworkSync").AddComponent<NetworkSync>();
        sync.isSceneObject = true;
        sync.owner = "";
        sync.id = "";

        GameObject maps = Root("Maps");
        MapController mapController = maps.AddComponent<MapController>();
        // Two maps, each with its own bound and four spawn points.
        mapController.maps = new MapInfo[] { Map(maps, "Map0"), Map(maps, "Map1") };

        Root("WeaponFactory").AddComponent<WeaponFactory>();
        PickupSpawner spawner = Root("PickupSpawner").AddComponent<PickupSpawner>();
        List<string> templates = new List<string>();
        foreach (PickupController.PickupType type in Enum.GetValues(typeof(PickupController.PickupType)))
            templates.Add("Pickups/" + type);
        // The template names match the Pickups/ names that BuildPrefabs registered.
        spawner.templates = templates.ToArray();
        Root("ExplosionManager").AddComponent<ExplosionManager>();
        Root("SoundManager").AddComponent<SoundManager>();
        Root("Purchaser").AddComponent<Purchaser>();
        Root("UnityAdvertisments").AddComponent<UnityAdvertisments>();
        Root("NotificationManager").AddComponent<NotificationManager>();

        BuildCanvas(Root("Canvas"));
        // This must follow BuildCanvas: menuScreen is null until BuildCanvas sets it.
        chooser.networkGameController.menuScreenController = menuScreen;

        GameObject notifications = Root("MultiplayerNotification");
        // The invite lives on its own root outside Canvas, and its Animator is added before the
        // message component.
        GameObject inviteObject = Ui(notifications, "invite", 400, 80);
        inviteObject.AddComponent<Animator>();
        UiText(inviteObject, "inviteText");
        invite = inviteObject.AddComponent<MultiplayerNotificationMessage>();
        notifications.AddComponent<MultiplayerNotificationController>().message = invite;
    }

    MapInfo Map(GameObject parent, string name)
    {
        GameObject map = Child(parent, name);
        GameObject bound = Child(map, "bound");
        SpriteRenderer boundSprite = bound.AddComponent<SpriteRenderer>();
        // A 40 by 20 texture at 1 pixel per unit gives a 40 by 20 world-unit bound centered on the
        // map; it is disabled, so it exists only for its size.
        boundSprite.sprite = Sprite.Create(new Texture2D(40, 20), new Rect(0, 0, 40, 20), new Vector2(0.5f, 0.5f), 1);
        boundSprite.enabled = false;
        MapInfo info = map.AddComponent<MapInfo>();
        info.boundSprite = boundSprite;
        // All four points lie inside that bound: x from -12 to 12 within ±20, and y from -4 to 6
        // within ±10.
        info.spawnPositions = new Transform[]
        {
            Child(map, "spawn0", new Vector3(-12f, 0f, 0f)).transform,
            Child(map, "spawn1", new Vector3(12f, 4f, 0f)).transform,
            Child(map, "spawn2", new Vector3(12f, -4f, 0f)).transform,
            Child(map, "spawn3", new Vector3(6f, 6f, 0f)).transform,
        };
        return info;
    }

    void BuildShop(GameObject shop)
    {
        // The builder gives six part groups with two items each, twelve items in all.
        shop.AddComponent<ShopItemsController>();
        ShopItemDescription.PlanePartPriceType[] prices =
        {
            ShopItemDescription.PlanePartPriceType.Coins, ShopItemDescription.PlanePartPriceType.RealMoney,
            ShopItemDescription.PlanePartPriceType.VideoAd, ShopItemDescription.PlanePartPriceType.Experience,
            ShopItemDescription.PlanePartPriceType.NotSell
        };
        string[] ids = { "body", "tail", "engine", "engineCover", "wings", "cabin" };
        ShopItemDescription.PlanePartType[] types =
        {
            ShopItemDescription.PlanePartType.Body, ShopItemDescription.PlanePartType.Tail,
            ShopItemDescription.PlanePartType.Engine, ShopItemDescription.PlanePartType.EngineCover,
            ShopItemDescription.PlanePartType.Wings, ShopItemDescription.PlanePartType.Cabin
        };
        for (int t = 0; t < ids.Length; t++)
        {
            GameObject group = Child(shop, ids[t]);
            for (int n = 1; n <= 2; n++)
            {
                // Items are named id plus _01 or _02, for example body_01 and body_02.
                ShopItemDescription item = Child(group, ids[t] + "_0" + n).AddComponent<ShopItemDescription>();
                item.titleLocalizatorId = "";
                item.type = types[t];
                item.sprites = new Sprite[] { blank, blank, blank };
                // The first item of each group costs 0 coins. The second takes prices[(t + 1) % 5]
                // at 500 * t + 1000: body RealMoney 1000, tail VideoAd 1500, engine Experience
                // 2000, engineCover NotSell 2500, wings Coins 3000, cabin RealMoney 3500.
                item.priceType = n == 1 ? ShopItemDescription.PlanePartPriceType.Coins : prices[(t + 1) % prices.Length];
                item.priceValue = n == 1 ? 0 : 500 * t + 1000;
                item.cabinId = "";
                // Only body sets health and a cabinId, cabin_01 or cabin_02, matching the cabin
                // items' names. Cabin has no case, so it keeps an empty cabinId and no
                // coefficient; each other type sets one coefficient to 1 for its first item.
                switch (types[t])
                {
                    case ShopItemDescription.PlanePartType.Body:
                        item.health = n == 1 ? 100 : 150;
                        item.cabinId = "cabin_0" + n;
                        break;
                    case ShopItemDescription.PlanePartType.Tail: item.angSpeedCoeffitient = n == 1 ? 1f : 1.3f; break;
                    case ShopItemDescription.PlanePartType.Engine: item.speedCoeffitient = n == 1 ? 1f : 1.2f; break;
                    case ShopItemDescription.PlanePartType.EngineCover: item.shootSpeedCoeffitient = n == 1 ? 1f : 0.8f; break;
                    case ShopItemDescription.PlanePartType.Wings: item.ammoCoeffitient = n == 1 ? 1f : 1.5f; break;
                }
            }
        }
    }

    void BuildCanvas(GameObject canvas)
    {
        // The 1280 by 720 size matches the full-screen children below, such as MenuScreen,
        // GameScreen, Shade and Damage.
        canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(1280, 720);

        GameObject aim = Ui(canvas, "AimMessage", 600, 60);
        AimMessageController aimMessage = aim.AddComponent<AimMessageController>();
        aimMessage.text = UiText(aim, "AimMessage");
        aimMessage.icon = UiImage(aim, "icon", 50, 50);

        GameObject popupObject = Ui(canvas, "Popup", 600, 400);
        popup = popupObject.AddComponent<Popup>();
        popup.title = UiText(popupObject, "PopupTitle");
        popup.text = UiText(popupObject, "PopupText");
        popup.firstButtonText = UiText(popupObject, "PopupButton");

        // Menu screen
        GameObject menuObject = Ui(canvas, "MenuScreen", 1280, 720);
        menuScreen = menuObject.AddComponent<MenuScreenController>();
        menuScreen.coins = UiText(menuObject, "Coins", TextAnchor.MiddleLeft);
        menuScreen.level = UiText(menuObject, "Level", TextAnchor.MiddleLeft);
        menuScreen.missions = UiText(menuObject, "Missions", TextAnchor.UpperLeft);
        // The coin icon follows the coins text on its right side.
        FollowText coinIcon = UiImage(menuObject, "CoinIcon", 30, 30).gameObject.AddComponent<FollowText>();
        coinIcon.side = FollowText.Side.Right;
        // FollowText's text field is not public, so it is set through reflection.
        SetPrivate(coinIcon, "text", menuScreen.coins);
        UiImage(menuObject, "Clouds", 500, 200).gameObject.AddComponent<CloudScrollerPreview>();
        UiImage(menuObject, "Loader", 50, 50).gameObject.AddComponent<LoaderView>();
        UiImage(menuObject, "Shade", 1280, 720).gameObject.AddComponent<FadeIn>();
        menuScreen.fader = UiImage(menuObject, "Fader", 1280, 720).gameObject.AddComponent<Fader>();

        // Game screen
        GameObject gameObj = Ui(canvas, "GameScreen", 1280, 720);
        gameScreen = gameObj.AddComponent<GameScreenController>();
        gameScreen.canvasScale = 1f;
        gameScreen.countdown = UiText(gameObj, "Countdown");
        gameScreen.result = UiText(gameObj, "Result");

        GameObject enemyObject = Ui(gameObj, "EnemyInfo", 400, 300);
        EnemyInfoController enemyInfo = enemyObject.AddComponent<EnemyInfoController>();
        enemyInfo.countdown = UiText(enemyObject, "EnemyCountdown");
        enemyInfo.rating = UiText(enemyObject, "EnemyRating");
        enemyInfo.wins = UiText(enemyObject, "EnemyWins");
        enemyInfo.nickname = UiText(enemyObject, "EnemyNickname");
        GameObject previewObject = Ui(enemyObject, "EnemyPreview", 200, 100);
        PlanePreviewController preview = previewObject.AddComponent<PlanePreviewController>();
        preview.body = UiImage(previewObject, "body");
        preview.tail = UiImage(previewObject, "tail");
        preview.engine = UiImage(previewObject, "engine");
        preview.engineCover = UiImage(previewObject, "engineCover");
        preview.wings = UiImage(previewObject, "wings");
        preview.cabin = UiImage(previewObject, "cabin");
        enemyInfo.preview = preview;
        gameScreen.enemyInfo = enemyInfo;

        // The health bar reads MessageBus.Params.playerHealth.
        InfoSlider health = UiImage(gameObj, "HealthBar", 200, 20).gameObject.AddComponent<InfoSlider>();
        health.param = MessageBus.Params.playerHealth;
        gameScreen.healthBar = health;
        UiImage(gameObj, "Damage", 1280, 720).gameObject.AddComponent<DamageController>();
        Text syncTimer = UiText(gameObj, "SyncTimer");
        // The timer text and its controller share one object, and the controller writes to that
        // same Text.
        syncTimer.gameObject.AddComponent<SyncTimerController>().timer = syncTimer;
        // There are three pointers, EnemyPointer0 to EnemyPointer2.
        EnemyPointer[] pointers = new EnemyPointer[3];
        for (int i = 0; i < pointers.Length; i++)
            pointers[i] = UiImage(gameObj, "EnemyPointer" + i, 30, 30).gameObject.AddComponent<EnemyPointer>();
        gameScreen.enemyPointers = pointers;

        GameObject tutorialObject = Ui(gameObj, "Tutorial", 600, 300);
        UiText(tutorialObject, "TutorialText").text = "Steer with the stick, fire with the buttons";
        tutorial = tutorialObject.AddComponent<TutorialController>();
        tutorial.TutorialName = "tutorial_game";
        gameScreen.tutorial = tutorial;

        UiImage(gameObj, "Joystick", 150, 150).gameObject.AddComponent<Joystick>();
        // Index 0 is the fire button and index 1 the extra weapon.
        UiImage(gameObj, "FireButton", 80, 80).gameObject.AddComponent<ScreenButton>().index = 0;
        UiImage(gameObj, "ExtraButton", 80, 80).gameObject.AddComponent<ScreenButton>().index = 1;
        lockFire = UiImage(gameObj, "LockFire", 80, 80).gameObject.AddComponent<LockFire>();

        GameObject statObject = Ui(canvas, "MatchStat", 300, 200);
        matchStat = statObject.AddComponent<MatchStat>();
        matchStat.expand = UiImage(statObject, "Expand", 30, 30);
        matchStat.downArrow = blank;
        matchStat.upArrow = blank;
        GameObject list = Ui(statObject, "List", 300, 50);
        matchStat.list = list.GetComponent<RectTransform>();
        // Row is a template for MatchStat's list entries, with a name text on the left and a kills
        // text on the right; unlike UiImage, its Image gets no sprite.
        GameObject row = Ui(statObject, "Row", 300, 50);
        row.AddComponent<Image>();
        UiText(row, "RowName", TextAnchor.MiddleLeft);
        UiText(row, "RowKills", TextAnchor.MiddleRight);
        matchStat.itemTemplate = row;

        // MenuController is added last, so firstScreen and screens can refer to the two screen
        // controllers already built, with menuScreen first.
        menu = canvas.AddComponent<MenuController>();
        menu.firstScreen = menuScreen;
        menu.screens = new IScreenController[] { menuScreen, gameScreen };
        menu.aimMessage = aimMessage;
    }

    static void SetPrivate(object target, string field, object value)
    {
        // GetField with NonPublic and Instance finds only instance fields declared on the runtime
        // type; a name it cannot find returns null, and SetValue then throws.
        target.GetType().GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(target, value);
    }
}
