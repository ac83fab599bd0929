/*
 * Wraps three remote calls of the "Achievements" service. Each public method builds a message from
 * RemoteServices, lets the matching call prepare it and queues it. Replies come back only through
 * that call's OnComplete or OnError events, which AchievementManager subscribes to, so the methods
 * return nothing.
 */
using System.Collections.Generic;
using GalsaNia.Core.Utils;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Achievements.DataTransfer;
using GalsaNia.Quatatia.WebServices;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Achievements
{
    public class AchievementService : BaseService
    {
        /// <summary>
        /// Public fields, so that listeners can attach to their events. The string in each
        /// constructor names the remote method; for example, getUserAchievements maps to
        /// getUserAchievementsAndProgress.
        /// </summary>
        public UpJsonCall<List<VOAchievement>> getAchievements;
        public UpJsonCall<GetUserAchievementsResponse> getUserAchievements;
        public UpJsonCall<EvaluateUserAchievementResponse> evaluateUserAchievement;

        public AchievementService(IRemoteServices remoting) : base(remoting, "Achievements")
        {
            getAchievements = new UpJsonCall<List<VOAchievement>>(this, "getAchievements");
            getUserAchievements = new UpJsonCall<GetUserAchievementsResponse>(this, "getUserAchievementsAndProgress");
            evaluateUserAchievement = new UpJsonCall<EvaluateUserAchievementResponse>(this, "evaluateUserAchievement");
        }

        public void GetAchievements()
        {
            WebMessage message = RemoteServices.CreateMessage();
            getAchievements.PrepareMessage(message);
            RemoteServices.QueueMessage(getAchievements, message);
        }

        public void GetUserAchievements()
        {
            WebMessage message = RemoteServices.CreateMessage();
            getUserAchievements.PrepareMessage(message);
            RemoteServices.QueueMessage(getUserAchievements, message);
        }

        public void EvaluateUserAchievement(int id)
        {
            WebMessage message = RemoteServices.CreateMessage();
            // The user achievement id is the only argument handed to PrepareMessage here.
            evaluateUserAchievement.PrepareMessage(message, id);
            RemoteServices.QueueMessage(evaluateUserAchievement, message);
        }
    }
}
