// The console host: does the part of Unity's editor and player for the game's scripts. It builds
// the scene and the prefabs with the values an Inspector would set, runs frames, clicks the buttons
// named on standard input and prints the screen.
using System.Linq;
using System.Text;
using Spine.Unity;
using UnityEngine;
using UnityEngine.UI;

public static class host
{
    /// <summary>
    /// Root of the running scene: Click and Show look only beneath it, and the next Build destroys
    /// it.
    /// </summary>
    public static GameObject Canvas;

    /// <summary>
    /// args[0] is the pending face-off id and any further arguments are trick ids; each goes
    /// through int.Parse, so a non-number throws.
    /// </summary>
    public static void Main(string[] args)
    {
        Build(int.Parse(args[0]), args.Skip(1).Select(int.Parse).ToArray());
        // The first frame calls every Start, including the one that opens the choice panels, so
        // the first screen already shows them.
        Run();
        System.Console.Write(Show());
        string line;
        while ((line = System.Console.ReadLine()) != null)
        {
            if (Click(line.Trim()))
            {
                Run();
                System.Console.Write(Show());
            }
            else
            {
                System.Console.WriteLine("no button " + line.Trim());
            }
        }
        System.Console.WriteLine("Face: " + player_data.Player_data_instance.Face);
    }

    /// <summary>
    /// Loads the scene anew: the face-off facefight is pending in the current record and the tricks
    /// are learned. Awake runs when the Canvas is activated, after every value is set.
    /// </summary>
    public static void Build(int facefight, params int[] tricks)
    {
        // Destroy only queues the old root. This frame detaches it, marks its tree destroyed and
        // drops its behaviours, so they never run beside the new scene.
        if (Canvas != null)
        {
            Object.Destroy(Canvas);
            Engine.Frame();
        }
        // Fresh singletons, so no learned trick, pending face-off or Face carries over from an
        // earlier Build.
        trick_manager.InstanceManager = new trick_manager();
        record_manager.InstanceManagerRecord = new record_manager();
        player_data.Player_data_instance = new player_data();

        // The holder stays inactive, so components added to prefabs get no Awake or Start. Each
        // prefab root is itself active, so its copies wake once Instantiate puts them under the
        // active Canvas.
        var prefabs = new GameObject("prefabs");
        prefabs.SetActive(false);
        // Inactive while building, so AddComponent wakes nothing until every field below is set.
        Canvas = new GameObject("Canvas");
        Canvas.SetActive(false);

        // Each extra name becomes a child holding a Text, here item/Text and item/value.
        GameObject item = Obj("item", prefabs, "Text", "value");
        item.AddComponent<Image>();
        GameObject reply = Obj("reply", prefabs, "Text", "value");
        GameObject speakMonster = Obj("speak_monster", prefabs, "Text");
        speakMonster.AddComponent<Image>();
        GameObject speakSelf = Obj("speak_self", prefabs, "Text");
        speakSelf.AddComponent<Image>().sprite = new Sprite { name = "bubble_me" };
        GameObject intro = Obj("intro", prefabs);
        intro.AddComponent<SkeletonGraphic>().skeletonDataAsset = new SkeletonDataAsset();
        GameObject mail = Obj("mail", prefabs);
        mail.AddComponent<Text>();
        GameObject reward = Obj("reward", prefabs, "Text", "value", "kind");
        reward.AddComponent<Image>();
        Obj("ok", reward).AddComponent<Button>();

        GameObject fight = Obj("panel_fight", prefabs);
        fight.AddComponent<CanvasGroup>();
        Obj("Image", fight).AddComponent<Image>();
        Obj("RoundText", fight).AddComponent<Text>().gameObject.SetActive(false);
        Obj("list", fight);
        GameObject panel = Obj("Panel", fight, "Text_me", "Text_monster");
        // Builds mirrored halves for me and monster: Slider_<side> with an hp Text, and
        // Image_<side> with Spine and Image_White children.
        foreach (string side in new[] { "me", "monster" })
        {
            Obj("Slider_" + side, panel, "hp").AddComponent<Slider>();
            GameObject image = Obj("Image_" + side, panel);
            image.AddComponent<Image>();
            GameObject spine = Obj("Spine", image);
            spine.AddComponent<SkeletonGraphic>().skeletonDataAsset = new SkeletonDataAsset();
            // Inactive Spine objects are not counted by Engine.Moving, so their animations hold up
            // Run only once activated.
            spine.SetActive(false);
            Obj("Image_White", image).AddComponent<Image>();
        }
        // When the prefab is instantiated, references into its own tree, like the hp texts, are
        // remapped to the copy. Outside ones, such as intro or the speech bubbles, still point at
        // the shared prefabs.
        panel_fight fighting = fight.AddComponent<panel_fight>();
        fighting.SpineintroGameObject = intro;
        fighting.fight_speak_monster = speakMonster;
        fighting.fight_speak_self = speakSelf;
        fighting.ChooseGameObject = reply;
        fighting.text_hp_me = panel.transform.Find("Slider_me/hp").gameObject;
        fighting.text_hp_monster = panel.transform.Find("Slider_monster/hp").gameObject;
        fighting.MefaceSprite = new Sprite { name = "face_me" };
        fighting.MonsterFaceSprites = new[] { "face_0", "face_1" }.Select(n => new Sprite { name = n }).ToList();
        fighting.MonsterdiglogueList = new[] { "bubble_0", "bubble_1" }.Select(n => new Sprite { name = n }).ToList();

        GameObject choose = Obj("panel_fight_choose", prefabs, "Text");
        Obj("list", choose);
        Obj("change", choose).AddComponent<Button>();
        Obj("confirm", choose).AddComponent<Button>();
        panel_fight_choose choosing = choose.AddComponent<panel_fight_choose>();
        // fight lies outside this prefab, so every clone of the choice panel refers to the same
        // panel_fight template.
        choosing.Panel_fighting = fight;
        choosing.ItemGameObject = item;

        Obj("action_manager", Canvas).AddComponent<action_manager>().FacefightChoose = choose;
        Obj("TipsManager", Canvas, "Text").AddComponent<TipsManager>();
        Obj("emailbox", Canvas).AddComponent<emailbox>().EmailGameObject = mail;
        Obj("UIManager", Canvas).AddComponent<UIManager>().RewardPanel = reward;
        GameObject sound = Obj("audio_manager", Canvas);
        sound.AddComponent<AudioSource>();
        sound.AddComponent<audio_manager>();
        GameObject splash = Obj("splash", Canvas);
        foreach (string logo in new[] { "1", "2" })
        {
            Image image = Obj(logo, splash).AddComponent<Image>();
            image.sprite = new Sprite { name = "logo_" + logo };
            image.alpha = 0;
        }
        splash.AddComponent<opening>();

        // Must come before activation, because action_manager reads this list in its Start.
        record_manager.InstanceManagerRecord.CurrentRecord.FacefightList.Add(facefight);
        foreach (int id in tricks)
        {
            // An id with no row in the trick table makes First throw.
            trick_manager.InstanceManager.learn_trick(id);
        }
        // Activation runs Awake depth first over the whole tree, setting each manager's static
        // instance; Start waits for the next frame.
        Canvas.SetActive(true);
    }

