// The console example: it does the engine's part for the scripts in src/ on the stand-in in stubs/.
// It builds the scene, runs the loop, turns typed commands into button clicks and prints the scene.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The objects and scripts that the engine's scene would make and fill.
/// </summary>
public class Scene
{
    /// <summary>
    /// References that Build fills in, so that Command and Print can reach the scripts and objects
    /// without searching the scene.
    /// </summary>
    public LogsControl logsControl;
    public FaceConrtol faceConrtol;
    public ModelPosControl modelPosControl;
    public InputControl inputControl;
    public UIJump uiJump;
    public GameObject alert;
    /// <summary>
    /// Indexed by the number typed after "tap". Build makes six of them, and the last two are also
    /// handed to the input script as its special buttons, which is why Print lists only from index
    /// 4 on.
    /// </summary>
    public List<GameObject> buttons = new List<GameObject>();

    /// <summary>
    /// Creates a named object and sets its active flag. It puts the object under the parent's
    /// transform when a parent is given, and leaves it at the root for null. The flag matters
    /// because Print and Command read activeSelf and activeInHierarchy.
    /// </summary>
    static GameObject Make(string name, GameObject parent, bool active)
    {
        GameObject made = new GameObject(name);
        made.transform.parent = parent?.transform;
        made.SetActive(active);
        return made;
    }

    static Animator Anim(string name)
    {
        return new GameObject(name).AddComponent<Animator>();
    }

    /// <summary>
    /// A source with a silent placeholder clip of the given length.
    /// </summary>
    static AudioSource Sound(string name, float length)
    {
        AudioSource source = new GameObject(name).AddComponent<AudioSource>();
        source.clip = new AudioClip { length = length };
        return source;
    }

    /// <summary>
    /// The label starts as "00", so the timer reads as two digits before anything writes to it.
    /// </summary>
    static Text Label(string name)
    {
        Text label = new GameObject(name).AddComponent<Text>();
        label.text = "00";
        return label;
    }

    /// <summary>
    /// Wires the scene in dependency order: the level lines, the card prefab, then the log, face,
    /// model and input scripts, with the input and log scripts pointing at each other. ReadAllLines
    /// throws if the path does not exist.
    /// </summary>
    public static Scene Build(string levelPath)
    {
        Scene scene = new Scene();
        LogsData logsData = new GameObject("LogsData").AddComponent<LogsData>();
        // Each line of the level file becomes one entry, in file order.
        logsData.data.AddRange(File.ReadAllLines(levelPath));

        // The prefab waits under a switched-off holder; its copies go under the active cards' parent.
        GameObject card = Make("Log", Make("Prefabs", null, false), true);
        Log log = card.AddComponent<Log>();
        log.LogAnim = card.AddComponent<Animator>();
        log.text = Make("Text", card, true).AddComponent<Text>();
        log.Tip = Make("Tip", card, true).transform;

        // Six blocks are made, one per card type. The tests expect only block b to be active on a
        // card of type b.
        for (int i = 0; i < 6; i++)
        {
            log.Blocks.Add(Make("Block" + i, card, true));
        }

        LogsControl logs = scene.logsControl = new GameObject("LogsControl").AddComponent<LogsControl>();
        logs.audioSource = Sound("Music", 60);
        // audioClip is taken from the source just made, so both fields hold the same 60-second
        // clip.
        logs.audioClip = logs.audioSource.clip;
        logs.startbgm = Sound("StartMusic", 60);
        logs.timer = new GameObject("Timer").AddComponent<Timer>();
        logs.timer.Text_minute = Label("Minute");
        logs.timer.Text_second = Label("Second");
        logs.timer.Text_point = Label("Point");
        logs.logPrefab = card;
        logs.logsParent = Make("Logs", null, true).transform;
        logs.logsData = logsData;

        FaceConrtol face = scene.faceConrtol = new GameObject("Face").AddComponent<FaceConrtol>();
        face.faces = new List<GameObject>();

        // Five faces are made, and only the first starts active, so Print reports face 0 at the
        // start.
        for (int i = 0; i < 5; i++)
        {
            face.faces.Add(Make("Face" + i, null, i == 0));
        }

        face.mask = Make("Mask", null, false);
        face.maskOn = Make("MaskOn", null, false);
        face.maskButton = Make("MaskButton", null, true);

        ModelPosControl model = scene.modelPosControl = new GameObject("Model").AddComponent<ModelPosControl>();
        model.ShakeAnims.Add(Anim("Shake"));

        // Each button's animator is added to ButtonAnims at the same index, so button n and
        // ButtonAnims[n] always match.
        for (int i = 0; i < 6; i++)
        {
            scene.buttons.Add(Make("Button" + i, null, true));
            model.ButtonAnims.Add(scene.buttons[i].AddComponent<Animator>());
        }

        model.modelPosAnim = Anim("ModelPos");
        model.armsAnim = Anim("Arms");
        model.armsAnim.Play("Arms", 0, 0);

        InputControl input = scene.inputControl = new GameObject("Input").AddComponent<InputControl>();
        input.ErrorBGM = Sound("Error", 0.5f);
        input.CameraAnim = Anim("Camera");
        input.faceConrtol = face;
        input.logsControl = logs;
        input.modelPosControl = model;
        input.SpecialButtons.Add(scene.buttons[4]);
        input.SpecialButtons.Add(scene.buttons[5]);
        // The back reference closes the loop between the log and input scripts. Both must be set
        // before the first Engine.Step.
        logs.inputControl = input;

        scene.uiJump = new GameObject("UIJump").AddComponent<UIJump>();
        scene.alert = Make("AlertBG", null, false);
        return scene;
    }

