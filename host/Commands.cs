// The typed commands. Frames are 1/Application.targetFrameRate seconds long (60 while it is unset); every
// command that acts on the game runs one frame after it. A PATH is as GameObject.Find takes it ("/Root/Child",
// "Parent/Child" or a name found anywhere, active objects only); `show`, `click` and `event` also find an inactive
// object below an active ancestor the path names. What the game and the commands print goes to EngineHost.Log.
//   wait S          run S seconds
//   click PATH      tap the Button (its onClick) if it is active and interactable, or flip the Toggle
//   key NAME S      hold the KeyCode NAME for S seconds (Escape is the phone's back key)
//   tap X Y [S]     press the mouse at screen point X Y for one frame (or S seconds), release it (a Button there is clicked)
//   touch PATH PATH [S]  a contact between two objects (EngineHost.Contact Enter) if their layers collide; held
//                   S seconds: Stay every frame, then Exit
//   event PATH M    the animation event M (SendMessage)
//   focus on|off    the app gains or loses focus
//   answer yes|no   the choice the next native dialog answers with
//   ad finished|skipped|failed|none  a video ad is ready and ends so, or none is
//   show PATH       a Text's text, else whether the object is active, and where it is
//   load SCENE      load a scene as when it is opened and played alone (a stage: in a debug build)
//   quit            PlayerPrefs are saved, as Unity does on quit; the end of input is a quit
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Commands
{
    public static void Start(string saveDir)
    {
        Directory.CreateDirectory(saveDir);
        EngineHost.Reset(saveDir);
        Scenes.Register();
        Application.LoadLevel("MainMenu");
        Frame();
    }

    public static void Frame()
    {
        EngineHost.Step(1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60));
    }

    // At least one frame.
    public static void Wait(float seconds)
    {
        float end = Time.realtimeSinceStartup + seconds - 0.0001f;
        do Frame(); while (Time.realtimeSinceStartup < end);
    }

    // Runs one command line; false on quit.
    public static bool Run(string line)
    {
        var a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (a.Length == 0) return true;
        Say("> " + string.Join(" ", a));
        try
        {
            switch (a[0])
            {
                case "wait": Wait(F(a[1])); break;
                case "click": Click(Rest(a, 1)); break;
                case "key": Hold(a[1], a.Length > 2 ? F(a[2]) : 0); break;
                case "tap": Tap(new Vector3(F(a[1]), F(a[2]), 0), a.Length > 3 ? F(a[3]) : 0); break;
                case "touch": Touch(a[1], a[2], a.Length > 3 ? F(a[3]) : 0); break;
                case "event": Event(string.Join(" ", a, 1, a.Length - 2), a[a.Length - 1]); break;
                case "focus": EngineHost.SetFocus(a[1] == "on"); Frame(); break;
                case "answer": DialogManager.nextAnswer = a[1] == "yes"; break;
                case "ad": Advertisement.ready = Enum.TryParse(a[1], true, out Advertisement.result); break;
                case "show": Show(Rest(a, 1)); break;
                case "load":
                    // A stage scene is played alone through DummyCommon, whose stage id counts only in a debug build.
                    if (a[1].StartsWith("Stage")) GlobalSetting.isDebug = true;
                    // As the game does before each scene it changes to: pools of the scene left are emptied.
                    ObjectPool.DeleteAll();
                    Application.LoadLevel(a[1]);
                    Frame();
                    break;
                case "quit": PlayerPrefs.Save(); return false;
                default: Say("unknown command: " + a[0]); break;
            }
        }
        catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
        {
            Say("incomplete command: " + line.Trim());
        }
        return true;
    }

    static float F(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
    static string P(float f) { return f.ToString("0.##", CultureInfo.InvariantCulture); }
    static string Rest(string[] a, int from) { return string.Join(" ", a, from, a.Length - from); }
    static void Say(string s) { EngineHost.Log(s); }

    public static GameObject Find(string path, bool inactiveToo = false)
    {
        var g = GameObject.Find(path);
        if (g != null || !inactiveToo) return g;
        var parts = path.Split('/');
        for (int i = parts.Length - 1; i > 0; i--)
        {
            var top = parts[i - 1] == "" ? null : GameObject.Find(string.Join("/", parts, 0, i));
            if (top != null) return top.transform.Find(string.Join("/", parts, i, parts.Length - i))?.gameObject;
        }
        return null;
    }

    static GameObject Named(string path, bool inactiveToo = false)
    {
        var g = Find(path, inactiveToo);
        if (g == null) Say("nothing at " + path);
        return g;
    }

    static void Click(string path)
    {
        var g = Named(path, true);
        if (g == null) return;
        var button = g.GetComponent<Button>();
        var toggle = g.GetComponent<Toggle>();
        if (!g.activeInHierarchy) Say(path + " is not active");
        else if (toggle == null && button == null) Say(path + " is not a button");
        else if (!(toggle ?? (Selectable)button).interactable) Say(path + " is not interactable");
        else
        {
            if (toggle != null) toggle.isOn = !toggle.isOn;
            else button.OnPointerClick(new PointerEventData(EventSystem.current));
            Frame();
        }
    }

    // The press reaches the game through Input; on release the topmost Button under the point is clicked, as
    // the event system does.
    static void Tap(Vector3 at, float seconds)
    {
        EngineHost.SetMouse(true, at);
        Wait(seconds);
        EngineHost.SetMouse(false, at);
        var hits = new List<RaycastResult>();
        EventSystem.current?.RaycastAll(new PointerEventData(EventSystem.current) { position = at }, hits);
        var button = hits.FindLast(h => h.gameObject.GetComponent<Button>() != null).gameObject?.GetComponent<Button>();
        if (button != null)
        {
            button.OnPointerClick(new PointerEventData(EventSystem.current));
            Frame();
        }
    }

    static void Hold(string name, float seconds)
    {
        if (!Enum.TryParse(name, out KeyCode key)) { Say("no key " + name); return; }
        EngineHost.SetKey(key, true);
        Wait(seconds);
        EngineHost.SetKey(key, false);
    }

    static void Touch(string a, string b, float seconds)
    {
        GameObject ga = Named(a), gb = Named(b);
        if (ga == null || gb == null) return;
        if (!EngineHost.Contact(ga, gb, ContactPhase.Enter))
        {
            Say(a + " and " + b + " don't collide: layers " + LayerMask.LayerToName(ga.layer) + " and " + LayerMask.LayerToName(gb.layer));
            return;
        }
        Frame();
        if (seconds <= 0) return;
        float end = Time.realtimeSinceStartup + seconds - 0.0001f;
        for (; Time.realtimeSinceStartup < end && ga && gb; Frame()) EngineHost.Contact(ga, gb, ContactPhase.Stay);
        if (!ga || !gb) return;
        EngineHost.Contact(ga, gb, ContactPhase.Exit);
        Frame();
    }

    static void Event(string path, string method)
    {
        var g = Named(path, true);
        if (g == null) return;
        g.SendMessage(method);
        Frame();
    }

    static void Show(string path)
    {
        var g = Named(path, true);
        if (g == null) return;
        var text = g.GetComponent<Text>();
        var p = g.transform.position;
        var state = (g.activeInHierarchy ? "active" : "inactive") + " at (" + P(p.x) + ", " + P(p.y) + ")";
        Say(path + ": " + (text != null ? "\"" + text.text + "\"" + (g.activeInHierarchy ? "" : " (inactive)") : state));
    }
}
