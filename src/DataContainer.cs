/*
 * Wraps the NamedData list so it serializes as one object.
 */
using System.Collections.Generic;

// data.jsonに書くデータのリスト
[System.Serializable]
public class DataContainer
{
    public List<NamedData> dataList = new List<NamedData>();
}
