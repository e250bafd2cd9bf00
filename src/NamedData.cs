// 敵コードと回数
[System.Serializable]
public class NamedData
{
    /// <summary>
    /// Public fields of a Serializable class, so both are written out when serialized.
    /// </summary>
    public string key;
    public int value;
}
