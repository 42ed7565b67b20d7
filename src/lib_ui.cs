using DG.Tweening;
using UnityEngine;

public class lib_ui
{
    /// <summary>
    /// Shows the panel in front of its siblings. With fade, its CanvasGroup goes from 0 to 1 over 0.3 s.
    /// </summary>
    public static void open_panel(GameObject panel, bool fade)
    {
        panel.SetActive(true);
        panel.transform.SetAsLastSibling();
        if (fade)
        {
            panel.GetComponent<CanvasGroup>().alpha = 0;
            panel.GetComponent<CanvasGroup>().DOFade(1, 0.3f);
        }
    }
}
