// The start's scene: builds every object that the game's components reference, as the Unity scene would, with blank
// placeholder art (named sprites and clips with nothing in them). Unity's part, not the game's.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the whole scene in one pass and keeps what the session needs: the named buttons with
/// their actions, the full-screen covers that can block presses, the game's input surface and the
/// player. Build creates every root inactive through Root, fills each component's serialized fields
/// by reflection through Add and Set, and only then activates the roots, so every field is filled
/// before any Awake runs. Buttons are only recorded as name, object and action; the session finds
/// them by name and runs the action. The order in which objects are created decides what draws over
/// what, and so which covers block which buttons.
/// </summary>
public class Scene
{
    /// <summary>
    /// Each entry is a name that the click command matches, the object whose visibility decides
    /// whether it can be pressed, and the action to run; names can repeat, as the three Back
    /// buttons do.
    /// </summary>
    public readonly List<(string name, GameObject obj, Action action)> Buttons = new List<(string, GameObject, Action)>();
    /// <summary>
    /// Full-screen covers registered by Blocker; while active, each one blocks presses on every
    /// object drawn before it, and the last opaque one is where the look listing starts.
    /// </summary>
    public readonly List<GameObject> Blockers = new List<GameObject>();
    /// <summary>
    /// The invisible full-screen image of the game canvas; taps and drags reach the player only
    /// while this is pressable.
    /// </summary>
    public GameObject GameInput;
    /// <summary>
    /// Kept so the session can send taps and drags straight to the player.
    /// </summary>
    public Player Player;

    /// <summary>
    /// Every root made by Root, in creation order, so Build can activate them once the wiring is
    /// done.
    /// </summary>
    readonly List<GameObject> roots = new List<GameObject>();

    /// <summary>
    /// Unloads whatever was there, builds the scene under inactive roots, sets the serialized
    /// fields, then activates the roots so that Awake and OnEnable see them.
    /// </summary>
    public static Scene Build()
    {
        StandIn.UnloadScene();
        var scene = new Scene();
        scene.BuildAll();
        // Prefabs stays inactive: its children are templates reached through fields, and an
        // inactive root keeps their scripts from waking and keeps them out of the session's draw
        // order.
        foreach (var root in scene.roots.Where(r => r.name != "Prefabs")) root.SetActive(true);
        return scene;
    }

