/*
 * Tests the shared UI components by building each scene under a fresh root object, loading it with
 * Engine.Load and stepping it one frame at a time. Pointer events go through EventSystem.Send. The
 * selectable tests tell visual states apart by the colors that Looks assigns: white for active,
 * red for enter, black for exit and clear for disabled. Engine.Reset runs in both the constructor
 * and Dispose, so no state carries from one test to the next. Time is simulated by Frames at sixty
 * frames per second, never waited for in real time.
 */
using System;
using System.Diagnostics;
using System.IO;
using Make.Tween;
using SuperScrollView;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>The shared UI parts, each placed on objects of the engine stand-in as a scene places it.</summary>
public class ComponentTests : IDisposable
{
    /// <summary>
    /// Scene root for one test; every object is created as its child, and Load hands it to
    /// Engine.Load.
    /// </summary>
    readonly GameObject root;

    /// <summary>
    /// xUnit makes a new instance for each test, so resetting here gives every test empty engine
    /// state before the root is created.
    /// </summary>
    public ComponentTests()
    {
        Engine.Reset();
        root = Engine.NewPrefab("Root");
    }

    /// <summary>
    /// Resets again afterwards so objects left by a failing test cannot reach the next one.
    /// </summary>
    public void Dispose() => Engine.Reset();

