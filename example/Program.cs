// The example host does the engine's part: it builds the level, runs its frames and plays input from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

// Load already runs its first frames, so this opening Print shows the level at rest.
Level.Load();
Level.Print();
string line;
while ((line = Console.ReadLine()) != null) {
    // Any word that fails to parse under the invariant culture becomes NaN, which keeps that line
    // from counting as a press.
    var numbers = Array.ConvertAll(line.Split(' ', StringSplitOptions.RemoveEmptyEntries),
        word => float.TryParse(word, CultureInfo.InvariantCulture, out var number) ? number : float.NaN);
    if (line.Trim() == "validate") Level.ClickValidate();
    else if (line.Trim() == "remove") Level.ClickRemove();
    else if (numbers.Length > 0 && numbers.Length % 2 == 0 && !Array.Exists(numbers, float.IsNaN)) Level.Press(numbers);
    else {
        Console.WriteLine($"I don't understand \"{line}\".");
        // Skipping Print means only a handled line reprints the state.
        continue;
    }

    Level.Print();
}

/// <summary>
/// The lists keep creation order, and the tests index them by it: items[3] is Source 2's first
/// item.
/// </summary>
public static class Level {
    public static List<Basket> baskets = new List<Basket>();
    public static List<PlaceableObjectsBasket> sourceBaskets = new List<PlaceableObjectsBasket>();
    public static List<PlaceableObject> items = new List<PlaceableObject>();
    private const int BasketLayer = 6, SourceBasketLayer = 7, ItemLayer = 8;

    public static void Load() {
        // Ending the scene first sends OnDestroy to the old behaviours, which drops GameManager's
        // static subscriptions, so a repeated Load leaves just one scene.
        Engine.EndScene();
        baskets.Clear();
        sourceBaskets.Clear();
        items.Clear();
        // Ten units up and pitched 90 degrees, the camera casts a screen point (x, y) straight
        // down onto world x, z.
        var camera = Make("Main Camera", null, new Vector3(0, 10, 0));
        camera.transform.localEulerAngles = new Vector3(90, 0, 0);
        camera.AddComponent<Camera>();
        var game = Make("Game", null);
        game.AddComponent<GameManager>();
        // Fields can be set after AddComponent because Awake and Start run only on the next frame.
        // This level number is the one that SetLevelComplete later reports.
        Serialize(game.AddComponent<UIManager>(), ("level", 1));
        Material transparent = new Material { name = "transparent" }, handles = new Material { name = "handles" };
        // SetValue applies no implicit conversion, hence the LayerMask casts: a boxed int would be
        // rejected for a LayerMask field.
        Serialize(game.AddComponent<ObjectRaycaster>(), ("basketMask", (LayerMask)(1 << BasketLayer)),
            ("placeableObjectsMask", (LayerMask)(1 << ItemLayer)),
            ("basketInUseTargetTransform", Make("Basket In Use Target", null).transform),
            ("opaquePlasticMaterial", new Material { name = "opaque" }), ("transparentPlasticMaterial", transparent),
            ("basketHandlesMaterial", handles));

        foreach (var (name, x) in new[] { ("Basket 1", -4f), ("Basket 2", 4f) }) {
            // Basket 1's box spans x -5.5 to -2.5 and z 4.5 to 7.5, so a press at (-4, 6) hits it.
            var basket = Make(name, null, new Vector3(x, 0, 6), BasketLayer, new Vector3(3, 2, 3));
            basket.GetComponent<BoxCollider>().center = new Vector3(0, 0.5f, 0);
            // Created first, the mesh is child 0, which is where the tests read the plastic
            // material.
            Make(name + " Mesh", basket).AddComponent<MeshRenderer>().materials = new[] { transparent, handles };
            // Cells of size 1 on a 3 by 3 grid sit at offsets -1, 0 and 1 on x and z.
            baskets.Add(Serialize(basket.AddComponent<Basket>(), ("width", 3), ("height", 3), ("size", 1f),
                ("maxHeight", 2), ("placeableObjectsParent", Make(name + " Items", basket).transform)));
        }

        var sources = Make("Placeable Objects Baskets", null);
        Serialize(sources.AddComponent<PlaceableObjectsBasketsParent>(),
            ("placeableObjectsBasketsMask", (LayerMask)(1 << SourceBasketLayer)));
        AddSource(sources, "Source 1", -4, new Vector3Int(1, 1, 1), new Vector3Int(1, 1, 1), new Vector3Int(1, 1, 1));
        AddSource(sources, "Source 2", 4, new Vector3Int(2, 1, 1), new Vector3Int(1, 2, 1));
        // The first of these frames sends Awake and Start to all the behaviours just added.
        RunHalfSecond();
    }

