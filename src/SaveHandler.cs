using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using UniRx;
using UnityEngine;
using Zenject;

/// <summary>
/// Keeps saved values as JSON in an SQLite file under persistentDataPath: table "Data" for
/// progress, one "TempData&lt;slot&gt;" table per save slot for temp values. Writes stay pending
/// until ApplyChangesToDatabase unless applied at once; reads see pending writes.
/// </summary>
public class SaveHandler : IInitializable
{
    public static string InitTitle = "InitialSQLHandler";

    private const string DataTable = "Data";
    private const string TempTablePrefix = "TempData";

    [Serializable]
    public class Settings
    {
        public string DatabaseName;
    }

    public class SystemSQLTitles : ScriptableObject
    {
        public SQLIdHolder BackgroundMusicVolumeTitle;
        public SQLIdHolder EffectSoundVolumeTitle;
    }

    public SystemSQLTitles SystemTitles { get; private set; }

    [Inject] private CommandHandler _ch;

    private Settings _settings;
    private SqliteConnection _connection;
    private HashSet<string> _createdTables = new HashSet<string>();
    // Pending writes as JSON, keyed by table and ID.
    private Dictionary<(string table, string id), string> _pending = new Dictionary<(string, string), string>();

    // Lists are replaced, not appended to, when a saved value is read into an existing object.
    private static readonly JsonSerializerSettings PopulateSettings = new JsonSerializerSettings
    {
        ObjectCreationHandling = ObjectCreationHandling.Replace
    };

    public SaveHandler(Settings settings, SystemSQLTitles systemTitles)
    {
        _settings = settings;
        SystemTitles = systemTitles;
    }

    public void Initialize()
    {
        EnsureTable(DataTable);
        ReferenceHandler.SaveHandler = this;

        // Waits for every queue to be empty, so the completion arrives on the first frame, after
        // all services have initialised and subscribed.
        _ch.ExecuteCommand(Observable.ReturnUnit(), CommandHandler.ExecuteType.WaitForAllActionDone, InitTitle);
    }

    /// <summary>
    /// Opened on first use, so a value can be read before Initialize.
    /// </summary>
    private SqliteConnection Connection
    {
        get
        {
            if (_connection == null)
            {
                Directory.CreateDirectory(Application.persistentDataPath);
                var path = Path.Combine(Application.persistentDataPath, _settings.DatabaseName);
                _connection = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = path }.ToString());
                _connection.Open();
            }
            return _connection;
        }
    }

    private static string TableOf(SQLIdHolder id)
    {
        return id.IsTemp ? TempTablePrefix + id.SaveSlotId : DataTable;
    }

    private SqliteCommand Command(string sql, params (string name, object value)[] parameters)
    {
        var cmd = Connection.CreateCommand();
        cmd.CommandText = sql;
        foreach (var p in parameters)
        {
            cmd.Parameters.AddWithValue(p.name, p.value);
        }
        return cmd;
    }

    private void EnsureTable(string table)
    {
        if (_createdTables.Add(table))
        {
            using (var cmd = Command($"CREATE TABLE IF NOT EXISTS \"{table}\" (ID TEXT PRIMARY KEY, Value TEXT)"))
            {
                cmd.ExecuteNonQuery();
            }
        }
    }

    public T GetValue<T>(SQLIdHolder id, T defaultValue)
    {
        var table = TableOf(id);
        if (!_pending.TryGetValue((table, id.ID), out var json))
        {
            EnsureTable(table);
            using (var cmd = Command($"SELECT Value FROM \"{table}\" WHERE ID = $id", ("$id", id.ID)))
            {
                json = cmd.ExecuteScalar() as string;
            }
        }
        if (json == null)
        {
            return defaultValue;
        }

        // A class without a parameterless constructor (PlayerManager.GameData) is filled in
        // place: the default passed in is the object to load into.
        var type = typeof(T);
        if (defaultValue != null && type.IsClass && !type.IsArray && type != typeof(string)
            && type.GetConstructor(Type.EmptyTypes) == null)
        {
            JsonConvert.PopulateObject(json, defaultValue, PopulateSettings);
            return defaultValue;
        }
        return JsonConvert.DeserializeObject<T>(json);
    }

    public void SetValue<T>(SQLIdHolder id, T value, bool applyNow = false)
    {
        var key = (TableOf(id), id.ID);
        // Serialised now, so later changes to the object are not saved until set again.
        var json = JsonConvert.SerializeObject(value);
        if (applyNow)
        {
            _pending.Remove(key);
            Write(key.Item1, key.Item2, json);
        }
        else
        {
            _pending[key] = json;
        }
    }

    private void Write(string table, string id, string json)
    {
        EnsureTable(table);
        using (var cmd = Command($"INSERT OR REPLACE INTO \"{table}\" (ID, Value) VALUES ($id, $value)",
                   ("$id", id), ("$value", json)))
        {
            cmd.ExecuteNonQuery();
        }
    }

    public void ApplyChangesToDatabase()
    {
        if (_pending.Count == 0) return;
        using (var transaction = Connection.BeginTransaction())
        {
            foreach (var change in _pending)
            {
                Write(change.Key.table, change.Key.id, change.Value);
            }
            transaction.Commit();
        }
        _pending.Clear();
    }

    /// <summary>
    /// Clears everything saved, progress and every save slot.
    /// </summary>
    public void DeleteAllDataTable()
    {
        ClearTable(DataTable);
        DeleteAllTempDataTable();
    }

    public void DeleteAllTempDataTable()
    {
        var tables = new List<string>();
        using (var cmd = Command("SELECT name FROM sqlite_master WHERE type = 'table' AND name LIKE $prefix",
                   ("$prefix", TempTablePrefix + "%")))
        using (var reader = cmd.ExecuteReader())
        {
            while (reader.Read()) tables.Add(reader.GetString(0));
        }
        foreach (var table in tables)
        {
            ClearTable(table);
        }
        DropPending(n => n.StartsWith(TempTablePrefix));
    }

    public void DeleteTempDataTable(int saveSlotId)
    {
        ClearTable(TempTablePrefix + saveSlotId);
    }

    private void ClearTable(string table)
    {
        EnsureTable(table);
        using (var cmd = Command($"DELETE FROM \"{table}\""))
        {
            cmd.ExecuteNonQuery();
        }
        DropPending(n => n == table);
    }

    private void DropPending(Func<string, bool> tableMatch)
    {
        foreach (var key in _pending.Keys.Where(n => tableMatch(n.table)).ToList())
        {
            _pending.Remove(key);
        }
    }
}