    static GameObject Obj(string name, GameObject parent, params string[] texts)
    {
        var obj = new GameObject(name);
        obj.transform.SetParent(parent.transform);
        foreach (string text in texts)
        {
            Obj(text, obj).AddComponent<Text>();
        }
        return obj;
    }

    /// <summary>
    /// Runs frames until no tween or animation is playing.
    /// </summary>
    public static void Run()
    {
        // At least one frame always runs, so pending Start calls and queued destroys happen even
        // when nothing moves.
        do
        {
            Engine.Frame();
        } while (Engine.Moving);
    }

    /// <summary>
    /// Clicks the active button of that name, as a player would; false when there is none.
    /// </summary>
    public static bool Click(string name)
    {
        // The search is depth first in sibling order. With duplicate names, as when several clones
        // of a panel each have a confirm button, the first one in that order is clicked.
        Button button = Find(Canvas.transform, name);
        button?.onClick.Invoke();
        return button != null;
    }

    static Button Find(Transform t, string name)
    {
        if (!t.gameObject.activeSelf) return null;
        // An object with the right name but no Button does not stop the search; its children are
        // still searched.
        if (t.gameObject.name == name && t.GetComponent<Button>() != null) return t.GetComponent<Button>();
        for (int i = 0; i < t.childCount; i++)
        {
            Button found = Find(t.GetChild(i), name);
            if (found != null) return found;
        }
        return null;
    }

    public static string Show()
    {
        // The header holds the Screen values, which stay 1920x1080 fullscreen until SetResolution
        // changes them.
        var screen = new StringBuilder($"screen: {Screen.width}x{Screen.height} {(Screen.fullScreen ? "fullscreen" : "windowed")}\n");
        Print(Canvas.transform, 0, screen);
        return screen.ToString();
    }

    static void Print(Transform t, int depth, StringBuilder screen)
    {
        GameObject o = t.gameObject;
        if (!o.activeSelf) return;
        screen.Append(new string(' ', 2 * depth) + o.name);
        // Newlines are escaped so each object stays on one line. The sprite name, slider value and
        // Spine animation follow in that order.
        if (o.GetComponent<Text>() is Text text) screen.Append($" \"{text.text.Replace("\n", "\\n")}\"");
        if (o.GetComponent<Image>()?.sprite is Sprite sprite) screen.Append($" [{sprite.name}]");
        // Two decimals, so 0.5 prints as =0.50.
        if (o.GetComponent<Slider>() is Slider slider) screen.Append($" ={slider.value:0.00}");
        // A non-looping animation drops off the line once it completes.
        if (o.GetComponent<SkeletonGraphic>()?.AnimationState.current is Spine.TrackEntry entry) screen.Append($" <{entry.animation}>");
        screen.AppendLine();
        for (int i = 0; i < t.childCount; i++)
        {
            Print(t.GetChild(i), depth + 1, screen);
        }
    }
}
