/*
 * Drives the game's scripts from typed commands. The constructor resets engine and device state,
 * moves the data folder to a fresh temp folder, copies the save into it, registers the scene
 * builders and loads the First scene. Run parses one command line, changes input, device or server
 * state, then advances the engine by fixed 0.1 s frames before it replies. Show prints the active
 * objects as an indented screen and refills the button list that Click numbers from. The Build
 * methods assemble scenes and prefabs in code and fill the fields the scripts read, some of them
 * private fields set by reflection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Farm.Code;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Plays Unity's part for the game's scripts: builds the scenes and prefabs, wires what the
/// inspector would, runs frames and carries out a user's typed commands.
/// </summary>
public class Host
{
    /// <summary>
    /// Seconds per simulated frame. Wait divides its argument by this, so wait 1.5 steps
    /// Math.Round(1.5 / 0.1) = 15 frames.
    /// </summary>
    public const float Frame = 0.1f;
    /// <summary>
    /// Set by the quit command or by the Application.quitting handler hooked in the constructor;
    /// the Program loop ends once it is true.
    /// </summary>
    public bool Quit { get; private set; }
    /// <summary>
    /// Buttons in the order the last Show met them. Click reads a typed number n as listed[n - 1],
    /// and every Show rebuilds the list.
    /// </summary>
    private List<Button> listed;

    /// <summary>Copies the save into a new data folder, seeds the server and opens the first scene.</summary>
    public string DataFolder => Application.persistentDataPath;

    /// <summary>
    /// The order matters. Engine and device are reset first. The data folder is then set so that
    /// JsonManager.SavePath points inside it before the save is copied there. Builders are
    /// registered before the First scene loads, and two frames let that scene build and start.
    /// </summary>
    public Host(string contractsPath, string savePath, bool granted = false)
    {
        Engine.Reset();
        AndroidDevice.Reset();
        // Each Host gets its own new folder, so File.Copy finds no save.json already there.
        Application.persistentDataPath = Directory.CreateTempSubdirectory("cargame").FullName;
        File.Copy(savePath, JsonManager.SavePath);
        FirebaseController.Load(contractsPath);
        // The permission is granted before the First scene runs, so its scripts find storage
        // access already allowed.
        if (granted) AndroidDevice.Granted.Add(UniAndroidPermission.GetPermittionStr(AndroidPermission.READ_EXTERNAL_STORAGE));
        SceneManager.builders["First"] = BuildFirst;
        SceneManager.builders["Initialization"] = BuildInitialization;
        Application.quitting += () => Quit = true;
        SceneManager.LoadSceneAsync("First");
        Steps(2);
    }

    /// <summary>
    /// Each frame advances the engine by Frame seconds; zero or a negative count steps nothing.
    /// </summary>
    public static void Steps(int frames)
    {
        for (int i = 0; i < frames; i++) Engine.Step(Frame);
    }

    public string Run(string line)
    {
        // Runs of spaces collapse. A blank line returns an empty string and steps no frame.
        var words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return "";
        // Parses argument i in the invariant culture, so 0.5 reads the same on any locale. A
        // missing argument throws IndexOutOfRangeException and a non-number throws
        // FormatException; the catch below turns both into the bad-command reply.
        float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
        try
        {
            switch (words[0])
            {
                case "show": return Show();
                case "click": return Click(string.Join(" ", words.Skip(1)));
                case "wait":
                    // For example, wait 2 steps Math.Round(2 / 0.1) = 20 frames. The reply echoes
                    // the number as it was typed.
                    Steps((int)Math.Round(Number(1) / Frame));
                    return $"waited {words[1]} s";
                case "drag": return Drag(Number(1), Number(2), Number(3), Number(4));
                case "key":
                    if (words[1] != "escape") return "the keys known are: escape";
                    // Escape is queued before the frame so scripts reading Input during that frame
                    // see it. Quit is read afterwards because the quitting event can set it during
                    // the step.
                    Input.keys.Add(KeyCode.Escape);
                    Steps(1);
                    return Quit ? "the game quit" : "pressed " + words[1];
                case "permission":
                    var permission = UniAndroidPermission.GetPermittionStr(AndroidPermission.READ_EXTERNAL_STORAGE);
                    // Grant adds the permission directly. Any other word answers the open dialog
                    // with allow and never as its two flags, so deny passes false for both.
                    if (words[1] == "grant") AndroidDevice.Granted.Add(permission);
                    else AndroidDevice.Answer(words[1] == "allow", words[1] == "never");
                    Steps(1);
                    return "answered " + words[1];
                case "speed":
                    // The frame that follows lets scripts read the new speed before the reply.
                    GameManager.Instance.CurrentCar.GetComponent<RCC_CarControllerV3>().speed = Number(1);
                    Steps(1);
                    return $"speed {words[1]} km/h";
                case "rotate":
                    // Takes Euler angles in degrees as X Y Z. Find throws ArgumentException for an
                    // unknown name, which becomes the bad-command reply.
                    Find(words[1]).transform.rotation = Quaternion.Euler(new Vector3(Number(2), Number(3), Number(4)));
                    Steps(1);
                    return Inspect(words[1]);
                case "inspect": return Inspect(words[1]);
                case "server":
                    // Only up makes the server reachable; any other word marks it unreachable.
                    FirebaseController.Reachable = words[1] == "up";
                    return "server " + words[1];
                case "quit":
                    Quit = true;
                    return "bye";
                default: return "commands: show, click NAME|N, wait S, drag X1 Y1 X2 Y2, key escape, permission allow|deny|never|grant, speed KMH, rotate NAME X Y Z, inspect NAME, server up|down, quit";
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException || e is ArgumentException)
        {
            // Only argument and format errors are caught here; any other exception from the game's
            // scripts passes out of Run.
            return "bad command: " + line;
        }
    }

    /// <summary>The active texts, buttons and images, indented as they nest, then the player's
    /// balance and what the device shows.</summary>
    public string Show()
    {
        var screen = new StringBuilder();
        // A new list rather than a cleared one, so Click's numbers always match the latest Show.
        listed = new List<Button>();
        // Walks depth-first in child order and indents two spaces per level. A text shows only
        // when it is enabled and non-empty. A button always shows, numbered and marked disabled if
        // needed. A plain image shows only when Picture has something to print.
        void Walk(GameObject obj, int depth)
        {
            var indent = new string(' ', depth * 2);
            var text = obj.GetComponent<Text>();
            if (text != null && text.enabled && text.text != "") screen.AppendLine($"{indent}{obj.name}: {text.text}");
            var image = obj.GetComponent<Image>();
            var button = obj.GetComponent<Button>();
            if (button != null)
            {
                listed.Add(button);
                screen.AppendLine($"{indent}[{listed.Count}] {obj.name}{(button.interactable ? "" : " (disabled)")}{Picture(image)}");
            }
            else if (image != null && image.enabled && Picture(image) != "") screen.AppendLine($"{indent}{obj.name}:{Picture(image)}");
            // A child is visited only while its own activeSelf is true, so an inactive object
            // hides its whole subtree.
            for (int i = 0; i < obj.transform.childCount; i++)
                if (obj.transform.GetChild(i).gameObject.activeSelf) Walk(obj.transform.GetChild(i).gameObject, depth + 1);
        }
        foreach (var root in Engine.Roots.Where(r => r.activeSelf)) Walk(root, 0);
        // Null before any ProfileData has woken; the balance line is then left out.
        if (ProfileData.Instance != null)
            screen.AppendLine($"(money {ProfileData.Instance.PlayerData.Money}, contract fuel {ProfileData.Instance.PlayerData.ContractFuel})");
        if (AndroidDevice.Dialog != null) screen.AppendLine($"(Android asks: allow {AndroidDevice.Dialog}? answer with permission allow|deny|never)");
        foreach (var started in AndroidDevice.Started) screen.AppendLine($"(Android opened {started}; permission grant turns it on there)");
        // TrimEnd drops the last newline, so an empty screen returns "".
        return screen.ToString().TrimEnd();
    }

    /// <summary>
    /// Returns empty for a null image. A colour with r, g and b all 1 adds no hex whatever its
    /// alpha, so a white image with no sprite prints nothing and Show skips it.
    /// </summary>
    static string Picture(Image image)
    {
        if (image == null) return "";
        string color = image.color.r == 1 && image.color.g == 1 && image.color.b == 1 ? "" : " #" + ColorConverter.ColorToHex(image.color);
        return (image.sprite != null ? " <" + image.sprite.name + ">" : "") + color;
    }

    /// <summary>A number counts the buttons as show lists them now.</summary>
    string Click(string name)
    {
        // Show runs first, so the numbers match what the user would see at this moment.
        Show();
        // A number from 1 to listed.Count picks that listed button. Any other text, including an
        // out-of-range number such as 0, is matched as a name: the first button with it,
        // depth-first over active objects.
        var button = int.TryParse(name, out int n) && n >= 1 && n <= listed.Count ? listed[n - 1]
            : Engine.Roots.SelectMany(Active).Select(o => o.GetComponent<Button>()).FirstOrDefault(b => b != null && b.gameObject.name == name);
        // Rechecked here because a numbered button came from the list without the active filter
        // that name lookup applies.
        if (button == null || !button.gameObject.activeInHierarchy) return $"no button {name} on the screen";
        if (!button.interactable) return $"{button.gameObject.name} can't be pressed now";
        // An exception in a listener is logged, and the frame still steps, so the command replies
        // and the input loop continues.
        try { button.onClick.Invoke(); }
        catch (Exception e) { Debug.LogException(e); }
        Steps(1);
        return "clicked " + button.gameObject.name;
    }

    /// <summary>
    /// Yields the object itself, then its descendants depth-first. An object not active in the
    /// hierarchy yields nothing, and its children are not active in the hierarchy either.
    /// </summary>
    static IEnumerable<GameObject> Active(GameObject obj) =>
        obj.activeInHierarchy ? new[] { obj }.Concat(Enumerable.Range(0, obj.transform.childCount).SelectMany(i => Active(obj.transform.GetChild(i).gameObject))) : Enumerable.Empty<GameObject>();

    /// <summary>
    /// Returns the first active object with exactly this name. If none matches it throws
    /// ArgumentException, which Run reports as a bad command.
    /// </summary>
    public static GameObject Find(string name) =>
        Engine.Roots.SelectMany(Active).FirstOrDefault(o => o.name == name) ?? throw new ArgumentException(name);

    /// <summary>Presses at the first point, moves to the second over five frames, lets go and
    /// lets the animation run.</summary>
    string Drag(float x1, float y1, float x2, float y2)
    {
        // The press is held for one frame at the start point, so scripts see it before any motion.
        Input.mousePosition = new Vector3(x1, y1, 0);
        Input.mouseHeld = true;
        Steps(1);
        for (int i = 1; i <= 5; i++)
        {
            // Step i of five moves linearly. From (0, 0) to (100, 50) the pointer passes (20, 10),
            // (40, 20) and so on to (100, 50).
            Input.mousePosition = new Vector3(x1 + (x2 - x1) * i / 5, y1 + (y2 - y1) * i / 5, 0);
            Steps(1);
        }
        Input.mouseHeld = false;
        // Ten frames, one second at Frame, after the release.
        Steps(10);
        return $"dragged from ({x1}, {y1}) to ({x2}, {y2})";
    }

    /// <summary>An object's place, rotation and size, its components and image colour, then its
    /// children's.</summary>
    static string Inspect(string name)
    {
        var obj = Find(name);
        string Line(GameObject o)
        {
            // The cast needs each inspected object and each child to have a RectTransform.
            // Otherwise InvalidCastException passes through Run, which catches only argument and
            // format errors.
            var rect = (RectTransform)o.transform;
            var parts = new List<string> { $"{o.name}: position {rect.anchoredPosition}, rotation {rect.rotation.eulerAngles}, scale {rect.localScale}" };
            var image = o.GetComponent<Image>();
            if (image != null) parts.Add("colour #" + ColorConverter.ColorToHex(image.color));
            // Adds each public array field declared outside the assembly that defines Image, with
            // its length, a null array counting 0. This shows the game scripts' arrays but not the
            // UI library's.
            foreach (var component in o.GetComponents<Component>())
                foreach (var field in component.GetType().GetFields().Where(f => f.FieldType.IsArray && f.DeclaringType.Assembly != typeof(Image).Assembly))
                    parts.Add($"{field.Name}: {((Array)field.GetValue(component))?.Length ?? 0}");
            return string.Join(", ", parts);
        }
        // Lists only direct children, indented two spaces; grandchildren are not shown.
        return string.Join("\n", new[] { Line(obj) }.Concat(Enumerable.Range(0, obj.transform.childCount).Select(i => "  " + Line(obj.transform.GetChild(i).gameObject))));
    }

    // ---- Scenes and prefabs: what Unity's scene files and the inspector hold ----

    static GameObject Obj(string name, Transform parent, bool active = true)
    {
        // The parent is set before deactivating. A null parent leaves the object at the top level,
        // where Show starts its walk.
        var obj = new GameObject(name);
        obj.transform.SetParent(parent);
        if (!active) obj.SetActive(false);
        return obj;
    }

    static T Add<T>(string name, Transform parent, bool active = true) where T : Component, new() => Obj(name, parent, active).AddComponent<T>();

    static Text Label(string name, Transform parent, string text = "")
    {
        var label = Add<Text>(name, parent);
        label.text = text;
        return label;
    }

    static Button Btn(string name, Transform parent, UnityAction click, bool active = true)
    {
        var button = Add<Button>(name, parent, active);
        // Every button gets an Image, so Show can print its sprite and colour through Picture.
        button.gameObject.AddComponent<Image>();
        // With a null click the button has no listener here; the script that owns it wires it, as
        // ErrorPanel does with Close in Awake.
        if (click != null) button.onClick.AddListener(click);
        return button;
    }

    /// <summary>Sets a private [SerializeField] field, as the inspector does.</summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// Builds the permission screen. FirstSceneManager gets its OK and Settings buttons and the
    /// view through private fields. Exit sits on the canvas outside the view, so it is listed
    /// whenever the canvas is active.
    /// </summary>
    static void BuildFirst()
    {
        var canvas = Obj("PermissionScreen", null);
        var manager = canvas.AddComponent<FirstSceneManager>();
        Label("Title", canvas.transform, "Car contracts");
        // Starts inactive, so Show lists neither the view nor its buttons until something
        // activates it.
        var view = Obj("PermissionView", canvas.transform, false);
        Label("Message", view.transform, "The game needs access to your storage.");
        Set(manager, "okButton", Btn("OK", view.transform, manager.onClick_permission).gameObject);
        Set(manager, "settingsButton", Btn("Settings", view.transform, manager.onClick_settings).gameObject);
        Set(manager, "permissionRequiredView", view);
        Btn("Exit", canvas.transform, manager.onClick_exit);
    }

    static void BuildInitialization()
    {
        // Prefabs go in first because the car instantiated below is loaded from Resources at the
        // path BuildPrefabs registers.
        BuildPrefabs();
        var managers = Obj("Managers", null);
        managers.AddComponent<ProfileData>();
        managers.AddComponent<ContractManager>();
        var game = managers.AddComponent<GameManager>();

        var ui = Obj("UI", null);
        // The board starts hidden; the Contracts button's lambda activates it.
        var board = Obj("Board", ui.transform, false);
        Btn("Contracts", ui.transform, () => board.SetActive(true));
        var farm = board.AddComponent<FarmController>();
        farm.MaskTransformer = Add<MenuMaskTransformer>("Mask", board.transform);
        farm.DummyQuests = Obj("DummyQuests", board.transform).transform;
        for (int i = 1; i <= 8; i++) Obj("Slot" + i, farm.DummyQuests);
        var briefing = BuildBriefing(board.transform, farm);
        var panels = ui.AddComponent<UIPanelController>();
        panels.Back = Btn("Back", ui.transform, null);
        panels.Panels.AddRange(new[] { board, briefing });

        // Each overlay keeps its component on an active object and its content on an inactive
        // child Panel. The static Show and Hide toggle only that child, so Show lists nothing from
        // it until then.
        var loading = Add<LoadingOverlay>("LoadingOverlay", ui.transform);
        loading.Panel = Obj("Loading", loading.transform, false);
        Label("Text", loading.Panel.transform, "Loading...");
        var error = Add<ErrorPanel>("ErrorPanel", ui.transform);
        error.Panel = Obj("Error", error.transform, false);
        error.Message = Label("Message", error.Panel.transform);
        error.Close = Btn("CloseError", error.Panel.transform, null);
        var reward = Add<RewardPanel>("RewardPanel", ui.transform);
        reward.Panel = Obj("Reward", reward.transform, false);
        reward.Title = Label("Title", reward.Panel.transform);
        reward.Value = Label("Value", reward.Panel.transform);
        reward.Icon = Add<Image>("Icon", reward.Panel.transform);
        reward.Close = Btn("CloseReward", reward.Panel.transform, null);
        var purchase = Add<PurchasePanel>("PurchasePanel", ui.transform);
        purchase.Panel = Obj("Purchase", purchase.transform, false);
        Label("Question", purchase.Panel.transform, "Pay for this?");
        purchase.Buy = Btn("Buy", purchase.Panel.transform, null);
        purchase.Cancel = Btn("Cancel", purchase.Panel.transform, null);

        // Four pages of 300 by 400, handed to the carousel as RectTransforms.
        var carousel = Add<Corousel>("Carousel", ui.transform);
        carousel.introImages = Enumerable.Range(1, 4).Select(i =>
        {
            var page = (RectTransform)Add<Image>("Page" + i, carousel.transform).transform;
            page.sizeDelta = new Vector2(300, 400);
            return page;
        }).ToArray();

        // Reads the save straight from disk and takes the first owned car with FULL rent. First
        // throws if there is none, so the save must contain one.
        var car = JsonManager.Deserialize().CarsFixed.Values.First(c => c.RentType == RentType.FULL);
        // GetCarById throws if the save's carId is missing from the game data.
        game.CurrentCar = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Cars/" + GameData.Instance.GameDataBase.GetCarById(car.carId).NameId)).GetComponent<Car>();
        var speedBar = Obj("SpeedBar", ui.transform);
        ((RectTransform)speedBar.transform).sizeDelta = new Vector2(400, 40);
        Add<Image>("SpeedFill", speedBar.transform).gameObject.AddComponent<ColorForSpeedUI>();

        var dummy = Obj("Dummy", null);
        dummy.transform.rotation = Quaternion.Euler(new Vector3(30, 0, 0));
        dummy.AddComponent<FixDummyBreak>();
        var probes = Obj("Probes", null);
        probes.AddComponent<Destructor>();
        for (int i = 1; i <= 3; i++) Add<ReflectionProbe>("Probe" + i, probes.transform);
    }

    /// <summary>
    /// Registers a quest card under UI/Quest[Farm] and one car prefab per game-data car under
    /// Cars/NameId. GameManager.LoadedCar and BuildInitialization load from that same Cars path.
    /// </summary>
    static void BuildPrefabs()
    {
        var quest = new GameObject("Quest[Farm]");
        Resources.Register("UI/Quest[Farm]", quest);
        var card = quest.AddComponent<FarmQuest>();
        var ui = card._quest;
        ui.ContractButton = Btn("Card", quest.transform, null);
        ui.PriceText = Label("Price", ui.ContractButton.transform);
        ui.StateText = Label("State", ui.ContractButton.transform);
        ui.TimeText = Label("Time", ui.ContractButton.transform);
        ui.RewardImage = Add<Image>("Reward", ui.ContractButton.transform);
        ui.DetailImage = Add<Image>("Detail", ui.ContractButton.transform);
        ui.CarImage = Add<Image>("Car", ui.DetailImage.transform);

        foreach (var data in GameData.Instance.GameDataBase.Cars)
        {
            var car = new GameObject("Car " + data.NameId);
            Resources.Register("Cars/" + data.NameId, car);
            // The id is set on the prefab, so each instance made from it carries the game-data id.
            car.AddComponent<Car>().CarId = data.Id;
            car.AddComponent<RCC_CarControllerV3>();
        }
    }

    /// <summary>
    /// Builds the inactive briefing panel and links it both ways with the board: the selector
    /// points to farm, and farm holds the selector and the panel.
    /// </summary>
    static GameObject BuildBriefing(Transform board, FarmController farm)
    {
        var briefing = Obj("Briefing", board, false);
        var selector = briefing.AddComponent<ContractCarSelector>();
        var s = selector.Selector;
        selector.Controller = farm;
        farm.CarSelector = selector;
        farm.PanelBriefing.Panel = briefing;
        Set(selector, "DefaultSprite", new Sprite { name = "empty" });
        // The chance colour runs from red at 0 to green at 1.
        selector.gradient.colorKeys = new[] { new GradientColorKey(Color.red, 0), new GradientColorKey(new Color(0, 1, 0), 1) };

        s.Contract_ID = Label("ContractId", briefing.transform);
        s.BriefingText = Label("Briefing", briefing.transform);
        s.TimeInAvailable = Label("TimeLeft", briefing.transform);
        s.ContractTimeText = Label("Duration", briefing.transform);
        s.FuelText = Label("Fuel", briefing.transform);
        s.ConditionRatingText = Label("TargetRating", briefing.transform);
        s.ChoiseRatingText = Label("Rating", briefing.transform);
        s.ChanceText = Label("Chance", briefing.transform);
        selector.ColorChance = Add<Image>("ChanceColour", briefing.transform);
        s.RewardText = Label("RewardValue", briefing.transform);
        farm.PanelBriefing.RewardImage = Add<Image>("RewardIcon", briefing.transform);
        farm.PanelBriefing.DetailImage = Add<Image>("DetailIcon", briefing.transform);
        farm.PanelBriefing.CarImage = Add<Image>("DetailCar", farm.PanelBriefing.DetailImage.transform);
        s.CurrentCarsCounterText = Label("CarsCounter", briefing.transform);
        s.TextCurrentCars = s.CurrentCarsCounterText.gameObject;
        s.AllCarsCounterText = Label("FreeCarsCounter", briefing.transform);
        s.TextAllCars = s.AllCarsCounterText.gameObject;
        s.Attention = Label("Attention", briefing.transform);

        var cars = Obj("Cars", briefing.transform).transform;
        Btn("Prev", cars, () => selector.OnClick_Arrow("prev"));
        for (int k = 0; k < 3; k++)
        {
            // A copy taken each pass because the for variable is shared by all lambdas. The values
            // count down: Car1 calls OnClickAddCar(2), Car2 calls 1, and Car3 calls 0.
            int num = 2 - k;
            var card = Btn("Car" + (k + 1), cars, () => selector.OnClickAddCar(num));
            s.AllCarButtons.Add(card);
            s.AllCarImages.Add(Add<Image>("Icon", card.transform));
            // Badges start inactive, so the star labels stay hidden until a script enables them.
            s.AllCarsRatings.Add(Label("Stars", Obj("Badge", card.transform, false).transform));
            s.AllCarTexts.Add(Label("Note", card.transform));
        }
        Btn("Next", cars, () => selector.OnClick_Arrow("next"));

        var chosen = Obj("Chosen", briefing.transform).transform;
        for (int i = 0; i < 3; i++)
        {
            var slot = Btn("Choice" + (i + 1), chosen, selector.OnClick_RemoveCar);
            // Until a script makes them interactable, Click answers that these slots can't be
            // pressed now.
            slot.interactable = false;
            s.ChoiseCarButtons.Add(slot);
            s.ChoiseCarImages.Add(Add<Image>("Icon", slot.transform));
            s.ChooseCarRatings.Add(Label("Stars", Obj("Badge", slot.transform, false).transform));
        }

        s.DownBar = Obj("DownBar", briefing.transform);
        s.StartButton = Btn("Start", s.DownBar.transform, null);
        s.StartText = Label("Label", s.StartButton.transform, "Start for fuel");
        s.StartPrice = Label("Price", s.StartButton.transform);
        s.SwitchButton = Btn("Switch", s.DownBar.transform, null);
        s.SwitchText = Label("Label", s.SwitchButton.transform);
        s.SwitchCoin = Add<Image>("Coin", s.SwitchButton.transform);
        s.ProgressBar = Obj("ProgressBar", briefing.transform, false);
        s.TimeInProgress = Label("TimeLeft", s.ProgressBar.transform);
        // Skip starts inactive, unlike Start and Switch.
        s.SkipButton = Btn("Skip", briefing.transform, null, false);
        s.SkipText = Label("Label", s.SkipButton.transform);
        s.SkipPrice = Label("Price", s.SkipButton.transform);
        s.SkipCoin = Add<Image>("Coin", s.SkipButton.transform);
        return briefing;
    }
}
