/*
 * Drives the game's scenes through the test host to check each job end to end: the splash screen,
 * the trick choice panel and the face-off fight. Each test builds a scene with host.Build,
 * advances it with host.Run or a counted number of Engine.Frame steps, then reads the UI back by
 * path under host.Canvas. Buttons are pressed by name through host.Click, and sound cues are
 * checked by capturing Console output, where they appear as "audio:" lines. Tests run one at a
 * time because they share the host, the Console streams, an environment variable and singleton
 * managers.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One test a job, each through the example's scene as the program builds and runs it.
/// </summary>
public class jobs
{
    /// <summary>
    /// Both paths end with '/' so child names can be appended, and Find trims the slash when a
    /// panel itself is looked up.
    /// </summary>
    const string choice = "action_manager/panel_fight_choose(Clone)/";
    const string fighting = "action_manager/panel_fight(Clone)/";

    static void Frames(float seconds)
    {
        // The loop runs while i is below seconds / Engine.step, so a partial step still costs a
        // whole frame.
        for (int i = 0; i < seconds / Engine.step; i++) Engine.Frame();
    }

    static Transform Find(string path) => host.Canvas.transform.Find(path.TrimEnd('/'));

    static string Text(string path) => Find(path).GetComponent<Text>().text;

    static float Bar(string side) => Find(fighting + "Panel/Slider_" + side).GetComponent<Slider>().value;

    // The names of the items under list, or the texts of each item's child.
    static string[] Items(string list, string child = null) => Enumerable.Range(0, Find(list).childCount)
        .Select(i => Find(list).GetChild(i)).Select(t => child == null ? t.gameObject.name : t.Find(child).GetComponent<Text>().text).ToArray();

    /// <summary>
    /// Builds a fresh scene for the facefight row and learned trick ids, runs it, and returns the
    /// choice panel so tests can read finalList.
    /// </summary>
    static panel_fight_choose Choose(int facefight, params int[] tricks)
    {
        host.Build(facefight, tricks);
        host.Run();
        return Find(choice).GetComponent<panel_fight_choose>();
    }

    /// <summary>
    /// The returned panel has already played the rival's opening turn, which host.Run carries out
    /// after confirm.
    /// </summary>
    static panel_fight Fight(int facefight, params int[] tricks)
    {
        Choose(facefight, tricks);
        Reply("confirm");
        return Find(fighting).GetComponent<panel_fight>();
    }

    static void Reply(params string[] buttons)
    {
        foreach (string button in buttons)
        {
            // Each click must hit an existing button, and the Run after it settles the scene so
            // the next name is looked up in the updated UI.
            Assert.True(host.Click(button));
            host.Run();
        }
    }

    static StringWriter Capture()
    {
        // Output stays redirected until the next call, so tests capture right before the step
        // whose audio lines they check.
        var output = new StringWriter();
        Console.SetOut(output);
        return output;
    }

    [Fact]
    public void splash_applies_a_saved_resolution_only()
    {
        string prefs = Path.GetTempFileName();
        // An empty prefs file holds no saved resolution, so the first build must leave the screen
        // unchanged.
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefs);
        var before = (Screen.width, Screen.height, Screen.fullScreen);
        host.Build(1);
        Assert.Equal(before, (Screen.width, Screen.height, Screen.fullScreen));

        File.WriteAllText(prefs, "ResolutionWidth=1280\nResolutionHeight=720\nWindowed=1\n");
        host.Build(1);
        // Cleared before the asserts so later builds stop reading this file even if an assert
        // fails.
        Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", null);
        Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
    }

    [Fact]
    public void splash_shows_logo_1_then_logo_2_and_leaves_after_8_seconds()
    {
        host.Build(1);
        // At 3 seconds logo 1 is mid-fade and logo 2 inactive; by 5 seconds logo 1 is gone and
        // logo 2 is mid-fade.
        Frames(3);
        Assert.InRange(Find("splash/1").GetComponent<Image>().alpha, 0.4f, 0.6f);
        Assert.False(Find("splash/2").gameObject.activeSelf);
        Frames(2);
        Assert.Equal(0, Find("splash/1").GetComponent<Image>().alpha);
        Assert.InRange(Find("splash/2").GetComponent<Image>().alpha, 0.4f, 0.6f);
        // 7.9 and then 8.1 seconds in total bracket the moment the splash is destroyed.
        Frames(2.9f);
        Assert.NotNull(Find("splash"));
        Frames(0.2f);
        Assert.Null(Find("splash"));
    }

    [Fact]
    public void choice_panel_shows_the_intro_and_the_learned_tricks()
    {
        // Tricks 1, 5 and 9 are shown in learning order with name, value and a rarity sprite.
        Choose(1, 1, 5, 9);
        Assert.Equal("王阿姨拉着孩子走了过来：“听说你家孩子也学了不少东西？”", Text(choice + "Text"));
        Assert.Equal(new[] { "背唐诗", "钢琴", "芭蕾" }, Items(choice + "list", "Text"));
        Assert.Equal(new[] { "10", "20", "50" }, Items(choice + "list", "value"));
        Assert.Equal(new[] { "trick_normal", "trick_rare", "trick_legend" }, Enumerable.Range(0, 3).Select(i => Find(choice + "list").GetChild(i).GetComponent<Image>().sprite.name));

        // With 12 learned, 9 distinct tricks are shown in finalList order.
        panel_fight_choose choose = Choose(1, Enumerable.Range(1, 12).ToArray());
        Assert.Equal(9, choose.finalList.Distinct().Count());
        Assert.Equal(choose.finalList.Select(t => t.name), Items(choice + "list", "Text"));
    }

    [Fact]
    public void nine_and_the_reroll_are_picked_from_all_the_learned_tricks()
    {
        bool shown = false, rerolled = false;
        // The pick is random, so up to 40 builds are tried until trick 10 has appeared both in a
        // first pick and after a reroll.
        for (int i = 0; i < 40 && !(shown && rerolled); i++)
        {
            panel_fight_choose choose = Choose(1, Enumerable.Range(1, 10).ToArray());
            shown |= choose.finalList.Any(t => t.id == 10);
            Reply("change");
            rerolled |= choose.finalList.Any(t => t.id == 10);
        }
        Assert.True(shown);
        Assert.True(rerolled);
    }

    [Fact]
    public void change_rerolls_once_when_more_than_nine_are_learned()
    {
        // Three learned tricks leave nothing to reroll, so change only shows a tip.
        Choose(1, 1, 2, 3);
        Reply("change");
        Assert.Equal("似乎也只有这些特长了", Text("TipsManager/Text"));

        panel_fight_choose choose = Choose(1, Enumerable.Range(1, 12).ToArray());
        var first = choose.finalList;
        Reply("change");
        // The reroll assigns a new list and clears the tip, and a second change is refused with
        // another tip.
        Assert.NotSame(first, choose.finalList);
        Assert.Equal(9, choose.finalList.Distinct().Count());
        Assert.Equal(choose.finalList.Select(t => t.name), Items(choice + "list", "Text"));
        Assert.Equal("", Text("TipsManager/Text"));
        Reply("change");
        Assert.Equal("已经来不及咯！就这样吧！", Text("TipsManager/Text"));
    }

    [Fact]
    public void confirm_opens_the_face_off_and_takes_it_off_the_pending_lists()
    {
        var shown = Choose(1, 1, 2, 3).finalList;
        host.Click("confirm");
        // One frame only, so the handover is seen before the fight plays on: the same list
        // instance moves to the fight panel and the pending lists are emptied.
        Engine.Frame();
        Assert.Null(Find(choice));
        Assert.Same(shown, Find(fighting).GetComponent<panel_fight>().finalList);
        Assert.Empty(action_manager.InstanceActionManager.FacefightList);
        Assert.Empty(action_manager.InstanceActionManager.ActionGameObjectsliList);
        Assert.Empty(record_manager.InstanceManagerRecord.CurrentRecord.FacefightList);
    }

    [Fact]
    public void face_off_starts_with_music_intro_portraits_and_full_bars()
    {
        Choose(1, 1, 2, 3);
        // Captured after Choose so the output holds only what confirm triggers.
        StringWriter output = Capture();
        host.Click("confirm");
        Frames(0.5f);
        Assert.Equal("street", Find(fighting + "intro(Clone)").GetComponent<Spine.Unity.SkeletonGraphic>().AnimationState.current.animation);
        Assert.Equal("audio: battle", output.ToString().Trim());
        // At 3.2 seconds in total the portraits, name, full bars and round counter are in place;
        // children 5 and 6 are the two face images.
        Frames(2.7f);
        Assert.Equal("王阿姨 Lv.3", Text(fighting + "Panel/Text_monster"));
        Assert.Equal(new[] { "HP:100/100", "HP:120/120" }, new[] { "me", "monster" }.Select(side => Text(fighting + "Panel/Slider_" + side + "/hp")));
        Assert.Equal((1, 1), (Bar("me"), Bar("monster")));
        Assert.Equal("wang_ayi", Find(fighting + "Panel/Image_monster").GetComponent<Image>().sprite.name);
        Assert.Equal(new[] { "face_me", "face_0" }, Enumerable.Range(5, 2).Select(i => Find(fighting).GetChild(i).GetComponent<Image>().sprite.name));
        Assert.True(Find(fighting + "RoundText").gameObject.activeSelf);
        Assert.Equal("剩余4回合", Text(fighting + "RoundText"));
    }

    [Fact]
    public void rival_boast_is_typed_hits_and_lowers_the_player_hp()
    {
        Choose(1, 1, 2, 3);
        StringWriter output = Capture();
        // host.Run plays the rival's turn through, a hit taking 15 of the player's 100 HP.
        Reply("confirm");
        Assert.Equal("我家孩子这次期末考了全班第一！", Text(fighting + "Panel/speak_monster(Clone)/Text"));
        Assert.EndsWith("audio: hit", output.ToString().Trim());
        Assert.False(Find(fighting + "Panel/Image_me/Spine").gameObject.activeSelf);
        Assert.Equal("HP:85/100", Text(fighting + "Panel/Slider_me/hp"));
        Assert.Equal(0.85f, Bar("me"), 3);
    }

    [Fact]
    public void player_reply_offers_three_tricks_and_lowers_the_rival_hp()
    {
        panel_fight fight = Fight(1, 1, 2, 3, 4);
        // Item names are trick ids: with four learned only three are offered, and the used one is
        // replaced by the fourth.
        Assert.Equal(new[] { "1", "2", "3" }, Items(fighting + "list"));
        Reply("1");
        // Trick 1 takes 10 of the rival's 120 HP and uses a round, dropping the counter from 4 to
        // 3.
        Assert.Equal("HP:110/120", Text(fighting + "Panel/Slider_monster/hp"));
        Assert.Equal(0.92f, Bar("monster"), 3);
        Assert.Equal(1, fight.Current_round);
        Assert.Equal("剩余3回合", Text(fighting + "RoundText"));
        Assert.Equal(new[] { "2", "3", "4" }, Items(fighting + "list"));
        Assert.Equal(65, fight.Hp_self);

        // With no learned tricks the list holds one fallback item named 0, which still damages the
        // rival.
        fight = Fight(2);
        Assert.Equal(new[] { "无可奈何" }, Items(fighting + "list", "Text"));
        Reply("0");
        Assert.Equal(60, fight.Hp_monster);
        Assert.Equal(1, fight.Current_round);
    }

    [Fact]
    public void fight_ends_by_either_hp_or_after_five_rounds()
    {
        panel_fight fight = Fight(1, 1, 2, 3);
        // Once the three tricks are used, 0 is the fallback; the player's HP reaching 0 closes the
        // fight, and the same text goes to tip and mail.
        Reply("1", "2", "3", "0");
        Assert.Equal(0, fight.Hp_self);
        Assert.Null(Find(fighting));
        Assert.Equal(-88, player_data.Player_data_instance.Face);
        Assert.Equal("气势完全被压下去了，让父母很没面子！", Text("TipsManager/Text"));
        Assert.Equal("气势完全被压下去了，让父母很没面子！", Text("emailbox/mail(Clone)"));

        // Tricks 9 and 10 end this fight in two replies.
        Fight(2, 9, 10);
        Reply("9", "10");
        Assert.Null(Find(fighting));
        Assert.Equal(80, player_data.Player_data_instance.Face);
        Assert.Equal("对方完全被你们一家的逼格镇住了！大有面子！", Text("TipsManager/Text"));
        Assert.Equal("对方完全被你们一家的逼格镇住了！大有面子！", Text("emailbox/mail(Clone)"));

        // Winning over five replies with weaker tricks gives a smaller gain and no reward popup.
        Fight(2, 1, 2, 3, 4, 5);
        Reply("1", "2", "3", "4", "5");
        Assert.Equal(50, player_data.Player_data_instance.Face);
        Assert.Equal("对方完全被你们一家的逼格镇住了！大有面子！", Text("TipsManager/Text"));
        Assert.Null(Find("UIManager/reward(Clone)"));

        Fight(2, 1, 2, 3);
        StringWriter output = Capture();
        var errors = new StringWriter();
        Console.SetError(errors);
        // These five replies end with a reward popup showing text, value and kind, a return to the
        // main music and no logged exception; ok closes it.
        Reply("1", "2", "3", "0", "0");
        Assert.Null(Find(fighting));
        Assert.Equal(22, player_data.Player_data_instance.Face);
        Assert.Equal(new[] { "看来对方也不过如此", "22", "face" }, new[] { "Text", "value", "kind" }.Select(t => Text("UIManager/reward(Clone)/" + t)));
        Assert.EndsWith("audio: main", output.ToString().Trim());
        Assert.DoesNotContain("Exception", errors.ToString());
        Reply("ok");
        Assert.Null(Find("UIManager/reward(Clone)"));

        Fight(2);
        // Five fallback replies cost 10 face, and here the mail text differs from the tip.
        Reply("0", "0", "0", "0", "0");
        Assert.Equal(-10, player_data.Player_data_instance.Face);
        Assert.Equal("一番唇枪舌剑，对方略胜一筹！", Text("TipsManager/Text"));
        Assert.Equal("这波面子对战结束后，我方面子-10", Text("emailbox/mail(Clone)"));
    }
}