    /// <summary>
    /// Carries out one typed command; false for one it doesn't know, which changes nothing.
    /// </summary>
    public bool Command(string line)
    {
        // Empty entries are dropped, so "tap   2" works. A blank line leaves verb empty and falls
        // through to the unknown-command branch.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string verb = words.Length > 0 ? words[0] : "";

        if (words.Length == 2 && verb == "tap" && int.TryParse(words[1], out int n))
        {
            // An index that is out of range or a button that is hidden still returns true. The
            // loop then steps and prints, but no tap reaches the game.
            if (n < 0 || n >= buttons.Count || !buttons[n].activeInHierarchy)
            {
                Console.WriteLine("no button " + n + " is shown");
                return true;
            }

            // The static key-down flag is set before the tap handler is called, as a real press
            // would set it.
            Input.anyKeyDown = true;
            inputControl.CheckTapAndLog(n);
            return true;
        }

        // The invariant culture makes "0.5" parse the same way on any locale.
        if (words.Length == 2 && verb == "wait" && double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds))
        {
            // The step that follows every command makes up the last one.
            for (int i = 1; i < Math.Round(seconds / Engine.step); i++)
            {
                Engine.Step();
            }

            return true;
        }

        // Joining the words again normalizes the spacing, so "bgm   on" matches "bgm on".
        switch (string.Join(" ", words))
        {
            case "bgm on": logsControl.startbgmOn(); return true;
            case "bgm off": logsControl.startbgmOff(); return true;
            case "reset": inputControl.Reset(); return true;
            case "mask": faceConrtol.SwtichMaskState(); return true;
            case "maskbutton on": faceConrtol.HasMaskButton(true); return true;
            case "maskbutton off": faceConrtol.HasMaskButton(false); return true;
            case "open": uiJump.OpenUI(alert); return true;
            case "close": uiJump.CloseUI(alert); return true;
            case "quit": uiJump.QuitGame(); return true;
        }

        Console.WriteLine("unknown command: " + line);
        return false;
    }

    public static string State(Animator animator)
    {
        // Reads the name of the current state on layer 0 only.
        return animator.GetCurrentAnimatorStateInfo(0).name;
    }

    static string OnOff(bool on)
    {
        return on ? "on" : "off";
    }

    /// <summary>
    /// Builds a multi-line summary: each card with its type, text, rounded y and animator state,
    /// then the shown special buttons, timer, face, mask, music, camera, arms and model state.
    /// </summary>
    public string Print()
    {
        string text = "cards:";

        foreach (Log log in logsControl.logs)
        {
            text += " [" + log.logType + " " + log.text.text + " y" + Math.Round(log.transform.localPosition.y) + " " + State(log.LogAnim) + "]";
        }

        text += "\nspecial buttons shown:";

        for (int i = 4; i < buttons.Count; i++)
        {
            text += buttons[i].activeInHierarchy ? " " + i : "";
        }

        Timer timer = logsControl.timer;
        AudioSource music = logsControl.audioSource;
        Animator arms = modelPosControl.armsAnim;
        text += "\ntimer " + timer.Text_minute.text + ":" + timer.Text_second.text + "." + timer.Text_point.text;
        // FindIndex yields -1 if no face is active.
        text += " | face " + faceConrtol.faces.FindIndex(face => face.activeSelf) + ", mask " + OnOff(faceConrtol.mask.activeSelf) + ", mask button " + OnOff(faceConrtol.maskButton.activeSelf);
        text += "\nmusic " + music.time.ToString("0.00") + "s " + (music.isPlaying ? "playing" : "paused") + ", start music " + OnOff(logsControl.startbgm.isPlaying) + ", error sound " + OnOff(inputControl.ErrorBGM.isPlaying);
        text += "\ncamera " + State(inputControl.CameraAnim) + ", arms " + State(arms) + " x" + arms.speed.ToString("0.00") + ", model State " + modelPosControl.modelPosAnim.GetInteger("State") + ", alert " + (alert.activeSelf ? "open" : "closed");
        return text;
    }

    static void Main(string[] args)
    {
        // The invariant culture makes ToString("0.00") print a dot in every locale.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // args[0] is the level path, and Main throws if it is not given.
        Scene scene = Build(args[0]);
        Engine.Step();
        Console.WriteLine(scene.Print());
        string line;

        // Reads until input ends. Only commands that are carried out advance time and print. An
        // unknown one changes nothing and is not followed by a step.
        while ((line = Console.ReadLine()) != null)
        {
            if (scene.Command(line))
            {
                Engine.Step();
                Console.WriteLine(scene.Print());
            }
        }
    }
}
