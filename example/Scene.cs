// The game's scene as the editor would hold it, built in code: the objects and serialized fields that
// the scripts read, wired as the Inspector would, with plain numbers and blank placeholders for art and sound.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the scene's construction and the path lookup that commands use to name objects.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Parents without keeping the world position, so a later localPosition is relative to the
    /// parent; the active flag is set after parenting.
    /// </summary>
    static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        var gameObject = new GameObject(name);
        if (parent != null)
            gameObject.transform.SetParent(parent.transform, false);
        gameObject.SetActive(active);
        return gameObject;
    }

    /// <summary>
    /// Creates a new object for the component and returns the component, not the object.
    /// </summary>
    static T Add<T>(string name, GameObject parent = null, bool active = true) where T : Component, new() =>
        Obj(name, parent, active).AddComponent<T>();

    static GameObject At(GameObject gameObject, float x, float y)
    {
        gameObject.transform.localPosition = new Vector3(x, y, 0);
        return gameObject;
    }

    /// <summary>
    /// Joins names from the root with slashes, as in Canvas/PlayingItems/Score; many names repeat,
    /// so the path, not the name, tells objects apart.
    /// </summary>
    public static string Path(GameObject gameObject) =>
        gameObject.transform.parent == null ? gameObject.name : Path(gameObject.transform.parent.gameObject) + "/" + gameObject.name;

    // The object at that path, or whose path ends with it; an active one first.
    public static GameObject Find(string path) => EngineLoop.Objects
        .Where(gameObject => ("/" + Path(gameObject)).EndsWith("/" + path))
        .OrderBy(gameObject => !gameObject.activeInHierarchy).FirstOrDefault();

    /// <summary>
    /// Builds a form under the given holder: an FXController with a rigidbody, an animation, a
    /// formForce of (0, 2) and a Point child one unit up. Basic forms get their own collider and
    /// four spawn spots; Trouble forms get two side colliders instead and no spots.
    /// </summary>
    static GameObject Form(string name, GameObject holder, GameLevel mode)
    {
        GameObject form = Obj(name, holder);
        var fx = form.AddComponent<FXController>();
        fx.GameMode = mode;
        fx.rigid = form.AddComponent<Rigidbody2D>();
        fx.anim = form.AddComponent<Animation>();
        fx.formForce = new Vector2(0, 2);
        fx.Point = At(Obj("Point", form), 0, 1);
        fx.Point.AddComponent<PointCollision>().PointObject = fx.Point;
        // Point's own Rigidbody2D makes Program.Hit stop at Point, so a contact on Point does not
        // reach the form's scripts.
        fx.Point.AddComponent<Rigidbody2D>();
        fx.Point.AddComponent<Collider2D>();
        if (mode == GameLevel.Basic)
        {
            form.AddComponent<Collider2D>();
            // i - 1.5 for i from 0 to 3 places the spots at x -1.5, -0.5, 0.5 and 1.5, one unit
            // up.
            fx.SpawnPoints = Enumerable.Range(0, 4).Select(i => At(Obj("Spot" + i, form), i - 1.5f, 1)).ToArray();
        }
        else
        {
            fx.SpawnPoints = new GameObject[0];
            // LeftPart and RightPart have colliders but no rigidbody, so a contact on either one
            // is also sent up to the form; only LeftPart carries the OutOfScreenDetector.
            Obj("LeftPart", form).AddComponent<Collider2D>().gameObject.AddComponent<OutOfScreenDetector>();
            Obj("RightPart", form).AddComponent<Collider2D>();
        }
        return form;
    }

    /// <summary>
    /// One canvas group, the state it belongs to, and the button and pause flags as given.
    /// </summary>
    static UIStateController.UIItem Item(GameObject canvas, string name, GameStateID state, bool button = false, bool pause = false) =>
        new UIStateController.UIItem { PrefabItem = Obj(name, canvas), DesignedState = state, IsButton = button, DesignedForPuase = pause };

    /// <summary>
    /// Program.Start runs this before EngineLoop.Load, so every serialized field below is set
    /// before loading.
    /// </summary>
    public static void Build()
    {
        // Prefabs is inactive, so every form and the inventory item template built under it is
        // inactive in the hierarchy.
        GameObject prefabs = Obj("Prefabs", active: false);
        GameObject canvas = Obj("Canvas");

        var ui = Add<UIStateController>("UIStateController");
        // The order is fixed: entries 1, 2, 4, 6 and 9 are read by index below for the modes,
        // shop, playing, end-of-game and special-offer groups.
        ui.UserInterface = new List<UIStateController.UIItem>
        {
            Item(canvas, "MenuItems", GameStateID.Menu),
            Item(canvas, "GameModesItems", GameStateID.GameModes),
            Item(canvas, "ShopItems", GameStateID.Shop),
            Item(canvas, "WaitingItems", GameStateID.Waiting),
            Item(canvas, "PlayingItems", GameStateID.Playing, pause: true),
            Item(canvas, "PauseItems", GameStateID.Pause),
            Item(canvas, "EndOfGameItems", GameStateID.EndOfGame),
            Item(canvas, "RestartButton", GameStateID.Pause, button: true),
            Item(canvas, "MenuButton", GameStateID.Pause, button: true),
            Item(canvas, "SpecialOffer", GameStateID.Menu),
        };
        // The special offer is tagged Special and starts hidden.
        ui.UserInterface[9].PrefabItem.tag = "Special";
        ui.UserInterface[9].PrefabItem.SetActive(false);
        // The pop-up and every panel start inactive.
        GameObject popUp = Obj("PopUp", canvas, false);
        ui.PopUpWindow = popUp;
        ui.PopUpTitle = Add<Text>("Title", popUp);
        ui.PopUpMessage = Add<Text>("Message", popUp);
        ui.PopupBackgroundImage = Obj("PopupBackground", canvas, false);
        ui.LoginPanelObject = Obj("LoginPanel", canvas, false);
        ui.QuestionPanelObject = Obj("QuestionPanel", canvas, false);
        ui.ProfilePanel = Obj("ProfilePanel", canvas, false);
        ui.LeaderBoard = Obj("LeaderBoard", canvas, false);
        ui.SettingUpPanel = Obj("SettingUpPanel", canvas, false);
        ui.HelpPanel = Obj("HelpPanel", canvas, false);
        ui.InventoryPanel = Obj("InventoryPanel", canvas, false);
        ui.NewsPanel = Obj("NewsPanel", canvas, false);
        ui.NewsPanelText = Add<Text>("NewsText", ui.NewsPanel);
        ui.ProfileName = Add<Text>("Name", ui.ProfilePanel);
        ui.ProfileScore = Add<Text>("HighScore", ui.ProfilePanel);
        ui.ProfileVip = Add<Text>("Vip", ui.ProfilePanel);
        ui.ProfileJoinedDate = Add<Text>("Joined", ui.ProfilePanel);
        ui.ProfileRank = Add<Text>("Rank", ui.ProfilePanel);
        ui.profileLostGames = Add<Text>("LostGames", ui.ProfilePanel);

        var game = Add<GameManager>("GameManager");
        // Four Basic forms and two Trouble forms, all kept under the inactive Prefabs.
        game.FormListBasic = Enumerable.Range(1, 4).Select(i => Form("Form" + i, prefabs, GameLevel.Basic)).ToArray();
        game.FormListTrouble = Enumerable.Range(1, 2).Select(i => Form("TroubleForm" + i, prefabs, GameLevel.Trouble)).ToArray();
        // Five spawn points at x = i * 1.5 - 3, which gives -3, -1.5, 0, 1.5 and 3, all at y 6
        // like the trouble spawn point.
        game.spawnPoint = Enumerable.Range(0, 5).Select(i => At(Obj("SpawnPoint" + i), i * 1.5f - 3, 6).transform).ToArray();
        game.troubleSpawnPoint = At(Obj("TroubleSpawnPoint"), 0, 6).transform;
        // The playing and end-of-game groups each get a Score text, so a command naming just Score
        // matches both paths and Find chooses between them.
        GameObject playing = ui.UserInterface[4].PrefabItem, end = ui.UserInterface[6].PrefabItem;
        game.scoreText = Add<Text>("Score", playing);
        game.scoreText.text = "0";
        game.ScoreAnim = game.scoreText.gameObject.AddComponent<Animation>();
        game.wastedPointsText = Add<Text>("Wasted", playing);
        game.ScoreText = Add<Text>("Score", end);
        game.HighScoreText = Add<Text>("HighScore", end);
        game.fadeAnim = Add<Animation>("Fade", canvas);
        game.TabIcon = Obj("TabIcon", canvas, false);
        game.UserNameInput = Add<InputField>("UserName", ui.LoginPanelObject);
        game.passwordInput = Add<InputField>("Password", ui.LoginPanelObject);
        game.loginToggle = Add<Toggle>("RememberMe", ui.LoginPanelObject);
        game.PointFX = Add<ParticleSystem>("PointFX");
        game.PlayerFX = Add<ParticleSystem>("PlayerFX");
        // Matches the spot where the Player is placed just below.
        game.playerDefaultPosition = new Vector3(0, -2, 0);

        GameObject player = At(Obj("Player"), 0, -2);
        player.tag = "Player";
        game.Player = player;
        var move = player.AddComponent<PlayerMoveController>();
        move.rigidBody2D = player.AddComponent<Rigidbody2D>();
        move.playerCollider = player.AddComponent<Collider2D>();
        move.PlayerAudio = player.AddComponent<AudioSource>();
        move.PlayerAudio.clip = new AudioClip { name = "Hop" };
        move.trailParticle = Obj("Trail", player).transform;
        // The out-of-screen text sits in the playing group, not under the player.
        move.outOfScreenText = Obj("OutOfScreenText", playing);
        move.CubeHopForce = new Vector2(0, 300);
        move.rotationSpeed = 90;
        move.moveSpeed = 2;
        move.PlayerParticle = game.PlayerFX;

        // The ground at y -5 has a collider and a GroundDetector but no rigidbody.
        At(Obj("Ground"), 0, -5).AddComponent<Collider2D>().gameObject.AddComponent<GroundDetector>();
        var camera = Add<CameraController>("Main Camera");
        camera.ViewCamera = camera.gameObject.AddComponent<Camera>();
        camera.transform.localPosition = new Vector3(0, 0, -10);
        camera.shakeTimeExecution = 1;
        Add<SpriteSpawnManager>("SpriteSpawnManager").spawnTime = 1.5f;

        var playFab = Add<PlayFabManager>("PlayFabManager");
        // The setting-up panel holds the text and the slider given to PlayFabManager.
        playFab.sut = Add<Text>("Text", ui.SettingUpPanel);
        playFab.sus = Add<Slider>("Slider", ui.SettingUpPanel);
        // Ten leaderboard rows, Row1 to Row10, each with Name and Score texts; the PlayFab
        // leaderboard here returns at most ten entries.
        playFab.leaderBoardUser = Enumerable.Range(1, 10).Select(i => Obj("Row" + i, ui.LeaderBoard))
            .Select(row => new LeaderBoardUser { Name = Add<Text>("Name", row), Score = Add<Text>("Score", row) }).ToList();
        playFab.inventoryAttachPoint = Obj("List", ui.InventoryPanel).transform;
        // The inventory item template is built with a RectTransform and placed under the inactive
        // Prefabs, with Name, Purchased and Icon children wired to its InventoryData.
        GameObject inventoryItem = new GameObject("InventoryItem", typeof(RectTransform));
        inventoryItem.transform.SetParent(prefabs.transform, false);
        var data = inventoryItem.AddComponent<InventoryData>();
        data.ItemName = Add<Text>("Name", inventoryItem);
        data.Purchased = Add<Text>("Purchased", inventoryItem);
        data.Icon = Add<Image>("Icon", inventoryItem);
        playFab._inventoryItem = inventoryItem;

        var inventory = Add<InventoryController>("InventoryController");
        GameObject modes = ui.UserInterface[1].PrefabItem, shop = ui.UserInterface[2].PrefabItem;
        // Each tuple's flag sets IsConsumable and also decides whether a play button of the same
        // name is made in the game-modes group; only trouble gets Mode Trouble. Price, Ads and Buy
        // texts go under an object named by the id in the shop group.
        inventory.shopItem = new[] { ("basic_mode", true), ("trouble", true), ("no_ads", false), ("vip_licence", false) }.Select(item =>
        {
            GameObject shopItem = Obj(item.Item1, shop);
            return new ShopItem
            {
                NameID = item.Item1, Mode = item.Item1 == "trouble" ? GameLevel.Trouble : GameLevel.Basic, IsConsumable = item.Item2,
                Price = Add<Text>("Price", shopItem), AdsButton = Add<Text>("Ads", shopItem), BuyButton = Add<Text>("Buy", shopItem),
                Icon = new Sprite { name = item.Item1 }, PlayButton = item.Item2 ? Add<Button>(item.Item1, modes) : null,
            };
        }).ToList();
        // Entry 1 is trouble, so its play button starts not interactable while basic_mode's is
        // left as created; no_ads and vip_licence have no play button.
        inventory.shopItem[1].PlayButton.interactable = false;

        Add<PurchaseController>("PurchaseController");
        Add<UnityAdsManager>("UnityAdsManager");
        var sfx = Add<SfxController>("SfxController");
        sfx.ScoreSound = new AudioClip { name = "Score" };
        sfx.UIClickSound = new AudioClip { name = "Click" };
        // The effects controller gets its own audio source, while playerAudio shares the player's
        // source.
        sfx.a_source = sfx.gameObject.AddComponent<AudioSource>();
        sfx.playerAudio = move.PlayerAudio;
        sfx.menuAudio = Add<AudioSource>("Music");
        // The sound-on icon starts shown and the sound-off icon starts hidden.
        sfx.unmutedIcon = Obj("SoundOn", canvas);
        sfx.mutedIcon = Obj("SoundOff", canvas, false);
        Add<MobileInputController>("MobileInputController");
        // A lobby row under the canvas with Name and State texts.
        var lobby = Add<LobbyUserInfo>("LobbyRow", canvas);
        lobby.p_name = Add<Text>("Name", lobby.gameObject);
        lobby.state = Add<Text>("State", lobby.gameObject);
    }
}
