// The start's scene: builds in code what the engine's scene file held, with its prefabs and initial states.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Make.Tween;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Wiring that the editor stores with a button: a click calls a method of a component. Being a component,
/// it is copied with its prefab.
/// </summary>
public class PersistentCall : MonoBehaviour
{
    /// <summary>
    /// Awake reads button, target and method once to add the listener, so all three must be set
    /// before it runs.
    /// </summary>
    public Button button;
    public MonoBehaviour target;
    public string method;

    void Awake()
    {
        // The method is looked up by name among public methods when the click happens and is
        // invoked without arguments, so it must take no parameters.
        button.onClick.AddListener(() => target.GetType().GetMethod(method).Invoke(target, null));
    }
}

public static class Scene
{
    /// <summary>
    /// DeclaredOnly is used because Serialized walks each class itself; without it, inherited
    /// public fields would be listed again for every subclass.
    /// </summary>
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>
    /// State colours that Looks gives ChangeGraphicColor: Normal on exit, Hover on enter, Pressed
    /// when active, and Off when disabled.
    /// </summary>
    static readonly Color Normal = new Color(0.8f, 0.8f, 0.8f), Hover = new Color(0.9f, 0.9f, 0.9f), Pressed = Color.white, Off = new Color(0.4f, 0.4f, 0.4f);

    /// <summary>Builds the main scene outside the engine's world, then loads it, as opening the scene does.</summary>
    public static void Load()
    {
        // The canvas is the root handed to Engine.Load at the end, and every object not built as a
        // separate prefab is created under it.
        var canvasRoot = Engine.NewPrefab("Canvas");
        var canvas = canvasRoot.AddComponent<Canvas>();
        canvasRoot.AddComponent<UIScalingMgr>();

        var mainPanel = Build<MainPanel>(canvasRoot.transform, "MainPanel");

        var saveDialog = Build<SaveDialog>(canvasRoot.transform, "SaveDialog");
        saveDialog.gameObject.SetActive(false);

        var trainer = New<TrainerMgr>(canvasRoot.transform, "TrainerMgr");
        // Fields set before Fill(trainer) keep their values, because Fill only fills fields that
        // are still null.
        Set(trainer, "MainPanel", mainPanel.gameObject);
        Set(trainer, "saveDialog", saveDialog);
        Set(trainer, "windowTitleBar", New<WindowTitleBar>(canvasRoot.transform, "WindowTitleBar"));
        Set(trainer, "prefabImageTargetmgr", ImageTargetPrefab());
        Set(trainer, "prefabQRTargetmgr", QRTargetPrefab());
        // InformationDialog starts inactive and holds the three named fields as its children
        // instead of TrainerMgr's.
        Group(trainer, "InformationDialog", false, "version", "update", "license");
        Fill(trainer);
        // buttonHelp exists only after Fill has created it, so it is read afterwards. It gets a
        // tooltip and a position but starts hidden.
        var help = Get<Button>(trainer, "buttonHelp");
        help.gameObject.AddComponent<Tooltip>().tooltipMsg = "Documentation";
        help.transform.localPosition = new Vector3(1400, 940, 0);
        help.gameObject.SetActive(false);

        var messageWindow = New<MessageWindow>(canvasRoot.transform, "MessageWindow");
        // The window stays inactive until MessageWindow.Show activates it.
        Group(messageWindow, "window", false, "textMessage", "button1", "button2", "button3");

        var popup = New<PopupImageView>(canvasRoot.transform, "PopupImageView");
        var view = Group(popup, "viewObject", false, "btnClose");
        // The scroll view is a child of the popup's view object. Its content is a plain child,
        // which is assigned before the image view is built inside it.
        var scroll = Child(view, "ScrollView").AddComponent<PinchableScrollRect>();
        scroll.content = (RectTransform)Child(scroll.transform, "content").transform;
        Set(popup, "pinchScrollRect", scroll);
        Set(popup, "imageView", View(scroll.content, "imageView"));

        // Builds PopupUI under the canvas with an inactive LoadingObject inside it.
        Child(Child(canvasRoot.transform, "PopupUI").transform, "LoadingObject").SetActive(false);

        var toast = New<ToastMessage>(canvasRoot.transform, "ToastMessage");
        // One colour per MessageCategory value, indexed by the enum's number. For example, Error
        // is 2 and gets the red (0.8, 0.2, 0.2), so the array needs an entry for each of the five
        // values.
        var colors = new[] { new Color(0.3f, 0.3f, 0.3f), new Color(0.2f, 0.7f, 0.3f), new Color(0.8f, 0.2f, 0.2f), new Color(1, 0.8f, 0.2f), new Color(0.2f, 0.5f, 0.9f) };
        // Each category gets a resource with its colour and a sprite named after it, such as
        // "ErrorIcon".
        toast.messageBoxResources = Enum.GetValues(typeof(MessageCategory)).Cast<MessageCategory>()
            .Select(c => new MessageBoxResource { category = c, background = colors[(int)c], icon = new Sprite { name = c + "Icon" } }).ToList();
        toast.messageObject = Toast<ToastMessageObject>("ToastMessageObject", "tweenUIMoveTo");
        toast.LargeToastPrefab = Toast<ToastMessageLargeObject>("ToastMessageLargeObject", "tween").gameObject;
        // Link exists only after Toast's Fill. LinkOpener makes a click on it run Callback or open
        // the URL in its link markup.
        toast.messageObject.Link.gameObject.AddComponent<LinkOpener>();

        var system = New<SystemMgr>(canvasRoot.transform, "SystemMgr");
        Set(system, "rootCanvas", canvas);
        // The tooltip is a separate prefab with its own Canvas, not a child of the main canvas,
        // and SystemMgr holds it as tooltipPrefab.
        var tooltip = Engine.NewPrefab("Tooltip");
        tooltip.AddComponent<Canvas>();
        var tooltipMgr = tooltip.AddComponent<TooltipMgr>();
        tooltipMgr.rect = (RectTransform)tooltip.transform;
        Fill(tooltipMgr);
        system.tooltipPrefab = tooltip;

        New<ToastTest>(canvasRoot.transform, "ToastTest");
        // Loaded only after the whole tree and all its references have been set.
        Engine.Load(canvasRoot);
    }

