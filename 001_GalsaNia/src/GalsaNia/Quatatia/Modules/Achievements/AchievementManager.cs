/*
 * Keeps the player's achievements in memory and drives them through the server. On initialization
 * it reads the templates and then the user achievements from the start data cache. It pairs each
 * user record with its template and gives unfinished records a live task from the task factory.
 * When a task is fulfilled, the manager asks AchievementService to evaluate it. The evaluate reply
 * either moves the task's progress or grants xp and balance rewards and publishes a reward popup,
 * whose accept button turns the xp and money figures into screen effects. DeInitializeSelf removes
 * the event subscriptions and ends every task it finds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Application;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Achievements.DataTransfer;
using GalsaNia.Quatatia.Modules.Effects;
using GalsaNia.Quatatia.Modules.Effects.Messages;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;
using GalsaNia.Quatatia.User;
using Galsania.Quatatia.Modules.Achievements.Messages;
using Galsania.Quatatia.Modules.StartData;
using UnityEngine;
using Logger = GalsaNia.Core.Utils.Logger;
using Object = UnityEngine.Object;

namespace GalsaNia.Quatatia.Modules.Achievements
{
    public class AchievementManager : InitializableService, IAchievementManager
    {
        /// <summary>
        /// Remote calls whose OnComplete and OnError events feed the handlers below; InitializeSelf
        /// subscribes to them and DeInitializeSelf detaches them.
        /// </summary>
        private readonly AchievementService _service;
        /// <summary>
        /// Set by getAchievements_OnComplete. It must be filled before user achievements are
        /// processed, because each user record looks up its template here.
        /// </summary>
        private IEnumerable<IAchievement> _achievementTemplates;
        /// <summary>
        /// Null until the first user-achievement response arrives; each later response replaces the
        /// whole list.
        /// </summary>
        private IEnumerable<IUserAchievement> _userAchievements;
        private readonly ITaskFactory _taskFactory;
        private readonly IUserLevelProvider _levelProvider;
        private readonly IBalanceProvider _balance;
        private readonly StartDataManager _startDataManager;

        public AchievementManager(IMessageBus bus, AchievementService service, ITaskFactory taskFactory, IUserLevelProvider levelProvider
        , IBalanceProvider balance, StartDataManager startDatamanager) : base(bus)
        {
            _service = service;
            _taskFactory = taskFactory;
            _levelProvider = levelProvider;
            _balance = balance;
            _startDataManager = startDatamanager;
        }

        public override int PriorityNum
        {
            get { return 2; }
        }

        protected override void InitializeSelf()
        {
            _service.getAchievements.OnComplete += getAchievements_OnComplete;
            _service.getAchievements.OnError += getAchievements_OnError;
            _service.getUserAchievements.OnComplete += getUserAchievements_OnComplete;
            _service.getUserAchievements.OnError += getUserAchievements_OnError;


            _service.evaluateUserAchievement.OnComplete += evaluateUserAchievement_OnComplete;
            _service.evaluateUserAchievement.OnError += evaluateUserAchievement_OnError;

            // The cached start data is processed synchronously right after subscribing, templates
            // first. getUserAchievements_OnComplete calls GetAchievement, which needs
            // _achievementTemplates to be set already.
            getAchievements_OnComplete(_startDataManager.CachedResponse.Achievements_getAchievements);
            getUserAchievements_OnComplete(_startDataManager.CachedResponse.Achievements_getUserAchievementsAndProgress);
        }

        protected override void DeInitializeSelf()
        {
            _service.getAchievements.OnComplete -= getAchievements_OnComplete;
            _service.getAchievements.OnError -= getAchievements_OnError;

            _service.getUserAchievements.OnComplete -= getUserAchievements_OnComplete;
            _service.getUserAchievements.OnError -= getUserAchievements_OnError;

            _service.evaluateUserAchievement.OnComplete -= evaluateUserAchievement_OnComplete;
            _service.evaluateUserAchievement.OnError -= evaluateUserAchievement_OnError;

            // Guards against a deinit before any user achievements have loaded; records without a
            // task are skipped.
            if (_userAchievements != null)
            {
                foreach (var userAchievement in _userAchievements)
                {
                    if (userAchievement.Task == null)
                    {
                        continue;
                    }
                    userAchievement.Task.OnTaskProgress -= OnAchievementTaskProgress;
                    userAchievement.Task.OnTaskFullfilled -= OnAchievementTaskFullfilled;
                    // Handlers are detached first, so any event that Done may raise no longer
                    // reaches this manager.
                    userAchievement.Task.Done();
                }
            }
        }

        public IEnumerable<IUserAchievement> GetUserAchievements()
        {
            return _userAchievements;
        }

        /// <summary>
        /// Returns only finished achievements of the given quality. Where throws if the list has
        /// not been loaded yet.
        /// </summary>
        public IEnumerable<IUserAchievement> GetUserAchievements(AchievementQuality quality)
        {
            return _userAchievements.Where(p => p.Template.Quality == quality && p.IsFinished());
        }

        /// <summary>
        /// First throws InvalidOperationException when no template has the id, instead of returning
        /// null.
        /// </summary>
        private IAchievement GetAchievement(int id)
        {
            return _achievementTemplates.First(a => a.Id == id);
        }

        /// <summary>
        /// Matches on the user achievement's own id, not on its template id.
        /// </summary>
        private IUserAchievement GetUserAchievement(int id)
        {
            return _userAchievements.First(a => a.Id == id);
        }

        /// <summary>
        /// Stamps the finish time and, when rewards are present, applies both balance gains as one
        /// BalanceChange; null rewards still mark the achievement finished.
        /// </summary>
        private void GrantAchievementReward(IUserAchievement userAchievement, VOAchievementRewards rewards)
        {
            userAchievement.Finished = DateTime.Now;
            if (rewards != null)
            {
                _balance.UpdateBalance(new BalanceChange(rewards.BalanceGain, rewards.BalancePremiumGain));
            }
        }

        private void getUserAchievements_OnError(WebError error)
        {
            Logger.Log("[Achievements]Error trying to receive the user achievements: " + error.message, LogLevel.Error);
        }

        /// <summary>
        /// Rebuilds the whole list from a server response and decides, for each record, how its
        /// task is set up.
        /// </summary>
        private void getUserAchievements_OnComplete(GetUserAchievementsResponse response)
        {
            var userAchievements = new List<IUserAchievement>();

            foreach (UserAchievementData data in response)
            {
                VOUserAchievement userAchievement = data.UserAchievement;
                userAchievement.Template = GetAchievement(userAchievement.AchievementTemplateId);
                userAchievements.Add(userAchievement);

                // Example: WasFinished=false, AchievementDone=true and Error=false takes this
                // branch, and the reward is granted now. The same record with Error=true falls to
                // the next branch and keeps a live task. WasFinished=true takes neither branch.
                if (!data.WasFinished && data.AchievementDone && !data.Error)
                {
                    //Force finish because SEVER finished.
                    GrantAchievementReward(userAchievement, data.Rewards);
                    userAchievement.Finished = DateTime.Now;
                }
                else if (!data.WasFinished)
                {
                    // The task starts from the template's task definition with data.Progress
                    // passed in; its fulfilled event is what later triggers a server evaluation.
                    ITask task = _taskFactory.CreateTask(userAchievement.Template.Task, 0f, data.Progress);
                    task.OnTaskProgress += OnAchievementTaskProgress;
                    task.OnTaskFullfilled += OnAchievementTaskFullfilled;
                    userAchievement.Task = task;
                }

                // A record that is still without a task, because it was already finished or was
                // just rewarded above, gets a finished task from the factory instead of a live
                // one.
                if (userAchievement.Task == null)
                {
                    userAchievement.Task = _taskFactory.CreateFinishedTask(userAchievement.Template.Task);
                }
            }

            _userAchievements = userAchievements;

            // Only the first completed load sets the initialized flag and announces it on the bus;
            // later responses replace the list without a new message.
            if (!IsInitialized)
            {
                IsInitializedSelf = true;
                _bus.Publish(new AchievementsInitializedMessage(this));
            }
        }

        /// <summary>
        /// Finds the record whose task is this exact task object and asks the server to evaluate
        /// it; the answer arrives in evaluateUserAchievement_OnComplete.
        /// </summary>
        private void OnAchievementTaskFullfilled(object sender, TaskEventArgs args)
        {
            IUserAchievement userAchievement = _userAchievements.First(a => a.Task == args.Task);
            if (userAchievement != null)
            {
                _service.EvaluateUserAchievement(userAchievement.Id);
            }
        }

        private void OnAchievementTaskProgress(object sender, TaskEventArgs args)
        {
        }

        private void getAchievements_OnError(WebError error)
        {
            Logger.Log("[Achievements]Error trying to receive the achievements: " + error.message, LogLevel.Error);
        }

        /// <summary>
        /// Cast leaves this as a view over the response list rather than a copy, so each
        /// GetAchievement lookup walks that list.
        /// </summary>
        private void getAchievements_OnComplete(List<VOAchievement> response)
        {
            _achievementTemplates = response.Cast<IAchievement>();
        }


        private void evaluateUserAchievement_OnError(WebError error)
        {
            Logger.Log("[Achievements]Error trying to evaluate achievement: " + error.message, LogLevel.Error);
        }

        /// <summary>
        /// Applies the server's verdict to the record named in the reply. If the achievement is not
        /// done, only its progress moves to RealProgress. If it is done with Error set, the error
        /// is logged and nothing changes. If it is done with GrantedXp present, the xp and rewards
        /// are granted, the task is ended and the popup is shown. If it is done with neither Error
        /// nor GrantedXp, nothing changes.
        /// </summary>
        private void evaluateUserAchievement_OnComplete(EvaluateUserAchievementResponse response)
        {
            IUserAchievement userAchievement = GetUserAchievement(response.UserAchievementId);
            if (userAchievement != null)
            {
                if (response.AchievementDone)
                {
                    if (response.Error)
                    {
                        Logger.Log("[Achievements]Error trying to evaluate achievement...", LogLevel.Error);
                    }
                    else if (response.GrantedXp != null)
                    {
                        _levelProvider.GrantedXp(response.GrantedXp);

                        GrantAchievementReward(userAchievement, response.Rewards);
                        userAchievement.Finished = DateTime.Now;
                        userAchievement.Task.Done();

                        // The popup carries xp and money as text in AdditionalData.
                        // OnAchievementAccepted parses that text back to drive the gain effects,
                        // so each Value must stay a plain integer string.
                        _bus.Publish(new ShowPopupMessage(this,
                            new NotificationConfig(typeof(RewardNotification),
                                new NotificationButton[]
                                {
                                    new NotificationButton("   " + Loca.Get("alert_button_ok") + "   ", OnAchievementAccepted, true, null, "button_ok")
                                },
                                new StandardNotificationData
                                {
                                    Title = Loca.Get("popup_achievement_granted_title"),
                                    SubTitle = Loca.Get("achievement_" + userAchievement.Template.Name + "_name",
                                        "quality", Loca.Get("achievement_quality_" + (int) userAchievement.Template.Quality)),
                                    Content = Loca.Get(userAchievement.Template.TaskName, "amount", userAchievement.Task.Target + ""),
                                    AdditionalData = new List<PopupDisplayData>
                                    {
                                        new PopupDisplayData
                                        {
                                            // Concatenating with an empty string turns the number
                                            // into text: 50 becomes "50", which int.TryParse later
                                            // reads back as 50.
                                            Value = response.GrantedXp.XpGranted + "",
                                            ValueType = PopupDisplayData.ValueTypes.Xp,
                                            Description = Loca.Get("popup_achievement_granted_xp", "xp", string.Empty),
                                        },
                                        new PopupDisplayData
                                        {
                                            Value = response.Rewards.BalanceGain + "",
                                            ValueType = PopupDisplayData.ValueTypes.Money,
                                            Description = Loca.Get("popup_achievement_granted_money", "money", string.Empty),
                                        }
                                    },
                                    Icon = AchievementTrophyIcons.Get(userAchievement.Template.Quality),
                                    IconOverlay = "popup_achievement_blend",
                                    FixedImageHeight = 227,
                                    FixedImageAspect = 0.886f,
                                }
                                )));
                    }
                }
                else
                {
                    // The local task takes the server's progress count as it is.
                    userAchievement.Task.UpdateProgress(response.RealProgress);
                }
            }
        }

        /// <summary>
        /// Button callback of the reward popup. It expects a StandardNotification that carries
        /// StandardNotificationData, and the casts throw InvalidCastException for anything else.
        /// </summary>
        public void OnAchievementAccepted(INotification notification)
        {
            var popup = (StandardNotification) notification;
            var notificationData = (StandardNotificationData) popup.GetData();

            // Effects start at the manager's position shifted by half the size of the MoreContent
            // rect: a 400 by 300 rect moves the point 200 right and 150 up.
            var rect = ((RectTransform) popup.MoreContent.gameObject.transform).rect;
            Vector3 center = notification.Manager.gameObject.transform.position;
            center.x += rect.width / 2;
            center.y += rect.height / 2;

            //Publish Xp gain effect
            foreach (PopupDisplayData data in notificationData.AdditionalData)
            {
                int val;
                // Values that do not parse as integers are skipped and produce no effect.
                bool success = int.TryParse(data.Value, out val);
                if (success)
                {
                    // Xp effects fire only for positive amounts, while money effects fire for any
                    // parsed value, including 0.
                    if (data.ValueType == PopupDisplayData.ValueTypes.Xp && val > 0)
                    {
                        _bus.Publish(new ShowEffectMessage(this, EffectType.XpGainEffect)
                        {
                            Amount = val,
                            ScreenWorldPosition = center
                        });
                    }

                    if (data.ValueType == PopupDisplayData.ValueTypes.Money)
                    {
                        _bus.Publish(new ShowEffectMessage(this, EffectType.MoneyGainEffect)
                        {
                            Amount = val,
                            ScreenWorldPosition = center
                        });
                    }
                }
            }
        }
    }
}
