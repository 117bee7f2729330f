// The start: does the engine's part. It loads the main scene, runs a frame, then reads typed commands from
// Console.In until quit, end of input or Application.Quit, running one frame after each command.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Binding flags Resolve uses for properties and FieldOf uses for fields, so typed targets can
    /// reach private members of components.
    /// </summary>
    const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>
    /// Every type in the assemblies of Program, TrainerMgr and GameObject, in that order. Resolve
    /// searches it for a component type matching a target's first segment, and the first match by
    /// simple name wins.
    /// </summary>
    static readonly Type[] Types = new[] { typeof(Program), typeof(TrainerMgr), typeof(GameObject) }
        .SelectMany(t => t.Assembly.GetTypes()).ToArray();

    /// <summary>
    /// The input field left active by the focus command. It stays active across later commands
    /// until click, type or another focus calls EndFocus.
    /// </summary>
    static TMP_InputField focused;
    /// <summary>
    /// Set by Application.quitting and checked by Loop before each read.
    /// </summary>
    static bool quit;

    static Program()
    {
        // Subscribed once per process, so a quit during any frame makes Loop stop before it reads
        // the next line.
        Application.quitting += () => quit = true;
    }

    public static void Main(string[] args)
    {
        // Static fields keep their values between calls, so Main clears focused and quit itself
        // before it builds the scene.
        Engine.Reset();
        focused = null;
        quit = false;
        Scene.Load();
        // The scene gets one frame before the first command is read.
        Engine.Frame();
        Loop();
    }

    /// <summary>Runs the typed commands against the loaded scene, one frame after each.</summary>
    public static void Loop()
    {
        string line;
        // Stops when quit is set, or when ReadLine returns null at end of input.
        while (!quit && (line = Console.In.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "quit") break;
            // Blank lines are skipped without running a frame.
            if (line.Length == 0) continue;
            try
            {
                Run(line);
            }
            catch (Exception e)
            {
                // Reflection wraps a called method's exception in TargetInvocationException, so
                // the inner message is printed when there is one. An error never ends the loop.
                Console.WriteLine("Error: " + (e.InnerException ?? e).Message);
            }
            // A frame runs after every non-empty command, including failed and unknown ones.
            Engine.Frame();
        }
    }

    static void Run(string line)
    {
        // Splits into at most three parts, so the last part keeps its spaces. For example, "type
        // Dialog/inputRename my new name" gives target "Dialog/inputRename" and rest "my new
        // name".
        var parts = line.Split(new[] { ' ' }, 3);
        // A missing target is null and a missing rest is the empty string, so commands without
        // text still get a non-null rest.
        string command = parts[0], target = parts.Length > 1 ? parts[1] : null, rest = parts.Length > 2 ? parts[2] : "";
        switch (command)
        {
            case "click":
                // Ends any focus first, so the focused field is deactivated before the pointer
                // events.
                EndFocus();
                var go = Object(target);
                // Places the pointer at the object's transform position before any event is sent.
                Input.mousePosition = go.transform.position;
                // One event data object is shared by all five events, which are sent in the order
                // a real click produces: enter, down, up, click, exit.
                var data = new PointerEventData(null);
                EventSystem.Send<IPointerEnterHandler>(go, h => h.OnPointerEnter(data));
                EventSystem.Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
                EventSystem.Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
                EventSystem.Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
                EventSystem.Send<IPointerExitHandler>(go, h => h.OnPointerExit(data));
                break;
            case "hover":
                var hovered = Object(target);
                Input.mousePosition = hovered.transform.position;
                // Hover only enters; the object stays hovered until a leave command sends the
                // exit.
                EventSystem.Send<IPointerEnterHandler>(hovered, h => h.OnPointerEnter(new PointerEventData(null)));
                break;
            case "leave":
                EventSystem.Send<IPointerExitHandler>(Object(target), h => h.OnPointerExit(new PointerEventData(null)));
                break;
            case "type":
                EndFocus();
                var dropdown = Object(target).GetComponent<TMP_Dropdown>();
                if (dropdown != null)
                {
                    // Selects the option whose text equals the rest of the line exactly, then
                    // closes the list.
                    dropdown.value = dropdown.options.FindIndex(o => o.text == rest);
                    dropdown.Hide();
                    break;
                }
                // Without a dropdown, the target must carry a TMP_InputField. The text is assigned
                // between activating and deactivating the field, as during an edit.
                var field = Object(target).GetComponent<TMP_InputField>();
                field.ActivateInputField();
                field.text = rest;
                field.DeactivateInputField();
                break;
            case "focus":
                EndFocus();
                // The field stays active and remembered until the next click, type or focus ends
                // it.
                focused = Object(target).GetComponent<TMP_InputField>();
                focused.ActivateInputField();
                break;
            case "key":
                // Key names parse ignoring case, so "escape" and "Escape" give the same KeyCode.
                Input.PressKey(Key(target));
                break;
            case "hold":
                Input.HoldKey(Key(target), true);
                break;
            case "release":
                Input.HoldKey(Key(target), false);
                break;
            case "wheel":
                // Parsed with the invariant culture, so the decimal separator is '.' whatever the
                // system locale is.
                Input.Scroll(float.Parse(target, CultureInfo.InvariantCulture));
                break;
            case "call":
                Call(target, rest);
                break;
            case "wait":
                // Seconds become frames at 60 per second, minus the one Loop runs after the
                // command. For example, "wait 0.5" gives 30: this loop runs 29 frames, with i
                // going from 30 down to 2, and Loop adds the 30th.
                for (int i = (int)Math.Round(float.Parse(target, CultureInfo.InvariantCulture) * 60); i > 1; i--) Engine.Frame();
                break;
            case "show":
                var show = new StringBuilder();
                // Without a target every root object is listed; with a target, only that object's
                // subtree is listed.
                foreach (var root in target == null ? Engine.Roots : new[] { Object(target) }) Show(root, 0, show);
                // GUI labels follow the object tree, one per line.
                foreach (var label in GUI.Labels) show.AppendLine("GUI " + label);
                Console.Write(show);
                break;
            default:
                Console.WriteLine("Unknown command: " + command);
                break;
        }
    }

    static void EndFocus()
    {
        // Clears focused even when no field was focused.
        focused?.DeactivateInputField();
        focused = null;
    }

    /// <summary>
    /// A name that is no KeyCode member throws, and Loop prints that as an error.
    /// </summary>
    static KeyCode Key(string name) => (KeyCode)Enum.Parse(typeof(KeyCode), name, true);

    static GameObject Object(string target)
    {
        var found = Resolve(target);
        // A Resolve result that isn't a GameObject is taken to be a Component and replaced by its
        // GameObject, so "TrainerMgr.saveDialog" gives the dialog's object.
        return found as GameObject ?? ((Component)found).gameObject;
    }

    /// <summary>
    /// Type.field.field[i]: fields followed from the first active component of that type; or a '/'-separated
    /// path of object names from a root object.
    /// </summary>
    static object Resolve(string target)
    {
        var segments = target.Split('.');
        // A '/' forces a path. Otherwise the first segment is looked up as a component type, so
        // "TrainerMgr.saveDialog" starts from the first active TrainerMgr. If no component type
        // has that name, the whole target is treated as a root name.
        var type = target.Contains('/') ? null : Types.FirstOrDefault(t => t.Name == segments[0] && typeof(Component).IsAssignableFrom(t));
        if (type == null)
        {
            var names = target.Split('/');
            // The first name must match a root, and each further name a direct child found through
            // Transform.Find. A missing link makes t null and ends in the exception below.
            var t = Engine.Roots.FirstOrDefault(r => r.name == names[0])?.transform;
            foreach (var name in names.Skip(1)) t = t?.Find(name);
            return t?.gameObject ?? throw new ArgumentException("no object " + target);
        }
        object value = UnityEngine.Object.FindObjectOfType(type) ?? throw new ArgumentException("no active " + type.Name);
        foreach (var segment in segments.Skip(1))
        {
            // Each segment is a member name with an optional list index, such as "items[2]".
            var m = Regex.Match(segment, @"^(\w+)(?:\[(\d+)\])?$");
            // A property is tried first. A property that is missing or returns null falls back to
            // a field search up the base types.
            var member = value.GetType().GetProperty(m.Groups[1].Value, Members)?.GetValue(value) ?? FieldOf(value, m.Groups[1].Value);
            // The member is cast to IList only when the segment has an index.
            value = m.Groups[2].Success ? ((IList)member)[int.Parse(m.Groups[2].Value)] : member;
            // A null at any step stops the walk, and the error message names the full target.
            if (value == null) throw new ArgumentException(target + " is empty");
        }
        return value;
    }

    static object FieldOf(object value, string name)
    {
        for (var t = value.GetType(); t != null; t = t.BaseType)
        {
            // Using DeclaredOnly on each type in turn reaches private fields declared in base
            // classes, which one GetField call on the derived type does not return.
            var f = t.GetField(name, Members | BindingFlags.DeclaredOnly);
            if (f != null) return f.GetValue(value);
        }
        throw new ArgumentException("no member " + name);
    }

    /// <summary>Calls a public method as a scene's wiring would; text takes the rest of the line.</summary>
    static void Call(string target, string args)
    {
        // The method name follows the last dot and everything before it is a Resolve target. For
        // example, "TrainerMgr.saveDialog.Show" calls Show on the component found for
        // "TrainerMgr.saveDialog".
        int dot = target.LastIndexOf('.');
        if (dot < 0) throw new ArgumentException("call takes T.Method");
        var obj = Resolve(target.Substring(0, dot));
        var name = target.Substring(dot + 1);
        var words = args.Length == 0 ? new string[0] : args.Split(' ');
        // Picks the first public method with this name that has a word for every required
        // parameter and a parameter for every word. Surplus words are allowed when the last
        // parameter is a string.
        var method = obj.GetType().GetMethods().First(m => m.Name == name
            && m.GetParameters().Count(p => !p.IsOptional) <= words.Length && (words.Length <= m.GetParameters().Length || m.GetParameters().Last().ParameterType == typeof(string)));
        var ps = method.GetParameters();
        // With more words than parameters, the text is split again so the last string parameter
        // gets the remaining text. For M(int, string) and "2 new name", the words become "2" and
        // "new name".
        if (words.Length > ps.Length) words = args.Split(new[] { ' ' }, ps.Length);
        // Parameters without a word take their declared default values.
        var values = ps.Select((p, i) => i >= words.Length ? p.DefaultValue : Convert(words[i], p.ParameterType)).ToArray();
        var result = method.Invoke(obj, values);
        // Void methods return null, so only real return values are printed.
        if (result != null) Console.WriteLine(result);
    }

    static object Convert(string word, Type type)
    {
        if (type == typeof(string)) return word;
        if (type.IsEnum) return Enum.Parse(type, word, true);
        // Primitives are converted with the invariant culture; any other parameter type receives
        // null.
        if (type.IsPrimitive) return System.Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
        return null;
    }

    /// <summary>One line an active object: name, text, input text, toggle state, disabled, texture size.</summary>
    static void Show(GameObject go, int depth, StringBuilder output)
    {
        // Checks activeSelf, so an inactive object hides its whole subtree from the listing.
        if (!go.activeSelf) return;
        output.Append(' ', depth * 2).Append(go.name);
        var input = go.GetComponent<TMP_InputField>();
        var button = go.GetComponent<Button>();
        // A button's label is its child named "Text", as Scene.Widget builds it; other objects use
        // their own TMP_Text.
        var text = button != null ? go.transform.Find("Text")?.GetComponent<TMP_Text>() : go.GetComponent<TMP_Text>();
        if (input != null) output.Append(" [").Append(input.text).Append(']');
        else if (text != null && (button == null || text.text.Length > 0)) output.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
        if (go.GetComponent<Toggle>() is Toggle toggle) output.Append(toggle.isOn ? " on" : " off");
        // Shows the selected option in angle brackets, but only when the dropdown has options.
        if (go.GetComponent<TMP_Dropdown>() is TMP_Dropdown dropdown && dropdown.options.Count > 0) output.Append(" <").Append(dropdown.options[dropdown.value].text).Append('>');
        if (go.GetComponent<Selectable>() is Selectable selectable && !selectable.interactable) output.Append(" disabled");
        if (go.GetComponent<RawImage>() is RawImage raw && raw.texture != null) output.Append(" texture ").Append(raw.texture.width).Append('x').Append(raw.texture.height);
        output.AppendLine();
        foreach (Transform child in go.transform)
        {
            // The button's "Text" child is skipped, because its text already appears on the
            // button's own line.
            if (button == null || child.name != "Text") Show(child.gameObject, depth + 1, output);
        }
    }
}
