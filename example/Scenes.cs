// The host's part that Unity plays: builds each scene of the game in code, in its plainest working
// form, as the engine would load it from the scene files, with the inspector values as plain values.
// Missing art is blank: empty sprites and silent clips with a length.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Starts the game as a fresh launch: static singletons and events as a new process has them,
    /// the engine reset, Random seeded, the scenes registered and the first scene loaded.
    /// </summary>
    public static void Launch(int scene, int seed = 1)
    {
        // Every static field that is neither readonly nor const, in the game's and the host's
        // assemblies, is set to null. This clears singletons such as each manager's instance
        // between launches. Readonly fields, like `blank` below, keep their values. Open generic
        // types are skipped, because their static fields cannot be set.
        foreach (var assembly in new[] { typeof(GameManager).Assembly, typeof(Host).Assembly })
            foreach (var type in assembly.GetTypes())
                if (!type.ContainsGenericParameters)
                    foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsInitOnly && !f.IsLiteral) f.SetValue(null, null);
        // Random is seeded after the host reset, so the same seed starts the same Random sequence.
        Host.Reset();
        UnityEngine.Random.InitState(seed);
        // Scene indices are fixed here: 0 is the splash, 1 is the game and 2 is the wheel. Program
        // picks 0 or 2 at startup.
        Host.RegisterScene(0, Splash);
        Host.RegisterScene(1, Game);
        Host.RegisterScene(2, Wheel);
        Host.LoadScene(scene);
    }

    /// <summary>
    /// One sprite is shared by every SpriteRenderer and Image built here, and by the shop and
    /// reward sprite fields.
    /// </summary>
    static readonly Sprite blank = new Sprite { name = "blank" };

    static void Splash()
    {
        var splash = Ui("Splash", null);
        splash.AddComponent<Image>().sprite = blank;
        splash.AddComponent<SplashSceenScript>();
    }

    static void Wheel()
    {
        // The wheel's controller is given the same renderer that carries the Standard material.
        // Program's show command reads _MotionAmount from that material.
        var wheel = new GameObject("Wheel");
        wheel.AddComponent<Rigidbody>();
        var renderer = wheel.AddComponent<Renderer>();
        renderer.sharedMaterial = new Material(Shader.Find("Standard"));
        var controller = wheel.AddComponent<ExampleWheelController>();
        controller.acceleration = 20f;
        controller.motionVectorRenderer = renderer;
    }

    // ---- small helpers, as a scene file would hold the values ----

    static GameObject Go(string name, Transform parent, float x = 0, float y = 0, float z = 0, bool active = true)
    {
        // SetParent with worldPositionStays false, followed by setting localPosition, places the
        // object relative to its parent. Active is set last, after the position.
        var g = new GameObject(name);
        if (parent != null) g.transform.SetParent(parent, false);
        g.transform.localPosition = new Vector3(x, y, z);
        g.SetActive(active);
        return g;
    }

    static GameObject Ui(string name, Transform parent, bool active = true)
    {
        var g = Go(name, parent, active: active);
        // Every UI object gets a RectTransform on top of the plain GameObject that Go builds.
        g.AddComponent<RectTransform>();
        return g;
    }

    static Text Label(string name, GameObject parent, string text = "")
    {
        var t = Ui(name, parent.transform).AddComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// Each button gets a child Text named "Text" whose caption is the button's own name. Listeners
    /// are added in argument order, so they run in that order on click. Player.Click can tell
    /// same-named buttons apart by a path suffix such as "ShopMenu/Back".
    /// </summary>
    static Button Btn(string name, GameObject parent, params UnityAction[] onClick)
    {
        var g = Ui(name, parent.transform);
        var b = g.AddComponent<Button>();
        Label("Text", g, name);
        foreach (var call in onClick) b.onClick.AddListener(call);
        return b;
    }

    static SpriteRenderer Sprite(GameObject g)
    {
        var sr = g.AddComponent<SpriteRenderer>();
        sr.sprite = blank;
        return sr;
    }

    static BoxCollider2D Box(GameObject g, float w, float h, bool trigger)
    {
        var box = g.AddComponent<BoxCollider2D>();
        box.size = new Vector2(w, h);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// The clip is silent and mono at 44100 Hz, with the length asked for. For example, 0.5 s gives
    /// 22050 samples.
    /// </summary>
    static AudioClip Clip(string name, float seconds) { return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false); }

    // Private [SerializeField] values, as the scene file sets them.
    static void Set(object target, string field, object value)
    {
        // GetField looks at the target's runtime type. Private fields declared in a base class are
        // not found. A name that matches nothing makes GetField return null, and SetValue then
        // throws.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    static List<PowerupLevel> Levels(float probability)
    {
        var levels = new List<PowerupLevel>();
        // Builds six levels, i = 0 to 5. The cost is 10 × (i + 1), from 10 to 60. The duration is
        // 5 + i seconds, from 5 to 10. The probability is the base plus 10 × i, so Levels(60)
        // gives 60, 70, up to 110.
        for (int i = 0; i <= 5; i++)
            levels.Add(new PowerupLevel { nextLevelCost = 10 * (i + 1), duration = 5 + i, probability = probability + 10 * i });
        return levels;
    }

    static GameObject Meter(GameObject parent, string name, GameObject buy, GameObject unlock)
    {
        var g = Ui(name, parent.transform);
        var meter = g.AddComponent<PowerupUILevelMeter>();
        meter.blockGos = new List<GameObject>();
        meter.buyBtn = buy;
        meter.unlockBtn = unlock;
        // Six blocks, one per level from Levels. Each has a "Lit" child that starts inactive.
        for (int i = 0; i < 6; i++)
        {
            var block = Ui("Block" + i, g.transform);
            Ui("Lit", block.transform, false);
            meter.blockGos.Add(block);
        }
        return g;
    }

    // ---- scene 1, the game ----

    static void Game()
    {
        // The camera sits at z -10, and the MainCamera tag lets Camera.main find it. Player.Press
        // projects lane positions through Camera.main.
        var cam = Go("Main Camera", null, 0, 0, -10);
        cam.tag = "MainCamera";
        cam.AddComponent<Camera>().orthographicSize = 5f;

        // Each manager is on its own root object. Its Awake stores it in its static instance
        // field, which Launch has just cleared.
        var gmGo = Go("GameManager", null);
        gmGo.AddComponent<AudioSource>();
        var gm = gmGo.AddComponent<GameManager>();
        var tm = Go("TutorialManager", null).AddComponent<TutorialManager>();
        var pm = Go("PowerUpManager", null).AddComponent<PowerUpManager>();
        var sm = Go("SpawnManager", null).AddComponent<SpawnManager>();
        var wm = Go("WeatherManager", null).AddComponent<WeatherManager>();
        var emGo = Go("EventManager", null);
        emGo.AddComponent<AudioSource>();
        var em = emGo.AddComponent<EventManager>();
        var rm = Go("RewardsManager", null).AddComponent<RewardsManager>();
        Go("PlayerScript", null).AddComponent<PlayerScript>();
        var ads = Go("AdmobService", null).AddComponent<AdmobService>();
        Go("AnalyticsManager", null).AddComponent<AnalyticsManager>();
        var iap = Go("IAPManager", null).AddComponent<IAPManager>();
        iap.gold1Amount = 100;
        iap.gold2Amount = 500;
        iap.gold3Amount = 1200;
        // The ad ids are private serialized fields, so they are set by reflection, as the scene
        // file would set them.
        Set(ads, "appId", "game-app");
        Set(ads, "RewardAdId", "rewarded-video");
        Set(ads, "doubleCoinsAd", "rewarded-video");
        Set(ads, "interstitialAdId", "retry-interstitial");

        // The prefabs wait under an inactive holder.
        var prefabs = Go("Prefabs", null, active: false);

        // The car template has a solid 0.8 × 1.6 collider tagged "Car", an engine AudioSource and
        // these children: a tagged Graphic, ScoreFx, a BoostFx particle system and a Shield
        // sprite.
        GameObject Car(string name)
        {
            var car = Go(name, prefabs.transform);
            car.tag = "Car";
            Box(car, 0.8f, 1.6f, false);
            car.AddComponent<AudioSource>();
            var vs = car.AddComponent<VehicleScript>();
            Set(vs, "brakeTime", 0.5f);
            Set(vs, "audioList", new List<AudioClip> { Clip("engine", 2f) });
            Set(vs, "coinSound", Clip("coin", 0.3f));
            Set(vs, "scoreClip", Clip("score", 0.5f));
            var graphic = Go("Graphic", car.transform);
            graphic.tag = "Graphic";
            Sprite(graphic);
            Sprite(Go("ScoreFx", car.transform));
            Go("BoostFx", car.transform).AddComponent<ParticleSystem>();
            Sprite(Go("Shield", car.transform));
            return car;
        }
        // The plain car is the one the lanes spawn. The truck is used only as the shop car prefab
        // in pm.carList.
        var car0 = Car("Car");
        var truck = Car("Truck");

        // One EdgePointer template is shared by both drones.
        var pointer = Ui("EdgePointer", prefabs.transform);
        pointer.AddComponent<Image>().sprite = blank;
        GameObject Drone(string name)
        {
            // Drones are tagged "Scoreable" and carry trigger colliders, unlike the solid car
            // colliders.
            var drone = Go(name, prefabs.transform);
            drone.tag = "Scoreable";
            Box(drone, 0.6f, 0.6f, true);
            drone.AddComponent<AudioSource>();
            var os = drone.AddComponent<ObstacleScript>();
            os.delay = 0.5f;
            os.pointer = pointer;
            Set(os, "audioList", new List<AudioClip> { Clip("buzz", 1.5f), Clip("whirr", 1.5f) });
            var graphic = Go("Graphic", drone.transform);
            graphic.tag = "Graphic";
            Sprite(graphic);
            return drone;
        }
        // The same two drone templates go to both spawners, in this order.
        var drones = new[] { Drone("Drone"), Drone("BigDrone") };

        // Each pickup is a 0.6 trigger box with its own sprite and sound. Its type is set from the
        // power-up enum.
        GameObject Pickup(string name, PowerupScript.Powerup type)
        {
            var p = Go(name, prefabs.transform);
            Box(p, 0.6f, 0.6f, true);
            p.AddComponent<AudioSource>();
            Sprite(p);
            var ps = p.AddComponent<PowerupScript>();
            ps.powerupType = type;
            Set(ps, "pickupSound", Clip("pickup", 0.5f));
            Set(ps, "timerSpriteSource", blank);
            return p;
        }
        var shieldPickup = Pickup("ShieldPickup", PowerupScript.Powerup.SHIELD);
        var scorePickup = Pickup("ScoreX2Pickup", PowerupScript.Powerup.SCOREMULTIPLIER2X);
        var coinPickup = Pickup("CoinPickup", PowerupScript.Powerup.COIN1X);

        var explosion = Go("Explosion", prefabs.transform);
        var sparks = explosion.AddComponent<ParticleSystem>();
        // The color changer targets the explosion's own particle system. destroyMe's deathtimer of
        // 2 s is set on the same object.
        explosion.AddComponent<particleColorChanger>().colorChangeList = new[]
        {
            new particleColorChanger.colorChange { Name = "Sparks", colored_ParticleSystem = new[] { sparks }, customer_Gradient = new Gradient() }
        };
        explosion.AddComponent<destroyMe>().deathtimer = 2f;

        // The shop item that UiManager.CreateShopItem fills.
        var shopItem = Ui("ShopItem", prefabs.transform);
        // This child layout and these names form the item template that UiManager.CreateShopItem
        // fills in.
        Label("Text", Ui("Description", shopItem.transform));
        Label("Amount", Ui("AmountBackround", shopItem.transform));
        Ui("Powerup", Ui("PowerupContainer", shopItem.transform).transform).AddComponent<Image>();
        var itemBuy = Btn("BuyBtn", shopItem).gameObject;
        var itemUnlock = Btn("UnlockBtn", shopItem).gameObject;
        Meter(shopItem, "levelMeter", itemBuy, itemUnlock);

        // The road: three lanes going up, the score area across the top, a clear area beyond each side.
        var lanes = new List<LaneScript>();
        var arrows = new List<GameObject>();
        for (int i = 0; i < 3; i++)
        {
            // The three lanes sit at x = -1.5, 0 and 1.5 for i = 0, 1, 2, at z -1. Player.Press
            // aims at the lane's x at world y -2.
            var lane = Go("Lane" + i, null, -1.5f + 1.5f * i, 0, -1);
            Go("Marker", Go("SpawnPoints", lane.transform).transform, 0, -0.9f);
            // A lane has two BoxCollider2Ds. One is a solid 1.4 × 10 box over the whole lane. The
            // other is a 1 × 1.8 trigger, and only that trigger is stored in ls.trigger.
            Box(lane, 1.4f, 10f, false);
            var ls = lane.AddComponent<LaneScript>();
            ls.trigger = Box(lane, 1f, 1.8f, true);
            ls.carSpeed = 2f;
            ls.spawnInterval = 3f;
            ls.direction = LaneScript.Direction.UP;
            ls.carList = new List<GameObject> { car0 };
            ls.vehicleList = new List<VehicleScript>();
            ls.carsInsideTrigger = new List<VehicleScript>();
            // The boost arrow sits 4 units below the lane center. The same objects are handed to
            // the tutorial as its road arrows.
            var arrow = Go("BoostArrow", lane.transform, 0, -4);
            ls.boostArrows = new List<SpriteRenderer> { Sprite(arrow) };
            arrows.Add(arrow);
            lanes.Add(ls);
        }
        // The score area sits at y 4.8 and is 4.5 wide, spanning x -2.25 to 2.25. That covers all
        // three lanes, whose outer cars reach x ±1.9.
        var scoreArea = Go("ScoreArea", null, 0, 4.8f);
        Box(scoreArea, 4.5f, 0.4f, true);
        scoreArea.AddComponent<ScoreAreaScript>();
        // One clear area on each side, at x ±5.5, beyond the drone spawners at ±4.
        foreach (float side in new[] { -5.5f, 5.5f })
        {
            var clear = Go("ObstacleClearArea", null, side, 0);
            Box(clear, 1f, 12f, true);
            clear.AddComponent<ObstacleClearArea>();
        }

        // Each spawner has corners 3 units below and above it, and four points at local y -3, -1,
        // 1 and 3. The points list goes into a private field.
        Spawner MakeSpawner(string name, float x)
        {
            var s = Go(name, null, x, 0);
            Go("CornerLow", s.transform, 0, -3);
            Go("CornerHigh", s.transform, 0, 3);
            var points = new List<GameObject>();
            for (int k = 0; k < 4; k++) points.Add(Go("Point" + k, s.transform, 0, -3 + 2 * k));
            var spawner = s.AddComponent<Spawner>();
            spawner.scoreables = drones;
            Set(spawner, "spawnPoints", points);
            return spawner;
        }
        var left = MakeSpawner("LeftSpawner", -4f);
        var right = MakeSpawner("RightSpawner", 4f);
        // The two spawners refer to each other, so each can reach the opposite side.
        Set(left, "otherSpawner", right);
        Set(right, "otherSpawner", left);
        sm.spawnerList = new List<Spawner> { left, right };

        var billboard = Go("Billboard", null, 2.5f, 3f);
        Sprite(billboard);
        billboard.AddComponent<Animator>();
        billboard.AddComponent<BillboardScript>();

        // The UI canvas: its anchoredPosition is half the screen.
        var canvas = Ui("Canvas", null);
        // The canvas anchor is half the screen size. For example, a 1920 × 1080 screen gives (960,
        // 540).
        canvas.GetComponent<RectTransform>().anchoredPosition = new Vector2(Screen.width / 2f, Screen.height / 2f);
        canvas.AddComponent<Canvas>();
        var ui = canvas.AddComponent<UiManager>();
        var ct = canvas.transform;

        var hud = Ui("HUD", ct);
        var score = Label("Score", hud, "0");
        var runCoins = Label("RunCoins", hud, "0");

        var main = Ui("MainMenu", ct);
        // Play first opens the Play section, then starts the game. The Tutorial button opens the
        // same section but starts the tutorial instead.
        var play = Btn("Play", main, () => ui.OpenUi((int)UiManager.UiSection.Play), gm.StartGame);
        Btn("Tutorial", main, () => ui.OpenUi((int)UiManager.UiSection.Play), tm.StartTutorial);
        // Shop opens the shop section, then fills it.
        var shopBtn = Btn("Shop", main, () => ui.OpenUi((int)UiManager.UiSection.Shop), ui.PopulateShop);
        Btn("Options", main, () => ui.OpenUi((int)UiManager.UiSection.Options));
        Btn("Leaderboard", main, ui.ShowLeaderboardUi);
        Btn("Achievements", main, ui.ShowAchievementUi);
        Btn("Debug", main, ui.ToggleDebugMenu);
        var mainCurrency = Label("Currency", main, "0");

        // The shop, options, play, lose, pause and offer screens start inactive. Only the HUD and
        // the main menu show at first.
        var shop = Ui("ShopMenu", ct, false);
        var container = Ui("Container", shop.transform);
        var items = Ui("Items", shop.transform);
        // A shop entry's type name is parsed into the private nested ItemType enum. Car entries
        // wire only Buy to BuyCar. Power-up entries wire Unlock and Buy separately. The item
        // numbers match the ids in pm.allPowerups and pm.carList.
        void ShopEntry(string name, string type, int number)
        {
            var entry = Ui(name, items.transform);
            var buy = Btn("BuyBtn", entry);
            var unlock = Btn("UnlockBtn", entry);
            var meter = Meter(entry, "Meter", buy.gameObject, unlock.gameObject);
            var s = entry.AddComponent<ShopItemScript>();
            Set(s, "type", Enum.Parse(typeof(ShopItemScript).GetNestedType("ItemType", BindingFlags.NonPublic), type));
            Set(s, "itemNumber", number);
            Set(s, "buyBtn", buy);
            Set(s, "unlockBtn", unlock);
            Set(s, "meterGo", meter);
            if (type == "Car") buy.onClick.AddListener(s.BuyCar);
            else
            {
                unlock.onClick.AddListener(s.UnlockPowerup);
                buy.onClick.AddListener(s.BuyPowerupUpgrade);
            }
        }
        ShopEntry("ShieldItem", "Powerup", 1);
        ShopEntry("ScoreX2Item", "Powerup", 3);
        ShopEntry("TruckItem", "Car", 1);
        // The shop's Back button first removes the filled-in shop items, then goes back.
        Btn("Back", shop, ui.DestroyShopItems, ui.BackUI);
        Btn("Gold1", shop, ui.BuyGold1);
        Btn("Gold2", shop, ui.BuyGold2);
        Btn("Gold3", shop, ui.BuyGold3);
        Btn("NoAds", shop, ui.BuyNoAds);
        var shopCurrency = Label("Currency", shop, "0");

        var options = Ui("OptionsMenu", ct, false);
        Btn("Music", options, ui.ToggleMusic);
        Btn("Effects", options, ui.ToggleEffects);
        Btn("ResetTutorial", options, tm.ResetTutorial);
        Btn("Back", options, ui.BackUI);

        var playUi = Ui("PlayUI", ct, false);
        Btn("Pause", playUi, gm.Pause);

        var lose = Ui("LoseScreen", ct, false);
        var lss = lose.AddComponent<LoseScreenScript>();
        lss.scoreText = Label("RunScore", lose);
        lss.totalCarsText = Label("TotalCars", lose);
        lss.rewardSlider = Ui("RewardBar", lose.transform).AddComponent<Slider>();
        lss.rewardAmountText = Label("RewardAmount", lose);
        lss.rewardImage = Ui("RewardImage", lose.transform).AddComponent<Image>();
        // Retry ends the run with true, then opens the Play section. Home ends it with false, then
        // opens the main menu.
        Btn("Retry", lose, () => gm.RunEnd(true), () => ui.OpenUi((int)UiManager.UiSection.Play));
        Btn("Home", lose, () => gm.RunEnd(false), () => ui.OpenUi((int)UiManager.UiSection.MainMenu));
        lss.tutOverlay = Ui("LoseTutorialOverlay", lose.transform, false);
        // The tutorial button on the lose screen opens and fills the shop, then advances the
        // tutorial with step 7.
        lss.continiueBtn = Btn("TutorialShop", lss.tutOverlay, () => ui.OpenUi((int)UiManager.UiSection.Shop), ui.PopulateShop, () => tm.HandleTutorial(7)).gameObject;
        var reward = Ui("Reward", lose.transform);
        Set(ui, "rewardAnim", reward.AddComponent<Animator>());
        Set(ui, "rewardImg", reward.AddComponent<Image>());
        Set(ui, "rewardAnimAmount", Label("RewardAnimAmount", reward));
        Set(gm, "highScoreAnim", Ui("NewHighScore", lose.transform).AddComponent<Animator>());

        var pause = Ui("PauseMenu", ct, false);
        var resume = Btn("Resume", pause, gm.UnPause);
        gm.unpauseCounter = Label("UnpauseCounter", pause);
        gm.unPauseOverlay = Ui("UnpauseOverlay", pause.transform, false);
        Set(gm, "resumeBtnGo", resume.gameObject);

        var keepPlaying = Ui("KeepPlayingOffer", ct, false);
        Btn("Continue", keepPlaying, () => ui.ShowRewardAd(1));
        Btn("NoThanks", keepPlaying, gm.ShowRunReport);
        var doubleCoins = Ui("DoubleCoinsOffer", ct, false);
        lss.doubleCoinsBtnGo = Btn("DoubleCoins", doubleCoins, () => ui.ShowRewardAd(2)).gameObject;
        Btn("NoThanks", doubleCoins, gm.ShowRunReport);
        Set(gm, "keepPlayingGo", keepPlaying);
        Set(gm, "DoubleCoinsGo", doubleCoins);

        // There are seven lessons, which become TutorialOverlay0 to TutorialOverlay6 in list
        // order.
        string[] lessons =
        {
            "Hold a lane to stop its cars", "Cars that reach the top score", "Double tap a lane to boost its cars",
            "Boosting needs time to recharge", "Cars pick up coins", "Now play!", "Spend your coins in the shop"
        };
        tm.overlays = new List<GameObject>();
        foreach (var lesson in lessons)
        {
            var overlay = Ui("TutorialOverlay" + tm.overlays.Count, ct, false);
            Label("Message", overlay, lesson);
            tm.overlays.Add(overlay);
        }
        tm.tutorialSlides = new List<GameObject>();
        foreach (var slide in new[] { "Cars drive up the lanes", "Drones cross the road", "A drone of another colour crashes a car" })
        {
            var s = Ui("Slide" + tm.tutorialSlides.Count, ct, false);
            Label("Message", s, slide);
            // `next` is a new local on each pass, so each Next button keeps its own value: slide 0
            // calls NextSlide(1) and slide 2 calls NextSlide(3).
            int next = tm.tutorialSlides.Count + 1;
            Btn("Next", s, () => tm.NextSlide(next));
            tm.tutorialSlides.Add(s);
        }
        // The world overlay sits at z -2, between the lanes at z -1 and the camera at z -10.
        tm.worldOverlay = Go("WorldOverlay", null, 0, 0, -2, false);
        Sprite(tm.worldOverlay);
        tm.roadArrows = arrows;
        tm.shopShieldOverlay = Ui("ShopShieldOverlay", ct, false);
        tm.ls = lss;
        tm.mainMenuShopBtn = shopBtn.gameObject;

        ui.debugMenu = Ui("DebugMenu", ct, false);
        Set(ui, "debugMenuText", Label("DebugMenuText", ui.debugMenu));
        ui.debugText = Label("DebugText", ui.debugMenu);
        ui.googlePlayDebugText = Label("GooglePlayText", ui.debugMenu);
        ui.highScoreText = Label("HighScore", main);
        // The UI's active, in-game and main lists start empty.
        ui.ActiveUi = new List<GameObject>();
        ui.showInGameUi = new List<GameObject>();
        ui.mainUi = new List<GameObject>();
        ui.currentRunTotalCoins = new List<Text> { runCoins };
        ui.currencyUiList = new List<Text> { mainCurrency, shopCurrency };
        ui.shopItemPrefab = shopItem;
        ui.shopContainer = container;
        ui.shopUiGo = shop;
        // Each section list holds the single root object built above for that section.
        Set(ui, "mainMenuList", new List<GameObject> { main });
        Set(ui, "shopUIList", new List<GameObject> { shop });
        Set(ui, "optionsList", new List<GameObject> { options });
        Set(ui, "playUiList", new List<GameObject> { playUi });
        Set(ui, "retryList", new List<GameObject> { lose });
        Set(ui, "pauseList", new List<GameObject> { pause });
        Set(ui, "coinSprite", blank);

        // The mixer is built directly, not loaded from a file.
        gm.masterMixer = new AudioMixer();
        gm.scoreUI = score;
        gm.startBtn = play;
        gm.loseScreen = lose;
        gm.lanes = lanes;
        gm.spawnManager = sm;
        gm.scoreables = new List<GameObject>();
        gm.backgroundMusic = Clip("music", 120f);
        gm.collisionExplosionGo = explosion;
        gm.explosionSound = Clip("explosion", 1f);
        gm.carSpawnInterval = 3f;
        Set(gm, "shakeAmount", 0.1f);
        Set(gm, "shakeDuration", 0.3f);
        Set(gm, "decreaseFactor", 1f);

        // Shield has id 1, Score x2 has id 3, and Coin has id 4. Only Coin is marked available,
        // and its level probabilities start at 60 rather than 0.
        pm.allPowerups = new List<PowerupInfo>
        {
            new PowerupInfo { Title = "Shield", id = 1, go = shieldPickup, UiSprite = blank, description = "Drones pass through your cars", initialCost = 5, levelInfo = Levels(0) },
            new PowerupInfo { Title = "Score x2", id = 3, go = scorePickup, UiSprite = blank, description = "Double points for a while", initialCost = 15, levelInfo = Levels(0) },
            new PowerupInfo { Title = "Coin", id = 4, go = coinPickup, UiSprite = blank, description = "Coins come more often", initialCost = 10, available = true, levelInfo = Levels(60) },
        };
        // The truck, id 1, costs 30 and is the only car in the shop.
        pm.carList = new List<CarInfo> { new CarInfo { id = 1, cost = 30, carPrefab = truck } };
        pm.powerupIntervals = 6f;
        pm.powerupPrefab = coinPickup;
        pm.shieldGo = shieldPickup;
        pm.coinGo = coinPickup;
        pm.scoreMultiplierGo = scorePickup;
        Set(pm, "coinSpawnInterval", 2f);
        Set(pm, "powerUpContainer", Go("PowerupContainer", null).transform);

        wm.weatherSettings = new List<WeatherModifier>();
        // Brake modifiers are 0 for day, 0.5 for rain, 1 for snow and 0.25 for fog. Only the day
        // layer starts opaque; the others start at alpha 0.
        foreach (var (kind, brake) in new[] { (WeatherManager.Weather.DAY, 0f), (WeatherManager.Weather.RAIN, 0.5f), (WeatherManager.Weather.SNOW, 1f), (WeatherManager.Weather.FOG, 0.25f) })
        {
            var look = Go(kind.ToString(), null);
            var layer = Sprite(Go("Layer", look.transform));
            layer.color = new Color(1, 1, 1, kind == WeatherManager.Weather.DAY ? 1 : 0);
            wm.weatherSettings.Add(new WeatherModifier { name = kind, scoreModifier = 1f, brakeModifier = brake, weatherGo = look });
        }
        // The run starts in the first weather setting, day.
        wm.currentWeather = wm.weatherSettings[0];
        wm.weatherDuration = 20f;
        wm.weatherSwitchSpeed = 1f;

        // Six events, each with a chance reduction of 5. Speed, rate and boost events also get a
        // duration in seconds.
        em.gameEvents = new List<EventManager.GameEvent>
        {
            new EventManager.GameEvent { type = EventManager.EventType.SpawnCars, amount = 3, chanceReduction = 5 },
            new EventManager.GameEvent { type = EventManager.EventType.SpawnDrones, amount = 2, chanceReduction = 5 },
            new EventManager.GameEvent { type = EventManager.EventType.IncreaseCarSpeed, amount = 1, duration = 5, chanceReduction = 5 },
            new EventManager.GameEvent { type = EventManager.EventType.SetDroneSpeed, amount = 2.5f, duration = 5, chanceReduction = 5 },
            new EventManager.GameEvent { type = EventManager.EventType.SetPowerupRate, amount = 2, duration = 10, chanceReduction = 5 },
            new EventManager.GameEvent { type = EventManager.EventType.DisableBoostForTime, duration = 5, chanceReduction = 5 },
        };
        em.eventModifier = 1f;
        em.eventValue = 0.5f;
        em.alarmGo = Ui("EventAlarm", ct, false);
        em.alarmClip = Clip("alarm", 2f);

        RewardsManager.RewardTier Tier(int from, int to, RewardsManager.RewardType type, int amount)
        {
            // Each tier's target is the next tier's start, so 0 to 5, 5 to 15, and onward up to
            // 100000 form one unbroken range.
            return new RewardsManager.RewardTier { startingAmount = from, targetAmount = to, rewardInfo = new RewardsManager.RewardInfo { type = type, displaySprite = blank, amount = amount } };
        }
        rm.rewardList = new List<RewardsManager.RewardTier>
        {
            Tier(0, 5, RewardsManager.RewardType.Coin, 5), Tier(5, 15, RewardsManager.RewardType.Milestone, 1),
            Tier(15, 30, RewardsManager.RewardType.Coin, 10), Tier(30, 60, RewardsManager.RewardType.Coin, 20),
            Tier(60, 100, RewardsManager.RewardType.Milestone, 1), Tier(100, 100000, RewardsManager.RewardType.Coin, 50),
        };
    }
}
