/*
 * Blinks the mouth image by fading it out and back an even number of times after a random pause,
 * then schedules the next round. An even yoyo count returns the image to its starting alpha.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


public class RandomMouthTweening : MonoBehaviour
{
    [SerializeField]
    private Image mouthImage;


    void Awake()
    {
        DoTweening();
    }

    public void DoTweening()
    {
        float delay = Random.Range(0.5f, 3.5f);
        int loops = Random.Range(1, 6) * 2;
        mouthImage.DOFade(0, .1f).SetDelay(delay).SetLoops(loops, LoopType.Yoyo).OnComplete(() =>
        {
            DoTweening();
        });
    }
}
