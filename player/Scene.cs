// The host's part: lays out what the Unity scene held, runs the frames and plays touch commands.
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using LPWAsset;
using PeldaLio.Realbox;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Scene
{
    /// <summary>
    /// These are captured while Lay builds the scene, so that Status can report the aim ball
    /// colour, the centre text and which pages are open. They stay null until Lay has run.
    /// </summary>
    static MeshRenderer aimBall;
    static Text centerText;
    static GameObject continuePage, consentPage;

    /// <summary>
    /// Loads the scene with its prefabs and shows its first frame.
    /// </summary>
    public static void Launch(int seed)
    {
        // Lay is handed to Loop as the callback that builds the scene. The seed comes from
        // Program, either after --seed or from the tick count.
        Loop.Launch(typeof(Controller).Assembly, seed, Lay);
        Loop.Frame();
    }

    /// <summary>
    /// Parenting with worldPositionStays false keeps the new object's local position, rotation and
    /// scale, so localPosition values set after a Make are relative to its parent. A null parent
    /// leaves the object at the root.
    /// </summary>
    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// Sets a serialized field, as the scene file would.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        // The search starts at the runtime type and climbs through base types, since GetField with
        // these flags does not return private fields declared on a base class. The field must
        // exist somewhere in the chain, or the loop reaches a null type and throws.
        Type type = target.GetType();
        FieldInfo info = null;
        for (; info == null; type = type.BaseType)
        {
            info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        }
        info.SetValue(target, value);
    }

    static void Lay()
    {
        // The layer name Block is registered as index 8, the same index given to the block prefab
        // below.
        LayerMask.layers["Block"] = 8;
        RenderSettings.skybox = new Material(Shader.Find("Skybox/Procedural"));
        RenderSettings.fogColor = Utility.HexToColor("A0C8E0");

        // Recyclable.Get looks up prefabs in Resources by type name, so that lookup only finds a
        // registered object whose name equals its class name.
        GameObject block = new GameObject("Block");
        Resources.Register(block);
        block.layer = 8;
        block.AddComponent<MeshFilter>();
        block.AddComponent<MeshRenderer>();
        block.AddComponent<MeshCollider>();
        block.AddComponent<Rigidbody>();
        // Block's models field gets two meshes, named Block and RoundedBlock, in that order.
        Set(block.AddComponent<Block>(), "models", new[] { new Mesh { name = "Block" }, new Mesh { name = "RoundedBlock" } });
        Make("Particles", block.transform, typeof(ParticleSystem));

        GameObject ball = new GameObject("Ball", typeof(MeshRenderer), typeof(SphereCollider), typeof(Rigidbody), typeof(Ball));
        Resources.Register(ball);
        ball.GetComponent<Rigidbody>().mass = 0.1f;
        Resources.Register(new GameObject("Splash", typeof(ParticleSystem), typeof(Splash)));

        // Canvas and Pivot are roots: the UI pieces below hang under the canvas, and the camera
        // and shooter hang under the pivot.
        Transform canvas = Make("Canvas", null, typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster)).transform;
        Text balls = Make("Balls", canvas, typeof(RectTransform), typeof(Text)).GetComponent<Text>();

        Transform pivot = Make("Pivot", null, typeof(Pivot)).transform;
        GameObject camera = Make("Camera", pivot, typeof(Camera));
        // The camera sits at the pivot's origin, tilted 10 degrees about x, and its GameCamera
        // receives the Mask sprite child as its mask field.
        camera.transform.localEulerAngles = new Vector3(10, 0, 0);
        Set(camera.AddComponent<GameCamera>(), "mask", Make("Mask", camera.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>());
        Set(camera.AddComponent<TransitionEffect>(), "shader", Shader.Find("Hidden/Transition"));
        GameObject shooter = Make("Shooter", pivot);
        // The shooter sits 0.75 up and 2.2 back in pivot space. Its child renderer is the one
        // Status prints as ball, and the Balls text fills its text field.
        shooter.transform.localPosition = new Vector3(0, 0.75f, -2.2f);
        aimBall = Make("AimBall", shooter.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>();
        Set(shooter.AddComponent<Shooter>(), "text", balls);

        Make("Tower", null, typeof(Tower));
        GameObject water = Make("Water", null);
        water.transform.localPosition = new Vector3(0, -0.3f, 0);
        water.AddComponent<LowPolyWaterScript>().material = new Material(Shader.Find("LowPolyWater"));
        GameObject pedestal = Make("Pedestal", null, typeof(MeshRenderer), typeof(MeshCollider));
        pedestal.transform.localPosition = new Vector3(0, -0.5f, 0);
        pedestal.transform.localScale = new Vector3(0.9f, 1, 0.9f);
        EnvironmentHandler environment = pedestal.AddComponent<EnvironmentHandler>();
        Set(environment, "water", water.GetComponent<LowPolyWaterScript>());
        Set(environment, "confetti", Make("Confetti", null, typeof(ParticleSystem)).GetComponent<ParticleSystem>());

        Make("Controller", null, typeof(Controller));
        Make("Ads", null, typeof(Ads));
        Make("TenjinHandler", null, typeof(TenjinHandler));
        Make("TouchInput", null, typeof(TouchInput));

        GameObject center = Make("CenterText", canvas, typeof(RectTransform), typeof(Text), typeof(Animation), typeof(BetterOutline), typeof(InnerOutline), typeof(SoftShadow));
        centerText = center.GetComponent<Text>();
        // Each clip is an empty AnimationClip whose length is the only thing set: 1 for neutral
        // and positive2, and 1.5 for negative and positive1.
        foreach (string clip in new[] { "neutral", "positive2" })
        {
            center.GetComponent<Animation>().AddClip(new AnimationClip { length = 1 }, clip);
        }
        foreach (string clip in new[] { "negative", "positive1" })
        {
            center.GetComponent<Animation>().AddClip(new AnimationClip { length = 1.5f }, clip);
        }
        Set(center.AddComponent<CenterText>(), "texts", new[] { "Last ball!", "Level failed", "Level complete!", "3 more balls!" });
        LanguageOrnamentAdapter ornaments = center.AddComponent<LanguageOrnamentAdapter>();
        Set(ornaments, "betterOutline", center.GetComponent<BetterOutline>());
        Set(ornaments, "innerOutline", center.GetComponent<InnerOutline>());
        Set(ornaments, "softShadow", center.GetComponent<SoftShadow>());
        // There is a single LanguageSettings entry, for french, and the adapter is wired to the
        // three effect components on the same object.
        Set(ornaments, "settings", new[] { new LanguageOrnamentAdapter.LanguageSettings { language = "french", betterOutlineX = 2, betterOutlineY = -2, innerOutline = 1.5f, softShadowX = 3, softShadowY = -3 } });
        center.AddComponent<TextAnimator>();
        center.AddComponent<ScaleModifier>();
        center.AddComponent<CurveModifier>();

        GameObject chrono = Make("Chrono", canvas, typeof(RectTransform), typeof(CanvasGroup));
        Set(chrono.AddComponent<Chrono>(), "image", Make("Fill", chrono.transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>());

        GameObject colorblind = Make("ColorblindButton", canvas, typeof(RectTransform), typeof(Button));
        Transform icons = Make("Icons", colorblind.transform, typeof(RectTransform)).transform;
        Make("On", icons, typeof(RectTransform), typeof(Image));
        Make("Off", icons, typeof(RectTransform), typeof(Image));
        colorblind.AddComponent<ColorblindButton>();
        Make("GameCenterButton", canvas, typeof(RectTransform), typeof(Button), typeof(GameCenterButton));
        Make("PremiumButton", canvas, typeof(RectTransform), typeof(Button), typeof(Premium));

        GameObject continuing = Make("ContinuePage", canvas, typeof(RectTransform));
        // continuePage is the inner Page child, the object ContinuePage toggles in Awake,
        // OnRefresh, Show and Decide, so Status sees continue only while the offer is open. The
        // outer ContinuePage object stays active.
        continuePage = Make("Page", continuing.transform, typeof(RectTransform));
        ContinuePage page = continuing.AddComponent<ContinuePage>();
        Set(page, "page", continuePage);
        Set(page, "continueButton", Make("Continue", continuePage.transform, typeof(RectTransform), typeof(Button)).GetComponent<Button>());
        Set(page, "skipButton", Make("Skip", continuePage.transform, typeof(RectTransform), typeof(Button)).GetComponent<Button>());

        GameObject ua = Make("UAPage", canvas, typeof(RectTransform));
        UAPage panel = ua.AddComponent<UAPage>();
        // Each InputField object is named after the UAPage field it fills, so a type command
        // reaches it by that name, as in type nbOfFloors 12.
        foreach (string field in new[] { "nbOfFloors", "nbOfBlocksPerFloors", "floorHeight", "nbOfFloorsPlayable", "blocksColors" })
        {
            Set(panel, field, Make(field, ua.transform, typeof(RectTransform), typeof(InputField)).GetComponent<InputField>());
        }

        // consentPage is the GDPR object itself: its Awake hides it once an age consent key is
        // saved, and either button hides it. Status therefore lists consent only while the
        // question is unanswered.
        consentPage = Make("ConsentPage", canvas, typeof(RectTransform));
        GDPR consent = consentPage.AddComponent<GDPR>();
        Set(consent, "acceptButton", Make("Accept", consentPage.transform, typeof(RectTransform), typeof(Button)).GetComponent<Button>());
        Set(consent, "ageOnlyButton", Make("AgeOnly", consentPage.transform, typeof(RectTransform), typeof(Button)).GetComponent<Button>());
    }

    /// <summary>
    /// Plays one command; false to quit.
    /// </summary>
    public static bool Run(string line)
    {
        // With empty entries removed, runs of spaces still separate words, and a blank line leaves
        // no words and falls through to the help text.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Every word after the command is parsed as an invariant-culture float, and an unparsable
        // one becomes 0, so tap 10 x taps at (10, 0). The numbers a command reads must be present,
        // or indexing throws.
        float[] numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float n) ? n : 0).ToArray();
        switch (words.Length == 0 ? "" : words[0])
        {
            // A tap is one pressed frame followed by one released frame at the same point.
            case "tap":
                Input.SetPointer(new Vector2(numbers[0], numbers[1]), true);
                Loop.Frame();
                Input.SetPointer(new Vector2(numbers[0], numbers[1]), false);
                Loop.Frame();
                break;
            case "drag":
                // Eleven pressed frames walk linearly from the start point to the end point, then
                // the pointer releases at the end. For drag 0 0 100 50, step 3 presses at (30,
                // 15).
                for (int step = 0; step <= 10; step++)
                {
                    Input.SetPointer(new Vector2(numbers[0] + (numbers[2] - numbers[0]) * step / 10, numbers[1] + (numbers[3] - numbers[1]) * step / 10), true);
                    Loop.Frame();
                }
                Input.SetPointer(new Vector2(numbers[2], numbers[3]), false);
                Loop.Frame();
                break;
            case "wait":
                Loop.Advance(numbers[0]);
                break;
            case "click":
                // GameObject.Find matches by object name, such as PremiumButton or Continue. A
                // missing or button-less target prints a message and plays no frame.
                GameObject target = GameObject.Find(words[1]);
                if (target == null || target.GetComponent<Button>() == null)
                {
                    Console.WriteLine("no button " + words[1]);
                    break;
                }
                target.GetComponent<Button>().onClick.Invoke();
                Loop.Frame();
                break;
            case "type":
                InputField field = GameObject.Find(words[1]).GetComponent<InputField>();
                // Words from the third on are rejoined with single spaces. onEndEdit is invoked by
                // hand, so whatever listens for the end of editing sees the new text.
                field.text = string.Join(" ", words.Skip(2));
                field.onEndEdit.Invoke(field.text);
                Loop.Frame();
                break;
            case "pause":
            case "resume":
                // pause and resume share one case, and Loop.Pause receives true only for pause.
                Loop.Pause(words[0] == "pause");
                Loop.Frame();
                break;
            case "look":
                Look();
                break;
            case "quit":
                // This is the only path that returns false, which ends Program's read loop.
                return false;
            default:
                Console.WriteLine("commands: tap X Y, drag X1 Y1 X2 Y2, wait SECONDS, click NAME, type NAME TEXT, pause, resume, look, quit");
                break;
        }
        return true;
    }

    /// <summary>
    /// Prints the unlocked blocks facing the camera: screen position and colour.
    /// </summary>
    static void Look()
    {
        Camera camera = Camera.main;
        foreach (Block block in Object.FindObjectsOfType<Block>())
        {
            Vector3 point = camera.WorldToScreenPoint(block.transform.position);
            RaycastHit hit;
            // A block prints only when it is unlocked, in front of the camera (positive z) and
            // inside the screen, and when a ray through that point within 1000 units hits the
            // block first, so blocks hidden behind others are left out.
            if (!block.IsLocked() && point.z > 0 && point.x >= 0 && point.x <= Screen.width && point.y >= 0 && point.y <= Screen.height && Physics.Raycast(camera.ScreenPointToRay(point), out hit, 1000) && hit.transform == block.transform)
            {
                Console.WriteLine("block {0} {1} {2}", Mathf.RoundToInt(point.x), Mathf.RoundToInt(point.y), Hex(block.GetComponent<MeshRenderer>().material.color));
            }
        }
    }

    public static string Hex(Color c)
    {
        // Each of r, g and b is scaled to 0-255, rounded and written as two uppercase hex digits,
        // and alpha is dropped, so (1, 0.2, 0) gives #FF3300.
        return "#" + string.Concat(new[] { c.r, c.g, c.b }.Select(v => Mathf.RoundToInt(v * 255).ToString("X2")));
    }

    public static string Status()
    {
        // The level is the one last passed to Neuron.Refresh, so Status needs a refresh to have
        // happened.
        Level level = Neuron.GetCurrentLevel();
        // Pages are listed in fixed order, continue before consent, when active in the hierarchy,
        // and none is printed when neither is.
        string pages = string.Join(" ", new[] { (continuePage, "continue"), (consentPage, "consent") }.Where(p => p.Item1.activeInHierarchy).Select(p => p.Item2));
        // The level number comes from Level's explicit int conversion. Progress is the tower's
        // progression times 100, rounded, so 0.456 shows 46. The text is empty whenever the centre
        // text component is disabled.
        return string.Format(CultureInfo.InvariantCulture, "level {0} | balls {1} | progress {2}% | ball {3} | text \"{4}\" | pages: {5}",
            (int)level, level.ballsLeft, Mathf.RoundToInt(Tower.GetProgression() * 100), Hex(aimBall.material.color),
            centerText.enabled ? centerText.text : "", pages.Length == 0 ? "none" : pages);
    }
}
