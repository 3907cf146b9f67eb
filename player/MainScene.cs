/*
 * Rebuilds the main scene's objects in code so that the game's scripts find every reference they
 * expect. Build first creates one object of each script and a hidden root of prefabs. It then runs
 * Fill on every component, and Fill asks Make for a value for each empty serialized field. Make
 * reuses what already exists: script instances through components, prefabs by field name, and
 * shared canvases by name. Anything else becomes a new child object or UI component. The
 * components and prefabs dictionaries must be complete before any Fill, because Make reads them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds "main_scene" as the editor's scene holds it: one object of each game script (MainScript,
/// Controller and Connection together on "Game"), a child object for each UI field they name,
/// one canvas object behind a Controller canvas field and the screen's own field, and the
/// prefabs.
/// </summary>
public static class MainScene
{
    /// <summary>
    /// The order matters: Build puts the first three scripts on "Game" and gives each of the rest
    /// its own child.
    /// </summary>
    static readonly Type[] scripts =
    {
        typeof(MainScript), typeof(Controller), typeof(Connection), typeof(GameScript), typeof(PlotScript),
        typeof(Advertisements), typeof(Updater), typeof(FacebookScript), typeof(BackgroundGyroscope),
        typeof(LoginScreenController), typeof(LoginSelectScreenController), typeof(LoadingScreenController),
        typeof(MenuScreenController), typeof(OptionsScreenController), typeof(RankingScreenController),
        typeof(ResultScreenController), typeof(RegisterScreenController), typeof(GameScreenController),
        typeof(UpdateScreenController), typeof(LocalizationController), typeof(PopupWindow), typeof(InfoBarController)
    };

    // A screen's own canvas field, and the Controller field of the same canvas.
    static readonly Dictionary<string, string> screenCanvases = new Dictionary<string, string>
    {
        { "LoginScreenController.canvas", "loginCanvas" },
        { "MenuScreenController.canvas", "mainMenuCanvas" },
        { "RankingScreenController.canvas", "rankingCanvas" },
        { "RegisterScreenController.registerCanvasGameObject", "registerCanvas" },
        { "ResultScreenController.resultScreenCanvas", "scoreCanvas" },
        { "ResultScreenController.fillDataCanvas", "fillDataCanvas" },
        { "ResultScreenController.trialUserCanvas", "registerTrialUserCanvas" }
    };

    // Shown only when the game opens them.
    static readonly string[] hidden = { "LoadingScreenController.canvas", "LoadingScreenController.wifiAnimation", "PopupWindow.windowPanel" };

    /// <summary>
    /// Each script type maps to its single instance, so every field of that type on any owner gets
    /// the same object.
    /// </summary>
    static Dictionary<Type, Component> components;
    static Dictionary<string, GameObject> canvases;
    static Dictionary<string, GameObject> prefabs;

    /// <summary>
    /// The loading scene (LoadingScreen, which loads "main_scene") and the main scene.
    /// </summary>
    public static void Register()
    {
        // The loading scene is just one object that carries LoadingScreen.
        SceneManager.Register("loading_scene", () => new GameObject("Loading").AddComponent<LoadingScreen>());
        SceneManager.Register("main_scene", Build);
    }

    static void Build()
    {
        // The dictionaries are fresh on each build, so a second load of main_scene shares nothing
        // with the first.
        components = new Dictionary<Type, Component>();
        canvases = new Dictionary<string, GameObject>();
        GameObject game = new GameObject("Game");
        new GameObject("Main Camera").AddComponent<Camera>();
        foreach (Type script in scripts)
        {
            // Count is 0, 1 and 2 while the first three scripts are added, so those three share
            // "Game".
            GameObject owner = components.Count < 3 ? game : Child(game, script.Name);
            components[script] = owner.AddComponent(script);
        }
        // Make returns an owner's existing component, so a LineRenderer field on PlotScript would
        // get this component rather than a new child.
        components[typeof(PlotScript)].gameObject.AddComponent<LineRenderer>();

        GameObject prefabRoot = new GameObject("Prefabs");
        // Inactive, so the templates stay out of the live scene.
        prefabRoot.SetActive(false);
        GameObject orderButton = Prefab(prefabRoot, "OrderButton", typeof(OrderController), new Vector2(200, 60));
        OrderController order = orderButton.GetComponent<OrderController>();
        // These fields are set here, and Fill skips fields that are not null, so it keeps them.
        order.captition = Child(orderButton, "Captition").AddComponent<Text>();
        order.defaultColor = Color.white;
        order.profitColor = new Color(0.6f, 1, 0.6f);
        order.lossColor = new Color(1, 0.6f, 0.6f);
        GameObject scoreRecord = Prefab(prefabRoot, "ScoreRecord", typeof(ScoreRecordLabel), new Vector2(600, 40));
        // Keyed by field name, so a GameObject field with one of these names gets the prefab,
        // whichever script holds it.
        prefabs = new Dictionary<string, GameObject>
        {
            { "transactionPrefab", orderButton },
            { "scoreRecordPrefab", scoreRecord },
            { "transactionLineBuyPrefab", Child(prefabRoot, "BuyLine") },
            { "transactionLineSellPrefab", Child(prefabRoot, "SellLine") }
        };

        foreach (Component component in components.Values.ToList())
        {
            Fill(component);
        }
        // The prefab scripts are not in components, so they are filled separately, and their UI
        // fields become children of the prefab.
        Fill(order);
        Fill(scoreRecord.GetComponent<ScoreRecordLabel>());
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        // worldPositionStays false keeps the child's local transform as created.
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    static GameObject Prefab(GameObject root, string name, Type script, Vector2 size)
    {
        GameObject prefab = Child(root, name);
        ((RectTransform)prefab.transform).sizeDelta = size;
        prefab.AddComponent<Image>();
        prefab.AddComponent<Button>();
        prefab.AddComponent(script);
        return prefab;
    }

    /// <summary>
    /// Fills every serialized field left empty, as the editor's references would.
    /// </summary>
    static void Fill(Component component)
    {
        // Climbs the base types while they belong to the game's assembly, so fields of Unity's own
        // classes are never touched.
        for (Type type = component.GetType(); type.Assembly == typeof(MainScript).Assembly; type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Only fields the editor would serialize, and only null ones; values already set
                // and value-type fields are left alone.
                if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && field.GetValue(component) == null)
                {
                    object value = Make(component, field);
                    if (value != null)
                    {
                        field.SetValue(component, value);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Cases are tried in order: list, shared script, prefab, canvas, plain object, then a
    /// component of the owner or a new UI child.
    /// </summary>
    static object Make(Component owner, FieldInfo field)
    {
        Type type = field.FieldType;
        string key = owner.GetType().Name + "." + field.Name;
        Component shared;
        GameObject prefab;
        string canvas;
        if (type == typeof(List<GameObject>))
        {
            return new List<GameObject>();
        }
        if (components.TryGetValue(type, out shared))
        {
            return shared;
        }
        if (type == typeof(GameObject))
        {
            if (prefabs.TryGetValue(field.Name, out prefab))
            {
                return prefab;
            }
            // The assignment inside the condition sets canvas to the field's own name for
            // Controller's *Canvas fields. MenuScreenController.canvas and
            // Controller.mainMenuCanvas therefore both map to "mainMenuCanvas" and get one shared
            // object.
            if (screenCanvases.TryGetValue(key, out canvas) || (owner is Controller && field.Name.EndsWith("Canvas") && (canvas = field.Name) != null))
            {
                if (!canvases.ContainsKey(canvas))
                {
                    // Every canvas hangs inactive under MainScript's object until the game shows
                    // it.
                    canvases[canvas] = Child(components[typeof(MainScript)].gameObject, canvas);
                    canvases[canvas].SetActive(false);
                }
                return canvases[canvas];
            }
            GameObject made = Child(owner.gameObject, field.Name);
            // Other plain objects start active, except those listed in hidden.
            made.SetActive(!hidden.Contains(key));
            return made;
        }
        if (!typeof(Component).IsAssignableFrom(type))
        {
            // Strings and other non-component types stay null.
            return null;
        }
        Component own = owner.GetComponent(type);
        // Every object has a Transform, so a transform-typed field falls through to a child rather
        // than the owner's own transform.
        if (own != null && !(own is Transform))
        {
            return own;
        }
        GameObject child = Child(owner.gameObject, field.Name);
        if (type == typeof(RectTransform))
        {
            return child.transform;
        }
        Component ui = child.AddComponent(type);
        if (ui is InputField)
        {
            ((InputField)ui).placeholder = Child(child, "Placeholder").AddComponent<Text>();
        }
        if (ui is Selectable)
        {
            ((Selectable)ui).targetGraphic = child.AddComponent<Image>();
        }
        if (ui is ScrollRect)
        {
            ((ScrollRect)ui).content = (RectTransform)Child(child, "Content").transform;
        }
        return ui;
    }
}