    static ImageTargetMgr ImageTargetPrefab()
    {
        // Built as a separate prefab outside the canvas; TrainerMgr receives the manager through
        // prefabImageTargetmgr.
        var root = Engine.NewPrefab("ImageTargetMgr");
        var mgr = root.AddComponent<ImageTargetMgr>();
        var load = root.AddComponent<ImageLoadMgr>();
        var train = root.AddComponent<ImageTrainingMgr>();
        // The manager and its two helpers share one object, and each reference is set before Fill
        // so no new child replaces it.
        Set(mgr, "imageLoadMgr", load);
        Set(mgr, "imageTrainMgr", train);
        Set(mgr, "rawimage", View(root.transform, "rawimage"));
        Set(mgr, "heatmap", View(root.transform, "heatmap"));
        Set(mgr, "prefabListItem", Prefab<ImageTargetListItem>("ImageTargetListItem"));
        Set(mgr, "colorNormal", (Color32)new Color(0.2f, 0.5f, 0.9f));
        Set(mgr, "colorGood", (Color32)new Color(0.2f, 0.7f, 0.3f));
        Set(mgr, "colorBad", (Color32)new Color(0.8f, 0.2f, 0.2f));
        Set(mgr, "emojiGood", new Sprite { name = "emojiGood" });
        Set(mgr, "emojiBad", new Sprite { name = "emojiBad" });
        // Groups are built before Fill(mgr), so the named fields go inside them and the remaining
        // empty fields become direct children.
        Group(mgr, "propertyContent", false, "inputField_FileName", "inputField_TargetName", "inputField_TargetWidth", "inputField_TargetHeight", "buttonPropertyChange");
        Group(mgr, "scoreBarHeatmap", false, "progressScore", "textGood", "imgGoodImoji", "textScore", "layoutElementScore", "layoutElementEmpty");
        Fill(mgr);

        var content = Group(load, "dialogSetImageProperty", false, "labelLoaded", "contentParent", "buttonClose", "buttonCancel", "buttonAdd", "buttonRename");
        Group(load, "dialogRename", false, "inputRename", "buttonRenameCancel", "buttonRenameRename", "buttonRenameClose");
        var property = Prefab<ImageProperty>("ImageProperty");
        Set(property, "rawimage", View(property.transform, "rawimage"));
        Set(load, "prefabImageProperty", property);
        // The property dialog's Add button is disabled while an input field under contentParent
        // shows the alert colour.
        Validate(Get<Button>(load, "buttonAdd"), Get<Transform>(load, "contentParent").gameObject);

        Group(train, "panelTraining", false, "progress", "progressText", "btnRestart", "btnCancel", "btnDone", "contentRoot");
        // successImage and errorImage start hidden on every training item.
        var item = Prefab<ImageTargetTrainingItem>("ImageTargetTrainingItem", "successImage", "errorImage");
        Set(item, "image", View(item.transform, "image"));
        Set(train, "prefabTrainingItem", item);
        var restart = Get<Button>(train, "btnRestart");
        // Wires the restart button the way the editor would store it: a click calls StartTraining
        // on this same training manager, with no arguments.
        var call = restart.gameObject.AddComponent<PersistentCall>();
        call.button = restart;
        call.target = train;
        call.method = nameof(ImageTrainingMgr.StartTraining);
        // Sets the initial non-interactable states. This runs after Fill, because it reads the
        // Selectables that Fill created.
        Disable(mgr, "btnTraining", "btnSave", "btnDelete", "btnEditDelete", "btnEditDeleteAll");
        Disable(train, "btnDone", "btnRestart");
        return mgr;
    }

