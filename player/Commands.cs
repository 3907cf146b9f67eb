/*
 * Turns one typed line into a tap on the running scene. Run matches the line with a regular
 * expression, looks the type name up in the game's assembly, picks one of the scene's objects of
 * that type, and then either prints it, calls a method on it, or sets one of its UI fields. Before
 * a handler runs, handlerButtons names the button to check, and Refuses stops the call while that
 * button is locked or hidden. After a field is set, changeHandlers names the handler to call.
 * Screen is separate from Run: it reads the Controller and builds the text summary that is printed
 * between commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Typed commands standing for the player's taps, one a line:
///   Type.Method [args]   calls a handler on the scene's component of that type; Type#N.Method
///                        picks the N-th (from 1) where there are several
///   Type.field text      types into an InputField (a Toggle takes on/off, a Dropdown an index)
///   Type                 prints the component's texts, fields, buttons, toggles and dropdowns
/// While the on-screen keyboard is open, a line is typed into it. A button or field that the
/// game locks or hides refuses its command.
/// </summary>
public static class Commands
{
    // The handler the scene binds to a field's change.
    static readonly Dictionary<string, string> changeHandlers = new Dictionary<string, string>
    {
        { "OptionsScreenController.languageDropdown", "OnLanguageChange" },
        { "OptionsScreenController.emailInputField", "OnEmailChange" },
        { "RegisterScreenController.registerToggle", "OnToggleCheck" }
    };

    // The button the scene binds to a handler, where the game locks or hides it.
    static readonly Dictionary<string, string> handlerButtons = new Dictionary<string, string>
    {
        { "GameScreenController.OnBuyButton", "buyButton" },
        { "GameScreenController.OnSellButton", "sellButton" },
        { "RegisterScreenController.OnRegisterConfirm", "registerConfirmButton" },
        { "ResultScreenController.OnWatchAnAddButtonClick", "watchAnAdButton" },
        { "OptionsScreenController.OnResendPhoneConfirmationButton", "resendPhoneConfirmationButton" },
        { "OptionsScreenController.OnResendEmailConfirmationButton", "resendEmailConfirmationButton" },
        { "OptionsScreenController.OnGetEmailFromFacebookButton", "getEmailFromFacebookButton" },
        { "OptionsScreenController.OnGetFirstNameFromFacebookButton", "getFirstNameFromFacebookButton" },
        { "OptionsScreenController.OnGetLastNameFromFacebookButton", "getLastNameFromFacebookButton" },
        { "OptionsScreenController.OnConnectWithFacebookButton", "connectWithFacebookButton" },
        { "MenuScreenController.OnOptionsButtonClick", "optionsButton" },
        { "MenuScreenController.OnRegisterButtonClick", "registerButton" },
        { "OrderController.OnButtonClick", "button" }
    };

    /// <summary>
    /// Instance members, public or not, so private handlers and private serialized fields can be
    /// reached; static members are never matched.
    /// </summary>
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    public static void Run(string line)
    {
        // While a keyboard is open, the whole untrimmed line goes to it and nothing is parsed.
        if (TouchScreenKeyboard.Current != null)
        {
            TouchScreenKeyboard.Current.Submit(line);
            return;
        }
        // For "GameScreenController#2.OnBuyButton 10 x" the groups are GameScreenController, 2,
        // OnBuyButton and "10 x"; for a bare "Type", groups 2 to 4 fail and their Value is empty.
        // Only undotted names match, so only types without a namespace can be found.
        Match match = Regex.Match(line.Trim(), @"^(\w+)(?:#(\d+))?(?:\.(\w+))?(?:\s+(.*))?$");
        // Assembly.GetType returns null for an unknown name, so unknown types get the same usage
        // line as unparsable input.
        Type type = match.Success ? typeof(MainScript).Assembly.GetType(match.Groups[1].Value) : null;
        if (type == null)
        {
            Console.WriteLine("? Type.Method [args] | Type.field text | Type");
            return;
        }
        UnityEngine.Object[] found = UnityEngine.Object.FindObjectsOfType(type);
        // #N counts from 1, and no #N means the first object; #0 becomes -1 and is rejected below.
        int index = match.Groups[2].Success ? int.Parse(match.Groups[2].Value) - 1 : 0;
        if (index < 0 || index >= found.Length)
        {
            // Everything before the first dot is echoed back, so "Menu#3.X" prints "No Menu#3 in
            // the scene."
            Console.WriteLine("No " + line.Split('.')[0] + " in the scene.");
            return;
        }
        Component component = (Component)found[index];
        string member = match.Groups[3].Value;
        string argument = match.Groups[4].Value;
        try
        {
            if (member.Length == 0)
            {
                Print(component);
            }
            else if (type.GetMethod(member, Members) != null)
            {
                string button;
                // Only handlers listed in handlerButtons are checked; the named field is read as a
                // Selectable, and all other handlers run unchecked.
                if (handlerButtons.TryGetValue(type.Name + "." + member, out button) && Refuses(Field<Selectable>(component, button), button))
                {
                    return;
                }
                Call(component, member, argument);
            }
            else
            {
                // A member that is neither a method nor a field gives a null FieldInfo; the
                // exception this raises is printed by the catch below.
                TypeInto(component, type.GetField(member, Members), argument);
            }
        }
        catch (Exception e)
        {
            // Reflection's Invoke wraps a handler's exception in TargetInvocationException, so the
            // inner message is the handler's own.
            Console.WriteLine((e.InnerException ?? e).Message);
        }
    }

    static void Call(Component component, string name, string argument)
    {
        MethodInfo method = component.GetType().GetMethod(name, Members);
        ParameterInfo[] parameters = method.GetParameters();
        // The split stops at the parameter count, so the last parameter takes the rest with its
        // spaces: for (int, string), "3 hello world" becomes 3 and "hello world". Max(..., 1)
        // keeps a zero-parameter method from splitting with a count of 0.
        string[] words = argument.Length == 0 ? new string[0] : argument.Split(new[] { ' ' }, Math.Max(parameters.Length, 1));
        object[] values = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
        {
            // When words run out, the remaining parameters take their declared default values.
            values[i] = i < words.Length ? Convert(words[i], parameters[i].ParameterType) : parameters[i].DefaultValue;
        }
        object result = method.Invoke(component, values);
        // Invoking a coroutine method only creates its IEnumerator, so it must be started for its
        // body to run.
        if (result is System.Collections.IEnumerator)
        {
            ((MonoBehaviour)component).StartCoroutine((System.Collections.IEnumerator)result);
        }
    }

    /// <summary>
    /// Any word other than exactly "on" or "true" gives false. Other types are parsed with the
    /// invariant culture, so "1.5" reads the same on every machine.
    /// </summary>
    static object Convert(string word, Type type)
    {
        if (type == typeof(bool))
        {
            return word == "on" || word == "true";
        }
        return System.Convert.ChangeType(word, type, System.Globalization.CultureInfo.InvariantCulture);
    }

    static void TypeInto(Component component, FieldInfo field, string text)
    {
        object target = field.GetValue(component);
        // Locked or hidden controls are refused before anything is changed.
        if (target is Selectable && Refuses((Selectable)target, field.Name))
        {
            return;
        }
        if (target is InputField)
        {
            ((InputField)target).text = text;
        }
        else if (target is Toggle)
        {
            ((Toggle)target).isOn = text == "on";
        }
        else if (target is Dropdown)
        {
            ((Dropdown)target).value = int.Parse(text);
        }
        else
        {
            // Run catches this and prints it.
            throw new ArgumentException(field.Name + " takes no typing.");
        }
        string handler;
        if (changeHandlers.TryGetValue(component.GetType().Name + "." + field.Name, out handler))
        {
            // The handler gets an empty argument, so each of its parameters takes its default
            // value.
            Call(component, handler, string.Empty);
        }
    }

    static void Print(Component component)
    {
        Console.WriteLine(component.GetType().Name + ":");
        // Walks up from the concrete type to just below MonoBehaviour, so fields of intermediate
        // base classes are printed too. DeclaredOnly keeps each field from being listed twice.
        for (Type type = component.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
        {
            foreach (FieldInfo field in type.GetFields(Members | BindingFlags.DeclaredOnly))
            {
                Component value = field.GetValue(component) as Component;
                // Non-component and null fields give null here and are skipped.
                string shown = Describe(value);
                if (shown != null)
                {
                    Console.WriteLine("  " + field.Name + ": " + shown + (value.gameObject.activeInHierarchy ? string.Empty : " [hidden]"));
                }
            }
        }
    }

    static string Describe(Component value)
    {
        if (value is Text)
        {
            return "\"" + ((Text)value).text + "\"";
        }
        if (value is InputField)
        {
            InputField input = (InputField)value;
            return "\"" + input.text + "\" (" + ((Text)input.placeholder).text + ")" + Locked(input);
        }
        if (value is Toggle)
        {
            return (((Toggle)value).isOn ? "on" : "off") + Locked((Selectable)value);
        }
        if (value is Dropdown)
        {
            Dropdown dropdown = (Dropdown)value;
            // With options A, B and C and value 1, this prints "A | *B | C".
            return string.Join(" | ", dropdown.options.Select((o, i) => (i == dropdown.value ? "*" : string.Empty) + o.text)) + Locked(dropdown);
        }
        if (value is Button)
        {
            return "button" + Locked((Selectable)value);
        }
        return null;
    }

    static bool Refuses(Selectable selectable, string name)
    {
        if (selectable.interactable && selectable.gameObject.activeInHierarchy)
        {
            return false;
        }
        // An inactive object is reported as hidden even when it is also locked.
        Console.WriteLine(name + " is " + (selectable.gameObject.activeInHierarchy ? "locked" : "hidden") + ".");
        return true;
    }

    static string Locked(Selectable selectable)
    {
        return selectable.interactable ? string.Empty : " [locked]";
    }

    /// <summary>
    /// The current screen, what the game screen shows, the loading overlay and an open popup.
    /// </summary>
    public static string Screen()
    {
        // Find returns null until main_scene has built "Game", which prints as loading.
        GameObject game = GameObject.Find("Game");
        if (game == null)
        {
            return "[loading]\n";
        }
        Controller controller = game.GetComponent<Controller>();
        // The chart is checked before the ranking, and the ranking before the result; screens
        // other than the game screen get no suffix.
        string shows = controller.CurrentScreen != ScreenType.GameScreen ? string.Empty
            : controller.gameCanvas.activeSelf ? " (chart)" : controller.rankingCanvas.activeSelf ? " (ranking)" : controller.scoreCanvas.activeSelf ? " (result)" : string.Empty;
        // While the welcome canvas is up it replaces the screen name, e.g. "[screen] Welcome"
        // instead of "[screen] GameScreen (chart)".
        string screen = "[screen] " + (controller.welcomeCanvas.activeSelf ? "Welcome" : controller.CurrentScreen + shows) + "\n";
        if (controller.loadingScreenController.IsActive())
        {
            screen += "[overlay] " + Field<Text>(controller.loadingScreenController, "actionText").text + "\n";
        }
        if (controller.popupWindow.windowPanel.activeSelf)
        {
            screen += "[popup] " + controller.popupWindow.header.text + ": " + controller.popupWindow.content.text + "\n";
        }
        // Each part ends in a newline, so the caller can write the whole string at once.
        return screen;
    }

    /// <summary>
    /// Reads a field by name through reflection, including private ones; an unknown name gives a
    /// null FieldInfo and throws.
    /// </summary>
    static T Field<T>(Component component, string name)
    {
        return (T)component.GetType().GetField(name, Members).GetValue(component);
    }
}
