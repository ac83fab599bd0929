/*
 * Loads a table of named float constants, from the local DB cache when caching is on and its
 * version check passes, otherwise through a UtilService web request, and marks itself initialized
 * once the table is filled. The response handlers are subscribed before any request starts so the
 * answer reaches them, and a successful web result is written back to the cache. GetNumber throws
 * until the table is loaded and again after deinitialization clears it, while HasKey just answers
 * false.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace GalsaNia.Quatatia.Services
{
    public class GameConstants : InitializableService, IGameConstants
    {
        private readonly UtilService _utilService;
        private Dictionary<string, float> _gameConstants;

        public GameConstants(UtilService utilService, IMessageBus bus) : base(bus)
        {
            this._utilService = utilService;
        }

        public override int PriorityNum { get { return -1; } }
        
        public float GetNumber(string key)
        {
            if (_gameConstants == null || !_gameConstants.ContainsKey(key))
            {
                throw new Exception("Game Constant not found:" + key);
            }
            return _gameConstants[key];
        }

        public bool HasKey(string key)
        {
            var isKey = _gameConstants != null && _gameConstants.ContainsKey(key);
            return isKey;
        }

        protected override void InitializeSelf()
        {
            if (IsInitialized) return;

            _utilService.getGameConstantsTable.OnComplete += getGameConstantsTable_OnComplete;
            _utilService.getGameConstantsTable.OnError += getGameConstantsTable_OnError;

            if (DBCache.Instance.CachingEnabled() && DBCache.Instance.CheckVersion())
            {
                var found = false;
                // The cache returns a list of stored rows; only the first row is used, as the
                // whole table.
                var res = DBCache.Instance.Fetch<Dictionary<string, float>>(DBCache.Table.GameContants, out found);
                if (found)
                {
                    _gameConstants = res[0];
                    IsInitializedSelf = true;
                }
                else
                {
                    _utilService.GetGameConstantsTable();
                }
            }
            else
            {
                _utilService.GetGameConstantsTable();
            }
        }

        protected override void DeInitializeSelf()
        {
            _gameConstants = null;

            _utilService.getGameConstantsTable.OnComplete -= getGameConstantsTable_OnComplete;
            _utilService.getGameConstantsTable.OnError -= getGameConstantsTable_OnError;

            IsInitializedSelf = false;
        }

        private void getGameConstantsTable_OnError(WebError error)
        {
            // Errors are only logged: initialization stays incomplete and nothing retries the
            // request.
            Logger.Log(error);
        }

        private void getGameConstantsTable_OnComplete(GetGameConstantsTableResponse response)
        {
            HandleGetGameConstantsTableResponse(response);
            if (DBCache.Instance.CachingEnabled())
            {
                // Stored after parsing, so a later start can skip the request when the cache
                // version check passes.
                DBCache.Instance.Insert(DBCache.Table.GameContants, _gameConstants);
            }
        }

        private void HandleGetGameConstantsTableResponse(GetGameConstantsTableResponse response)
        {
            _gameConstants = new Dictionary<string, float>();
            foreach (var key in response.Keys)
            {
                float val = 0.0f;
                // Only the first element of each entry holds the value; its runtime type picks the
                // conversion, and any other type leaves the constant at 0.
                var item = response[key][0];
                if (item is long)
                {
                    // Converting a long to float can lose precision: 16777217 is stored as
                    // 16777216.
                    val = (long)item;
                }
                else if (item is double)
                {
                    val = (float)(double)item;
                }
                else if (item is string)
                {
                    // Parsed with the invariant culture so a dot is always read as the decimal
                    // separator, whatever the device culture.
                    val = float.Parse((string)item, System.Globalization.CultureInfo.InvariantCulture);
                }
                _gameConstants[key] = val;
            }

            IsInitializedSelf = true;
        }
    }
}
