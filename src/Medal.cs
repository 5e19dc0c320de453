/*
 * Holds a title text, icon image and description text together as one serializable group.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

[Serializable]
public class Medal
{

    public Text Title;
    public Image Icon;
    public Text Description;
   
  
}
