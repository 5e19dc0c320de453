using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Ez.Pooly;
using Sfs2X.Entities.Data;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small static helpers shared by the menu and battle scripts.
/// </summary>
public static class Utils
{
    /// <summary>
    /// Language names as I2 Localization knows them. The position in this list is the language id
    /// the server stores and the index of the option in SettingsController.LanguageDropdown, so the
    /// dropdown must list the languages in this order.
    /// </summary>
    private static readonly string[] Languages = { "English", "Russian" };

    /// <summary>
    /// SHA-256 of the UTF-8 text as 64 lower-case hex digits; the password is sent in this form.
    /// </summary>
    public static string Sha256(string text)
    {
        using (SHA256 sha = SHA256.Create())
        {
            byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(text ?? ""));
            StringBuilder hex = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                hex.Append(b.ToString("x2"));
            }
            return hex.ToString();
        }
    }

    /// <summary>
    /// Id of an I2 language name; a name not in the list counts as the first language.
    /// </summary>
    public static int GetLanguageID(string language)
    {
        int id = Array.IndexOf(Languages, language);
        return id >= 0 ? id : 0;
    }

    /// <summary>
    /// I2 language name for an id; an id outside the list gives the first language.
    /// </summary>
    public static string GetLanguageByID(int id)
    {
        return id >= 0 && id < Languages.Length ? Languages[id] : Languages[0];
    }

    /// <summary>
    /// Destroys every child of the transform. Destroy is deferred to the end of the frame, so the
    /// children are still counted until then.
    /// </summary>
    public static void RemoveChildrenFromTransform(Transform parent)
    {
        foreach (Transform child in parent)
        {
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }

    /// <summary>
    /// Reorders the children so their sibling order follows the comparison.
    /// </summary>
    public static void SortChildrenInTransform(Transform parent, Comparison<Transform> comparison)
    {
        List<Transform> children = new List<Transform>();
        foreach (Transform child in parent)
        {
            children.Add(child);
        }
        children.Sort(comparison);
        for (int i = 0; i < children.Count; i++)
        {
            children[i].SetSiblingIndex(i);
        }
    }

    /// <summary>
    /// Turns the object off for a frame and on again, so its layout is rebuilt with the content
    /// that was just shown.
    /// </summary>
    public static IEnumerator ResetGameObject(GameObject target)
    {
        yield return null;
        if (target == null)
            yield break;
        target.SetActive(false);
        yield return null;
        if (target != null)
            target.SetActive(true);
    }

    /// <summary>
    /// Disables the component for a frame and enables it again, so a layout group lays out its
    /// children anew after their texts changed.
    /// </summary>
    public static IEnumerator ResetComponent(Behaviour component)
    {
        if (component == null)
            yield break;
        component.enabled = false;
        yield return null;
        if (component != null)
            component.enabled = true;
    }

    /// <summary>
    /// Waits until the list's layout is built, then scrolls it to the horizontal position (0 is the
    /// left end, 1 the right end).
    /// </summary>
    public static IEnumerator PositionScrollRectHorizontal(ScrollRect scrollRect, float position)
    {
        yield return new WaitForEndOfFrame();
        if (scrollRect != null)
            scrollRect.horizontalNormalizedPosition = position;
    }

    /// <summary>
    /// Returns every object in the list to its Pooly pool and empties the list.
    /// </summary>
    public static void DespawnPoolyObjectsInList(List<GameObject> objects)
    {
        if (objects == null)
            return;
        foreach (GameObject pooledObject in objects)
        {
            if (pooledObject != null)
                Pooly.Despawn(pooledObject.transform);
        }
        objects.Clear();
    }

    /// <summary>
    /// A user's "name" from a server entry, led by the coloured "[squad]" tag when "squadName" is
    /// set, as the other user lists show it.
    /// </summary>
    public static string GetFormattedUsernameFromSFS(ISFSObject sfsObject)
    {
        string squadName = sfsObject.ContainsKey("squadName") ? sfsObject.GetUtfString("squadName") : "";
        return (string.IsNullOrEmpty(squadName) ? "" : "<color=" + Constants.TEXT_ATTRIBUTE_SQUADCOLOR + ">[" + squadName + "]</color> ") +
               sfsObject.GetUtfString("name");
    }
}
