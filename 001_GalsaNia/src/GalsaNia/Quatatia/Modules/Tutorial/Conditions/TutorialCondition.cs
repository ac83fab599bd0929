/*
 * Base for tutorial conditions: a progress count checked against a target, raising OnProgress on
 * each rise below the target and OnFullfilled once the target is reached. Subclasses read their
 * settings in InitParam, subscribe to bus messages in Init and register each token with
 * Subscribed. Activate runs Init only while the condition is neither fulfilled nor already active.
 * Reaching the target, or calling DeActivate, disposes every registered token and then calls
 * Deinit.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using System;
using System.Collections.Generic;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public abstract class TutorialCondition : ICondition
    {
        public event ConditionProgressed OnProgress;
        public event ConditionFullfilled OnFullfilled;

        public int Id { get; private set; }

        public int Progress
        {
            get
            {
                return _progress;
            }
            // Reaching or passing the target sets Fulfilled instead of raising OnProgress; a lower
            // or equal value raises nothing. With target 3, setting 1 and then 2 fires OnProgress
            // twice, and setting 3 fulfils.
            set
            {
                int oldVal = _progress;
                _progress = value;
    
                if (_progress >= _target)
                {
                    Fulfilled = true;
                }
                else if (OnProgress != null && _progress > oldVal)
                {
                    OnProgress(this, new ConditionEventArgs(this, _progress));
                }
            }
        }

        public bool Fulfilled
        {
            get
            {
                return _fulfilled;
            }
            // Setting true tears down the subscriptions before raising OnFullfilled; setting false
            // only stores the flag and does not reactivate anything.
            set
            {
                _fulfilled = value;
                if( _fulfilled )
                {
                    Deinitialize();
                    if (OnFullfilled != null)
                    {
                        OnFullfilled(this, new ConditionEventArgs(this));
                    }
                }
            }
        }

        public abstract void InitParam(IGraphSerializer param);

        protected abstract void Init();
        protected abstract void Deinit();

        protected int _target = 0;
        private int _progress = 0;
        private bool _fulfilled = false;

        private bool _initialized = false;

        protected IMessageBus _bus;
        /// <summary>
        /// Subscription tokens registered through Subscribed, disposed together by Deinitialize.
        /// </summary>
        private List<MessageSubscriptionToken> _tokens;

        public TutorialCondition(int id, IMessageBus bus, int target = 1)
        {
            Id = id;
            _target = target;

            _bus = bus;

            _tokens = new List<MessageSubscriptionToken>();
        }

        public void Activate()
        {
            // The _initialized guard keeps a second Activate from subscribing twice, and a
            // fulfilled condition is never reactivated here.
            if( !Fulfilled && !_initialized )
                Initialize();
        }

        public void DeActivate()
        {
            Deinitialize();
        }

        private void Deinitialize()
        {
            _initialized = false;

            // Disposing each token detaches its handler from the bus; clearing the list lets a
            // later Activate start with no stale tokens.
            _tokens.ForEach(action => action.Dispose());
            _tokens.Clear(); 

            Deinit();
        }

        private void Initialize()
        {
            // The flag is set before Init so that a condition fulfilled inside Init, which runs
            // Deinitialize, ends with the flag cleared rather than set again afterwards.
            _initialized = true;
                       
            Init();
        }

        /// <summary>
        /// Only tokens passed here are disposed by Deinitialize.
        /// </summary>
        protected void Subscribed(MessageSubscriptionToken token)
        {
            _tokens.Add(token); 
        }
    }
}
