using System;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    public static UIManager instance;
    public GameObject RewardPanel;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// Only shows the reward: the caller has already changed the stat. The panel's "ok" button
    /// closes it and then calls callback.
    /// </summary>
    public void ShowRewardPanel(string text, int value, string kind, Sprite icon, Action callback)
    {
        GameObject panel = Instantiate(RewardPanel, transform, false);
        panel.transform.Find("Text").GetComponent<Text>().text = text;
        panel.transform.Find("value").GetComponent<Text>().text = value.ToString();
        panel.transform.Find("kind").GetComponent<Text>().text = kind;
        if (icon != null)
        {
            panel.GetComponent<Image>().sprite = icon;
        }
        panel.transform.Find("ok").GetComponent<Button>().onClick.AddListener(delegate ()
        {
            Destroy(panel);
            if (callback != null)
            {
                callback();
            }
        });
    }
}
