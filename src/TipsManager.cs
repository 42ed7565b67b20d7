using UnityEngine;
using UnityEngine.UI;

public class TipsManager : MonoBehaviour
{
    public static TipsManager instance;

    private void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// The newest tip replaces the last one. type would pick its colour, which the screen does not show.
    /// </summary>
    public void AddTips(string text, int type)
    {
        transform.Find("Text").GetComponent<Text>().text = text;
    }
}
