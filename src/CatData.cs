/*
 * Serializable description of one cat: its point value, rarity, face and body colors, patterns and
 * two placed items with their offsets.
 */
using System;

[Serializable]
public class CatData
{
    public int id;

    public int point;

    public int rarity = 1;

    public string color = "FFFFFF";

    public string earLColor = "FFFFFF";

    public string earRColor = "FFFFFF";

    public string eyeColor = "000000";

    public string mouthColor = "FF9696";

    /// <summary>
    /// Each value in patterns is an index into CatPatternController's renderer list. patternColors
    /// gives the color for the entry at the same position.
    /// </summary>
    public int[] patterns = new int[0];

    public string[] patternColors = new string[0];

    public int bodyItemId;

    public float bodyItemX;

    public float bodyItemY;

    public int faceItemId;

    public float faceItemX;

    public float faceItemY;
}
