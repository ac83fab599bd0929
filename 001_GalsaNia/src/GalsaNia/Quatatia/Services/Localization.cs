/*
 * Builds a key-to-text translation table for the device language, either from cached parts on
 * mobile when the cache version matches or by requesting it from the server in chunks of 1000
 * entries, turning simple HTML tags into plain text on the way in. InitializeSelf subscribes the
 * response handlers, resets the counters and starts loading; each completed chunk is added and
 * cached, and a full chunk triggers the request for the next one. Properties bound through
 * GetStringLazyInit before loading ends are queued and filled when loading completes, fails or
 * comes from the cache. After loading, an unknown key is requested on its own from the server and
 * returned unchanged meanwhile.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;
using GalsaNia.Core.Application;
using GalsaNia.Core.Utils;
using System.Text;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.User;
using GalsaNia.Core.WebServices;
using GalsaNia.Core.Service;
using System;
using System.Linq.Expressions;

namespace GalsaNia.Quatatia.Services
{
    public class Localization : InitializableService, ILocalization
    {
        /// <summary>
        /// Page size of each request; a response with at least this many entries means more may
        /// follow.
        /// </summary>
        private const int LOCA_CHUNK_SIZE = 1000;
        private readonly UtilService _utilService;
        private Dictionary<string, string> _locaTable;
        private List<ITranslationPropertyReference> translationStack;
        private string language;
        /// <summary>
        /// Offset of the next request, counted in entries received so far rather than in chunks.
        /// </summary>
        private int _nextChunk;
        private int _entries;

		/// <summary>
		/// Set only on a complete load or a cache hit, not when loading ends through an error.
		/// </summary>
		public static bool LocaIsLoaded;

        // some char replacing, mainly for ios
        private readonly Dictionary<string, string> _htmlReplacements = new Dictionary<string, string>
        {
            {"<br>", Environment.NewLine},
            {"</p>", Environment.NewLine},
            {"<p>", ""},
            {"<ul>", ""},
            {"</ul>", ""},
            {"</font>", ""},
            {"<li>", "- "},
            {"</li>", Environment.NewLine}
        };

		public Localization(UtilService utilService, IMessageBus bus) : base(bus)
        {
            _utilService = utilService;
            this.translationStack = new List<ITranslationPropertyReference>();
        }

        public override InitPriority Priority
        {
            get { return InitPriority.High; }
        }

        protected override void InitializeSelf()
        {
            if (IsInitialized)
            {
                return;
            }
            //for testing purposes
            language = UnityEngine.Application.isMobilePlatform ? UnityEngine.Application.systemLanguage.ToString() : Bootstrap.Instance.FakeDeviceLanguage.ToString();

            // Chunk and single-key requests share OnError, so a failed single-key lookup after
            // loading is only logged.
            _utilService.getLocalizationPart.OnComplete += getLocalizationPart_OnComplete;
            _utilService.getLocalizationPart.OnError += OnError;

            _utilService.getLocalization.OnComplete += getLocalization_OnComplete;
            _utilService.getLocalization.OnError += OnError;

            _locaTable = new Dictionary<string, string>();

            _nextChunk = 0;
            _entries = 0;
            InitializeLocaLoading();
        }

        public void InitializeLocaLoading()
        {
            //for testing purposes
            language = UnityEngine.Application.isMobilePlatform ? UnityEngine.Application.systemLanguage.ToString() : Bootstrap.Instance.FakeDeviceLanguage.ToString();

            _nextChunk = 0;
            #region Caching
            // The cache is read only on mobile; elsewhere the table always comes from the server.
            if (DBCache.Instance.CachingEnabled() && DBCache.Instance.CheckVersion() && UnityEngine.Application.isMobilePlatform)
            {
                var found = false;
                var res = DBCache.Instance.Fetch<GetLocalizationTableResponse>(DBCache.Table.LocaParts, out found);
                if (found)
                {
                    foreach (var r in res)
                    {
                        var keys = r.Loca.Keys;
                        // "empty_count" is never treated as a translation, here or in CheckResult.
                        foreach (var key in keys.Cast<string>().Where(key => key != "empty_count"))
                        {
                            _locaTable[key] = PreprocessTranslation((string)r.Loca[key]);
                        }
                    }

                    foreach (var translationStackItem in this.translationStack)
                    {
                        translationStackItem.translateProperty(this.GetString(translationStackItem.getKey(), translationStackItem.getTokens()));
                    }

                    this.translationStack.Clear();

                    IsInitializedSelf = true;
                    LocaIsLoaded = true;
                    // Only the cache path calls the version check in this class.
                    ServiceLocator.Instance.GetService<IUserManager>().ValidateVersion(Bootstrap.GameVersion);
                }
                else
                {
                    LoadTablePart(language);
                }
            }
            else
            {
                LoadTablePart(language);
            }
            #endregion
        }

        public override int PriorityNum { get { return -1; } }

        private void LoadTablePart(string language)
        {
            var identifier = GetCurrentIdentifier();
            _utilService.GetLocalizationPart(LOCA_CHUNK_SIZE, _nextChunk, language);
        }

        private string GetCurrentIdentifier()
        {
            // Cache identifier of the chunk being handled: "1000_0" for the first, "1000_1000" for
            // the second, because CheckResult reads it before advancing _nextChunk.
            return LOCA_CHUNK_SIZE + "_" + _nextChunk;
        }

        public bool HasKey(string key)
        {
            try
            {
                return _locaTable != null && _locaTable.ContainsKey(key);
            }
            catch (System.Exception)
            {
                // ContainsKey throws on a null key; that case answers false.
                return false;
            }
        }

        protected override void DeInitializeSelf()
        {
            _utilService.getLocalizationPart.OnComplete -= getLocalizationPart_OnComplete;
            _utilService.getLocalizationPart.OnError -= OnError;
            _utilService.getLocalization.OnComplete -= getLocalization_OnComplete;
            _utilService.getLocalization.OnError -= OnError;
            IsInitializedSelf = false;
        }

        public string GetString(string key)
        {
            // Before InitializeSelf creates the table, or for an empty key, the key itself is
            // returned.
            if (_locaTable == null || key == string.Empty) return key;

            if (_locaTable.ContainsKey(key))
            {
                return _locaTable[key];
            }

            // A miss sends a request only after loading, and each further miss for the same key
            // sends another until the answer lands in the table; before loading the key comes back
            // without a request.
            if (IsInitialized)
            {
                Logger.Log("[Loca]Loca-key not cached, yet. Trying to receive it from server.", LogLevel.Info);
                _utilService.GetLocalization(key);
                return key;
            }

            return key;
        }
        
        /// <summary>
        /// No tag in _htmlReplacements contains another, so their order doesn't matter. Example:
        /// "&lt;p&gt;Hi&lt;br&gt;there&lt;/p&gt;" becomes "Hi", a newline, "there", a newline.
        /// </summary>
        private string PreprocessTranslation(string translation)
        {
            var sb = new StringBuilder(translation);
            foreach (var entry in _htmlReplacements)
            {
                sb.Replace(entry.Key, entry.Value);
            }
            return sb.ToString();
        }

        public string GetString(string key, Dictionary<string, string> tokens)
        {
            var t = GetString(key);
            if (tokens != null)
            {
                // Each token replaces both "$name" and "[name]"; with count = "3", "You have
                // [count] coins" becomes "You have 3 coins". Tokens apply one after another, so a
                // value that contains a later token's pattern is replaced too.
                foreach (var e in tokens)
                {
                    // <$customize_fb>
                    t = t.Replace("$" + e.Key, e.Value);
                    t = t.Replace("[" + e.Key + "]", e.Value);
                    
                }
            }
            return t;
        }

        /// <summary>
        /// Same substitution from a flat array read as name, value, name, value; an odd length logs
        /// a warning and returns the text with nothing replaced.
        /// </summary>
        public string GetString(string key, params string[] parameterTuples)
        {
            var t = GetString(key);
            if (parameterTuples != null)
            {
                if ((parameterTuples.Length%2) != 0)
                {
					Logger.Log("[Localization]Warning! Uneven number of parameters given! Skipped parameter replacement...", LogLevel.Warning);
                    return t;
                }
                for (int i = 0; i < parameterTuples.Length; i += 2)
                {
                    t = t.Replace("$" + parameterTuples[i], parameterTuples[i + 1]);
                    t = t.Replace("[" + parameterTuples[i] + "]", parameterTuples[i + 1]);
                }
            }
            return t;
        }

        private void OnError(WebError error)
        {
            Logger.Log(error);
            // Only a failure while still loading ends the load; later errors are only logged.
            if (!IsInitializedSelf)
            {
                // Loading ends with what has arrived; missing keys are fetched on demand later.
                foreach (var translationStackItem in this.translationStack)
                {
                    translationStackItem.translateProperty(this.GetString(translationStackItem.getKey(), translationStackItem.getTokens()));
                }

                this.translationStack.Clear();

                IsInitializedSelf = true;
            }
        }
		
        private void getLocalizationPart_OnComplete(GetLocalizationTableResponse response)
        {
            // A chunk of 1000 or more keys means more may remain, so the next offset is requested;
            // a shorter one, even an empty one, ends loading. With 2500 keys the requests go to
            // offsets 0, 1000 and 2000, and the last returns 500.
            if (CheckResult(response) >= LOCA_CHUNK_SIZE)
            {
                LoadTablePart(language);
            }
            else
            {
                foreach (var translationStackItem in this.translationStack)
                {
                    translationStackItem.translateProperty(this.GetString(translationStackItem.getKey(), translationStackItem.getTokens()));
                }

				this.translationStack.Clear();

				LocaIsLoaded = true;
                IsInitializedSelf = true;
            }
        }

        private int CheckResult(GetLocalizationTableResponse response)
        {
            var res = response.Loca;

            if (DBCache.Instance.CachingEnabled())
            {
                // Each raw response is cached under the current chunk identifier, so the cache
                // path can rebuild the table from all parts.
                DBCache.Instance.Insert(DBCache.Table.LocaParts, response, GetCurrentIdentifier());
            }

            var res_count = 0;
            var keys = res.Keys;
            foreach (string key in keys)
            {
                if (key == "empty_count")
                {
                    continue;
                }
                // _entries counts every key received across chunks and becomes the next offset, so
                // after two full chunks it is 2000.
                ++_entries;
                ++res_count;
                _locaTable[key] = PreprocessTranslation((string)res[key]);
            }
            _nextChunk = _entries;

            return res_count;
        }

        private void getLocalization_OnComplete(GetLocalizationResponse response)
        {
            if (_locaTable != null)
            {
                // Single-key answers are stored without PreprocessTranslation, and are dropped if
                // the table was never created.
                _locaTable[response.hash] = response.value;
            }
            Logger.Log("[Loca]Loca-key received from server: "+response.hash+", "+response.value, LogLevel.Info);
        }

        public void GetStringLazyInit<T>(T outObj, Expression<Func<T, string>> outExpr, string key, Dictionary<string, string> tokens = null)
        {
            // The expression must be a plain property access such as o => o.Label; any other shape
            // makes these casts throw.
            MemberExpression exp = (MemberExpression)outExpr.Body;
            var prop = (System.Reflection.PropertyInfo)exp.Member;

            var translationPropertyReference = new TranslationPropertyReference<T>(outObj, prop, key, tokens);

            // Once loaded, the property is set at once; otherwise the reference waits in
            // translationStack for the flush at the end of loading.
            if (this.IsInitialized)
            {
                translationPropertyReference.translateProperty(this.GetString(key, tokens));
            }
            else
            {
                this.translationStack.Add(translationPropertyReference);
            }
        }
    }

    /// <summary>
    /// Remembers a target object, one of its properties, and the key and tokens to translate, so
    /// the text can be written into the property later.
    /// </summary>
    public class TranslationPropertyReference<T> : ITranslationPropertyReference
	{
        System.Reflection.PropertyInfo _prop;
        T _outObj;
        string _key;
        Dictionary<string, string> _tokens;

        public TranslationPropertyReference(T outObj, System.Reflection.PropertyInfo prop, string key, Dictionary<string, string> tokens = null)
        {
            _outObj = outObj;
            _prop = prop;
            _key = key;
            _tokens = tokens;
        }

        public string getKey()
        {
            return _key;
        }

        public Dictionary<string, string> getTokens()
        {
            return _tokens;
        }

        public void translateProperty(string translation)
        {
            // Written by reflection, so the property needs a setter that accepts a string.
            this._prop.SetValue(_outObj, translation, null);
        }

    }
}
