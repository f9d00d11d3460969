// Stand-in for Unity's asset loading: UnityEngine.Resources (a registry the host fills) and AssetBundle
// (a JSON file: { "<assetName>": { "$type": "<type name>", ...serialized fields } }).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>Host: makes asset loadable at path (no extension, as Unity paths).</summary>
        public static void Register(string path, Object asset) => assets[path] = asset;

        public static T Load<T>(string path) where T : Object => assets.TryGetValue(path, out var a) ? a as T : null;
        internal static void Clear() => assets.Clear();
    }

    public class AssetBundle : Object
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldResolver() };
        JObject entries;
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path))
            {
                Debug.LogError($"Unable to open archive file: {path}");
                return null;
            }
            try
            {
                return new AssetBundle { entries = JObject.Parse(File.ReadAllText(path)), name = Path.GetFileName(path) };
            }
            catch (JsonException e)
            {
                Debug.LogError($"Failed to read data for the AssetBundle: {e.Message}");
                return null;
            }
        }

        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;

        /// <summary>Creates the asset once (ScriptableObject.CreateInstance for ScriptableObjects) and fills
        /// its serialized fields from the JSON.</summary>
        public Object LoadAsset(string name, Type type)
        {
            if (loaded.TryGetValue(name, out var o))
                return type.IsInstanceOfType(o) ? o : null;
            if (!(entries?[name] is JObject j))
                return null;
            var t = j["$type"] is JValue v ? FindType((string)v) ?? type : type;
            if (!type.IsAssignableFrom(t))
                return null;
            o = typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateInstance(t) : (Object)Activator.CreateInstance(t, true);
            var fields = (JObject)j.DeepClone();
            fields.Remove("$type");
            JsonConvert.PopulateObject(fields.ToString(), o, settings);
            o.name = name;
            return loaded[name] = o;
        }

        // By full name, else by short name, in the loaded assemblies.
        static Type FindType(string name)
        {
            var types = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => a.GetExportedTypes()).ToList();
            return types.FirstOrDefault(t => t.FullName == name) ?? types.FirstOrDefault(t => t.Name == name);
        }

        // Reads and writes the fields Unity would serialize, private [SerializeField] ones too.
        sealed class FieldResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type t) => Cloner.Fields(t).Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization ms)
            {
                var p = base.CreateProperty(member, ms);
                p.Readable = p.Writable = true;
                return p;
            }
        }
    }
}
