using System;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace DorlaVia.Saving
{
    /// <summary>
    /// Keeps one saved object in its own file as JSON (encrypted when a key is given). It loads the
    /// file when created, or writes the object's defaults when there is none. The object's Save
    /// writes the file.
    /// </summary>
    public class JSDataStorage<T> : ADataStorage where T : ASaveObject, new()
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new SaveContractResolver() };

        private readonly bool _prettyPrint;

        public T Data { get; private set; }

        public JSDataStorage(string uniqueSaveID, string key, bool prettyPrint = false) : base(uniqueSaveID, key)
        {
            _prettyPrint = prettyPrint;
            Load();
        }

        protected override bool ParseData(string data)
        {
            T loaded;
            try
            {
                loaded = JsonConvert.DeserializeObject<T>(data, Settings);
            }
            catch (JsonException e)
            {
                Debug.LogErrorFormat("Unable to read save {0}: {1}", UniqueSaveID, e.Message);
                return false;
            }

            if (loaded == null)
            {
                return false;
            }
            SetData(loaded);
            return true;
        }

        public override void WriteDefaults()
        {
            T data = new T();
            data.WriteDefaults();
            SetData(data);
        }

        public override bool Save()
        {
            SaveData(JsonConvert.SerializeObject(Data, _prettyPrint ? Formatting.Indented : Formatting.None, Settings));
            return true;
        }

        private void SetData(T data)
        {
            Data = data;
            Data.OnSaveEvent = () => Save();
            Data.OnInitialized();
        }

        /// <summary>
        /// Saves the fields and the properties that can be set (private setters too), as values:
        /// events and get-only properties are left out.
        /// </summary>
        private class SaveContractResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                PropertyInfo info = member as PropertyInfo;
                if (info != null)
                {
                    property.Writable = info.GetSetMethod(true) != null;
                }
                property.Ignored |= !property.Writable || typeof(Delegate).IsAssignableFrom(property.PropertyType);
                return property;
            }
        }
    }
}
