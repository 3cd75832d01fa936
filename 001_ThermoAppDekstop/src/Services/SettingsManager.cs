/*
 * Process-wide singleton for settings, holding the in-memory settings objects, a language-changed
 * event, and the PageList that the main window uses as its page cache. Set and Get keep key/value
 * pairs in %appdata%\ThermoApp\SettingsManager.json. Each call reads the whole file, changes one
 * top-level key and writes the whole file back. A failed first read or write is retried once after
 * 64 ms, and a second failure is thrown to the caller.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Controls;

namespace ThermoAppDekstop.Services
{
    [Serializable]
    public class SettingsManager
    {
        /// <summary>
        /// ChangeLanguage raises this for every subscriber; it does nothing when there are none.
        /// </summary>
        public event Action LanguageChanged;

        // Метод для вызова события
        public void ChangeLanguage()
        {
            LanguageChanged?.Invoke();
        }

        public string PathToDirectory = System.Environment.ExpandEnvironmentVariables("%appdata%\\ThermoApp");
        public string NameJson = "SettingsManager.json";
        /// <summary>
        /// Built from its own literals rather than from PathToDirectory and NameJson, so changing
        /// those two fields does not move the file.
        /// </summary>
        public string PathToJson = System.Environment.ExpandEnvironmentVariables("%appdata%\\ThermoApp") + "\\SettingsManager.json";

        public DataSettings settings = new DataSettings();
        public Settings_ThermoCamera settings_camera = new Settings_ThermoCamera();

        public List<Page> PageList = new List<Page>();


        private SettingsManager()
        {
            if (!Directory.Exists(PathToDirectory))
            {
                Directory.CreateDirectory(PathToDirectory);
            }
            if (!File.Exists(PathToJson))
            {
                // File.Create returns an open stream; closing it at once releases the handle so
                // later reads and writes can open the file. The new file is empty, which Set and
                // Get treat as an empty object.
                File.Create(PathToJson).Close();
            }
        }

        // Единственный экземпляр класса
        private static readonly SettingsManager _instance = new SettingsManager();

        // Свойство для доступа к экземпляру
        public static SettingsManager Instance
        {
            // Returns the one instance made by the static initializer, so the directory and file
            // already exist before the first Set or Get.
            get { return _instance; }
        }
        
        /// <summary>
        /// Example: Set("Lang", "en") on {"A":1} writes {"A":1,"Lang":"en"}. An existing key is
        /// replaced and moves to the end of the object.
        /// </summary>
        public void Set<T>(string key, T Value)
        {
                    string json = null;
                    try
                    {
                        json = File.ReadAllText(PathToJson);
                    }
                    catch
                    {
                        // The first failure is swallowed; after the pause the read below runs
                        // again outside any try, so a second failure propagates.
                        Thread.Sleep(64);
                    }
                    if(json == null)
                    {
                        json = File.ReadAllText(PathToJson);
                    }
                    
                    // An empty file or a top-level value that is not a JSON object leaves jsonObj
                    // null, and a fresh object is used in its place.
                    var jsonObj = JsonConvert.DeserializeObject(json) as JObject;
                    if (jsonObj == null)
                    {
                        jsonObj = new JObject();
                    }

                    // JObject.Add throws on a duplicate name, so the old property is removed
                    // first.
                    if (jsonObj.ContainsKey(key)) jsonObj.Remove(key);
                    jsonObj.Add(new JProperty(key, Value));

                    string result = JsonConvert.SerializeObject(jsonObj);
                    bool written = false;
                    try 
                    { 
                        File.WriteAllText(PathToJson, result);
                        written = true;
                    }
                    catch
                    {
                        Thread.Sleep(64);
                    }

                    if (!written) File.WriteAllText(PathToJson, result);
        }

        /// <summary>
        /// A missing key is stored with defaultValue and persisted, so later reads return that
        /// value. Example: Get("Volume", 5) on {} writes {"Volume":5} and returns 5. Value&lt;T&gt;
        /// converts the stored token to T.
        /// </summary>
        public T Get<T>(string key, T defaultValue)
        {
                    string json = null;
                    try
                    {
                        json = File.ReadAllText(PathToJson);
                    }
                    catch
                    {
                        Thread.Sleep(64);
                    }
                    if (json == null)
                    {
                        json = File.ReadAllText(PathToJson);
                    }
                    
                    var jsonObj = JsonConvert.DeserializeObject(json) as JObject;
                    if (jsonObj == null)
                    {
                        jsonObj = new JObject();
                    }

                    if (!jsonObj.ContainsKey(key))
                    {
                        jsonObj.Add(new JProperty(key, defaultValue));

                        string result = JsonConvert.SerializeObject(jsonObj);
                        // This write of the default has no retry, unlike the writes in Set.
                        File.WriteAllText(PathToJson, result);
                    }

                    return jsonObj.Value<T>(key);
        }

        public void ClearSettings()
        {
            // Leaves an empty file, which the next Set or Get reads as an empty object; the
            // in-memory settings fields are untouched.
            File.WriteAllText(PathToJson, "");
        }
    }
}
