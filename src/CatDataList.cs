/*
 * Serializable wrapper so a list of CatData serializes as one object.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CatDataList
{
    public List<CatData> list;
}
