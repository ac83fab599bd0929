/*
 * Keeps lists of objects on disk under persistentDataPath/DataCache/<table>, with one
 * binary-serialized file per entry, named by the MD5 hex of its identifier. Insert only queues
 * entries in memory, and WriteCache starts a coroutine that writes the queue front to back; only
 * once every entry has been written does it store CacheVersionKey in PlayerPrefs. CheckVersion
 * compares that stored key with the current CacheVersionKey. If the key is missing or too far off,
 * it deletes every table folder, and it remembers its answer for later calls. Fetch reads either a
 * whole table folder or the single file for an identifier, and keeps only objects of the requested
 * type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Cryptography;
using System.Text;

using JetBrains.Annotations;

using UnityEngine;

[UsedImplicitly]
public class DBCache : MonoBehaviour
{
    private const string CacheFoltername = "DataCache";
    /// <summary>
    /// One queued write: Content is what gets serialized, while Table and Identifier only pick the
    /// folder and the file name.
    /// </summary>
    [Serializable]
    private class CacheEntry
    {
        public object Content { get; set; }
        public string Identifier { get; set; }
        public Table Table { get; set; }
    }

    /// <summary>
    /// Largest gap, not inclusive, allowed between the stored version key and CacheVersionKey for
    /// the cache to count as valid.
    /// </summary>
    private const int CacheTolerance = 120;
    public const string VersionPlayerprefsKey = "FAMO_DBCache_";

    /// <summary>
    /// Each value's ToString() becomes a folder name under DataCache, so renaming a value moves its
    /// cache location.
    /// </summary>
    public enum Table
    {
        LocaParts,
        GameContants,
        Prototypes,
        AllCards,
        Assets
    }

    /// <summary>
    /// Stores a texture as width, height and Base64-encoded PNG bytes, so it can pass through
    /// BinaryFormatter.
    /// </summary>
    [Serializable]
    public class SerializedTextureObject
    {
        public SerializedTextureObject(Texture2D tex)
        {
            Serialize(tex);
        }

        private int Width { get; set; }

        private int Height { get; set; }

        private string Base64 { get; set; }

        private void Serialize(Texture2D tex)
        {
            Width = tex.width;
            Height = tex.height;
            Base64 = Convert.ToBase64String(tex.EncodeToPNG());
        }

        public Texture2D Deserialize()
        {
            var data = Convert.FromBase64String(Base64);
            // The texture is created as ARGB32 without mipmaps, and LoadImage then fills it from
            // the PNG bytes.
            var tex = new Texture2D(Width, Height, TextureFormat.ARGB32, false);
            tex.LoadImage(data);
            return tex;
        }
    }

    private bool cacheChecked;

    private bool cacheValide;

    private List<CacheEntry> entriesToWrite;

    private Coroutine _writingCacheCoroutine;

    public static DBCache Instance { get; private set; }

    public int CacheVersionKey { get; set; }

    /// <summary>
    /// The result is computed once and then cached in cacheChecked/cacheValide. Example: stored
    /// 1000 and CacheVersionKey 1100 gives a gap of 100 &lt; 120, which is valid; CacheVersionKey
    /// 1120 gives 120, which is not &lt; 120, so every table folder is cleared and false is
    /// returned.
    /// </summary>
    public bool CheckVersion()
    {
        if (cacheChecked)
        {
            return cacheValide;
        }

        if (!PlayerPrefs.HasKey(VersionPlayerprefsKey))
        {
            ClearOutdatedCache();
            cacheChecked = true;
            return false;
        }

        if (Math.Abs(PlayerPrefs.GetInt(VersionPlayerprefsKey) - CacheVersionKey) < CacheTolerance)
        {
            cacheValide = true;
            cacheChecked = true;
            return true;
        }
        else
        {
            ClearOutdatedCache();
            cacheChecked = true;
            return false;
        }
    }

    public bool CachingEnabled()
    {
        return !Application.isEditor;
    }

    /// <summary>
    /// With an empty identifier every file in the table folder is read. Otherwise the MD5 hex name
    /// is used as the search pattern, so at most that one file matches. success is false when
    /// nothing of type T was found; any exception gives null with success false.
    /// </summary>
    public List<T> Fetch<T>(Table table, out bool success, string identifier = "") where T : class
    {
        try
        {
            var returnList = new List<T>();
            Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
            var endingPattern = "*.*";

            if (!string.IsNullOrEmpty(identifier))
            {
                endingPattern = EncryptIdentifier(identifier);
            }

            // GetPath creates the folder if it is missing, so an empty table yields no files
            // instead of throwing.
            var files = Directory.GetFiles(GetPath(table), endingPattern);

            foreach (var file in files)
            {
                using (Stream stream = File.Open(file, FileMode.Open))
                {
                    var bFormatter = new BinaryFormatter();
                    stream.Seek(0, 0);
                    var entry = bFormatter.Deserialize(stream);
                    stream.Close();

                    // Objects of another type are skipped silently, so a mismatch looks the same
                    // as a cache miss.
                    if (entry is T)
                    {
                        returnList.Add(entry as T);
                    }
                }
            }

            success = returnList.Any();

            if(Application.isEditor)
                Debug.Log("Cache fetch " + table + "  " + identifier + " success: " + success);

            return returnList;
        }
        catch (Exception)
        {
            success = false;
            return null;
        }
    }

    /// <summary>
    /// Removes each table folder recursively; errors are swallowed, so a partial delete goes
    /// unreported.
    /// </summary>
    private static void ClearOutdatedCache()
    {
        try
        {
            var values = Enum.GetValues(typeof(Table)).Cast<Table>();

            foreach (var value in values)
            {
                var path = GetPath(value);

                if (Directory.Exists(path))
                    Directory.Delete(path, true);
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Hashes the identifier's Encoding.Default bytes with MD5 and removes BitConverter's dashes,
    /// which leaves 32 uppercase hex characters to use as a file name.
    /// </summary>
    private static string EncryptIdentifier(string identifier)
    {
        var md5 = new MD5CryptoServiceProvider();

        var encodedText = Encoding.Default.GetBytes(identifier);
        var hash = md5.ComputeHash(encodedText);

        return BitConverter.ToString(hash).Replace("-", string.Empty);
    }

    private static string GetPath(Table table)
    {
        var path = Path.Combine(Path.Combine(Application.persistentDataPath, CacheFoltername), table.ToString());

        if (!Directory.Exists(path))
        {
            Directory.CreateDirectory(path);
        }

        return path;
    }
    /// <summary>
    /// Entries with the same table and identifier map to the same file, and FileMode.Create
    /// overwrites it, so the one written last wins.
    /// </summary>
    public void Insert<T>(Table table, T input, string identifier = "") where T : class
    {
        if (entriesToWrite == null)
        {
            entriesToWrite = new List<CacheEntry>();
        }

        var entry = new CacheEntry
        {
            Content = input,
            Identifier = identifier,
            Table = table
        };

        this.entriesToWrite.Add(entry);
    }

    /// <summary>
    /// A new coroutine starts only when something is queued and _writingCacheCoroutine is null.
    /// </summary>
    public void WriteCache()
    {
        if (entriesToWrite != null && entriesToWrite.Count > 0 && _writingCacheCoroutine == null)
        {
            _writingCacheCoroutine = StartCoroutine(WriteCacheAsync());
        }
    }

    private void Awake()
    {
        DBCache.Instance = this;
    }

    /// <summary>
    /// Called only after the whole queue was written, so the stored key marks a complete cache.
    /// </summary>
    private void SetVersion()
    {
        try
        {
            PlayerPrefs.SetInt(VersionPlayerprefsKey, this.CacheVersionKey);
        }
        catch (Exception) { }
    }

    private System.Collections.IEnumerator WriteCacheAsync()
    {
        try
        {
            // Each entry is removed only after its file was written. An exception leaves the
            // failing entry and all later ones queued and skips SetVersion.
            while (this.entriesToWrite.Count > 0)
            {
                Environment.SetEnvironmentVariable("MONO_REFLECTION_SERIALIZER", "yes");
                string filename = EncryptIdentifier(this.entriesToWrite.ElementAt(0).Identifier);

                using (Stream stream = File.Open(Path.Combine(GetPath(this.entriesToWrite.ElementAt(0).Table), filename), FileMode.Create))
                {
                    var bFormatter = new BinaryFormatter();
                    bFormatter.Serialize(stream, this.entriesToWrite.ElementAt(0).Content);
                }

                if(Application.isEditor)
                    Debug.Log("Cache insert " + entriesToWrite.ElementAt(0).Table + "  " + entriesToWrite.ElementAt(0).Identifier);
                entriesToWrite.RemoveAt(0);
            }

            this.SetVersion();
        }
        catch (Exception)
        { }

        this._writingCacheCoroutine = null;
        yield return null;
    }
}