    void BuildAll()
    {
        var prefabs = Root("Prefabs");
        // Managers gets most of its components at the end of BuildAll; only NavigationManager is
        // added earlier, because the menu buttons need it.
        var managers = Root("Managers");
        managers.tag = "Managers";
        var camera = Root("Main Camera");
        // The MainCamera tag is what Camera.main finds, and the look command projects positions
        // through it.
        camera.tag = "MainCamera";
        camera.transform.localPosition = new Vector3(0, 0, -10);
        // An orthographic size of 10 makes the view 20 world units tall; Canvas scales the UI to
        // exactly that height.
        Add<Camera>(camera, ("orthographicSize", 10f));
        Add<CameraShaker>(camera);

        var world = Root("Game");
        // A z of 10 places the background deeper than every other sprite built here, whose z
        // values are 0, -3 and -6.
        var background = Sprite("Background", world.transform, "game_background", 10);
        var board = Child("Board", world.transform);
        // The fader sits on the board, which is the parent of the game board, the ball pool and
        // the player.
        var gameFader = Add<GameFader>(board);

        // Board art: every prefab instance carries an AlphaSetter so the GameFader reaches it.
        GameObject Art(string name, string sprite, float z = 0, Transform parent = null) => WithAlpha(Sprite(name, parent ?? prefabs.transform, sprite, z));
        // Obstacle art that collides as a circle of the given radius.
        GameObject Round(string name, string sprite, float radius)
        {
            var obj = Art(name, sprite);
            Add<CustomCollider>(obj, ("radius", radius));
            return obj;
        }
        // Obstacle art whose collider is a single segment from x -0.9 to 0.9, 1.8 units across,
        // through its centre.
        GameObject Across(string name, string sprite)
        {
            var obj = Art(name, sprite);
            Add<CustomPolygonCollider>(obj, ("points", new List<Vector2> { new Vector2(-0.9f, 0), new Vector2(0.9f, 0) }));
            return obj;
        }
        // A line on its own child object, with an AlphaSetter like the rest of the board art.
        LineRenderer Line(string name, Transform parent)
        {
            var obj = Child(name, parent);
            var line = Add<LineRenderer>(obj);
            WithAlpha(obj);
            return line;
        }
        // The laser template is two end sprites and a beam line under one object, all inside the
        // inactive Prefabs root.
        var laser = Child("LaserObstacle", prefabs.transform);
        var laserLine = Line("Beam", laser.transform);
        // The beam's polygon collider sits on the beam line's own object and is passed in as
        // lineCollider.
        Add<LaserObstacle>(laser, ("start", Art("LaserStart", "laser_start", 0, laser.transform).transform), ("end", Art("LaserEnd", "laser_end", 0, laser.transform).transform),
            ("lineRenderer", laserLine), ("lineCollider", Add<CustomPolygonCollider>(laserLine.gameObject)));
        var clouds = Art("Clouds", "clouds", -6);
        Add<CloudsObstacle>(clouds);

        var gameBoardObj = Child("GameBoard", board.transform);
        // Every board template from Prefabs goes to the game board, together with two empty
        // children of its own that act as the parents for paths and elements.
        var gameBoard = Add<GameBoard>(gameBoardObj,
            ("prefabs", new GameBoard.Prefabs
            {
                levelPathLine = Line("PathLine", prefabs.transform),
                underpassLine = Line("UnderpassLine", prefabs.transform),
                underpassExit = Art("UnderpassExit", "underpass_exit"),
                startPortal = Art("StartPortal", "start_portal"),
                endPortal = Art("EndPortal", "end_portal"),
                stones = new List<GameObject> { Round("Stone1", "stone_1", 0.9f), Round("Stone2", "stone_2", 0.9f) },
                trees = new List<GameObject> { Round("Tree1", "tree_1", 1f), Round("Tree2", "tree_2", 1f) },
                logObstacle = Across("Log", "log"),
                teethObstacle = Across("Teeth", "teeth"),
                laserObstaclePrefab = laser.GetComponent<LaserObstacle>(),
                cloudsObstaclePrefab = clouds.GetComponent<CloudsObstacle>(),
            }),
            ("pathsParent", Child("Paths", gameBoardObj.transform).transform),
            ("elementsParent", Child("Elements", gameBoardObj.transform).transform));

        // This is the ball template; its collider radius is half of Ball.Width, 0.4, so two balls
        // touch when their centres are one width, 0.8, apart.
        var ball = Art("Ball", "ball");
        Add<CustomCollider>(ball, ("radius", Ball.Width / 2));
        Add<Ball>(ball);
        // The pool lies at the board's origin, because Child places objects at position zero by
        // default.
        Add<BallPool>(Child("BallPool", board.transform), ("ballPrefab", ball.GetComponent<Ball>()));

        var playerObj = Child("Player", board.transform);
        // The frog starts with skin 0 at z -3; the skins 0 to 3 match the shop's four skin items.
        var frog = Sprite("PlayerSprite", playerObj.transform, "frog_skin_0", -3);
        WithAlpha(frog);
        Add<PlayerSprite>(frog, ("skins", Enumerable.Range(0, 4).Select(i => new Sprite("frog_skin_" + i)).ToList()));
        // The circle collider of radius 1 is on the player object itself; the sprite child has
        // none.
        Add<CircleCollider2D>(playerObj, ("radius", 1f));
        var laserBeam = Line("LaserLine", playerObj.transform);
        // Two positions, one for each end of the beam.
        laserBeam.positionCount = 2;
        // The primary ball sits 0.9 above the player's centre and the secondary ball 0.6 below it.
        Player = Add<Player>(playerObj, ("primaryBallPosition", Child("PrimaryBall", playerObj.transform, new Vector3(0, 0.9f)).transform),
            ("secondaryBallPosition", Child("SecondaryBall", playerObj.transform, new Vector3(0, -0.6f)).transform), ("laserLine", laserBeam));

        var ballColors = ScriptableObject.CreateInstance<BallColors>();
        // Five plain colours and one ball for each of the three abilities; the level controller
        // receives them as ballColorsObject.
        ballColors.ballColors = new List<BallColor>
        {
            BallColorOf("Red", BallType.Normal, new Color(0.9f, 0.2f, 0.2f)), BallColorOf("Green", BallType.Normal, new Color(0.2f, 0.8f, 0.3f)),
            BallColorOf("Blue", BallType.Normal, new Color(0.2f, 0.4f, 0.9f)), BallColorOf("Yellow", BallType.Normal, new Color(1f, 0.85f, 0.2f)),
            BallColorOf("Purple", BallType.Normal, new Color(0.6f, 0.3f, 0.8f)), BallColorOf("ColorBall", BallType.ColorAbility, UnityEngine.Color.white),
            BallColorOf("BombBall", BallType.BombAbility, UnityEngine.Color.black), BallColorOf("LaserBall", BallType.LaserAbility, UnityEngine.Color.red),
        };

        // The game's overlay canvas, above the board.
        var overlay = Canvas("GameCanvas");
        // With alpha 0 and no sprite it covers the screen without showing, and because it is the
        // first child of the canvas, everything made after it draws over it.
        GameInput = Stretch(Image("GameInput", overlay, "", 0));
        var banner = Ui("Banner", overlay, new Vector2(1080, 200), new Vector2(0.5f, 1), new Vector2(0.5f, 1));
        // Star i sits at x -120 + 60i, so the three stars land at -60, 0 and 60.
        var stars = Enumerable.Range(1, 3).Select(i => Image("Star" + i, banner.transform, "star_off", pos: new Vector2(-120 + i * 60, -150)).GetComponent<Image>()).ToList();
        Add<Banner>(banner, ("scoreText", Text("Score", banner.transform, "0", new Vector2(-200, -100))), ("starImages", stars),
            ("starOffSprite", new Sprite("star_off")), ("starOnSprite", new Sprite("star_on")));
        // LevelController.Instance is read when the button is pressed, not while the scene is
        // being built.
        Button("Pause", Image("PauseButton", banner.transform, "button_pause", pos: new Vector2(420, -100)), () => LevelController.Instance.Pause());
        var abilities = Ui("Abilities", overlay, new Vector2(1080, 200), new Vector2(0.5f, 0), new Vector2(0.5f, 0));
        // These are the same three abilities and x positions as the shop's, with the buttons
        // placed along the bottom edge.
        foreach (var (type, x) in new[] { (BallType.ColorAbility, -300), (BallType.BombAbility, 0), (BallType.LaserAbility, 300) })
        {
            // ColorAbility becomes Color, so the buttons are named Color, Bomb and Laser and use
            // the sprites ability_color, ability_bomb and ability_laser.
            var name = type.ToString().Replace("Ability", "");
            Button(name, Image(name + "Ability", abilities.transform, "ability_" + name.ToLower(), pos: new Vector2(x, 100)), () => LevelController.Instance.UseAbility(type));
        }
        var scoreEffects = Child("ScoreEffects", overlay);
        // The score effect text is a template under Prefabs and is not part of the canvas.
        Add<ScoreEffects>(scoreEffects, ("scoreEffectTextPrefab", Text("ScoreEffect", prefabs.transform, "", Vector2.zero)));
        // Both covers start transparent and come after GameInput, the banner and the ability
        // buttons, so while active they block all of those, but not the pause and success menus
        // made later.
        var raycastBlock = Blocker(Stretch(Image("RaycastBlock", overlay, "", 0)));
        var failureFade = Blocker(Stretch(Image("FailureFade", overlay, "fade", 0)));
        // Menu returns the component and hands back the panel through content, which the success
        // menu's extra fields need.
        var pauseMenu = Menu<PauseMenu>("PauseMenu", overlay, out var pauseContent, ("Resume", () => LevelController.Instance.ResumeFromPause()),
            ("Reload", () => LevelController.Instance.ReloadLevelFromPause()), ("Menu", () => LevelController.Instance.GoToMenuFromPause()));
        var successMenu = Menu<SuccessMenu>("SuccessMenu", overlay, out var successContent, ("Next", () => LevelController.Instance.LoadNextLevelFromSuccess()),
            ("Reload", () => LevelController.Instance.ReloadLevelFromSuccess()), ("Menu", () => LevelController.Instance.GoToMenuFromSuccess()));
        // The success menu's own fields are set once its panel exists; nextButtonObj is the first
        // button named Next, and at this point only the success menu has one.
        Set(successMenu, ("starImages", Enumerable.Range(1, 3).Select(i => Image("Star" + i, successContent, "star", pos: new Vector2(-300 + i * 150, 250)).GetComponent<Image>()).ToList()),
            ("starParticleSystem", Add<ParticleSystem>(Child("StarParticles", successContent))),
            ("scoreTitleText", Text("ScoreTitle", successContent, "", new Vector2(-150, 100))), ("scoreText", Text("Score", successContent, "", new Vector2(150, 100))),
            ("diamondsText", Text("Diamonds", successContent, "", new Vector2(0, 0))), ("nextButtonObj", Buttons.First(b => b.name == "Next").obj));
        // GameOverlay goes on the canvas root itself.
        var gameOverlay = Add<GameOverlay>(overlay.gameObject, ("banner", banner.GetComponent<Banner>()), ("failureFade", failureFade.GetComponent<Image>()),
            ("pauseMenu", pauseMenu), ("successMenu", successMenu), ("scoreEffects", scoreEffects.GetComponent<ScoreEffects>()), ("raycastBlockObj", raycastBlock));

        var levelController = Add<LevelController>(Child("LevelController", world.transform), ("gameBoard", gameBoard), ("gameOverlay", gameOverlay),
            ("gameFader", gameFader), ("remainingPointsParticleSystem", Add<ParticleSystem>(Child("RemainingPointsParticles", world.transform))),
            ("player", Player), ("ballColorsObject", ballColors));
        // The board transform is passed as gameScaler, so scaling it also scales the game board,
        // the ball pool and the player under it.
        Add<GameController>(Child("GameController", world.transform), ("gameBackground", background.transform), ("gameScaler", board.transform),
            ("levelController", levelController));

        // The menus' canvas, above the game.
        var menu = Canvas("MenuCanvas");
        // With alpha 1 this is an opaque cover, so the look listing starts from it; its
        // CanvasGroup's alpha is multiplied into the session's alpha check, so fading the group
        // changes that.
        var menuBackground = Blocker(Stretch(Image("MenuBackground", menu, "menu_background")));
        Add<CanvasGroup>(menuBackground);
        // A background piece named after its own sprite, anchored and pivoted at the same point so
        // that it sits against that edge or corner.
        RectTransform Element(string name, Vector2 size, Vector2 anchor) => Image(name, menuBackground.transform, name, 1, size, anchor).GetComponent<RectTransform>();
        // Each screen gets two 300 by 300 pieces, one in the bottom-left corner and one in the
        // bottom-right.
        BottomElements Bottom(string screen) => new BottomElements
        {
            left = Element(screen + "_left", new Vector2(300, 300), Vector2.zero),
            right = Element(screen + "_right", new Vector2(300, 300), new Vector2(1, 0)),
        };
        var menuBackgroundComponent = Add<MenuBackground>(menuBackground, ("grassObj", Element("grass", new Vector2(1080, 400), new Vector2(0.5f, 0))),
            ("topLianasObj", Element("top_lianas", new Vector2(1080, 300), new Vector2(0.5f, 1))), ("topLeavesObj", Element("top_leaves", new Vector2(400, 300), new Vector2(0, 1))),
            ("mainMenuBottomElements", Bottom("main_menu")), ("levelSelectBottomElements", Bottom("level_select")), ("shopBottomElements", Bottom("shop")),
            ("levelSelectLogObj", Element("level_select_log", new Vector2(1080, 300), new Vector2(0.5f, 0))));

        // Each menu screen is a full-size, inactive child of the menu canvas that carries a
        // MenuScreen.
        var mainMenu = Screen(menu, "MainMenuScreen");
        var frogBody = Image("MainMenuFrog", mainMenu.transform, "menu_frog", pos: new Vector2(0, 300));
        Add<MainMenuFrog>(frogBody, ("headObj", Image("FrogHead", frogBody.transform, "menu_frog_head", pos: new Vector2(0, 150)).GetComponent<RectTransform>()));
        // Added now because the buttons below call it; its fields are set near the end, once the
        // screens and the instructions overlay exist, which is still before Build activates
        // anything.
        var navigation = Add<NavigationManager>(managers);
        Button("Play", Image("PlayButton", mainMenu.transform, "button_play", pos: new Vector2(0, -200)), () => navigation.NavigateToLevelSelect());
        Button("Shop", Image("ShopButton", mainMenu.transform, "button_shop", pos: new Vector2(-250, -450)), () => navigation.NavigateToShop());
        // No sprite here; the toggle component receives the on and off sprites as fields.
        var music = Image("MusicButton", mainMenu.transform, "", pos: new Vector2(250, -450));
        Button("Music", music, Add<ToggleMusicButton>(music, ("musicOnSprite", new Sprite("music_on")), ("musicOffSprite", new Sprite("music_off"))).HandleClick);
        var sounds = Image("SoundsButton", mainMenu.transform, "", pos: new Vector2(400, -450));
        Button("Sounds", sounds, Add<ToggleSoundsButton>(sounds, ("soundsOnSprite", new Sprite("sounds_on")), ("soundsOffSprite", new Sprite("sounds_off"))).HandleClick);

        var levelSelect = Screen(menu, "LevelSelectScreen");
        // The level button template lives in Prefabs; the session finds the copies through their
        // LevelButton component and names them by level.
        var buttonPrefab = Ui("LevelButton", prefabs.transform, new Vector2(180, 180), new Vector2(0, 1), new Vector2(0, 1));
        Add<CanvasGroup>(buttonPrefab);
        // Star i sits at x -50 + 50i for i from 0 to 2, giving -50, 0 and 50.
        Add<LevelButton>(buttonPrefab, ("iconImage", Image("Icon", buttonPrefab.transform, "level", pos: Vector2.zero).GetComponent<Image>()),
            ("lockImage", Image("Lock", buttonPrefab.transform, "lock", pos: Vector2.zero).GetComponent<Image>()), ("ringImage", Image("Ring", buttonPrefab.transform, "ring", pos: Vector2.zero).GetComponent<Image>()),
            ("levelNumberText", Text("Number", buttonPrefab.transform, "", Vector2.zero)),
            ("starImages", Enumerable.Range(0, 3).Select(i => Image("Star" + (i + 1), buttonPrefab.transform, "star", pos: new Vector2(-50 + 50 * i, -70)).GetComponent<Image>()).ToList()),
            ("levelUncompletedSprite", new Sprite("level_uncompleted")), ("levelCompletedSprite", new Sprite("level_completed")));
        var page = Ui("LevelSelectPage", levelSelect.transform, new Vector2(800, 1000), pos: new Vector2(0, 100));
        Add<LevelSelectPage>(page, ("levelButtonPrefab", buttonPrefab.GetComponent<LevelButton>()));
        var selector = Child("PageSelector", levelSelect.transform);
        // The page buttons stack at x 460, at y 200, 100 and 0.
        var pageSelector = Add<LevelSelectPageSelector>(selector, ("levelSelectPage", page.GetComponent<LevelSelectPage>()), ("buttonSprite", new Sprite("page")),
            ("buttonSelectedSprite", new Sprite("page_selected")),
            ("pageButtons", Enumerable.Range(0, 3).Select(i => Image("Page" + (i + 1), selector.transform, "page", pos: new Vector2(460, 200 - 100 * i)).GetComponent<Image>()).ToList()));
        // The three page images are the selector's first three children, so GetChild(i) is page i;
        // the scroll arrows are added after them.
        for (int i = 0; i < 3; i++)
        {
            // The for variable is shared by every iteration, so without this copy every lambda
            // would select page 3.
            var index = i;
            Button("Page" + (i + 1), selector.transform.GetChild(i).gameObject, () => pageSelector.SelectPage(index));
        }
        Button("ScrollUp", Image("ScrollUp", selector.transform, "arrow_up", pos: new Vector2(460, 350)), pageSelector.ScrollUp);
        Button("ScrollDown", Image("ScrollDown", selector.transform, "arrow_down", pos: new Vector2(460, -150)), pageSelector.ScrollDown);
        Add<LevelSelectScreen>(levelSelect, ("pageSelector", pageSelector));
        // Three buttons are named Back (here, in the shop and in the instructions); the session
        // clicks the first of them that is pressable.
        Button("Back", Image("BackButton", levelSelect.transform, "button_back", pos: new Vector2(-420, 820)), () => navigation.NavigateToMainMenu());

        var shop = Screen(menu, "ShopScreen");
        foreach (var (type, x) in new[] { (BallType.ColorAbility, -300), (BallType.BombAbility, 0), (BallType.LaserAbility, 300) })
        {
            var name = type.ToString().Replace("Ability", "");
            // The items sit at x -300, 0 and 300, y 500, and their buy buttons are named BuyColor,
            // BuyBomb and BuyLaser.
            var item = Child("Shop" + name, shop.transform, new Vector3(x, 500));
            var ability = Add<ShopAbility>(item, ("countText", Text("Count", item.transform, "", new Vector2(0, -100))),
                ("iconImage", Image("Icon", item.transform, "ability_" + name.ToLower()).GetComponent<Image>()), ("ballType", type));
            Button("Buy" + name, Image("BuyButton", item.transform, "button_buy", pos: new Vector2(0, -200)), ability.PurchaseAbility);
        }
        // Skin items sit at x -400 plus 260 times id, giving -400, -140, 120 and 380.
        for (int id = 0; id < 4; id++)
        {
            var item = Child("Skin" + id, shop.transform, new Vector3(-400 + 260 * id, -100));
            var activate = Image("SelectButton", item.transform, "button_select", pos: new Vector2(0, -300));
            var purchase = Image("BuyButton", item.transform, "button_buy", pos: new Vector2(0, -200));
            var skin = Add<SkinItem>(item, ("id", id), ("skinSprite", Image("Skin", item.transform, "frog_skin_" + id).transform), ("purchaseButton", purchase),
                ("activateButton", activate.GetComponent<Image>()), ("activateButtonText", Text("Label", activate.transform, "", Vector2.zero)),
                ("glow", Image("Glow", item.transform, "glow")), ("lockObj", Image("Lock", item.transform, "lock", pos: new Vector2(0, 100))),
                ("buttonEnabledSprite", new Sprite("button_enabled")), ("buttonDisabledSprite", new Sprite("button_disabled")));
            // The method groups bind to this item's SkinItem, so the loop variable is not
            // captured.
            Button("BuySkin" + id, purchase, skin.HandlePurchase);
            Button("SelectSkin" + id, activate, skin.HandleButtonClick);
        }
        Button("Back", Image("BackButton", shop.transform, "button_back", pos: new Vector2(-420, 820)), () => navigation.NavigateToMainMenu());

        // A plain child of the menu canvas made after the screens, so its fade covers them while
        // active; the content panel comes after the fade and stays pressable.
        var instructions = Child("InstructionsOverlay", menu);
        var instructionsFade = Blocker(Stretch(Image("Fade", instructions.transform, "fade", 0)));
        var instructionsContent = Ui("Content", instructions.transform, new Vector2(900, 1400));
        var instructionsBack = Image("BackButton", instructionsContent.transform, "button_back", pos: new Vector2(0, -600));
        var instructionsOverlay = Add<InstructionsOverlay>(instructions, ("fadeObj", instructionsFade.GetComponent<Image>()),
            ("contentObj", instructionsContent.GetComponent<RectTransform>()), ("instructionsText", Text("Text", instructionsContent.transform, "", Vector2.zero)),
            ("backButtonImage", instructionsBack.GetComponent<Image>()));
        // The instructions are shown from the main menu and hidden by their own Back button.
        Button("Instructions", Image("InstructionsButton", mainMenu.transform, "button_instructions", pos: new Vector2(-400, -450)), instructionsOverlay.AnimateShow);
        Button("Back", instructionsBack, instructionsOverlay.AnimateHide);
        // This is the last child of the menu canvas, so while active it blocks every menu button.
        var menuRaycastBlock = Blocker(Stretch(Image("MenuRaycastBlock", menu, "", 0)));

        // Each button plays the click sound, as the scene's buttons do; a level button plays its own.
        Set(navigation, ("menuBackground", menuBackgroundComponent), ("menuRaycastBlock", menuRaycastBlock), ("mainMenuScreen", mainMenu.GetComponent<MenuScreen>()),
            ("levelSelectScreen", levelSelect.GetComponent<MenuScreen>()), ("shopScreen", shop.GetComponent<MenuScreen>()), ("instructionsOverlay", instructionsOverlay));
        // Each entry is rewritten in place; only buttons already in the list are wrapped, and no
        // Button call follows this loop.
        for (int i = 0; i < Buttons.Count; i++)
        {
            var (name, obj, action) = Buttons[i];
            // The deconstructed action is a new local on each pass, so the lambda calls the old
            // action rather than itself; Managers.SoundManager is read at press time, after the
            // SoundManager added below exists.
            Buttons[i] = (name, obj, () => { Managers.SoundManager.PlayButtonClip(); action(); });
        }

        Add<PlayerManager>(managers);
        // IncludeFields lets the serializer fill fields as well as properties, and the converter
        // reads enums written by name.
        var options = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };
        // If the resource is missing, the stream is null and Deserialize throws; the using
        // disposes the stream once the list has been read.
        using (var levels = typeof(LevelData).Assembly.GetManifestResourceStream("Levels.json"))
            Add<LevelDataManager>(managers, ("levels", JsonSerializer.Deserialize<List<LevelData>>(levels, options)));
        // An empty mono clip at 44100 Hz, seconds times 44100 samples long; for example, 0.2 s
        // gives 8820 samples.
        AudioClip Clip(string name, float seconds) => AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
        Add<SoundManager>(managers, ("audioSource", Add<AudioSource>(Child("Sounds", managers.transform))), ("buttonClip", Clip("button", 0.2f)),
            ("starClip", Clip("star", 0.4f)), ("match3Clip", Clip("match3", 0.5f)), ("failClip", Clip("fail", 1.5f)), ("successClip", Clip("success", 1.5f)),
            ("fireClip", Clip("fire", 0.2f)), ("obstacleHitClip", Clip("obstacle_hit", 0.3f)));
        // Only the music source is set to loop; the sounds source keeps its default.
        Add<MusicManager>(managers, ("audioSource", Add<AudioSource>(Child("Music", managers.transform), ("loop", true))),
            ("menuClip", Clip("menu_music", 60)), ("gameplayClip", Clip("gameplay_music", 60)));
        Add<LocalizationManager>(managers);
    }

    static BallColor BallColorOf(string name, BallType type, Color color) => new BallColor { name = name, type = type, color = color };

    /// <summary>
    /// Roots start inactive and are recorded so that Build can activate them all in one step after
    /// the wiring.
    /// </summary>
    GameObject Root(string name, params Type[] components)
    {
        var obj = new GameObject(name, components);
        obj.SetActive(false);
        roots.Add(obj);
        return obj;
    }

    /// <summary>
    /// SetParent with false keeps the new object's local values, so position is measured from the
    /// parent.
    /// </summary>
    static GameObject Child(string name, Transform parent, Vector3 position = default)
    {
        var obj = new GameObject(name);
        obj.transform.SetParent(parent, false);
        obj.transform.localPosition = position;
        return obj;
    }

    /// <summary>
    /// z sets the depth within the parent; x and y are always 0.
    /// </summary>
    static GameObject Sprite(string name, Transform parent, string sprite, float z)
    {
        var obj = Child(name, parent, new Vector3(0, 0, z));
        Add<SpriteRenderer>(obj, ("sprite", new Sprite(sprite)));
        return obj;
    }

    static GameObject WithAlpha(GameObject obj)
    {
        Add<AlphaSetter>(obj);
        return obj;
    }

    /// <summary>
    /// A canvas: one UI unit is one screen pixel, laid over the camera's view.
    /// </summary>
    Transform Canvas(string name)
    {
        // The canvas root carries a RectTransform from the start and is sized to the screen in
        // pixels.
        var rect = Root(name, typeof(RectTransform));
        // The view is 2 × 10 units tall (orthographicSize 10), spread over Screen.height pixels;
        // at a height of 1920 the scale is 20/1920, about 0.0104, so 1920 UI units span the
        // 20-unit view. A bare Screen would mean this class's method, hence the full name.
        var scale = 2 * 10f / UnityEngine.Screen.height;
        rect.transform.localScale = new Vector3(scale, scale, 1);
        ((RectTransform)rect.transform).sizeDelta = new Vector2(UnityEngine.Screen.width, UnityEngine.Screen.height);
        return rect.transform;
    }

    /// <summary>
    /// Anchor min and max are the same point, so the size stays fixed and pos is an offset from
    /// that point; both default to the parent's centre.
    /// </summary>
    static GameObject Ui(string name, Transform parent, Vector2 size, Vector2? anchor = null, Vector2? pivot = null, Vector2 pos = default)
    {
        var obj = new GameObject(name, typeof(RectTransform));
        obj.transform.SetParent(parent, false);
        var rect = (RectTransform)obj.transform;
        rect.sizeDelta = size;
        rect.anchorMin = rect.anchorMax = anchor ?? new Vector2(0.5f, 0.5f);
        rect.pivot = pivot ?? new Vector2(0.5f, 0.5f);
        rect.anchoredPosition = pos;
        return obj;
    }

    /// <summary>
    /// The default size is 150 by 150, and the anchor doubles as the pivot so an element anchored
    /// to an edge sits inside it; an empty sprite name gives no sprite, and alpha 0 makes an
    /// invisible cover.
    /// </summary>
    static GameObject Image(string name, Transform parent, string sprite, float alpha = 1, Vector2? size = null, Vector2? anchor = null, Vector2 pos = default)
    {
        var obj = Ui(name, parent, size ?? new Vector2(150, 150), anchor, anchor, pos);
        Add<Image>(obj, ("sprite", sprite == "" ? null : new Sprite(sprite)), ("color", new Color(1, 1, 1, alpha)));
        return obj;
    }

    /// <summary>
    /// Every text is 400 by 80, centred on pos.
    /// </summary>
    static Text Text(string name, Transform parent, string text, Vector2 pos) => Add<Text>(Ui(name, parent, new Vector2(400, 80), pos: pos), ("text", text));

    /// <summary>
    /// Anchors at the parent's corners with a zero size delta fill the parent exactly, whatever
    /// size Ui gave.
    /// </summary>
    static GameObject Stretch(GameObject obj)
    {
        var rect = (RectTransform)obj.transform;
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.sizeDelta = Vector2.zero;
        rect.anchoredPosition = Vector2.zero;
        return obj;
    }

    /// <summary>
    /// Inactive from creation, so activating the roots in Build leaves the screen hidden.
    /// </summary>
    GameObject Screen(Transform canvas, string name)
    {
        var screen = Stretch(Ui(name, canvas, Vector2.zero));
        Add<MenuScreen>(screen);
        screen.SetActive(false);
        return screen;
    }

    /// <summary>
    /// Registers a cover for the session's press and look checks, and returns the object for
    /// chaining.
    /// </summary>
    GameObject Blocker(GameObject obj)
    {
        Blockers.Add(obj);
        return obj;
    }

    /// <summary>
    /// A pause or success menu: a fade over the game and a panel that slides between two marks.
    /// </summary>
    T Menu<T>(string name, Transform canvas, out Transform content, params (string name, Action action)[] buttons) where T : Component
    {
        // A full-screen root that holds a transparent fade cover and a 900 by 1000 panel.
        var root = Stretch(Ui(name, canvas, Vector2.zero));
        var fade = Blocker(Stretch(Image("Fade", root.transform, "fade", 0)));
        content = Ui("Panel", root.transform, new Vector2(900, 1000)).transform;
        // Buttons are placed 300 apart starting at x -300, so three buttons land at -300, 0 and
        // 300, at y -350.
        var x = -300;
        foreach (var (buttonName, action) in buttons)
        {
            Button(buttonName, Image(buttonName + "Button", content, "button_" + buttonName.ToLower(), pos: new Vector2(x, -350)), action);
            x += 300;
        }
        // startPosition lies 1500 below the centre and finalPosition at the centre; T must declare
        // all five fields, or Set throws.
        return Add<T>(root, ("fadeObj", fade.GetComponent<Image>()), ("menuObj", content.GetComponent<RectTransform>()),
            ("startPosition", Ui("StartPosition", root.transform, Vector2.zero, pos: new Vector2(0, -1500)).GetComponent<RectTransform>()),
            ("finalPosition", Ui("FinalPosition", root.transform, Vector2.zero).GetComponent<RectTransform>()),
            ("titleText", Text("Title", content, "", new Vector2(0, 400))));
    }

    /// <summary>
    /// This only records the button; no Unity button component is added, and the session calls the
    /// action itself.
    /// </summary>
    void Button(string name, GameObject obj, Action action) => Buttons.Add((name, obj, action));

    /// <summary>
    /// Adds the component and sets its serialized fields, as the scene file would.
    /// </summary>
    static T Add<T>(GameObject obj, params (string field, object value)[] fields) where T : Component =>
        Set(obj.AddComponent<T>(), fields);

    /// <summary>
    /// Fields are looked up on the static type T, public or not; an unknown name throws an
    /// ArgumentException naming the type and the field, and SetValue throws if the value's type
    /// does not fit.
    /// </summary>
    static T Set<T>(T component, params (string field, object value)[] fields)
    {
        foreach (var (field, value) in fields)
        {
            var info = typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?? throw new ArgumentException(typeof(T).Name + " has no field " + field);
            info.SetValue(component, value);
        }
        return component;
    }
}