    static GameObject Child(GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform);
        return go;
    }

    /// <summary>
    /// Steps one frame after loading so the first assertions see the state that components set when
    /// they start up.
    /// </summary>
    void Load()
    {
        Engine.Load(root);
        Engine.Frame();
    }

    static void Frames(float seconds)
    {
        // Converts seconds to a frame count at 60 per second, rounded to the nearest whole frame:
        // 0.5 gives 30 frames, 0.75 gives 45 and 3 gives 180.
        for (int i = 0; i < Math.Round(seconds * 60); i++) Engine.Frame();
    }

    /// <summary>
    /// Calls send on every handler of type T on go, passing a new PointerEventData that has no
    /// event system.
    /// </summary>
    static void Pointer<T>(GameObject go, Action<T, PointerEventData> send) where T : IEventSystemHandler =>
        EventSystem.Send<T>(go, h => send(h, new PointerEventData(null)));

    /// <summary>
    /// Fully transparent, so the disabled color differs from the other three state colors.
    /// </summary>
    static readonly Color Clear = new Color(0, 0, 0, 0);

    /// <summary>
    /// Reuses the object's Image or adds one, then gives each state its own color so an assertion
    /// can read the current state from graphic.color.
    /// </summary>
    static ChangeGraphicColor Looks(GameObject go)
    {
        var looks = go.AddComponent<ChangeGraphicColor>();
        looks.graphic = go.GetComponent<Image>() ?? go.AddComponent<Image>();
        (looks.active, looks.enter, looks.exit, looks.disable) = (Color.white, Color.red, Color.black, Clear);
        return looks;
    }

    /// <summary>
    /// A second selectable, b, checks that hovering another control while a is held down does not
    /// show b's hover look.
    /// </summary>
    [Fact]
    public void SelectableLooksFollowEnterExitPressReleaseAndDisabled()
    {
        var a = Child(root, "a");
        a.AddComponent<Button>();
        var controller = a.AddComponent<SelectableUIController>();
        var color = Looks(a);
        var sprites = a.AddComponent<ChangeGraphicSprite>();
        sprites.graphic = color.graphic as Image;
        (sprites.active, sprites.enter, sprites.exit, sprites.disable) = (new Sprite(), new Sprite(), new Sprite(), new Sprite());
        var shown = a.AddComponent<ChangeGraphicActive>();
        shown.graphic = Child(a, "highlight");
        (shown.active, shown.enter, shown.exit, shown.disable) = (true, true, false, false);
        var b = Child(root, "b");
        b.AddComponent<Button>();
        b.AddComponent<SelectableUIController>();
        var other = Looks(b);
        Load();
        // After loading, a rests in its exit look on all three components: black, the exit sprite
        // and the highlight child inactive.
        Assert.Equal((Color.black, sprites.exit, false), (color.graphic.color, sprites.graphic.sprite, shown.graphic.activeSelf));

        Pointer<IPointerEnterHandler>(a, (h, e) => h.OnPointerEnter(e));
        Assert.Equal((Color.red, sprites.enter, true), (color.graphic.color, sprites.graphic.sprite, shown.graphic.activeSelf));
        // Pressing switches the color and the sprite to their active values while the pointer
        // stays over a.
        Pointer<IPointerDownHandler>(a, (h, e) => h.OnPointerDown(e));
        Assert.Equal((Color.white, sprites.active), (color.graphic.color, sprites.graphic.sprite));
        // Entering b while a is still pressed leaves b black rather than red.
        Pointer<IPointerEnterHandler>(b, (h, e) => h.OnPointerEnter(e));
        Assert.Equal(Color.black, other.graphic.color);
        // Releasing on a returns it to the exit look, not the enter look, although no exit event
        // was sent to a.
        Pointer<IPointerUpHandler>(a, (h, e) => h.OnPointerUp(e));
        Assert.Equal(Color.black, color.graphic.color);

        // Clearing isInteractable applies the disable look at once, without stepping a frame.
        controller.isInteractable = false;
        Assert.Equal((Clear, sprites.disable, false), (color.graphic.color, sprites.graphic.sprite, shown.graphic.activeSelf));
        // Pointer events change nothing while the control is disabled.
        Pointer<IPointerEnterHandler>(a, (h, e) => h.OnPointerEnter(e));
        Assert.Equal(Clear, color.graphic.color);
        // ignoreInteractable overrides the flag: isInteractable reads true even though it was set
        // to false.
        controller.ignoreInteractable = true;
        Assert.True(controller.isInteractable);
    }

    /// <summary>
    /// Each control keeps its white active look through a pointer exit for as long as its own state
    /// holds: the toggle on, the input focused, the dropdown open.
    /// </summary>
    [Fact]
    public void ToggleInputAndDropdownKeepTheActiveLookWhileOnFocusedOrOpen()
    {
        var toggleObject = Child(root, "toggle");
        var toggle = toggleObject.AddComponent<Toggle>();
        // Set before Load so the toggle starts in the active look.
        toggle.isOn = true;
        toggleObject.AddComponent<ToggleUIController>();
        var toggleLooks = Looks(toggleObject);
        var scroll = Child(root, "scroll").AddComponent<ScrollRect>();
        var inputObject = Child(scroll.gameObject, "input");
        var input = inputObject.AddComponent<TMP_InputField>();
        inputObject.AddComponent<InputUIController>();
        var inputLooks = Looks(inputObject);
        var dropdownObject = Child(root, "dropdown");
        var dropdown = dropdownObject.AddComponent<TMP_Dropdown>();
        var dropdownController = dropdownObject.AddComponent<DropdownUIController>();
        var dropdownLooks = Looks(dropdownObject);
        // Holds the last PanelOpenEvent value; null means the event never fired.
        bool? opened = null;
        dropdownController.PanelOpenEvent += isOpen => opened = isOpen;
        Load();

        Assert.Equal(Color.white, toggleLooks.graphic.color);
        // An exit does not drop the active look while the toggle is on.
        Pointer<IPointerExitHandler>(toggleObject, (h, e) => h.OnPointerExit(e));
        Assert.Equal(Color.white, toggleLooks.graphic.color);
        // The click turns the toggle off, and the look falls to the black exit color.
        Pointer<IPointerClickHandler>(toggleObject, (h, e) => h.OnPointerClick(e));
        Assert.Equal(Color.black, toggleLooks.graphic.color);

        // The test never adds these two components itself; InputUIController has put both on the
        // input's object by the time the scene is loaded.
        Assert.NotNull(input.GetComponent<ScrollEventSender>());
        Assert.NotNull(input.GetComponent<InputfieldNewlineCheck>());
        // While the field has focus, a pointer exit keeps it white; losing focus drops it to
        // black.
        input.ActivateInputField();
        Pointer<IPointerExitHandler>(inputObject, (h, e) => h.OnPointerExit(e));
        Assert.Equal(Color.white, inputLooks.graphic.color);
        input.DeactivateInputField();
        Assert.Equal(Color.black, inputLooks.graphic.color);

        // The first click opens the panel and raises PanelOpenEvent with true, and the exit that
        // follows keeps white. The second click closes it, giving false and black.
        Pointer<IPointerClickHandler>(dropdownObject, (h, e) => h.OnPointerClick(e));
        Pointer<IPointerExitHandler>(dropdownObject, (h, e) => h.OnPointerExit(e));
        Assert.Equal((true, Color.white), (opened, dropdownLooks.graphic.color));
        Pointer<IPointerClickHandler>(dropdownObject, (h, e) => h.OnPointerClick(e));
        Assert.Equal((false, Color.black), (opened, dropdownLooks.graphic.color));
    }

    [Fact]
    public void ScalingSwitchesEveryCanvasAndShowOrHideFollowsIt()
    {
        // Two managers check that the scaling mode is shared: switching it on either one changes
        // the CanvasScaler on both.
        var first = Child(root, "first").AddComponent<UIScalingMgr>();
        var second = Child(root, "second").AddComponent<UIScalingMgr>();
        var hidden = Child(root, "hidden");
        hidden.AddComponent<ShowOrHideWithUIScaling>().HideOnAwakeIfScalingEnabled = true;
        var shown = Child(root, "shown");
        shown.AddComponent<ShowOrHideWithUIScaling>();
        // Both objects are deactivated before Load so their start-up runs only when they are
        // activated after scaling is on. The hide flag then keeps hidden inactive, while shown
        // stays active.
        hidden.SetActive(false);
        shown.SetActive(false);
        // A unique temp folder becomes the working directory for this process and for the child
        // process below, so both runs share any files kept relative to it.
        var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "scaling-" + Guid.NewGuid())).FullName;
        Environment.CurrentDirectory = folder;
        try
        {
            Load();
            first.EnableScalingMode(true);
            Assert.Equal(CanvasScaler.ScaleMode.ScaleWithScreenSize, second.GetComponent<CanvasScaler>().uiScaleMode);
            hidden.SetActive(true);
            shown.SetActive(true);
            Assert.Equal((false, true), (hidden.activeSelf, shown.activeSelf));
            second.EnableScalingMode(false);
            Assert.Equal(CanvasScaler.ScaleMode.ConstantPixelSize, first.GetComponent<CanvasScaler>().uiScaleMode);
            // Switched back on so the value the separate process should report is
            // ScaleWithScreenSize.
            first.EnableScalingMode(true);

            // Runs Player.exe under mono with all three streams redirected and the shared folder
            // as its working directory.
            var player = new ProcessStartInfo("mono", $"\"{Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Player.exe")}\"")
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = folder
            };
            using (var run = Process.Start(player))
            {
                // Sends a single command; closing standard input marks the end of input for the
                // player.
                run.StandardInput.Write("call CanvasScaler.uiScaleMode.ToString\n");
                run.StandardInput.Close();
                // Standard error is appended, so any error text makes the comparison fail and
                // shows up in the failure message.
                Assert.Equal("ScaleWithScreenSize", run.StandardOutput.ReadToEnd().Trim() + run.StandardError.ReadToEnd());
            }
        }
        finally
        {
            // Leaves the folder before deleting it, so the deleted folder is not the current
            // directory.
            Environment.CurrentDirectory = Path.GetTempPath();
            Directory.Delete(folder, true);
        }
    }

    [Fact]
    public void InputHelpersDropLoneCarriageReturnsAndPassScrollingAtTheEnds()
    {
        var scroll = Child(root, "scroll").AddComponent<ScrollRect>();
        scroll.content = (RectTransform)Child(scroll.gameObject, "content").transform;
        var input = Child(scroll.content.gameObject, "input").AddComponent<TMP_InputField>();
        input.lineType = TMP_InputField.LineType.MultiLineNewline;
        input.textComponent = Child(input.gameObject, "text").AddComponent<TextMeshProUGUI>();
        input.gameObject.AddComponent<InputfieldNewlineCheck>();
        var sender = input.gameObject.AddComponent<ScrollEventSender>();
        Load();

        // Assigning text passes through InputfieldNewlineCheck: the lone carriage return between b
        // and c is removed, while the \r\n pair after a is kept.
        input.text = "a\r\nb\rc\n\n\n\n\n\n";
        Assert.Equal("a\r\nbc\n\n\n\n\n\n", input.text);
        // Text() is the scroll offset of the text inside the field; Content() is the offset of the
        // outer ScrollRect's content.
        float Text() => input.textComponent.rectTransform.anchoredPosition.y;
        float Content() => scroll.content.anchoredPosition.y;
        void Wheel(float y) => sender.OnScroll(new PointerEventData(null) { scrollDelta = new Vector2(0, y) });

        // Trace: scrolling up at the top cannot move the text (0), so it passes to the outer
        // content, which goes to -1. Each down notch then moves the text 20 units, reaching 60
        // after three. A fourth down at the bottom passes on and brings the content back to 0. One
        // up then moves the text back to 40.
        Wheel(1);
        Assert.Equal((0f, -1f), (Text(), Content()));
        Wheel(-1);
        Assert.Equal((20f, -1f), (Text(), Content()));
        Wheel(-1);
        Wheel(-1);
        Assert.Equal((60f, -1f), (Text(), Content()));
        Wheel(-1);
        Assert.Equal((60f, 0f), (Text(), Content()));
        Wheel(1);
        Assert.Equal((40f, 0f), (Text(), Content()));
    }

    [Fact]
    public void TweenerMovesScalesAndRotatesAlongItsCurveThenRemovesItself()
    {
        var target = Child(root, "target");
        Load();
        var tween = target.AddComponent<Tweener>();
        bool? ended = null;
        // OnEnd receives a bool, which is expected to be true when the tween finishes.
        tween.OnEnd = new TweenEvent();
        tween.OnEnd.AddListener(forward => ended = forward);
        // Once mode with a null curve; x is 5 at half a second, so progress runs evenly over one
        // second from 0 to 10.
        tween.SetValues(LoopType.Once, null, 1, 0);
        // Two repeats need two seconds of play. Paused time does not count, so after 0.5 + 1
        // played seconds the tween has not ended, and after 2.5 it has.
        tween.repeatCount = 2;
        tween.MoveFromTo(Vector3.zero, new Vector3(10, 0, 0));
        tween.Play();
        Frames(0.5f);
        // Precision 0 rounds both values to whole numbers, so small drift between frames still
        // passes.
        Assert.Equal(5, target.transform.position.x, 0);
        // Setting TweenState to Pause holds the position through the next half second.
        tween.TweenState = TweenState.Pause;
        var paused = target.transform.position;
        Frames(0.5f);
        Assert.Equal(paused, target.transform.position);
        tween.TweenState = TweenState.Play;
        Frames(1);
        Assert.Null(ended);
        Frames(1);
        Assert.Equal((true, 10f), (ended, target.transform.position.x));
        // Once finished, the Tweener has removed itself from the object.
        Assert.Null(target.GetComponent<Tweener>());

        var scale = target.AddComponent<Tweener>();
        // Ping-pong with one repeat goes from 1 to 3 and back: the scale is 3 at half a second and
        // close to 1 again by 1.25 seconds.
        scale.SetValues(LoopType.Pingpong, null, 1, 0);
        scale.repeatCount = 1;
        scale.ScaleFromTo((RectTransform)target.transform, Vector3.one, new Vector3(3, 3, 3));
        var turn = target.AddComponent<Tweener>();
        // A linear turn of 90 degrees about z with Restart. Played backward, it reads about 45 at
        // half a second. The 60 to 75 window at 1.25 seconds fits 67.5, which is a restart from 90
        // followed by a quarter second back.
        turn.SetValues(LoopType.Restart, AnimationCurve.Linear(0, 0, 1, 1), 1, 0);
        turn.repeatCount = 1;
        turn.RotationTo(new Vector3(0, 0, 1), 90);
        scale.Play();
        turn.PlayBack();
        Frames(0.5f);
        Assert.Equal(3, target.transform.localScale.x, 0);
        Assert.InRange(target.transform.localRotation.eulerAngles.z, 40, 50);
        Frames(0.75f);
        Assert.Equal(1, target.transform.localScale.x, 1);
        Assert.InRange(target.transform.localRotation.eulerAngles.z, 60, 75);
        // Stops the Restart tween explicitly before the test ends.
        turn.Stop();
    }

    [Fact]
    public void TweenBaseSlidesInForwardAndOutBackward()
    {
        var toast = Child(root, "toast").AddComponent<TweenBase>();
        toast.From = new Vector2(0, -200);
        Load();
        var rect = (RectTransform)toast.transform;
        // Play(true) slides anchoredPosition from From to zero over Duration; Play(false) slides
        // it back to From.
        toast.Play(true);
        Frames(toast.Duration / 2);
        // Halfway, y lies near -100; the wide window also accepts a path that is not linear.
        Assert.InRange(rect.anchoredPosition.y, -150, -50);
        Frames(toast.Duration);
        Assert.Equal(Vector2.zero, rect.anchoredPosition);
        toast.Play(false);
        // The extra 0.1 second covers the rounding in Frames, so the slide back has finished.
        Frames(toast.Duration + 0.1f);
        Assert.Equal(new Vector2(0, -200), rect.anchoredPosition);
    }

    [Fact]
    public void SmallComponentsKeepSizeHideRemoveActResetOpenAndCountFrames()
    {
        // A root scale that is not uniform, for KeepSizeConstant to cancel: its inverse gives the
        // expected 0.5 and 0.25.
        root.transform.localScale = new Vector3(2, 4, 1);
        var keep = Child(root, "keep").AddComponent<KeepSizeConstant>();
        keep.ScalingParent = root;
        // Only Linux is flagged on hide and remove, so the assertions expect a Linux run; windows
        // flags the other platforms and must stay untouched.
        var hide = Child(root, "hide").AddComponent<PlatformDependentBehaviour>();
        (hide.Linux, hide.hide) = (true, true);
        var remove = Child(root, "remove").AddComponent<PlatformDependentBehaviour>();
        (remove.Linux, remove.remove) = (true, true);
        int acted = 0;
        // The remove entry invokes this once, as the final count checks.
        remove.actions = new UnityEngine.Events.UnityEvent();
        remove.actions.AddListener(() => acted++);
        var windows = Child(root, "windows").AddComponent<PlatformDependentBehaviour>();
        (windows.Windows, windows.UnityEditor, windows.iOS, windows.hide) = (true, true, true, true);
        var title = Child(root, "title").AddComponent<TitleMenuAdjuster>();
        ((RectTransform)title.transform).anchoredPosition = new Vector2(30, 40);
        var item = Child(root, "item").AddComponent<TrackImageItem>();
        item.buttonRaw = Child(item.gameObject, "button").AddComponent<Button>();
        item.pathRaw = "/pictures/a.png";
        Child(root, "fps").AddComponent<FPSDisplay>();
        // Console output is captured because the OpenURL call is expected to print there; finally
        // restores the original writer even if a step throws.
        var output = new StringWriter();
        var stdout = Console.Out;
        Console.SetOut(output);
        try
        {
            Load();
            title.SetPosXToZero();
            Pointer<IPointerClickHandler>(item.buttonRaw.gameObject, (h, e) => h.OnPointerClick(e));
            // Three seconds is 180 frames, enough for the frame counter to report 60.
            Frames(3);
        }
        finally
        {
            Console.SetOut(stdout);
        }

        Assert.Equal(new Vector3(0.5f, 0.25f, 1), keep.transform.localScale);
        // remove == null relies on UnityEngine.Object equality, which treats a destroyed component
        // as null.
        Assert.Equal((false, true, true, 1), (hide.gameObject.activeSelf, remove == null, windows.gameObject.activeSelf, acted));
        Assert.Equal(Vector2.zero, ((RectTransform)title.transform).anchoredPosition);
        Assert.Equal("OpenURL file:////pictures/a.png", output.ToString().Trim());
        // GUI.Labels collects the drawn labels; the count is right-aligned in a field five
        // characters wide.
        Assert.Equal(new[] { "   60 FPS" }, GUI.Labels);
    }
}
