/*
 * Shows only the pattern overlays a cat has and tints each one. Every renderer is hidden first, so
 * patterns from a previous cat do not remain visible.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CatPatternController : MonoBehaviour
{
    public List<SpriteRenderer> patternList;

    public void Init(CatData catData)
    {
        foreach (SpriteRenderer pattern in patternList)
        {
            pattern.gameObject.SetActive(false);
        }

        for (int i = 0; i < catData.patterns.Length; i++)
        {
            // Each value must be a valid index into patternList, and patternColors must be at
            // least as long as patterns.
            int n = catData.patterns[i];
            patternList[n].gameObject.SetActive(true);

            Color color;
            if (ColorUtility.TryParseHtmlString("#" + catData.patternColors[i], out color))
            {
                patternList[n].color = color;
            }
        }
    }
}
