/*
 * Applies any saved screen resolution, then fades child image "1" in and out and child "2" in and
 * out, two seconds each, chained by DOTween callbacks, before destroying itself.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class opening : MonoBehaviour
{
    
    private void Awake()
        {
            // Zero, also returned when the key is missing, means no saved resolution.
            if (PlayerPrefs.GetInt("ResolutionWidth") != 0) 
            {
                // A Windowed value of 0 selects fullscreen.
                Screen.SetResolution(PlayerPrefs.GetInt("ResolutionWidth"), PlayerPrefs.GetInt("ResolutionHeight"), PlayerPrefs.GetInt("Windowed") == 0);
            }
        }
    void Start()
    {
        transform.Find("1").GetComponent<Image>().DOFade(1,2).OnComplete(() => 
        {
            
            // Keeps "2" hidden until "1" finishes fading out.
            transform.Find("2").gameObject.SetActive(false);
            transform.Find("1").GetComponent<Image>().DOFade(0, 2).OnComplete(() =>
            {
                transform.Find("2").gameObject.SetActive(true);
                transform.Find("2").gameObject.GetComponent<Image>().DOFade(1, 2).OnComplete(() =>
                {
                    transform.Find("2").gameObject.GetComponent<Image>().DOFade(0, 2).OnComplete(() =>
                    {
                        Destroy(gameObject);
                    });
                });

            });
        });
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
