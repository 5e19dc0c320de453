/*
 * Animates a radar-style display. A random number of dots appear at random spots around a center
 * and fade in one after another. They then fade out, after which a new set is placed, and the
 * cycle loops indefinitely.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MenuSonarEffect : MonoBehaviour
{
    public Image[] sonarDots;
    public RectTransform sonarCenter;
    public float xRange = 2.0f;
    public float yRange = 2.0f;
    private int activeDotsCount;
    // Start is called before the first frame update
    void Start()
    {
        PlaceDots();
    }

    public void PlaceDots()
    {
        foreach(Image dot in sonarDots)
        {
            dot.gameObject.SetActive(false);
        }
        // int Random.Range excludes its upper bound, so between 1 and sonarDots.Length - 1 dots
        // are used.
        this.activeDotsCount = Random.Range(1, sonarDots.Length);
        for(int i=0; i<this.activeDotsCount;i++)
        {
            sonarDots[i].rectTransform.localPosition = new Vector3(this.sonarCenter.localPosition.x + Random.Range(-xRange, xRange), this.sonarCenter.localPosition.y + Random.Range(-yRange, yRange), this.sonarCenter.localPosition.z);
            sonarDots[i].color = new Color(sonarDots[i].color.r, sonarDots[i].color.g, sonarDots[i].color.b, 0);
            // Dot i starts fading in after i seconds; only the last one triggers HideAllDots, once
            // every dot is visible.
            if(i+1 >= this.activeDotsCount)
            {
                sonarDots[i].DOFade(1, 1f).SetDelay(i).SetEase(Ease.Linear).OnComplete(this.HideAllDots).Play<Tweener>();
            }
            else
            {
                sonarDots[i].DOFade(1, 1f).SetDelay(i).SetEase(Ease.Linear).Play<Tweener>();
            }
            
            sonarDots[i].gameObject.SetActive(true);
        }
    }

    public void HideAllDots()
    {
        foreach(Image dot in sonarDots)
        {
            if(dot.IsActive())
            {
                activeDotsCount--;
                // The counter drops once for each visible dot, and the dot that brings it to zero
                // restarts the cycle after its fade-out.
                if(activeDotsCount <= 0)
                    dot.DOFade(0, 1f).SetDelay(1).SetEase(Ease.Linear).OnComplete(PlaceDots).Play<Tweener>();
                else
                    dot.DOFade(0, 1f).SetDelay(1).SetEase(Ease.Linear).Play<Tweener>();
            }
        }
    }

    
}
