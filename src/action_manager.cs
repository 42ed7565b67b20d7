/*
 * Awake publishes the instance. On the first frame, Start copies each pending face-off id from the
 * current record into FacefightList and clones the choice-panel prefab under this object. Each
 * clone gets its id in facefight_id before init runs, and it is kept in ActionGameObjectsliList.
 */
using System.Collections.Generic;
using UnityEngine;

public class action_manager : MonoBehaviour
{
    public static action_manager InstanceActionManager;
    public List<GameObject> ActionGameObjectsliList = new List<GameObject>();
    public List<int> FacefightList = new List<int>();
    public GameObject FacefightChoose;

    private void Awake()
    {
        InstanceActionManager = this;
    }

    /// <summary>
    /// Opens a choice panel for each face-off pending in the current record.
    /// </summary>
    void Start()
    {
        foreach (int id in record_manager.InstanceManagerRecord.CurrentRecord.FacefightList)
        {
            FacefightList.Add(id);
            GameObject panel = Instantiate(FacefightChoose, transform, false);
            panel.GetComponent<panel_fight_choose>().facefight_id = id;
            panel.GetComponent<panel_fight_choose>().init(id);
            ActionGameObjectsliList.Add(panel);
        }
    }
}
