/*
 * Runs a turn-based boasting duel between the player's side and a rival whose stats come from one
 * facefight XML row. init_fight reads the row and plays an intro Spine animation. When that
 * animation completes, it slides in the portraits, fills both HP bars and starts round 0 with
 * monster_attck. Each round chains through tween callbacks: the rival's line types out and lowers
 * Hp_self, my_turn offers up to three tricks from finalList, and choose_attack lowers Hp_monster,
 * advances Current_round and calls monster_attck again while the round is below 5. is_finish and
 * roundover end the fight by adding Hp_self - Hp_monster to the player's Face and destroying the
 * panel.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Spine.Unity;
public class panel_fight : MonoBehaviour
{
    /// <summary>
    /// Prefab for the intro animation; init_fight overwrites this reference with the spawned
    /// instance.
    /// </summary>
    public GameObject SpineintroGameObject;
    private SkeletonGraphic mSkeletonGraphic;
    public GameObject fight_speak_monster;
    public GameObject fight_speak_self;
    public GameObject ChooseGameObject;
    public GameObject BgGameObject;
    public GameObject text_hp_me;
    public GameObject text_hp_monster;

    /// <summary>
    /// Lines for a turn with no tricks left; Start replaces any Inspector value with its own ten
    /// lines, and choose_attack picks one at random.
    /// </summary>
    public List<string> no_trick_dialogue;
    public Sprite MefaceSprite;
    public List<Sprite> MonsterFaceSprites;
    /// <summary>
    /// Speech-bubble sprites for the rival, indexed by face in the same way as MonsterFaceSprites.
    /// </summary>
    public List<Sprite> MonsterdiglogueList;
    /// <summary>
    /// Tricks the player may still use, assigned by panel_fight_choose right after spawning this
    /// panel; choose_attack removes one entry per turn.
    /// </summary>
    public List<trick> finalList;
    public Text RoundText;
    public int fight_id;
    public string name;
    public string scene;
    /// <summary>
    /// Rival starting HP from the XML row; Init also copies it into hp_monster_max, which scales
    /// the rival's bar and label.
    /// </summary>
    public int hp;
    public string head;
    public int level;
    public int face;
    public string intro;
    public int round;
    private int hp_self;
      
    private int hp_monster;
    public int hp_monster_max;
    public List<string> DescArrayList;
    public List<int> ValueArrayList;

    private Slider mSlider;
    private Slider otherSlider;
    public bool can_continue;
    /// <summary>
    /// Zero-based round index from 0 to 5; it selects the entry of value and desc the rival uses,
    /// and reaching 5 ends the fight in roundover.
    /// </summary>
    private int current_round;
    /// <summary>
    /// Index 0 sits under Image_me and index 1 under Image_monster; attackImages holds the matching
    /// Image_White overlays. Both arrays are filled at the end of init_fight.
    /// </summary>
    SkeletonGraphic[] attackSkeletons = new SkeletonGraphic[2];
    Image[] attackImages = new Image[2];
    private CanvasGroup canvasgroup;
 

    /// <summary>
    /// Rival damage and lines for each round, filled from value1..value5 and desc1..desc5; round r
    /// reads index r.
    /// </summary>
    public int[] value = new int[5];
    public string[] desc = new string[5];
    /// <summary>
    /// Player HP is fixed out of 100, and only assigning through this property refreshes the label.
    /// </summary>
    public int Hp_self 
    {
        get { return hp_self; }
        set { 
            hp_self = value;
            if (text_hp_me != null)
            {
                text_hp_me.GetComponent<Text>().text = "HP:" + hp_self + "/100";
            }
        }
    }
    /// <summary>
    /// The label reads hp_monster_max, so Init must run before the first assignment for the correct
    /// maximum to show.
    /// </summary>
    public int Hp_monster
    {
        get
        {
            return hp_monster;
        }
        set
        {
            hp_monster = value;
            if (text_hp_monster != null)
            {
                text_hp_monster.GetComponent<Text>().text = "HP:" + hp_monster + "/" + hp_monster_max;
            }
        }
    }

    /// <summary>
    /// The setter finds RoundText on first use and shows 4 minus the round; for example, round 1
    /// shows 3.
    /// </summary>
    public int Current_round
    {
        get
        {
            return current_round;
        }
        set
        {
            if (RoundText == null)
            {
                RoundText = transform.Find("RoundText").GetComponent<Text>();
            }
            current_round = value;
            RoundText.text = "剩余" + (4 - current_round) + "回合";
        }

    }

    /// <summary>
    /// The sliders are cached here because init_fight and its callbacks use them, and Awake runs
    /// before Start.
    /// </summary>
    private void Awake()
    {
        
        mSlider = transform.Find("Panel/Slider_me").GetComponent<Slider>();
        otherSlider = transform.Find("Panel/Slider_monster").GetComponent<Slider>();

    }
    /// <summary>
    /// Returns true only on the frame when some key or button goes down, so it has to be polled
    /// every frame.
    /// </summary>
    public bool is_continue()
    {
        if (Input.anyKeyDown)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Copies one facefight row into the fields; keys value1..value5 and desc1..desc5 are stored at
    /// indexes 0..4.
    /// </summary>
    void Init(int id )
    {
        XmlData mXmlData = ReadXml.GetData("facefight", id);
        this.fight_id = id;
        this.name = mXmlData.GetString("name");
        this.level = mXmlData.GetInt("level");
        this.hp = mXmlData.GetInt("hp");
        this.hp_monster_max = mXmlData.GetInt("hp");
        print(hp_monster_max);
        this.face = mXmlData.GetInt("face");
        this.head = mXmlData.GetString("head");
        this.scene = mXmlData.GetString("scene");
        intro = mXmlData.GetString("intro");
        for (var i = 1; i <= 5; i++)
        {
            value[i - 1] = mXmlData.GetInt("value" + i);
            desc[i - 1] = mXmlData.GetString("desc" + i);
        }
    }



    /// <summary>
    /// Needs fight_id to be set first; Start calls it, and panel_fight_choose assigns fight_id and
    /// finalList right after Instantiate, before Start runs.
    /// </summary>
    public void init_fight()
    {
        Init( fight_id);
        transform.Find("Panel").gameObject.SetActive(false);
        audio_manager.InstanceAudioManager.PlayBGM("battle",false);

        // The intro is spawned as a child at sibling index 1, and the Image child is moved first.
        // The background therefore draws beneath the intro, and later siblings draw on top.
        SpineintroGameObject = Instantiate(SpineintroGameObject, transform.position, Quaternion.identity, transform);
        SpineintroGameObject.transform.SetSiblingIndex(1);
        transform.Find("Image").transform.SetAsFirstSibling();

        mSkeletonGraphic = SpineintroGameObject.GetComponent<SkeletonGraphic>();
        mSkeletonGraphic.Skeleton.SetToSetupPose();
        // Runs when the intro animation completes. The portraits slide in, Panel is shown with its
        // parts hidden while the HP values are set, then both bars fill and the first rival attack
        // starts.
        mSkeletonGraphic.AnimationState.Complete += (Spine.TrackEntry trackEntry) =>
        {
            GameObject myHead = new GameObject();
            myHead.transform.SetParent(gameObject.transform);
            myHead.AddComponent<Image>();
            myHead.GetComponent<Image>().sprite = MefaceSprite;
            // The heads start off-screen at these world positions and tween their local x to -400
            // and 400 over half a second, entering from opposite sides.
            myHead.transform.position = new Vector3(-1200, 540, 0);
            myHead.transform.DOLocalMoveX(-400, 0.5f);

            GameObject otherHead = new GameObject();
            otherHead.transform.SetParent(gameObject.transform);
            otherHead.AddComponent<Image>();
            otherHead.GetComponent<Image>().sprite = MonsterFaceSprites[face];
            otherHead.transform.position = new Vector3(2200, 540, 0);
            otherHead.transform.DOLocalMoveX(400, 0.5f);

            transform.Find("Panel").gameObject.SetActive(true);
            GameObject Image_me = transform.Find("Panel").Find("Image_me").gameObject;
            Image_me.SetActive(false);
            GameObject Image_monster = transform.Find("Panel").Find("Image_monster").gameObject;
            Image_monster.SetActive(false);
            mSlider.gameObject.SetActive(false);
            otherSlider.gameObject.SetActive(false);

            GameObject text_monster = transform.Find("Panel").Find("Text_monster").gameObject;
            text_monster.SetActive(false);
            GameObject text_me = transform.Find("Panel").Find("Text_me").gameObject;
            text_me.SetActive(false);
            Hp_self = 100;
            Hp_monster = hp;

            text_me.SetActive(true);
            text_monster.GetComponent<Text>().text = name + " Lv." + level;
            text_monster.SetActive(true);
            Image_me.SetActive(true);
            Image_me.GetComponent<Image>().sprite = MefaceSprite;
            Image_me.transform.DOShakeScale(0.2f, new Vector3(1.1f, 1.1f, 0), 10, 90, true);
            Image_monster.SetActive(true);
            Image_monster.GetComponent<Image>().sprite = Resources.Load("UI/headSculpture/" + head, typeof(Sprite)) as Sprite;
            print("face head is:" + face);
            Image_monster.transform.DOShakeScale(0.2f, new Vector3(1.1f, 1.1f, 0), 10, 90, true);

            mSlider.gameObject.SetActive(true);
            otherSlider.gameObject.SetActive(true);

            Hp_monster = hp;
            mSlider.value = 0;
            otherSlider.value = 0;
            // Both bars fill from 0 to 1 over 2 seconds as an intro effect; monster_attck waits
            // until the rival's bar finishes.
            mSlider.DOValue(1 , 2f);
            otherSlider.DOValue(1, 2f).OnComplete(() =>
            {
                RoundText.text = "剩余" + (4 - current_round) + "回合";

                monster_attck(Current_round);
            });

        };
        // Plays the animation named by the row's scene field once, on track 0; the Complete
        // handlers above and below fire when it ends.
        mSkeletonGraphic.AnimationState.SetAnimation(0, scene, false).OnEnd();
        mSkeletonGraphic.AnimationState.Complete += (Spine.TrackEntry trackEntry) =>
        {
            RoundText.gameObject.SetActive(true);
        };
        SpineintroGameObject.transform.SetSiblingIndex(1);

        attackSkeletons[0] = transform.Find("Panel/Image_me/Spine").GetComponent<SkeletonGraphic>();
        attackSkeletons[1] = transform.Find("Panel/Image_monster/Spine").GetComponent<SkeletonGraphic>();

        for (int i = 0; i < 2; i++)
        {
            attackImages[i] = attackSkeletons[i].transform.parent.Find("Image_White").GetComponent<Image>();
        }
    }

    /// <summary>
    /// Plays a hit effect on one side: 0 is the player's portrait and 1 is the rival's. The Spine
    /// effect plays "animation" once and is hidden in its callback. Meanwhile the white overlay
    /// flashes: it fades to 0 over 0.3 s and plays the hit sound, rises to 0.8 over 0.2 s, then
    /// fades back to 0 over 0.2 s.
    /// </summary>
    private void PlayAttackAnim(int index)
    {
        attackSkeletons[index].gameObject.SetActive(true);
        lzhspine.change_anim_ui(attackSkeletons[index], attackSkeletons[index].skeletonDataAsset, "animation", false, new chat_manager.begintalkoverAction(() =>
        {
            attackSkeletons[index].gameObject.SetActive(false);
        }));

        var sequence = DOTween.Sequence();
        sequence.Append(attackImages[index].DOFade(0, 0.3f).OnComplete(()=> { audio_manager.InstanceAudioManager.PlayAudio("hit"); }));
        sequence.Append(attackImages[index].DOFade(0.8f, 0.2f));
        sequence.Append(attackImages[index].DOFade(0, 0.2f));
        sequence.Play();
    }


    /// <summary>
    /// Runs the rival's turn for the given round. Damage is computed before any tween runs: with
    /// Hp_self 100 and value[round] 30, curValue is 70 and the bar moves to 0.7, while a hit larger
    /// than the current HP clamps to 0. The sequence types the line over 2 s, then plays the hit
    /// and sets HP, then shakes the portrait, then moves the bar, and only then calls is_finish and
    /// my_turn.
    /// </summary>
    public void monster_attck(int round)
    {
        print("敌人攻击：" + round);
     var fight_speak =   Instantiate(fight_speak_monster, gameObject.transform.Find("Panel"),false);
        fight_speak.GetComponent<Image>().sprite = MonsterdiglogueList[face];
        fight_speak.transform.Find("Text").GetComponent<Text>().text = string.Empty;
        // Literal backslash-n pairs in the XML text become real line breaks.
        string text = desc[round].Replace("\\n", "\n");
        var sequence = DOTween.Sequence();

        int curValue = Hp_self - value[round];
        curValue = Mathf.Max(0, curValue);
        sequence.Append(fight_speak.transform.Find("Text").GetComponent<Text>().DOText(text, 2f).OnComplete(()=> {
            PlayAttackAnim(0);
            Hp_self = curValue;
        }));
        sequence.Append(transform.Find("Panel/Image_me").DOShakePosition(0.5f,new Vector3(0,20,0),10,90,false, true));
        sequence.Append(mSlider.DOValue(curValue / 100.0f, 1).OnComplete(()=> {  is_finish(); my_turn();  }));

        sequence.Play();

    }

    /// <summary>
    /// Offers the first three entries of finalList, or a single option with id 0 when the list is
    /// empty. Each option's GameObject is named with its trick id, and the click handler parses
    /// that name back for choose_attack, so the name must stay the id.
    /// </summary>
    public void my_turn()
    {
         print("我方选择：" + round);
        List<int> istrickids = new List<int>();
        if (finalList.Count > 0)
        {
            foreach (var trick in finalList)
            {
                if (istrickids.Count < 3)
                {
                    istrickids.Add(trick.id);
                }
            }
        }
        else {
            istrickids.Add(0);
        }
        foreach (var id in istrickids)
        {
            GameObject aGameObject = Instantiate(ChooseGameObject, gameObject.transform.Find("list").transform.position, Quaternion.identity, gameObject.transform.Find("list").transform);
            if (id==0)
            {
                aGameObject.transform.Find("Text").GetComponent<Text>().text = string.Empty;
                 // A duration of 0 shows the fixed no-trick label immediately.
                 aGameObject.transform.Find("Text").GetComponent<Text>().DOText( "无可奈何", 0, true, ScrambleMode.None, null);
                aGameObject.transform.Find("value").GetComponent<Text>().text = 0.ToString();
                aGameObject.name = id.ToString();
            }
            else
            {
                aGameObject.transform.Find("Text").GetComponent<Text>().text = string.Empty;

                // The name and attack are read from the trick XML row for this id, not from the
                // trick object.
                aGameObject.transform.Find("Text").GetComponent<Text>().text = ReadXml.GetData("trick", id).GetString("name");
                aGameObject.transform.Find("value").GetComponent<Text>().text = ReadXml.GetData("trick", id).GetString("attack");
                aGameObject.name = id.ToString();
            }
            aGameObject.AddComponent<Button>();
            aGameObject.GetComponent<Button>().onClick.AddListener(delegate ()
            {
                choose_attack(int.Parse(aGameObject.name));
            });
        }


    }

    /// <summary>
    /// Runs the player's turn: it drops the chosen trick from finalList, clears the option buttons,
    /// types the boast, and only after typing applies damage.
    /// </summary>
    public void choose_attack(int id)
    {
        int     num = 0;
        // Finds where the chosen trick sits in finalList so it can be removed.
        for (int i = 0; i < this.finalList.Count; i++)
        {
            if (this.finalList[i].id == id)
            {
                num = i;
            }
        }
        if (this.finalList.Count > 0)
        {
            this.finalList.RemoveAt(num);
           
        }
        else
        {
            this.finalList.Clear();
        }


        // Every option button under list is destroyed once a choice is made.
        for (int i = 0; i < gameObject.transform.Find("list").transform.childCount; i++)
        {
            Destroy(gameObject.transform.Find("list").transform.GetChild(i).gameObject);
        }
        var  fight_speak = Instantiate(fight_speak_self, gameObject.transform.Find("Panel").transform, false);
        fight_speak.transform.Find("Text").GetComponent<Text>().text = string.Empty;

      
        XmlData aXmlData = null;
        string texts = string.Empty;
        // Id 0 means no trick: a random line from no_trick_dialogue plus a red rich-text tag, with
        // no damage dealt.
        if (id == 0)
        {
            int ran = Random.Range(0, no_trick_dialogue.Count);
            texts = no_trick_dialogue[ran] + "\n<color=#d22f00>#没有拿得出手的特长了#</color>".Replace("\\n", "\n");
        }
        else
        {
            aXmlData = ReadXml.GetData("trick", id);
            texts = aXmlData.GetString("trick_dialogue") + "\n" + "\n" + "<color=#d22f00>#炫耀特长：".Replace("\\n", "\n") + aXmlData.GetString("name") + "#</color>";
        }
        // After the 2 s typing ends, the trick's attack is subtracted and HP is clamped at 0.
        fight_speak.transform.Find("Text").GetComponent<Text>().DOText(texts,2f).OnComplete(()=> {

            if (id != 0)
            {
                Hp_monster -= aXmlData.GetInt("attack");
            }
            Hp_monster = Mathf.Max(0, Hp_monster);

            print( hp + " " + Hp_monster);
            // Bar fraction rounded up to hundredths. For example, Hp_monster 37 of max 120 gives
            // 30.8, so 0.31.
            float curValue = Mathf.CeilToInt(100f * Hp_monster / hp_monster_max) / 100.0f;
            print(curValue);
            // The round advances only after the bar animation, and the next boast reads the new
            // round; there is none after the fifth.
            otherSlider.DOValue(curValue, 1).OnComplete(()=> {
                Destroy(fight_speak);
                Current_round++;
                is_finish();
                if (Current_round < 5) monster_attck(Current_round);
            });

            // The hit effect and the shake play only when a real trick was used.
            if (id != 0)
            {
                PlayAttackAnim(1);
                this.gameObject.transform.Find("Panel").transform.Find("Image_monster").transform.DOShakePosition(0.5f, new Vector3(0, 20, 0), 10, 90, false, true);
            }

        })     ;

    }

    /// <summary>
    /// When either side is at 0, the panel is destroyed and Face shifts by Hp_self - Hp_monster: a
    /// loss costs the rival's remaining HP, a win gains the remaining Hp_self.
    /// </summary>
    public void is_finish()
    {
        // The player's side is checked first, so if both sides are at 0 the loss branch runs.
        if (Hp_self <= 0)
        {
            emailbox.InstanceEmailbox.Addemail(string.Format("气势完全被压下去了，让父母很没面子！"));
            TipsManager.instance.AddTips("气势完全被压下去了，让父母很没面子！",1);
            player_data.Player_data_instance.Face += Hp_self - Hp_monster;
            Destroy(this.gameObject);
        }
        else if (Hp_monster <= 0)
        {
            emailbox.InstanceEmailbox.Addemail(string.Format("对方完全被你们一家的逼格镇住了！大有面子！"));
            TipsManager.instance.AddTips("对方完全被你们一家的逼格镇住了！大有面子！",2);
            player_data.Player_data_instance.Face+= Hp_self- Hp_monster;
            Destroy(this.gameObject);
        }
        else roundover();
    }

    /// <summary>
    /// Does nothing until Current_round reaches 5. At that point Face gains Hp_self - Hp_monster:
    /// 60 against 45 adds 15 and opens the reward panel, while 40 against 70 subtracts 30 and the
    /// email shows -30. A tie goes to the reward panel with 0.
    /// </summary>
    public void roundover()
    {
        if (Current_round >= 5)
        {
            player_data.Player_data_instance.Face += Hp_self - Hp_monster;
            if (Hp_self<Hp_monster )
            {
                TipsManager.instance.AddTips("一番唇枪舌剑，对方略胜一筹！", 1);
                emailbox.InstanceEmailbox.Addemail(string.Format("这波面子对战结束后，我方面子" + (Hp_self - Hp_monster)));
            }
            else
            {
                UIManager.instance.ShowRewardPanel("看来对方也不过如此", Hp_self - Hp_monster, "face", null, null);
            }
            Destroy(this.gameObject);
            // The main background music resumes after the battle track.
            audio_manager.InstanceAudioManager.PlayMainBGM();
        }
    }
    /// <summary>
    /// Fills the fallback lines and blanks RoundText before init_fight; the intro's Complete
    /// handler shows RoundText later.
    /// </summary>
    void Start()
    {
        canvasgroup = this.GetComponent<CanvasGroup>();
        no_trick_dialogue = new List<string>();
        RoundText = transform.Find("RoundText").GetComponent<Text>();
        RoundText.text = string.Empty;
        no_trick_dialogue.Add("哟，真是厉害啊！");
        no_trick_dialogue.Add("真羡慕啊！");
        no_trick_dialogue.Add("哎，看看我们家孩子，可真是不行");
        no_trick_dialogue.Add("人比人，真是不一样啊");
        no_trick_dialogue.Add("没办法，我孩子随我，认命了！");
        no_trick_dialogue.Add("我孩子是干啥啥不行，吃啥啥不剩啊！");
        no_trick_dialogue.Add("要想生活过得去，孩子还得靠教育！");
        no_trick_dialogue.Add("啊！今天天气真好啊！");
        no_trick_dialogue.Add("吴老二家孩子，也这样。");
        no_trick_dialogue.Add("您说的都对！我服！");
        init_fight();
        print(hp_monster_max);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
