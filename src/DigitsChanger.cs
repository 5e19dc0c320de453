/*
 * Fills a UI Text with random numbers using a DOTween text tween, in the format chosen by
 * resultType. Each time the tween finishes it starts again, so the text keeps rolling to new
 * values. The date mode is the exception: Start writes today's day and month with a fixed year
 * once and never tweens.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DigitsChanger : MonoBehaviour
{
    public Text textToChange;
    public DigitType resultType;
    public int lowRange;
    public int hihgRange = 10;

    public float timeToChange = 2.0f;
    public float startDelay = 0.0f;
    public string characterBetweenNumbers = "";
    public string coordinatesSymbol = "";

    public ScrambleMode scrambleMode = ScrambleMode.Numerals;

    void Start()
    {
        if (this.resultType == DigitType.eJustDate)
        {
            this.textToChange.text = "" + DateTime.Now.Day + "." + DateTime.Now.Month + ".2028";
            return;
        }
        this.ChangeResultTextValue();
    }

    void Update()
    {

    }



    public void ChangeResultTextValue()
    {
        Tweener textTween = null;
        if(this.resultType == DigitType.eOneNumber)
        {
            // Random.Range with int arguments excludes its upper bound, so the +1 makes hihgRange
            // itself reachable; lowRange 0 and hihgRange 10 give values from 0 to 10.
            textTween = this.textToChange.DOText((UnityEngine.Random.Range(lowRange, this.hihgRange + 1)).ToString(), this.timeToChange, true, this.scrambleMode);
        }
        else if(this.resultType == DigitType.eIpNumber)
        {
            // Each of the four parts is drawn from 0 to 255.
            textTween = this.textToChange.DOText((UnityEngine.Random.Range(0, 256)).ToString() + "." + UnityEngine.Random.Range(0, 256) + "." + UnityEngine.Random.Range(0, 256) + "." + UnityEngine.Random.Range(0, 256), this.timeToChange, true, this.scrambleMode);
        }
        else if(this.resultType == DigitType.eTwoNumberWithCharecter)
        {
            textTween = this.textToChange.DOText(UnityEngine.Random.Range(lowRange, this.hihgRange + 1) + characterBetweenNumbers + UnityEngine.Random.Range(lowRange, this.hihgRange + 1), this.timeToChange, true, this.scrambleMode);
        }
        else if (this.resultType == DigitType.eCoordinates)
        {
            // The upper bounds are exclusive here too, so the leading digits run from 0 to 8 and
            // the four-digit parts from 1000 to 9998.
            textTween = this.textToChange.DOText(UnityEngine.Random.Range(0, 9) + "" + UnityEngine.Random.Range(1000, 9999) + "." + UnityEngine.Random.Range(0, 9) + UnityEngine.Random.Range(1000, 9999) + ", " + coordinatesSymbol, this.timeToChange, true, this.scrambleMode);
        }

        // On completion this method calls itself, so the text keeps rolling indefinitely, and
        // startDelay is applied before every round, not only the first.
        textTween.OnComplete(new TweenCallback(this.ChangeResultTextValue)).SetDelay(this.startDelay).Play<Tweener>();
    }
}
