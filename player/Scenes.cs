// The scenes as the scene files would hold them: objects, names, tags, serialized fields, button
// wiring and the joker prefab, built into the engine stand-in's build list.
using System.Reflection;
using TMPro;
using Unity.Netcode;
using Unity.Netcode.Transports.UTP;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// The order sets the scene indices: Menu is 0, which Program loads first, and LoadScene by
    /// name looks up its index in this list. Clearing first stops a second call from adding the
    /// scenes twice.
    /// </summary>
    public static void Register()
    {
        SceneManager.buildList.Clear();
        SceneManager.buildList.Add(("Menu", BuildMenu));
        SceneManager.buildList.Add(("Rooms", BuildRooms));
        SceneManager.buildList.Add(("Game", BuildGame));
    }

    private static void BuildMenu()
    {
        // Canvas is a root. Background is tagged so that Look prints its offsets. The Menu and
        // Multiplayer panels hang under Background, the second one 960 units to the right.
        Transform background = Ui("Background", Ui("Canvas", null), 0, 0, "Background");
        Menu menu = Ui("MenuPanel", background, 0, 0, "Menu").gameObject.AddComponent<Menu>();
        Multiplayer multiplayer = Ui("MultiplayerPanel", background, 960, 0, "Multiplayer").gameObject.AddComponent<Multiplayer>();
        // Each button calls the named method of its panel's script through its onClick listener.
        Click("Multiplayer", menu.transform, 0, 100, menu.Multiplayer);
        Click("Quit", menu.transform, 0, -100, menu.QuitGame);
        Click("Return", multiplayer.transform, 0, -100, multiplayer.Return);
        Click("Rooms", multiplayer.transform, 0, 100, multiplayer.RoomCreator);
    }

    private static void BuildRooms()
    {
        // The NetworkManager's Awake marks this object as kept, so it survives later scene loads.
        new GameObject("NetworkManager", typeof(NetworkManager), typeof(UnityTransport));
        RoomCreator rooms = new GameObject("RoomCreator").AddComponent<RoomCreator>();
        RectTransform background = (RectTransform)Ui("Background", Ui("Canvas", null), 0, 0, "Background");
        // Setting each offset to (0, -960) moves localPosition by half of each change, so together
        // they move Background down by 960. ChooseRoom, at y 960, then sits at world y 0, and Room
        // lands at -960.
        background.offsetMin = background.offsetMax = new Vector2(0, -960);
        Transform choose = Ui("ChooseRoom", background, 0, 960);
        Click("Create", choose, 0, 200, rooms.CreateRoom);
        TMP_InputField field = Ui("CodeField", choose, 0, 0).gameObject.AddComponent<TMP_InputField>();
        // Setting the field's text, as the type command does, calls OnInputValueChange with the
        // new text.
        field.onValueChanged.AddListener(rooms.OnInputValueChange);
        Click("Join", choose, 0, -100, rooms.JoinRoom);
        Transform room = Ui("Room", background, 0, 0);
        // These calls write private instance fields of RoomCreator by name. If no such field
        // exists, GetField returns null and SetValue throws a NullReferenceException, so each name
        // must match a field of the script.
        Set(rooms, "codeInputField", field);
        Set(rooms, "codeInput", Text("CodeInput", field.transform, 0, 0));
        Set(rooms, "errorText", Text("Error", choose, 0, -200));
        Set(rooms, "code", Text("Code", room, 0, 300));
        Set(rooms, "hostText", Text("Host", room, -300, 100));
        Set(rooms, "guestText", Text("Guest", room, 300, 100));
        // Start and Kick begin at scale 0, hidden from Look and from the click command. The script
        // receives their Transforms.
        Set(rooms, "startButton", Hidden(Click("Start", room, -150, -100, rooms.StartGame)).transform);
        Set(rooms, "kickButton", Hidden(Click("Kick", room, 150, -100, rooms.KickPlayer)).transform);
        // Quit is built with no listener, because Click skips a null action.
        Button quit = Click("Quit", room, 0, -300, null);
        Set(rooms, "quitButton", quit);
        Set(rooms, "quit", quit.GetComponentInChildren<TextMeshProUGUI>());
    }

    private static void BuildGame()
    {
        Transform canvas = Ui("Canvas", null);
        // handInfo is a public field, so it is assigned directly instead of through Set.
        GameManager manager = new GameObject("GameManager").AddComponent<GameManager>();
        manager.handInfo = Ui("HandInfo", canvas, 0, -400).gameObject;
        // The shop panel starts 1600 units to the right, and it carries a Mover alongside the Shop
        // script.
        Transform panel = Ui("ShopPanel", canvas, 1600, 0);
        panel.gameObject.AddComponent<Mover>();
        Shop shop = panel.gameObject.AddComponent<Shop>();
        Click("Shop", canvas, 800, -400, shop.AwakeShop);
        Set(shop, "gameManager", manager);
        Set(shop, "jokerPrefab", JokerPrefab());
        // The three buy buttons sit 96.7 units apart, each with its price text 30 units above it.
        Set(shop, "leftBuyButton", Click("Left", panel, -96.7f, -100, shop.leftBuyButtonClick));
        Set(shop, "middleBuyButton", Click("Middle", panel, 0, -100, shop.middleBuyButtonClick));
        Set(shop, "rightBuyButton", Click("Right", panel, 96.7f, -100, shop.rightBuyButtonClick));
        Set(shop, "leftPrice", Text("LeftPrice", panel, -96.7f, -70));
        Set(shop, "middlePrice", Text("MiddlePrice", panel, 0, -70));
        Set(shop, "rightPrice", Text("RightPrice", panel, 96.7f, -70));
        Click("Close", panel, 0, -200, shop.closeShop);
    }

    /// <summary>The joker card prefab: image, title, and the four hint panels hidden at scale 0.</summary>
    private static GameObject JokerPrefab()
    {
        GameObject joker = new GameObject("Joker", typeof(RectTransform), typeof(RawImage), typeof(Joker), typeof(Mover));
        Text("Title", joker.transform, 0, 40).gameObject.tag = "tytul";
        foreach (string place in new[] { "top", "left", "middle", "right" })
        {
            // Each hint is tagged with its place and starts at scale 0, so the hint and its texts
            // stay hidden until it is scaled up.
            Transform hint = Hidden(Ui("Hint" + place, joker.transform, 0, 120, place));
            Text("Description", hint, 0, 0).gameObject.tag = "opis";
            Text("Lifetime", hint, 0, -30).gameObject.tag = "zycie";
        }
        // Removing the card from the engine's object list keeps it out of Look, Find and the frame
        // loop. Instantiate clones it, children included, back into the scene.
        Engine.Remove(joker);
        return joker;
    }

    /// <summary>
    /// Every UI object gets a RectTransform, and a null parent makes it a root. The position is set
    /// after parenting, so x and y are relative to the parent.
    /// </summary>
    private static Transform Ui(string name, Transform parent, float x = 0, float y = 0, string tag = "Untagged")
    {
        GameObject go = new GameObject(name, typeof(RectTransform)) { tag = tag };
        go.transform.SetParent(parent);
        go.transform.localPosition = new Vector3(x, y, 0);
        return go.transform;
    }

    private static TextMeshProUGUI Text(string name, Transform parent, float x, float y) =>
        Ui(name, parent, x, y).gameObject.AddComponent<TextMeshProUGUI>();

    /// <summary>A button with its label as a child text, calling onClick when clicked.</summary>
    private static Button Click(string name, Transform parent, float x, float y, UnityAction onClick)
    {
        Button button = Ui(name, parent, x, y).gameObject.AddComponent<Button>();
        // The label is a child text named after the button with "Label" appended, and it reads the
        // button's name, so Look shows that name in quotes on the line below.
        Text(name + "Label", button.transform, 0, 0).text = name;
        if (onClick != null) { button.onClick.AddListener(onClick); }
        return button;
    }

    /// <summary>
    /// Scale 0 is the only way to hide something here: Engine.Shown then rejects the object and all
    /// its children.
    /// </summary>
    private static T Hidden<T>(T c) where T : Component
    {
        c.transform.localScale = new Vector3(0, 0, 0);
        return c;
    }

    /// <summary>
    /// Only non-public instance fields are found, so a public field or a property with that name is
    /// not.
    /// </summary>
    private static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
}