    static QRTargetMgr QRTargetPrefab()
    {
        // Follows the same pattern as ImageTargetPrefab: the manager and its two helpers share one
        // prefab root, with helper references set before Fill.
        var root = Engine.NewPrefab("QRTargetMgr");
        var mgr = root.AddComponent<QRTargetMgr>();
        var generate = root.AddComponent<QRGenerateMgr>();
        var print = root.AddComponent<QRPrintMgr>();
        Set(mgr, "qrGenerateMgr", generate);
        Set(mgr, "qrPrintMgr", print);
        Set(mgr, "prefabListItem", Prefab<QRListItem>("QRListItem"));
        Group(mgr, "propertyContent", false, "inputField_TargetName", "inputField_TargetWidth", "inputField_TargetHeight", "buttonPropertyChange");
        Fill(mgr);

        Group(generate, "QRGeneratorPanel", false, "inputAddCount", "btnAddTargets", "btnCancel", "btnClose", "btnGenerate", "groupQRItem");
        Set(generate, "prefabQRGenerate", Prefab<QRGenerate>("QRGenerate"));
        // Generate is disabled while an input field under groupQRItem shows the alert colour.
        Validate(Get<Button>(generate, "btnGenerate"), Get<GameObject>(generate, "groupQRItem"));

        var dialog = Group(print, "printDialog", false, "btnCancel", "btnClose", "btnPrint");
        // PrinterDevices sits on the print dialog object and is filled before being assigned to
        // the print manager.
        var printer = dialog.gameObject.AddComponent<PrinterDevices>();
        Fill(printer);
        Set(print, "printerDevices", printer);
        Disable(mgr, "btnSave", "btnSaveImage", "btnPrint", "btnDelete", "btnEditDelete", "btnEditDeleteAll");
        return mgr;
    }

    /// <summary>A toast prefab whose tween slides it up from below the screen.</summary>
    static T Toast<T>(string name, string tweenField) where T : MonoBehaviour
    {
        var toast = Engine.NewPrefab(name).AddComponent<T>();
        var tween = toast.gameObject.AddComponent<TweenBase>();
        // Starts 200 units below To, which stays at its default of (0, 0).
        tween.From = new Vector2(0, -200);
        // The tween's field name differs between toast types, so the caller passes it in.
        Set(toast, tweenField, tween);
        Fill(toast);
        return toast;
    }

    static T Prefab<T>(string name, params string[] hidden) where T : MonoBehaviour
    {
        var c = Engine.NewPrefab(name).AddComponent<T>();
        Fill(c);
        // Each named field must hold a Component, and its object is deactivated after Fill has
        // created it.
        foreach (var field in hidden) ((Component)Get<object>(c, field)).gameObject.SetActive(false);
        return c;
    }

    /// <summary>The button is disabled while an input field under listParent shows the alert colour.</summary>
    static void Validate(Button button, GameObject listParent)
    {
        // The button's own Image gets the hover, press and disabled colours.
        Looks(button.gameObject, button.GetComponent<Image>());
        button.gameObject.AddComponent<InvalidateIfInvalid>().listParent = listParent;
    }

    static void Looks(GameObject go, Graphic graphic)
    {
        var looks = go.AddComponent<ChangeGraphicColor>();
        looks.graphic = graphic;
        looks.active = Pressed;
        looks.enter = Hover;
        looks.exit = Normal;
        looks.disable = Off;
    }

    static void Disable(Component c, params string[] buttons)
    {
        // Each named field must hold a Selectable that has already been set or filled.
        foreach (var field in buttons) Get<Selectable>(c, field).interactable = false;
    }

