// The start: does the engine's part for the game's scene (builds it, runs the frames) and passes on
// the player's taps, clicks and typing, one command a line from standard input; after each command it
// prints what a player would see change.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sends each command line to the scene, then prints only the view entries that are new or changed
/// since the previous print.
/// </summary>
public static class Program
{
    static Dictionary<string, string> seen;

    public static void Main(string[] args)
    {
        // The argument after --platform must name a RuntimePlatform member; an unknown name makes
        // Enum.Parse throw, and a flag given last makes the index read throw.
        int platform = Array.IndexOf(args, "--platform");
        if (platform >= 0)
            Application.platform = Enum.Parse<RuntimePlatform>(args[platform + 1]);
        Start();
        string line;
        while (!EngineLoop.HasQuit && (line = Console.ReadLine()) != null)
            if (line.Trim() != "")
                Run(line.Trim());
    }

    // The scene wakes and runs its first frame.
    public static void Start()
    {
        Scene.Build();
        EngineLoop.Load();
        // The first snapshot is taken before any frame and without the state key, so the first
        // Show prints the state and whatever the first frame changed.
        seen = View();
        seen.Remove("state");
        EngineLoop.Frame();
        Show();
    }

    /// <summary>
    /// A failing command prints its exception message, yet Show still runs, so changes made before
    /// the failure are reported.
    /// </summary>
    public static void Run(string line)
    {
        try
        {
            Do(line);
        }
        catch (Exception e)
        {
            Console.WriteLine(e.Message);
        }
        Show();
    }

    static GameObject Need(string name) => Scene.Find(name) ?? throw new Exception("no object " + name);

    static void Do(string line)
    {
        string[] words = line.Split(' ', 2);
        string rest = words.Length > 1 ? words[1] : "";
        string[] two = rest.Split(' ', 2);
        switch (words[0])
        {
            case "tap":
                EngineLoop.Frame(true);
                break;
            case "wait":
                // Runs one frame fewer than the rounded seconds divided by deltaTime, since Do
                // adds one frame after the switch; with a deltaTime of 0.02, wait 1 runs 49 here
                // plus that one.
                for (int frames = (int)Math.Round(float.Parse(rest, CultureInfo.InvariantCulture) / Time.deltaTime); frames > 1; frames--)
                    EngineLoop.Frame();
                break;
            case "click":
                Click(two[0], two.Length > 1 ? two[1] : null);
                break;
            case "type":
                // With an active on-screen keyboard the text goes to the keyboard and the first
                // word is skipped; otherwise the first word names the object whose InputField gets
                // the text.
                if (TouchScreenKeyboard.Opened?.active == true)
                    TouchScreenKeyboard.Opened.text = two[1];
                else
                    Need(two[0]).GetComponent<InputField>().text = two[1];
                break;
            case "done":
                TouchScreenKeyboard.Opened.active = false;
                TouchScreenKeyboard.Opened.done = true;
                break;
            case "toggle":
                Toggle toggle = Need(rest).GetComponent<Toggle>();
                toggle.isOn = !toggle.isOn;
                break;
            case "hit":
                GameObject first = Need(two[0]), second = Need(two[1]);
                // Both objects must be active in the hierarchy; the error names the second object
                // only when the first one is active.
                if (!first.activeInHierarchy || !second.activeInHierarchy)
                    throw new Exception("no contact: " + (first.activeInHierarchy ? second : first).name + " is off");
                Hit(first, second);
                Hit(second, first);
                break;
            case "hide":
            case "show":
                Need(rest).SendMessage(words[0] == "hide" ? "OnBecameInvisible" : "OnBecameVisible");
                break;
            default:
                throw new Exception("unknown command: " + line);
        }
        // Only a command that completes reaches this frame; one that throws skips it.
        EngineLoop.Frame();
    }

    // The physics reports a contact to the scripts of the collider's object and of its parents up to
    // the one with the rigidbody, as the engine does.
    static void Hit(GameObject target, GameObject other)
    {
        // Starts at the target itself and stops after the first object with a Rigidbody2D, or
        // after the root if none has one.
        for (GameObject part = target; part != null; part = part.transform.parent?.gameObject)
        {
            part.SendMessage("OnTriggerEnter2D", other.GetComponent<Collider2D>());
            if (part.GetComponent<Rigidbody2D>() != null)
                break;
        }
    }

    // What a UI button's On Click does: a public method of the scene's component, with text, number,
    // enum or object-name arguments.
    static void Click(string target, string arguments)
    {
        // The first dot-separated part names the component type and the last part names the
        // method, and any middle parts are ignored; the first match in EngineLoop.Objects order
        // wins.
        string[] names = target.Split('.');
        Component component = EngineLoop.Objects.SelectMany(o => o.Components).FirstOrDefault(c => c.GetType().Name == names[0])
            ?? throw new Exception("no component " + names[0]);
        MethodInfo method = component.GetType().GetMethod(names[names.Length - 1]) ?? throw new Exception("no method " + target);
        ParameterInfo[] parameters = method.GetParameters();
        // Gives at most one part per parameter, so the last part keeps its spaces: for (int,
        // string), "3 two words" gives 3 and "two words". Math.Max makes text after a
        // parameterless method an error instead of dropping it.
        string[] values = arguments?.Split(' ', Math.Max(1, parameters.Length)) ?? new string[0];
        if (values.Length != parameters.Length)
            throw new Exception(target + " takes " + parameters.Length + " arguments");
        object[] args = parameters.Select((parameter, i) => Argument(parameter.ParameterType, values[i])).ToArray();
        // DoNotWrapExceptions lets the method's own exception reach Run, which prints its message
        // rather than the message of a TargetInvocationException.
        method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, args, null);
    }

    /// <summary>
    /// Enums parse by member name, GameObjects and Components resolve by object path (the object's
    /// first component of that type), and other types convert with the invariant culture, so a
    /// float is written 1.5.
    /// </summary>
    static object Argument(Type type, string value) =>
        type == typeof(string) ? value
        : type.IsEnum ? Enum.Parse(type, value)
        : type == typeof(GameObject) ? Need(value)
        : typeof(Component).IsAssignableFrom(type) ? Need(value).Components.First(type.IsInstanceOfType)
        : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);

    static Dictionary<string, string> View()
    {
        var view = new Dictionary<string, string> { ["state"] = GameEvent.CurrentGameState.ToString() };
        foreach (GameObject gameObject in EngineLoop.Objects)
        {
            string path = Scene.Path(gameObject);
            // Uses activeSelf, not activeInHierarchy, so a child of an inactive parent still reads
            // on.
            view[path] = gameObject.activeSelf ? "on" : "off";
            foreach (Component part in gameObject.Components)
                if (part is Text text)
                    view[path + " text"] = text.text;
                else if (part is InputField field)
                    view[path + " text"] = field.text;
                else if (part is Slider slider)
                    view[path + " value"] = slider.value.ToString(CultureInfo.InvariantCulture);
                else if (part is Button button)
                    view[path + " interactable"] = button.interactable.ToString();
        }
        return view;
    }

    static void Show()
    {
        Dictionary<string, string> now = View();
        foreach (var pair in now)
            if (!seen.TryGetValue(pair.Key, out string old) || old != pair.Value)
                Console.WriteLine(pair.Key + ": " + pair.Value);
        seen = now;
    }
}
