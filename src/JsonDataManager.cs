/*
 * Keeps a persistent per-key counter list and a matching true/false flag for each key. It also
 * produces a "High", "Medium" or "Low" score. A single instance survives scene loads. Counters are
 * stored as JSON in data.json under Application.persistentDataPath, while flags are stored as 0/1
 * PlayerPrefs ints under the same key names. Start loads the JSON first, then the flags, because
 * LoadFlags walks the loaded list. AddValueToKey saves both stores after each change.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Linq;

[System.Serializable]
public class JsonDataManager : MonoBehaviour
{
    public static JsonDataManager instance;

    public DataContainer dataContainer;
    /// <summary>
    /// In-memory copy of the flags, keyed like `dataContainer.dataList`. PlayerPrefs holds the
    /// persisted values.
    /// </summary>
    private Dictionary<string, bool> flags = new Dictionary<string, bool>();
    public bool isZeroCount = false;
    public string Score = "";
    

    
    void Awake()
    {
        // The first instance becomes `instance` and is kept across scenes. Any later copy destroys
        // its own GameObject.
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }
    
    void Start()
    {
        LoadData();
        LoadFlags();
    }
    public void InitializeData()
    {   
        isZeroCount = false;
        Debug.Log("jsonデータリストを初期化します");
        // Resets all ten counters to 0. This key list must match the one in
        // CheckAndEnableAllFlags.
        dataContainer.dataList = new List<NamedData>
        {
            new NamedData { key = "Hm", value = 0 },
            new NamedData { key = "Sm", value = 0 },
            new NamedData { key = "Mm", value = 0 },
            new NamedData { key = "Bm", value = 0 },
            new NamedData { key = "Im", value = 0 },
            new NamedData { key = "SSm", value = 0 },
            new NamedData { key = "Wm", value = 0 },
            new NamedData { key = "Um", value = 0 },
            new NamedData { key = "Km", value = 0 },
            new NamedData { key = "MW", value = 0 }
        };
        SaveData();
        // LoadFlags reads the flags back from PlayerPrefs, so flags already stored as 1 stay true
        // after this reset until InitializeFlags or SetFlag rewrites them.
        LoadFlags();
        
    }
    
    public void SaveData()
    {
        // Save DataContainer to JSON
        string dataJson = JsonUtility.ToJson(dataContainer);
        // The whole container is rewritten on each save. Every AddValueToKey call also writes this
        // file.
        File.WriteAllText(Application.persistentDataPath + "/data.json", dataJson);
    }
    
    public void LoadData()
    {
        string path = Application.persistentDataPath + "/data.json";
        if (File.Exists(path)){
            // Overwrites the fields of the existing container in place. If the file is missing,
            // the inspector values stay.
            JsonUtility.FromJsonOverwrite(File.ReadAllText(path), dataContainer);
            Debug.Log("Data loaded from JSON file.");
        }
    }
    
    // ----------------------

    // Value集計に関すること
    public void DisplayAllData()
    {
        foreach (NamedData named_data in dataContainer.dataList)
        {
            Debug.Log($"このデバッグはjsondatamanagerからやっています Key: {named_data.key}, Value: {named_data.value}");
        }
    }
    
    // json内のkeyのvalueの動き。valueが1以上でflagが変わる
    // 関数外では直接使わない
    public void AddValueToKey(string key, int valueToAdd)
    {
        // A key not in the list is ignored silently, with no counter change and no flag write.
        NamedData named_data = dataContainer.dataList.Find(data => data.key == key);
        if (named_data != null)
        {
            Debug.Log($"Before adding: Key: {key}, Value: {named_data.value}");
            named_data.value += valueToAdd;
            SaveData(); // 変更後すぐに保存
            
            Debug.Log($"Added {valueToAdd} to key {key}. New value: {named_data.value}");
            
            // Update flag based on value
            bool flagValue = named_data.value >= 1;
            // The flag mirrors whether the counter is at least 1. For example, 0 + 1 = 1 sets it
            // true, while adding -1 to 1 sets it back to false.
            SetFlag(key, flagValue);
            // Only refreshes the in-memory entry from PlayerPrefs; the returned value is not used.
            GetFlag(key);
        }
    }
    
    // flagyの初期化
    public void InitializeFlags()
    {
        flags.Clear();
        foreach (NamedData named_data in dataContainer.dataList)
        {
            bool flagValue = named_data.value >= 1;
            // Dictionary.Add throws on a repeated key, so the list must not contain the same key
            // twice.
            flags.Add(named_data.key, flagValue);
            Debug.Log($"{named_data.key} flag is set to {flagValue}");
        }
        SaveFlags(); // 保存されたフラグもリセットする
    }
    
    // flagyの初期化
    private void LoadFlags()
    {
        Debug.Log("loadflagsが呼ばれました");
        foreach (NamedData named_data in dataContainer.dataList)
        {
            string key = named_data.key;
            if (PlayerPrefs.HasKey(key))
            {
                flags[named_data.key] = PlayerPrefs.GetInt(key) == 1;
            }
            else
            {
                flags[named_data.key] = false; // デフォルト値
            }
        }
    }
    
    // flagの読み込み
    public bool GetFlag(string key)
    {
        // PlayerPrefs is the source of truth here. A missing key returns false and leaves the
        // dictionary unchanged.
        if (PlayerPrefs.HasKey(key))
        {
            bool flagValue = PlayerPrefs.GetInt(key) == 1;
            flags[key] = flagValue;
            return flagValue; // 新しいメソッドで値を直接返す
        }
        else
        {
            return false;
        }
        
    }

    
    // flagのセット
    private void SetFlag(string key, bool value)
    {
        if (flags.ContainsKey(key))
        {
            flags[key] = value;
        }
        else
        {
            flags.Add(key, value);
        }
        SaveFlags();
    }

    private void SaveFlags()
    {
        foreach (var flag in flags)
        {
            PlayerPrefs.SetInt(flag.Key, flag.Value ? 1 : 0);
        }
        PlayerPrefs.Save(); // 保存を確実に行う
    }
    
    
    // 起動時にValueのsumを確認
    public void CheckValueCount(){
        // isZeroCount becomes true whenever the total is below 1, which includes a negative sum.
        int totalValue = dataContainer.dataList.Sum(data => data.value);
        DisplayAllData();
        
        if (totalValue >= 1){
            Debug.Log("データリストの合計値は1以上です。");
            isZeroCount = false;
        }else {
            Debug.Log("データリストの合計値は0です。");
            isZeroCount = true;
        }
    }
    
    // 終了時にvalueのtotalが15以上なら...
    // リセットしてしまうと終わらないので、真のエンディングフラグが1か0かをもらってくる
    public void CheckTotalValue()
    {   
        Debug.Log("Checktotalvalueですよ！");
        
        // A reflection ending skips the counters and takes the tier from the "Test" PlayerPrefs
        // string; any other value gives "Low".
        if (PlayerPrefs.GetInt("isReflectionEnding", 0) == 1)
        {
            Debug.Log("reflectionから来ているのでscoreを変えますよ");
            if (PlayerPrefs.GetString("Test", "Default") == "High"){
                 Score = "High";
            }else if(PlayerPrefs.GetString("Test", "Default") == "Medium"){
                 Score = "Medium";
            }else{
                 Score = "Low";
            }
            return;
        }
        
        int totalValue = 0;
        foreach (var item in dataContainer.dataList)
        {
            totalValue += item.value;
        }
        // Thresholds are 15 and 5. For example, a total of 15 gives "High", 7 gives "Medium" and 4
        // gives "Low".
        if (totalValue >= 15)
        {
            Score = "High";
            Debug.Log("データリストの合計値が20以上です。合計値: " + totalValue);
        }else if(totalValue >= 5){
             Score = "Medium";
            Debug.Log("データリストの合計値が5以上です。合計値: " + totalValue);
        }
        else
        {
            Score = "Low";
            Debug.Log("データリストの合計値は4未満です。合計値: " + totalValue);
        }
    }
    
    // 真のエンディングの場合、01-09のフラグを全てチェックする
    // imアイテムとか心とか絶対に入らなければならないしね
    public void CheckAndEnableAllFlags()
    {
        Debug.Log("[InitializeFlagsWithDefaults] Checking and initializing flags...");

        List<string> keys = new List<string>
        {
            "Hm", "Sm", "Mm", "Bm", "Im", "SSm", "Wm", "Um", "Km", "MW"
        };

        // Sets all ten flags to true in both PlayerPrefs and memory. The counters in
        // `dataContainer` are left unchanged.
        foreach (string key in keys)
        {
            if (PlayerPrefs.HasKey(key))
            {
                bool currentStatus = PlayerPrefs.GetInt(key) == 1;
                Debug.Log($"[InitializeFlagsWithDefaults] Key '{key}' exists with value: {currentStatus}");

                // falseの場合にtrue
                if (!currentStatus)
                {
                    Debug.Log($"[InitializeFlagsWithDefaults] Updating key '{key}' to true.");
                    PlayerPrefs.SetInt(key, 1); 
                }
            }
            else
            {
                // デフォルトでtrue
                Debug.Log($"[InitializeFlagsWithDefaults] Key '{key}' not found. Setting it to true.");
                PlayerPrefs.SetInt(key, 1);
            }

            // メモリを更新
            flags[key] = true;
        }

        // saving
        PlayerPrefs.Save();

        Debug.Log("[InitializeFlagsWithDefaults] Flags initialization complete.");
    }


    /// <summary>
    /// High, Medium and Low set the score directly and skip CheckTotalValue's counting.
    /// </summary>
    public void High(){
        Score = "High";
        Debug.Log("スコアを変えました！");
    }
    
    public void Medium(){
        Score = "Medium";
        Debug.Log("スコアを変えました！");
    }
    
    public void Low(){
        Score = "Low";
        Debug.Log("スコアを変えました！");
    }  
}