    static AspectRatioImageView View(Transform parent, string name)
    {
        var view = Child(parent, name).AddComponent<AspectRatioImageView>();
        // The RawImage child is set as image before Fill, so Fill leaves it alone and creates only
        // the other empty fields.
        Set(view, "image", Child(view.transform, "RawImage").AddComponent<RawImage>());
        Fill(view);
        return view;
    }

    static T New<T>(Transform parent, string name) where T : Component => Child(parent, name).AddComponent<T>();

    static T Build<T>(Transform parent, string name) where T : Component
    {
        var c = New<T>(parent, name);
        Fill(c);
        return c;
    }

    static GameObject Child(Transform parent, string name)
    {
        var go = new GameObject(name);
        // Passing false for worldPositionStays keeps the child's local position, rotation and
        // scale at their defaults under the parent.
        go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>A child object named after the field, holding the listed fields' new children.</summary>
    static Transform Group(Component c, string field, bool active, params string[] fields)
    {
        // The group object is named after the field and assigned to it, and the listed fields are
        // created inside it.
        var group = Child(c.transform, field);
        Set(c, field, group);
        Fill(c, group.transform, fields);
        // The active state is applied only after the children exist.
        group.SetActive(active);
        return group.transform;
    }

    static IEnumerable<FieldInfo> Serialized(Type type)
    {
        // Walks from the component's class up to, but not including, MonoBehaviour, derived class
        // first, so the type must derive from MonoBehaviour.
        for (var t = type; t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (var f in t.GetFields(Fields))
            {
                // Keeps public fields and [SerializeField] private ones, which are the fields the
                // editor would store.
                if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
            }
        }
    }

    /// <summary>
    /// First throws when no serialized field has the name, so a misspelt name fails while the scene
    /// is being built.
    /// </summary>
    static FieldInfo Field(Component c, string name) => Serialized(c.GetType()).First(f => f.Name == name);
    static T Get<T>(Component c, string name) => (T)Field(c, name).GetValue(c);
    static void Set(Component c, string name, object value) => Field(c, name).SetValue(c, value);

    /// <summary>
    /// Gives each still-empty GameObject or engine UI field of c (only the named ones, when names are given)
    /// a new child named after the field, under parent.
    /// </summary>
    static void Fill(Component c, Transform parent = null, params string[] only)
    {
        foreach (var f in Serialized(c.GetType()))
        {
            // Skips fields that already have a value, so earlier assignments survive. When names
            // are given, the other fields are left for a later Fill.
            if (f.GetValue(c) != null || (only.Length > 0 && !only.Contains(f.Name))) continue;
            var type = f.FieldType;
            // A GameObject field gets a new empty child named after it.
            if (type == typeof(GameObject)) f.SetValue(c, Child(parent ?? c.transform, f.Name));
            else if (typeof(Component).IsAssignableFrom(type) && type.Assembly == typeof(GameObject).Assembly)
            {
                // Only component types from the engine's assembly, where GameObject is defined,
                // are built here; fields of other component types stay null for an explicit Set.
                f.SetValue(c, Widget(Child(parent ?? c.transform, f.Name), type));
            }
        }
    }

    /// <summary>An engine UI part as the editor makes it, with the looks the code finds by GetComponent.</summary>
    static Component Widget(GameObject go, Type type)
    {
        // Transform-typed fields get the new child's own transform instead of an added component.
        if (typeof(Transform).IsAssignableFrom(type)) return go.transform;
        // The four selectable kinds get an Image before the widget itself is added.
        var image = type == typeof(Button) || type == typeof(Toggle) || type == typeof(TMP_InputField) || type == typeof(TMP_Dropdown)
            ? go.AddComponent<Image>() : null;
        var widget = go.AddComponent(type);
        if (type == typeof(Button))
        {
            go.AddComponent<SelectableUIController>();
            // The label child is named "Text", which Program.Show reads for the button's line and
            // MessageWindow finds with GetComponentInChildren.
            Child(go.transform, "Text").AddComponent<TextMeshProUGUI>();
        }
        else if (type == typeof(Toggle)) go.AddComponent<ToggleUIController>();
        else if (type == typeof(TMP_Dropdown)) go.AddComponent<DropdownUIController>();
        else if (type == typeof(TMP_InputField))
        {
            // Input fields get state colours on their Image through Looks.
            Looks(go, image);
            go.AddComponent<InputUIController>();
        }
        return widget;
    }
}
