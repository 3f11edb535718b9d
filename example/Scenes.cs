/*
 * Builds the game's two scenes in code for Host, which runs the builder at a scene's index on each
 * load, so Register must run before Host.Load. Level lays out its objects with the helpers below
 * and takes prefab templates out of the scene with Host.Asset. It also fills the Inspector fields
 * of the level's scripts with objects built here, so each reference points into the same scene.
 */
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The game's two scenes built in code, with the Inspector values the scripts read: scene 0 is the
/// start menu, scene 1 the level.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        // Clearing first keeps the menu at index 0 and the level at 1 even if Register runs twice.
        Host.scenes.Clear();
        Host.scenes.Add(Menu);
        Host.scenes.Add(Level);
    }

    private static void Menu()
    {
        // The Canvas sits at the screen centre, (960, 540) at 1920 × 1080, so its children's
        // anchored positions are offsets from that centre.
        Ui<StartUI>("StartUI", Ui<Canvas>("Canvas", null, Screen.width / 2f, Screen.height / 2f).transform);
    }

    /// <summary>
    /// Left to right on one long Ground: the hero, the ballpoint pen, pencil, compass and camera
    /// pickups, two bonus items, a CanDestroy wall and the EndTrigger.
    /// </summary>
    private static void Level()
    {
        // Centred at x 50 and 120 wide, the ground spans x -10 to 110, with its top at y 0.
        Box(Make("Ground", 50, -0.5f, null, "Ground"), 120, 1);
        var hero = Make("Player", 0, 0);
        var player = hero.AddComponent<Player>();
        player.normalStateObject = Form("Normal", hero);
        player.pencilLegsStateObject = Form("PenLegs", hero);
        player.TruepencilStateObject = Form("Pencil", hero);
        player.CompassStateObject = Form("Compass", hero);
        var createGround = Make("CreateGround", 0, -0.75f, player.TruepencilStateObject);
        Box(createGround, 0.6f, 0.5f, true);
        createGround.AddComponent<CreateGround>();
        Pickup<PencilInteraction>("BallpointPen", 4);
        Pickup<TruePencilInteraction>("Pencil", 8);
        Pickup<Compasses>("Compasses", 12);
        // global::Camera is the game's own script of that name; the Unity camera is
        // UnityEngine.Camera, added to Main Camera below.
        Pickup<global::Camera>("Camera", 16);
        Bonus("Flower", 20, 1.5f);
        Bonus("Star", 23, 3);
        // The wall's box is 1 wide and 5 tall, centred at y 2.5, so it spans y 0 to 5 on top of
        // the ground and is solid.
        Box(Make("Wall", 27, 2.5f, null, "CanDestroy"), 1, 5);
        Box(Make("EndTrigger", 40, 1.5f), 1, 3, true).gameObject.AddComponent<EndTrigger>();

        // Asset takes each template out of the world, so it gets no updates or collisions and
        // serves only as a source for Instantiate.
        player.SkillGround = Host.Asset(Make("SkillGround", 0, 0, null, "Ground"));
        Box(player.SkillGround, 2, 0.5f);
        player.pencilProjectilePrefab = Host.Asset(Make("PencilProjectile", 0, 0));
        player.pencilProjectilePrefab.AddComponent<Rigidbody2D>().gravityScale = 3;
        Box(player.pencilProjectilePrefab, 0.5f, 0.2f, true);
        player.pencilProjectilePrefab.AddComponent<PencilProjectile>().pencilPickupPrefab = Host.Asset(Pickup<Compasses>("Compasses", 0));

        var mainCamera = Make("Main Camera", 0, 1.5f);
        mainCamera.AddComponent<UnityEngine.Camera>();
        mainCamera.AddComponent<CinemachineBrain>();
        var vcam = Make("Virtual Camera", 0, 0);
        vcam.AddComponent<CinemachineVirtualCamera>().Follow = player.normalStateObject.transform;
        vcam.AddComponent<CinemachineTransposer>().m_FollowOffset = new Vector3(0, 1, -10);
        vcam.AddComponent<CinemachineConfiner>();
        vcam.AddComponent<CinemachineConfiner2D>();
        var cameraController = vcam.AddComponent<CameraController>();
        cameraController.NormalLimit = Make("CameraBounds", 0, 0).AddComponent<PolygonCollider2D>();
        cameraController.ChangeScencBlack = Make("ChangeScencBlack", 0, 0, vcam);
        cameraController.ChangeScencBlack.AddComponent<SpriteRenderer>().color = new Color(0, 0, 0, 0);
        cameraController.ChangeScencBlack.SetActive(false);
        cameraController.cameraSpeed = 3;

        var canvas = Ui<Canvas>("Canvas", null, Screen.width / 2f, Screen.height / 2f).transform;
        var detector = Ui<ScoreDetector>("ScoreDetector", canvas);
        detector.Score = Ui<Text>("Score", canvas, -760, 500, 300, 50);
        detector.Score.text = "Now Score:0";
        detector.detectionArea = (RectTransform)Ui<Image>("DetectionArea", detector.transform, 0, 0, 400, 300).transform;
        var ui = Ui<UIManager>("UIManager", canvas);
        ui.images = new Image[3];
        ui.items_images = new Image[3];
        ui.texts = new Text[3];
        // Hearts are 60 px apart from x -900 near the top. Skill slots are 120 px apart at y -460,
        // each with its count text 30 px right of and 30 px below the slot's centre.
        for (int i = 0; i < 3; i++)
        {
            ui.images[i] = Ui<Image>("Heart" + i, canvas, -900 + 60 * i, 440, 50, 50);
            ui.images[i].color = new Color(1, 0, 0, 1);
            ui.items_images[i] = Ui<Image>("Skill" + i, canvas, -900 + 120 * i, -460, 100, 100);
            ui.texts[i] = Ui<Text>("SkillCount" + i, ui.items_images[i].transform, 30, -30, 40, 40);
        }
        ui.win = Ui<Image>("Win", canvas, 0, 0, 800, 500).gameObject;
        ui.text_score = Ui<Text>("text_score", ui.win.transform, 0, 0, 200, 80);
        ui.win.SetActive(false);
        ui.scoreText = Ui<TextMeshProUGUI>("ScoreText", canvas, 760, 500, 300, 50);
        ui.detectionArea = detector.detectionArea;

        var voice = Make("VoiceManager", 0, 0).AddComponent<VoiceManager>();
        voice.bgmSource = voice.gameObject.AddComponent<AudioSource>();
        voice.sfxSource = voice.gameObject.AddComponent<AudioSource>();
        // Each public AudioClip field gets a clip named after the field, so the stub AudioSource
        // prints that name when it plays.
        foreach (var field in typeof(VoiceManager).GetFields())
        {
            if (field.FieldType == typeof(AudioClip)) field.SetValue(voice, new AudioClip { name = field.Name });
        }
    }

    private static GameObject Make(string name, float x, float y, GameObject parent = null, string tag = "Untagged")
    {
        var o = new GameObject(name) { tag = tag };
        // The parent is set before the local position, so x and y are relative to the parent.
        o.transform.parent = parent?.transform;
        o.transform.localPosition = new Vector3(x, y);
        return o;
    }

    private static BoxCollider2D Box(GameObject o, float width, float height, bool trigger = false)
    {
        var box = o.AddComponent<BoxCollider2D>();
        box.size = new Vector2(width, height);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>A form of the hero: body, animator, solid box tagged Player and a ground sensor at its feet.</summary>
    private static GameObject Form(string name, GameObject hero)
    {
        // A form sits 0.5 above the hero, so the bottom of its 1-tall box is at the hero's y. The
        // sensor at -0.5 straddles that bottom edge.
        var form = Make(name, 0, 0.5f, hero, "Player");
        form.AddComponent<Rigidbody2D>().gravityScale = 5;
        form.AddComponent<Animator>();
        Box(form, 0.8f, 1);
        var sensor = Make("GroundSensor", 0, -0.5f, form);
        Box(sensor, 0.6f, 0.2f, true);
        sensor.AddComponent<Sensor_Player>();
        // The other forms start inactive, so their scripts wake only when SetActive(true) turns
        // them on.
        if (name != "Normal") form.SetActive(false);
        return form;
    }

    /// <summary>A pickup dropped from a little above the ground: a body with a trigger box.</summary>
    private static GameObject Pickup<T>(string name, float x) where T : Component
    {
        var pickup = Make(name, x, 1.2f);
        pickup.AddComponent<Rigidbody2D>();
        Box(pickup, 0.6f, 0.6f, true);
        pickup.AddComponent<T>();
        return pickup;
    }

    private static void Bonus(string name, float x, float y)
    {
        var item = Make(name, x, y).AddComponent<BonusItem>();
        // Bonus items have no collider or body; their sprite names show which of the two sprites
        // is in place.
        item.gameObject.AddComponent<SpriteRenderer>().sprite = new Sprite { name = name };
        item.newSprite = new Sprite { name = name + " (photographed)" };
    }

    private static T Ui<T>(string name, Transform parent, float x = 0, float y = 0, float width = 100, float height = 100) where T : Component
    {
        // Passing RectTransform makes the object's transform a RectTransform, and T is added as
        // its one further component.
        var o = new GameObject(name, typeof(RectTransform), typeof(T));
        var rect = (RectTransform)o.transform;
        rect.parent = parent;
        rect.anchoredPosition = new Vector2(x, y);
        rect.sizeDelta = new Vector2(width, height);
        return o.GetComponent<T>();
    }
}