    // The button goes down at the first point and stays down for one frame at each point.
    public static void Press(params float[] points) {
        for (var i = 0; i + 1 < points.Length; i += 2) {
            Input.mousePosition = new Vector3(points[i], points[i + 1], 0);
            Input.buttonHeld = true;
            Engine.RunFrame();
        }

        Input.buttonHeld = false;
        RunHalfSecond();
    }

    public static void ClickValidate() {
        // GameManager.instance is set by Awake, so this needs a prior Load.
        GameManager.instance.ValidateBasketButtonCallback();
        RunHalfSecond();
    }

    public static void ClickRemove() {
        GameManager.instance.RemovePlaceableObjectButtonCallback();
        RunHalfSecond();
    }

    public static void Print() {
        var levelComplete = UIManager.IsGame() ? "" : ", level complete";
        Console.WriteLine("state: " + GameManager.instance.GetGameState() + levelComplete);
        foreach (var basket in baskets) Console.WriteLine(basket.gameObject.name + " " + basket.transform.position);
        foreach (var item in items)
            Console.WriteLine(item.gameObject.name + (item.IsSet() ? " set " : " unset ") + item.transform.position);
    }

    private static void RunHalfSecond() {
        // 0.5 / 0.02 gives 25 frames at the default step.
        for (var i = 0; i < 0.5f / Time.deltaTime; i++) Engine.RunFrame();
    }

    private static void AddSource(GameObject parent, string name, float x, params Vector3Int[] sizes) {
        var source = Make(name, parent, new Vector3(x, 0, -6), SourceBasketLayer, new Vector3(4, 1, 2));
        var holder = Make(name + " Items", source);
        for (var i = 0; i < sizes.Length; i++)
            items.Add(Serialize(Make(name + " Item " + (i + 1), holder, new Vector3(i * 1.5f - 1.5f, 0.5f, 0),
                ItemLayer, sizes[i]).AddComponent<PlaceableObject>(), ("size", sizes[i])));
        var sourceBasket = source.AddComponent<PlaceableObjectsBasket>();
        sourceBaskets.Add(Serialize(sourceBasket, ("placeableObjectsParent", holder.transform)));
    }

    private static GameObject Make(string name, GameObject parent, Vector3 localPosition = default, int layer = 0,
        Vector3? colliderSize = null) {
        var gameObject = new GameObject(name) { layer = layer };
        // Parenting must come before the local position. SetParent keeps the world pose, so a new
        // child of Basket 1 first gets local (4, 0, -6), and the next line then overwrites that.
        gameObject.transform.SetParent(parent?.transform);
        gameObject.transform.localPosition = localPosition;
        if (colliderSize != null) gameObject.AddComponent<BoxCollider>().size = colliderSize.Value;
        return gameObject;
    }

    // Sets serialized fields, private ones included, by name, as the engine's scene loader does.
    private static T Serialize<T>(T component, params (string field, object value)[] fields) {
        // Only non-public instance fields declared on T itself are found. A wrong name gives a
        // null FieldInfo and so a NullReferenceException.
        foreach (var (field, value) in fields)
            typeof(T).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);
        return component;
    }
}
