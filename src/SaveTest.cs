/*
 * Test harness keeping a button-edited list of random integers, saved to and loaded from a binary
 * file under persistent storage. Awake wires each button to its action, and one button fetches a
 * SaveData from SaveManager instead. Load reads back the layout Save writes: an Int32 count, then
 * that many Int32 values.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;    // 파일 사용
using Zentabex;

public class SaveTest : MonoBehaviour
{
    public List<int> integerList = new List<int>();
    public List<TestSet> testSetList = new List<TestSet>();
    public string fileName = "save.data";
    public Button saveButton;
    public Button loadButton;
    public Button addNumberButton;
    public Button removeNumberButton;
    public Button loadSaveDataButton;
    public SaveData saveData;

    // Test
    private void Awake()
    {
        saveButton.onClick.AddListener(() => Save());
        loadButton.onClick.AddListener(() => Load());
        addNumberButton.onClick.AddListener(() => AddNumber());
        removeNumberButton.onClick.AddListener(() => RemoveNumber());
        loadSaveDataButton.onClick.AddListener(() => saveData = SaveManager.Instance.Load());
    }

    public void Save()
    {
        FileStream file = File.Open(Application.persistentDataPath + "/" + fileName, FileMode.OpenOrCreate);
        BinaryWriter writer = new BinaryWriter(file);
        // Count goes first so Load knows how many values to read; for example [5, 42] writes 2, 5,
        // 42.
        writer.Write(integerList.Count);
        for (int i = 0; i < integerList.Count; i++)
        {
            writer.Write(integerList[i]);
        }
        writer.Flush();
        file.Close();
    }

    public void Load()
    {
        if (File.Exists(Application.persistentDataPath + "/" + fileName))
        {
            using (FileStream file = File.Open(Application.persistentDataPath + "/" + fileName, FileMode.Open))
            {
                BinaryReader reader = new BinaryReader(file);
                int count = reader.ReadInt32();
                List<int> loadedList = new List<int>();
                for (int i = 0; i < count; i++)
                {
                    loadedList.Add(reader.ReadInt32());
                }
                // Assigned only after every read succeeds, so a short file throws before
                // integerList changes.
                integerList = loadedList;
            }
        }
        else
        {
            Debug.Log("there is no " + fileName);
        }
    }

    public void AddNumber()
    {
        // Integer overload excludes the upper bound, giving 0 to 99.
        int number = Random.Range(0, 100);
        integerList.Add(number);
    }

    public void RemoveNumber()
    {
        if (integerList.Count > 0)
        {
            // Removes from the end; the Count check makes this a no-op on an empty list.
            integerList.RemoveAt(integerList.Count - 1);
        }
    }
}

[System.Serializable]
public class TestSet
{
    public string testSetId;
    public int testSetValue;
}
