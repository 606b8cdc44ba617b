/*
 * Colors the parts of a cat's face and switches them among three expressions. Init tints the
 * renderers once from a CatData and then falls back to Normal. Normal, Smile and Shock each set
 * the brow sprite, the active eye set, the cheeks, the mouth and the shock overlay, so calling any
 * one of them fully replaces the previous expression. eyeLList and eyeRList are walked with the
 * same index and hold one eye variant per expression.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CatFaceController : MonoBehaviour
{
    public SpriteRenderer shock;

    public SpriteRenderer nose;

    public SpriteRenderer mouth;

    public SpriteRenderer browL;

    public SpriteRenderer browR;

    public SpriteRenderer cheekL;

    public SpriteRenderer cheekR;

    public List<SpriteRenderer> eyeLList;

    public List<SpriteRenderer> eyeRList;

    public List<Sprite> browList;

    public void Init(CatData catData)
    {
        Color color;

        // The stored colors have no leading '#', which TryParseHtmlString needs. When a parse
        // fails, that part keeps its current color.
        if (ColorUtility.TryParseHtmlString("#" + catData.color, out color))
        {
            // Multiplying a Color also scales its alpha. Alpha is set back to 1 after the body
            // color is darkened to 40% for the shock overlay.
            color *= 0.4f;
            color.a = 1;
            shock.color = color;
        }

        if (ColorUtility.TryParseHtmlString("#" + catData.eyeColor, out color))
        {
            for (int i = 0; i < eyeLList.Count; i++)
            {
                eyeLList[i].color = color;
                eyeRList[i].color = color;
            }
            browL.color = color;
            browR.color = color;
        }

        if (ColorUtility.TryParseHtmlString("#" + catData.mouthColor, out color))
        {
            nose.color = color;
            mouth.color = color;
            // Nose and mouth have already taken the opaque color, so only the cheeks get the copy
            // with 0.6 alpha.
            color.a = 0.6f;
            cheekL.color = color;
            cheekR.color = color;
        }

        Normal();
    }

    public void SetBrowRandom()
    {
        // The integer Range excludes its upper bound and starts at 1, so index 0 is never picked.
        // With 3 brow sprites, for example, the result is 1 or 2.
        int random = Random.Range(1, browList.Count);
        browL.sprite = browList[random];
        browR.sprite = browList[random];

        float rotate = Random.Range(-15f, 15f);
        browL.transform.localRotation = Quaternion.Euler(0, 0, rotate);
        // Negating the angle mirrors the tilt, so the two brows lean symmetrically.
        browR.transform.localRotation = Quaternion.Euler(0, 0, rotate * -1);
    }

    /// <summary>
    /// Activates only the eye pair at eyeNumber. An index past the end of the list leaves no eyes
    /// shown.
    /// </summary>
    private void SetEyes(int eyeNumber)
    {
        for (int i = 0; i < eyeLList.Count; i++)
        {
            eyeLList[i].gameObject.SetActive(i == eyeNumber);
            eyeRList[i].gameObject.SetActive(i == eyeNumber);
        }
    }

    public void Normal()
    {
        cheekL.gameObject.SetActive(false);
        cheekR.gameObject.SetActive(false);
        browL.sprite = browList[1];
        browR.sprite = browList[1];
        SetEyes(0);
        mouth.gameObject.SetActive(false);
        shock.gameObject.SetActive(false);
    }

    public void Smile()
    {
        cheekL.gameObject.SetActive(true);
        cheekR.gameObject.SetActive(true);
        browL.sprite = browList[0];
        browR.sprite = browList[0];
        SetEyes(1);
        mouth.gameObject.SetActive(true);
        shock.gameObject.SetActive(false);
    }

    public void Shock()
    {
        cheekL.gameObject.SetActive(false);
        cheekR.gameObject.SetActive(false);
        browL.sprite = browList[0];
        browR.sprite = browList[0];
        SetEyes(2);
        mouth.gameObject.SetActive(true);
        shock.gameObject.SetActive(true);
    }
}
