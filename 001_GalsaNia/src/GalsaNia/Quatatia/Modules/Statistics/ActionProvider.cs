/*
 * Serves as the generic base for per-id action counters. Each entry in _actions is a string-to-int
 * map for one entity id, and the constructor registers the provider with IStatistics.
 * GetActionAmount reads one id or sums over several ids, and GetActionSetAmount counts ids with a
 * positive value. ProgressAction casts its data to an int id; InternalProgressAction then adds to
 * that id's entry or asks the subclass's CreateAction for a new one.
 */
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.User;
using System.Collections.Generic;


namespace GalsaNia.Quatatia.Modules.Statistics
{
    public abstract class ActionProvider<AType> : InitializableService, IStatActionProvider
        where AType : BaseAction
    {

        protected UserService _userService;

        /// <summary>
        /// Keyed by entity id; subclasses replace its contents when server data arrives.
        /// </summary>
        protected Dictionary<int, AType> _actions;

        public abstract bool ProvidesAction(string action);
        protected abstract AType CreateAction(string action, int id, int progress);

        public ActionProvider(IMessageBus bus, UserService userService, IStatistics statistics) : base(bus)
        {
            _userService = userService;

            statistics.AddActionProvider(this);

            _actions = new Dictionary<int, AType>();

        }

        public int GetActionAmount(string action, int id)
        {
            AType act = GetAction(id);
            // An unknown id or a missing key gives 0 instead of throwing.
            if (act != null && act.ContainsKey(action))
                return act[action];
            else
                return 0;
        }

        /// <summary>
        /// Summed over ids, e.g. ids 3 and 7 with amounts 2 and 5 give 7; unknown ids add nothing.
        /// </summary>
        public int GetActionAmount(string action, IEnumerable<int> ids)
        {
            int amount = 0;

            foreach (int id in ids)
            {
                AType act = GetAction(id);
                if (act != null && act.ContainsKey(action))
                    amount += act[action];
            }

            return amount;
        }

        /// <summary>
        /// Counts ids, not amounts: three entries with 4, 0 and 1 give 2.
        /// </summary>
        public int GetActionSetAmount(string action)
        {
            int amount = 0;

            foreach (AType act in _actions.Values)
            {
                if (act.ContainsKey(action) && act[action] > 0)
                    amount++;
            }

            return amount;
        }

        AType GetAction(int id)
        {
            return _actions.ContainsKey(id) ? _actions[id] : null;
        }

        public virtual void ProgressAction(string action, object data, int progress)
        {
            // The base version expects data to be a boxed int id; other types throw
            // InvalidCastException.
            InternalProgressAction(action, (int)data, progress);
        }

        protected virtual void InternalProgressAction(string action, int id, int progress)
        {
            AType act = GetAction(id);
            AType newAction;
            if (act != null)
            {
                // On an existing entry the key must already be present, because += on a Dictionary
                // indexer reads first and throws KeyNotFoundException otherwise; CreateAction in
                // subclasses prefills the keys for this reason.
                act[action] += progress;
            }
            else
            {
                // A new entry starts with this action at progress and, as CreateAction fills it,
                // other keys at 0.
                newAction = CreateAction(action, id, progress);
                _actions.Add(id, newAction);
            }
        }

    }
}
