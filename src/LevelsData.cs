/*
 * Asset that stores level progress as JSON in obscured prefs under the key "Data". LoadData must
 * run before data is read. On first launch it builds 48 levels with only the first opened and
 * saves them at once.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName = "Data", menuName = "SaveData", order = 1)]
public class LevelsData : ScriptableObject
{
    [System.Serializable]
    public class Data{
        public levelData[] levelsData;
        
        [System.Serializable]
        public class levelData{
            public ObscuredInt levelId;
            public ObscuredBool completed;
            public ObscuredBool opened;
            
            public levelData(int id, bool isCompleted, bool isOpened){
                levelId = id;
                completed = isCompleted;
                opened = isOpened;
            }
        }
    }
    
    public Data data;

    [ContextMenu("Load")]
    public void LoadData(){
        string dataJson = ObscuredPrefs.GetString("Data", string.Empty);
        
        // A missing key returns the empty default, which marks a first launch.
        if (dataJson == string.Empty){
            data = new Data();
            data.levelsData = new Data.levelData[48];
            
            for (int i = 0; i < data.levelsData.Length; i++)
            {
                // Each id equals its array index, so only level 0 starts opened and every level
                // starts uncompleted.
                data.levelsData[i] = new Data.levelData(i, false ,i == 0);
            }
            
            SaveData();
        } else{
            data = JsonUtility.FromJson<Data>(dataJson);
        }
    }

    [ContextMenu("Save")]
    public void SaveData(){
        // Writes the whole table back, so changes to data persist only after this call.
        ObscuredPrefs.SetString("Data", JsonUtility.ToJson(data));
    }
}
