/*
 * Shows the trick selection screen before a facefight, then spawns the fight panel. init shows the
 * fight's intro and lists the learned tricks: all of them when there are nine or fewer, otherwise
 * nine drawn at random without repeats. change_item redraws nine tricks with a flip animation as
 * long as the times counter allows, and Start sets that counter to one. Confirming passes
 * facefight_id and finalList to a new panel_fight through create_panel, removes this fight from
 * the pending lists, and destroys this screen.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class panel_fight_choose : MonoBehaviour
{
    /// <summary>
    /// Set from outside; create_panel hands it to the fight panel.
    /// </summary>
    public int facefight_id;
    public GameObject Panel_fighting;
    public GameObject ItemGameObject;
    /// <summary>
    /// Number of redraws left; Start sets it to 1 and each redraw in change_item subtracts one.
    /// </summary>
    public int times;
    /// <summary>
    /// Tricks currently shown and handed to the fight; each redraw replaces it with a new list.
    /// </summary>
    public List<trick> finalList;
    void Start()
    {
        times = 1;
    }

    /// <summary>
    /// Spawns the fight panel under this object's parent and sets its fight_id from facefight_id,
    /// plus finalList, right after Instantiate so that panel_fight.Start reads them. The list is
    /// passed by reference, so the fight's removals change this same list.
    /// </summary>
    public void create_panel(int id,List<trick> myTricks)
    {
       var a= Instantiate(Panel_fighting, gameObject.transform.parent.position, Quaternion.identity, gameObject.transform.parent.transform);
        lib_ui.open_panel(a,true);
       a.GetComponent<panel_fight>().fight_id = facefight_id;
        a.GetComponent<panel_fight>().finalList = myTricks;
        print(a.GetComponent<panel_fight>().finalList.Count);
        // Removes this fight from the action manager's object and id lists and from the current
        // record's FacefightList.
        action_manager.InstanceActionManager.ActionGameObjectsliList.Remove(this.gameObject);
        action_manager.InstanceActionManager.FacefightList.Remove(facefight_id);
        record_manager.InstanceManagerRecord.CurrentRecord.FacefightList.Remove(facefight_id);
        Destroy(this.gameObject);
    }

    public void init(int id)
    {

        XmlData mXmlData = ReadXml.GetData("facefight", id);
        transform.Find("Text").GetComponent<Text>().DOText(mXmlData.GetString("intro"), 1, true, ScrambleMode.None, null);
        print(mXmlData.GetString("intro"));
        // Nine or fewer tricks are all shown; more than nine go through the random draw below.
        if (trick_manager.InstanceManager.LearnedTricks.Count<=9)
        {
            print(trick_manager.InstanceManager.LearnedTricks.Count);
            finalList = new List<trick>();
            foreach (var  trick  in trick_manager.InstanceManager.LearnedTricks)
            {
                finalList.Add(trick.Value);

             print(trick);
                GameObject aGameObject = Instantiate(ItemGameObject, gameObject.transform.Find("list").transform.position, Quaternion.identity, gameObject.transform.Find("list").transform);

                aGameObject.transform.Find("Text").GetComponent<Text>().text = trick.Value.name;
                aGameObject.transform.Find("value").GetComponent<Text>().text = trick.Value.attack.ToString();
                change_image(aGameObject.GetComponent<Image>(), trick.Value);
            }
            print(finalList.Count);
        }
        else
        {
            List<trick> lists = new List<trick>();
            finalList = new List<trick>();
            foreach (var trick in trick_manager.InstanceManager.LearnedTricks)
            {
                lists.Add(trick.Value);

            }
            
            // Each pick is removed from lists, so the nine cards are distinct. This branch only
            // runs with more than nine tricks, so the pool never empties.
            for (int i=0;i<9;i++)
            {
                int ran = Random.Range(0, lists.Count);
                finalList.Add(lists[ran]);
                lists.RemoveAt(ran);
            }

            foreach (var trick  in finalList)
            {
                GameObject aGameObject = Instantiate(ItemGameObject, gameObject.transform.Find("list").transform.position, Quaternion.identity, gameObject.transform.Find("list").transform);

                aGameObject.transform.Find("Text").GetComponent<Text>().text = trick.name;
                aGameObject.transform.Find("value").GetComponent<Text>().text = trick.attack.ToString();
                change_image(aGameObject.GetComponent<Image>(), trick);
                
            }
        }

        gameObject.transform.Find("change").gameObject.GetComponent<Button>().onClick.AddListener(delegate ()
        {
            change_item();
            
        });

        // Confirm clears its own listeners first so that a second click cannot spawn another fight
        // panel.
        gameObject.transform.Find("confirm").gameObject.GetComponent<Button>().onClick.AddListener(delegate ()
        {
            print(finalList.Count);
            gameObject.transform.Find("confirm").gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
            create_panel(facefight_id, finalList);
            Destroy(this.gameObject);
            
        });
    }

    /// <summary>
    /// Redraws are possible only with more than nine learned tricks and while times is above 0.
    /// </summary>
    public void change_item()
    {
        if (trick_manager.InstanceManager.LearnedTricks.Count<=9)
        {
            TipsManager.instance.AddTips("似乎也只有这些特长了",1);
           
        }
        else
        {
            if (times == 0)
            {
                TipsManager.instance.AddTips("已经来不及咯！就这样吧！",2);
            }
            else
            {
                List<trick> lists = new List<trick>();
                finalList = new List<trick>();
                foreach (var trick in trick_manager.InstanceManager.LearnedTricks)
                {
                    lists.Add(trick.Value);

                }

                for (int i = 0; i < 9; i++)
                {
                    int ran = Random.Range(0, lists.Count);
                    finalList.Add(lists[ran]);
                    lists.RemoveAt(ran);
                }

                // Reuses the nine cards created in init. name, attack and finalTrick are copied on
                // each pass, so each closure keeps its own card's values. Each card shrinks to
                // zero height over 0.5 s, swaps its content, then grows back.
                for (int i=0;i<finalList.Count;i++)
                {
                   GameObject aGameObject= gameObject.transform.Find("list").transform.GetChild(i).gameObject;
                    string name = finalList[i].name;
                    string attack = finalList[i].attack.ToString();
                    trick finalTrick = finalList[i];
                aGameObject.transform.DOScaleY(0, 0.5f).OnComplete(() => {
                    print("444");
                    aGameObject.transform.Find("Text").GetComponent<Text>().text = name;
                    aGameObject.transform.Find("value").GetComponent<Text>().text = attack;
                        change_image(aGameObject.GetComponent<Image>(), finalTrick);
                        print("444");
                    aGameObject.transform.DOScaleY(1, 0.5f);
                        print("444");
                    });
                }
                times--;
                // The confirm listener is replaced so that confirming passes the redrawn
                // finalList.
                gameObject.transform.Find("confirm").gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
                gameObject.transform.Find("confirm").gameObject.GetComponent<Button>().onClick.AddListener(delegate ()
                {
                    create_panel(facefight_id, finalList);
                    Destroy(this.gameObject);

                });
            }
        }
    }

    /// <summary>
    /// Rank 1 to 4 selects one of four card sprites from Resources; any other rank leaves the
    /// sprite unchanged.
    /// </summary>
    public void change_image(Image aImage,trick myTrick)
    {
        switch(myTrick.rank)
        {
            case 1:
                aImage.sprite = Resources.Load("UI/Main_ui/item/trick_normal", typeof(Sprite)) as Sprite;
                break;
                case 2:
                aImage.sprite = Resources.Load("UI/Main_ui/item/trick_rare", typeof(Sprite)) as Sprite;
                break;
                case 3:
                aImage.sprite = Resources.Load("UI/Main_ui/item/trick_song", typeof(Sprite)) as Sprite;
                break;
                case 4:
                aImage.sprite = Resources.Load("UI/Main_ui/item/trick_legend", typeof(Sprite)) as Sprite;
                break;
        }
    }

    void Update()
    {

    }
}
