/*
 * Each Addemail call appends a clone of the mail prefab under this object, showing the given text.
 */
using UnityEngine;
using UnityEngine.UI;

public class emailbox : MonoBehaviour
{
    public static emailbox InstanceEmailbox;
    public GameObject EmailGameObject;

    private void Awake()
    {
        InstanceEmailbox = this;
    }

    public void Addemail(string text)
    {
        Instantiate(EmailGameObject, transform, false).GetComponent<Text>().text = text;
    }
}
