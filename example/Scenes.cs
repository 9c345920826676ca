// The four scenes, built in code as Unity's scene files would hold them: objects, tags,
// components, serialized values, blank placeholder sprites and wired buttons, for a 1080x1920
// portrait screen with an orthographic camera of size 960 (one unit a pixel).
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the game's four scenes in code and registers one builder per scene name. Register fixes
/// the screen size and gravity before any scene is built, and each builder adds a camera, then
/// objects through Make, with Label and Button adding a Text or a wired Button on top. Piece and
/// the skin template are handed to Host.Prefab for later spawning, and Set writes fields by name
/// through reflection. The sprite and music arrays are filled once by the static constructor and
/// shared by the menu's skin list and the runner's reskin, so the same head sprites appear in both
/// places.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Sizes the regular head and music arrays and the menu's spike array, so they stay the same
    /// length.
    /// </summary>
    const int RegularSkins = 10;

    static readonly Sprite[] heads = new Sprite[RegularSkins];
    /// <summary>
    /// The four special arrays below line up by index; entry i of each describes the same special
    /// skin.
    /// </summary>
    static readonly Sprite[] specialHeads = new Sprite[4];
    static readonly AudioClip[] music = new AudioClip[RegularSkins];
    static readonly AudioClip[] specialMusic = new AudioClip[4];
    static readonly Sprite lockSprite = new Sprite("lock", 150, 150);

    static readonly SpikeSelectionScript.SpikeType[] specialTypes = {
        SpikeSelectionScript.SpikeType.Doubler, SpikeSelectionScript.SpikeType.RemoveAds,
        SpikeSelectionScript.SpikeType.Revenant, SpikeSelectionScript.SpikeType.ImRich };
    /// <summary>
    /// Used both as the shop name and in the sprite and clip names built in the static constructor.
    /// </summary>
    static readonly string[] specialNames = { "COIN DOUBLER", "NO ADS", "REVENANT", "I'M RICH" };
    static readonly string[] specialDescriptions = { "Every skull counts twice", "No more interstitials", "A second life every run", "10000 skulls" };
    /// <summary>
    /// Read by index in MainMenu; for example, i = 2 gives Revenant, "REVENANT", bonus 200 and
    /// price "$3.99".
    /// </summary>
    static readonly int[] specialBonus = { 100, 100, 200, 10000 };

    /// <summary>
    /// Runs once before the class is first used, so every scene load reuses the same Sprite and
    /// AudioClip objects.
    /// </summary>
    static Scenes()
    {
        for (int i = 0; i < RegularSkins; i++)
        {
            // Names are 1-based: index 0 is "head-1" and index 9 is "head-10".
            heads[i] = new Sprite("head-" + (i + 1), 150, 150);
            music[i] = new AudioClip("music-" + (i + 1));
        }
        for (int i = 0; i < 4; i++)
        {
            specialHeads[i] = new Sprite("head-" + specialNames[i], 150, 150);
            specialMusic[i] = new AudioClip("music-" + specialNames[i]);
        }
    }

    public static void Register()
    {
        // Program depends on these values for its default tap point, its drag height and its
        // visible-text limit.
        Screen.width = 1080;
        Screen.height = 1920;
        Physics2D.gravity = new Vector2(0, -9.81f);
        Host.RegisterScene("LoadingScene", Loading);
        Host.RegisterScene("MainMenuScene", MainMenu);
        Host.RegisterScene("GameScene", Game);
        Host.RegisterScene("GameOverScene", GameOver);
    }

    static void Loading()
    {
        Camera();
        // The BackgroundHelper tag is what Program looks for when it reports the current music.
        GameObject background = Make("BackgroundHelper", null, 0, 0, "BackgroundHelper");
        background.AddComponent<AudioSource>();
        GameObject exit = Make("Exit", null, 0, 0);
        exit.AddComponent<ExitScript>();
        // The background and exit objects get their components before they are handed to
        // Host.Prefab and placed in initObjects.
        Make("Init", null, 0, 0).AddComponent<InitScript>().initObjects = new[] { Host.Prefab(background), Host.Prefab(exit) };

        // The bar starts 0 wide and 40 tall, below the centre; Program prints its width as it
        // grows.
        RectTransform bar = Make("LoadingBar", null, 0, -600).AddComponent<RectTransform>();
        bar.sizeDelta = new Vector2(0, 40);
        // Set is used here because the field is named only as a string, and it reaches fields
        // whether they are public or not.
        Set(Make("GameLoad", null, 0, 0).AddComponent<GameLoadScript>(), "loadingBar", bar);
    }

    static void MainMenu()
    {
        Camera();
        SkullCounter(true);

        // The skin template holds the head sprite, the lock icon and the name label as children;
        // it becomes a prefab and is also the selection's spikePrefab.
        GameObject skin = Make("Skin", null, 0, 0);
        skin.AddComponent<SpikeSwipeScript>();
        skin.AddComponent<Animator>();
        skin.AddComponent<AudioSource>();
        Make("SpikeHeadSprite", skin.transform, 0, 0).AddComponent<SpriteRenderer>();
        Make("LockedIcon", skin.transform, 0, 0).AddComponent<SpriteRenderer>();
        Label("SkinLabel", skin.transform, "", 0, -150);
        Host.Prefab(skin);

        // Built inactive, so nothing shows until something turns it on.
        GameObject pleaseWait = Label("PleaseWait", null, "PLEASE WAIT", 0, 0).gameObject;
        pleaseWait.SetActive(false);

        GameObject normalSign = Make("NormalSkinSign", null, 0, -300, "NormalSkinSign");
        // Both signs start tilted 90 degrees on x, which Program reports as folded.
        normalSign.AddComponent<RectTransform>().rotation = Quaternion.Euler(90, 0, 0);
        // Tags are set after Label returns, because Make gives every label the Untagged default.
        Label("BallPriceLabel", normalSign.transform, "", 0, 0).tag = "BallPriceLabel";
        GameObject specialSign = Make("SpecialSkinSign", null, 0, -300, "SpecialSkinSign");
        specialSign.AddComponent<RectTransform>().rotation = Quaternion.Euler(90, 0, 0);
        Label("SkinCounterLabel", null, "", 0, 600).tag = "SkinCounterLabel";

        GameObject selectionObject = Make("SpikeSelection", null, 0, 0);
        selectionObject.AddComponent<AudioSource>();
        SpikeSelectionScript selection = selectionObject.AddComponent<SpikeSelectionScript>();
        selection.spikePrefab = skin;
        selection.pleaseWait = pleaseWait;
        // Skins are spaced 300 apart; selectionHeight is 200.
        selection.distanceBetweenSkins = 300;
        selection.selectionHeight = 200;
        selection.specialSpikes = new SpikeSelectionScript.SpecialSpike[4];
        for (int i = 0; i < 4; i++)
        {
            // Prices run from "$1.99" for i = 0 to "$4.99" for i = 3.
            selection.specialSpikes[i] = new SpikeSelectionScript.SpecialSpike {
                ballName = specialNames[i], price = "$" + (i + 1) + ".99", description = specialDescriptions[i],
                bonus = specialBonus[i], spikeHeadSprite = specialHeads[i], lockSprite = lockSprite,
                type = specialTypes[i], spikeSound = specialMusic[i] };
        }
        selection.spikeArray = new SpikeSelectionScript.Spike[RegularSkins];
        for (int i = 0; i < RegularSkins; i++)
        {
            // Regular prices grow by 50: SKIN 1 costs 0 and SKIN 10 costs 450.
            selection.spikeArray[i] = new SpikeSelectionScript.Spike {
                ballName = "SKIN " + (i + 1), price = i * 50, spikeHeadSprite = heads[i], lockSprite = lockSprite, spikeSound = music[i] };
        }

        // The Sign button sits at the same spot as the two signs, at y = -300.
        Button("Play", null, 0, -700, selection.PlayPressed);
        Button("Sign", null, 0, -300, selection.SignPressed);
        // The button is made with no listener because the listener belongs to the
        // UnlockAllButtonScript, which has to be added first.
        UnlockAllButtonScript unlockAll = Button("UnlockAll", null, 0, -850, null).gameObject.AddComponent<UnlockAllButtonScript>();
        unlockAll.spikeSelection = selection;
        unlockAll.GetComponent<Button>().onClick.AddListener(unlockAll.UnlockAllClicked);
    }

    static void Game()
    {
        Camera();

        // The grass trigger is 3000 wide, much wider than the 1080-wide screen, and HeadScript
        // compares against the Grass tag when the head lands.
        GameObject grass = Make("Grass", null, 0, -760, "Grass");
        grass.AddComponent<RectTransform>().sizeDelta = new Vector2(1080, 400);
        BoxCollider2D grassCollider = grass.AddComponent<BoxCollider2D>();
        grassCollider.size = new Vector2(3000, 400);
        grassCollider.isTrigger = true;

        Make("TutorialContainer", null, 0, 0, "TutorialContainer").AddComponent<Animator>();
        Make("HighScorePopUp", null, 0, 400, "HighScorePopUp").AddComponent<Animator>();
        Make("GameOverSFX", null, 0, 0, "GameOverSFX").AddComponent<AudioSource>();
        GameObject scoreCanvas = Make("ScoreCanvas", null, 0, 0);
        Text score = Label("ScoreLabel", scoreCanvas.transform, "0", 0, 700);
        score.tag = "ScoreLabel";
        score.gameObject.AddComponent<Animator>();
        SkullCounter(false);

        GameObject managerObject = Make("ObsticleManager", null, 0, 0, "ObsticleManager");
        ObsticleManager manager = managerObject.AddComponent<ObsticleManager>();
        // Each sound field on the manager gets its own AudioSource on the same object, assigned by
        // field name.
        foreach (string sound in new[] { "DoubleJumpSound", "CreeperSound", "SawMillSound", "SpikeAppearSound", "WreckingballSound" })
            Set(manager, sound, managerObject.AddComponent<AudioSource>());
        // One id list per GameDataManager.GateType tier; the lists overlap, for example gate 18 is
        // in both the very easy and the easy lists.
        manager.veryEasyGateIds = new[] { 1, 18, 25 };
        manager.easyGateIds = new[] { 1, 2, 5, 9, 15, 18, 20, 21 };
        manager.mediumGateIds = new[] { 2, 3, 6, 7, 10, 11, 16, 17, 19 };
        manager.hardGateIds = new[] { 3, 4, 6, 8, 12, 14, 19, 22, 23 };
        manager.veryHardGateIds = new[] { 4, 8, 13, 14, 23, 24 };
        manager.rareMediumGateIds = new[] { 8, 12 };
        manager.rareHardGateIds = new[] { 13, 24 };
        manager.vcGateIds = new[] { 15, 16, 17, 25 };
        manager.vc2GateIds = new[] { 22, 23 };
        // Spikes, saws and the creature are tagged Obsticle and the ball is tagged
        // ObsticleSpikeBall; Program lists every tag starting with Obsticle.
        manager.obsticleSpike = Piece("Spike", "Obsticle", new Vector2(60, 150), new Vector2(30, 150));
        manager.obsticleSpike.AddComponent<ObsticleSpikeScript>();
        manager.obsticleSpikeBall = Piece("SpikeBall", "ObsticleSpikeBall", new Vector2(120, 120), new Vector2(120, 120));
        manager.obsticleSpikeBall.AddComponent<ObsticleSpikeBallScript>();
        manager.obsticleSawMill = Piece("SawMill", "Obsticle", new Vector2(100, 100), new Vector2(100, 100));
        manager.obsticleSawMill.AddComponent<ObsticleSawMillScript>();
        manager.obsticleZubastik = Piece("Zubastik", "Obsticle", new Vector2(140, 100), new Vector2(140, 100));
        manager.obsticleZubastik.AddComponent<ObsticleZubastikScript>();
        manager.collectibleDJ = Piece("DoubleJump", "CollectibleDJ", new Vector2(80, 80), new Vector2(80, 80));
        manager.collectibleDJ.AddComponent<DJCollectibleScript>();
        manager.collectibleSkull = Piece("Skull", "CollectibleSkull", new Vector2(80, 80), new Vector2(80, 80));
        manager.collectibleSkull.AddComponent<SkullCollectibleScript>();

        GameObject revive = Make("ReviveContainer", null, 0, 0, "ReviveContainer");
        ContinueScript continueScript = revive.AddComponent<ContinueScript>();
        continueScript.continuePanel = Make("ContinuePanel", revive.transform, 0, 0);
        continueScript.scoreLabel = Label("ContinueScore", continueScript.continuePanel.transform, "", 0, 200);
        continueScript.priceLabel = Label("ContinuePrice", continueScript.continuePanel.transform, "", 0, 0);
        Button("Continue", continueScript.continuePanel.transform, 0, -200, continueScript.ContinueClicked);
        Button("Refuse", continueScript.continuePanel.transform, 0, -400, continueScript.RefuseClicked);
        continueScript.continuePanel.SetActive(false);

        // The runner stands at y = -510.
        GameObject runner = Make("MainSpike", null, 0, -510, "MainSpike");
        SpikeMovementScript movement = runner.AddComponent<SpikeMovementScript>();
        foreach (string sound in new[] { "jumpSFX", "footstepsSFX", "hitSpikeSFX", "wallTouchSFX", "newHighScoreSFX" })
            Set(movement, sound, runner.AddComponent<AudioSource>());
        // A zero collider size makes Piece add no collider, so the dirt only has a sprite.
        movement.dirt = Piece("Dirt", "Untagged", new Vector2(100, 40), Vector2.zero);
        movement.jumpHeight = 400;
        runner.AddComponent<Animator>();
        BoxCollider2D runnerCollider = runner.AddComponent<BoxCollider2D>();
        runnerCollider.size = new Vector2(60, 160);
        runnerCollider.isTrigger = true;
        ReSkinAnimation reSkin = runner.AddComponent<ReSkinAnimation>();
        reSkin.skinSprites = heads;
        reSkin.specialSkinSprites = specialHeads;

        // The head sits 100 above the runner. HeadScript.Awake keeps the gravity scale of 200 and
        // sets it to 0, so the head stays on the body until it is knocked off.
        GameObject head = Make("Head", runner.transform, 0, 100);
        head.AddComponent<HeadScript>();
        head.AddComponent<Animator>();
        Rigidbody2D body = head.AddComponent<Rigidbody2D>();
        body.mass = 3;
        body.gravityScale = 200;
        BoxCollider2D headCollider = head.AddComponent<BoxCollider2D>();
        headCollider.size = new Vector2(80, 80);
        headCollider.isTrigger = true;
        head.AddComponent<SpriteRenderer>();
        Make("Body", runner.transform, 0, 0).AddComponent<Animator>();

        // After the runner, so the tap that ends a pause is not also a jump.
        GameObject pauseLayer = Make("PauseLayer", null, 0, 0);
        PauseScript pause = pauseLayer.AddComponent<PauseScript>();
        pause.pauseScreen = Make("PauseScreen", pauseLayer.transform, 0, 0);
        pause.pauseText = Label("PauseText", pause.pauseScreen.transform, "", 0, 0);
        pause.pauseScreen.SetActive(false);
        // The manager gets the pause layer only after the layer has been built, after the runner.
        manager.pauseLayer = pauseLayer;
    }

    static void GameOver()
    {
        Camera();
        SkullCounter(true);

        GameObject banner = Make("Banner", null, 0, 0);
        BatScript bat = banner.AddComponent<BatScript>();
        banner.AddComponent<Animator>();
        // The share button's lambda opens the invite view; Program prints every share that reaches
        // the activity.
        bat.shareButton = Button("Share", banner.transform, -300, -500, () => SpikeProductUtils.ShowInviteView("Can you beat my score?")).gameObject;
        bat.moreGamesButton = Button("MoreGames", banner.transform, 300, -500, null).gameObject;
        Button video = Button("Video", banner.transform, 0, -500, null);
        RewardedVideoScript rewarded = video.gameObject.AddComponent<RewardedVideoScript>();
        video.onClick.AddListener(rewarded.ShowRewardedVideo);
        bat.videoButton = video.gameObject;
        BatRVScript values = video.gameObject.AddComponent<BatRVScript>();
        video.gameObject.AddComponent<Image>();
        Label("VideoValue", video.transform, "", 0, 0);
        // Three value tiers, from skin 1, 3 and 6, worth 20, 40 and 80.
        values.values = new[] {
            new BatRVScript.RewardedVideoButtonValue { fromSkin = 1, value = 20 },
            new BatRVScript.RewardedVideoButtonValue { fromSkin = 3, value = 40 },
            new BatRVScript.RewardedVideoButtonValue { fromSkin = 6, value = 80 } };
        values.originalRVSprite = new Sprite("video", 200, 100);
        values.secondRVSprite = new Sprite("video-gold", 200, 100);
        values.originalRVTextColor = Color.white;
        values.secondRVTextColor = Color.black;
        // All three banner buttons start hidden; BatScript holds references to each of them.
        foreach (GameObject button in new[] { bat.shareButton, bat.moreGamesButton, video.gameObject }) button.SetActive(false);
    }

    /// <summary>The skull counter with its label, its shop button and the (closed) shop.</summary>
    static void SkullCounter(bool showShopButton)
    {
        // ContinueScript finds the counter through this SkullCounter tag when it charges for a
        // continue.
        GameObject root = Make("SkullCounter", null, 0, 850, "SkullCounter");
        root.AddComponent<AudioSource>();
        SkullCounterScript counter = root.AddComponent<SkullCounterScript>();
        counter.skullLabel = Label("SkullLabel", root.transform, "", 200, 0);
        // Starts black; Program reports the label's colour as white or black.
        counter.skullLabel.color = Color.black;

        GameObject shop = Make("Shop", null, 0, 0);
        StoreScript store = shop.AddComponent<StoreScript>();
        // The offer text is read from skullPackAmount once, when the scene is built.
        Label("ShopOffer", shop.transform, store.skullPackAmount + " SKULLS", 0, 200);
        Button("Buy", shop.transform, 0, 0, store.BuySkullPack);
        Button("Restore", shop.transform, 0, -200, store.RestorePurchases);
        // The closure keeps this scene's showShopButton, so closing the shop in GameScene leaves
        // the shop button hidden there.
        Button("Close", shop.transform, 0, 400, () => {
            counter.SetShopButton(showShopButton);
            store.CloseStore();
        });
        shop.SetActive(false);
        counter.shopCanvas = shop;
        counter.shopButton = Button("ShopButton", root.transform, 400, 0, counter.OpenShopButtonClicked).gameObject;
        counter.shopButton.SetActive(showShopButton);
    }

    static void Camera()
    {
        // The MainCamera tag and z = -10 put the camera in front of the z = 0 plane that every
        // object is placed on.
        GameObject camera = Make("Main Camera", null, 0, 0, "MainCamera");
        camera.transform.position = new Vector3(0, 0, -10);
        camera.AddComponent<UnityEngine.Camera>().orthographicSize = 960;
    }

    /// <summary>A pooled prefab: a blank sprite and a trigger collider.</summary>
    static GameObject Piece(string name, string tag, Vector2 spriteSize, Vector2 colliderSize)
    {
        GameObject piece = Make(name, null, 0, 0, tag);
        piece.AddComponent<SpriteRenderer>().sprite = new Sprite(name, spriteSize.x, spriteSize.y);
        // A zero colliderSize means the piece gets no collider at all.
        if (colliderSize != Vector2.zero)
        {
            BoxCollider2D collider = piece.AddComponent<BoxCollider2D>();
            collider.size = colliderSize;
            collider.isTrigger = true;
        }
        return Host.Prefab(piece);
    }

    static GameObject Make(string name, Transform parent, float x, float y, string tag = "Untagged")
    {
        GameObject go = new GameObject(name);
        go.tag = tag;
        // A null parent leaves the object at the root; the position is set after parenting, so x
        // and y are relative to the parent.
        go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go;
    }

    static Text Label(string name, Transform parent, string text, float x, float y)
    {
        Text label = Make(name, parent, x, y).AddComponent<Text>();
        label.fontSize = 40;
        label.alignment = TextAnchor.MiddleCenter;
        label.text = text;
        return label;
    }

    static Button Button(string name, Transform parent, float x, float y, Action onClick)
    {
        Button button = Make(name, parent, x, y).AddComponent<Button>();
        // With a null onClick, the button gets no listener here.
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>Sets a private serialized field, as the scene file would.</summary>
    static void Set(object target, string field, object value)
    {
        // Looks up the named instance field on the target's runtime type, public or not, and
        // assigns the value.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}
