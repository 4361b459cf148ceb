/*
 * Keeps one SaveManager alive across scenes that writes, reads and deletes a binary save file
 * under Application.persistentDataPath. Load passes every type named in the file through
 * SaveDataBinder before creating it, and returns null when no file exists. ThemeInfo holds
 * serializable level theme data.
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zentabex
{
    #region --------------------------------------------- SAVE STRUCTURE ---------------------------------------------
    [System.Serializable]
    public class ThemeInfo
    {
        // Theme info
        public string themeName;
        public List<BlockInfo> block;
        public Color themeColor;
        public Color lightColor;
        public float intensity;
        public float lacunarity;

        /// <summary>
        /// Keeps the caller's list reference, not a copy.
        /// </summary>
        public ThemeInfo(string themeName, List<BlockInfo> block, Color themeColor, Color lightColor, float intensity, float lacunarity)
        {
            this.themeName = themeName;
            this.block = block;
            this.themeColor = themeColor;
            this.lightColor = lightColor;
            this.intensity = intensity;
            this.lacunarity = lacunarity;
        }
    }
    #endregion

    public class SaveManager : MonoBehaviour
    {
        private static SaveManager _instance;
        /// <summary>
        /// A value set in the Inspector replaces this default; Save, Load and RemoveSave all build
        /// the path from it.
        /// </summary>
        public string fileName = "save.data";

        public static SaveManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<SaveManager>();
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }

        private void Awake()
        {
            // The first instance to wake survives scene loads; later copies destroy themselves so
            // Instance stays on the first.
            if (_instance == null)
            {
                DontDestroyOnLoad(this.gameObject);
                _instance = this;
            }
            else if (_instance != this)
            {
                // Another instance already exists, destroy this one
                Destroy(this.gameObject);
            }
        }

        public void Init() { }

        // SAVE
        public void Save(SaveData saveData)
        {
            Debug.Log("SaveManager.Save()");
            BinaryFormatter bf = new BinaryFormatter();
            // FileMode.Create truncates an existing file, so each save replaces the whole previous
            // one.
            FileStream file = File.Open(Application.persistentDataPath + "/" + fileName, FileMode.Create);
            bf.Serialize(file, saveData);
            file.Close();
        }

        // LOAD
        public SaveData Load()
        {

            if (File.Exists(Application.persistentDataPath + "/" + fileName))
            {
                BinaryFormatter bf = new BinaryFormatter();
                // Set before Deserialize so each type in the stream goes through BindToType; a
                // refused type makes Deserialize throw SerializationException to the caller.
                bf.Binder = new SaveDataBinder();
                using (FileStream file = File.Open(Application.persistentDataPath + "/" + fileName, FileMode.Open))
                {
                    return (SaveData)bf.Deserialize(file);
                }
            }
            else
            {
                Debug.Log("there is no " + fileName);

                // Callers must treat null as no saved game.
                return null;
            }
        }

        // Delete Save.data
        public void RemoveSave()
        {
            Debug.Log("SaveManager.RemoveSave()");
            // File.Delete does not throw if the file is absent.
            File.Delete(Application.persistentDataPath + "/" + fileName);
        }

        // Limits the types read from the save file to game data, Unity values, primitives and generic collections
        private sealed class SaveDataBinder : SerializationBinder
        {
            public override System.Type BindToType(string assemblyName, string typeName)
            {
                System.Type type = System.Type.GetType(typeName + ", " + assemblyName);
                // A name that does not resolve gives null and is refused like a disallowed type.
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException("Unexpected type in save file: " + typeName);
                }
                return type;
            }

            private static bool IsAllowed(System.Type type)
            {
                if (type.IsArray)
                {
                    // Judged by element type, so an array passes exactly when its element type
                    // would.
                    return IsAllowed(type.GetElementType());
                }
                // Tested before the assembly check so delegates are refused even from allowed
                // assemblies.
                if (typeof(System.Delegate).IsAssignableFrom(type))
                {
                    return false;
                }
                // All type arguments must pass, and then the generic type itself must pass a check
                // below, so List<int> passes but a list of a delegate type does not.
                if (type.IsGenericType)
                {
                    foreach (System.Type arg in type.GetGenericArguments())
                    {
                        if (!IsAllowed(arg))
                        {
                            return false;
                        }
                    }
                }
                System.Reflection.Assembly assembly = type.Assembly;
                // Accepts any type from the game's assembly or Color's assembly.
                if (assembly == typeof(SaveData).Assembly || assembly == typeof(Color).Assembly)
                {
                    return true;
                }
                // Enums pass from any assembly.
                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(System.DateTime))
                {
                    return true;
                }
                // Other types from List<>'s assembly pass only inside System.Collections.Generic.
                return assembly == typeof(List<>).Assembly && type.Namespace == "System.Collections.Generic";
            }
        }
    }
}
