/*
 * Holds localized text: each LocalizeData row pairs a key with one string per language, empty by
 * default. LocalizeDataList wraps a list of them so the table can be serialized as a single
 * object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LocalizeData {
    public string key;
    public string English = string.Empty;
    public string ChineseSimplified = string.Empty;
    public string ChineseTraditional = string.Empty;
    public string Japanese = string.Empty;
    public string French = string.Empty;
    public string German = string.Empty;
    public string Italian = string.Empty;
    public string Korean = string.Empty;
    public string Portuguese = string.Empty;
    public string Russian = string.Empty;
    public string Spanish = string.Empty;
}

[Serializable]
public class LocalizeDataList {
    public List<LocalizeData> list;
}
