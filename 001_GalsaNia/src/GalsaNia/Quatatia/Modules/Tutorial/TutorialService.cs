/*
 * Sends tutorial requests to the remote "User" service through four UpJsonCall objects, one per
 * remote method. Each public method creates a message, lets the matching call object prepare it
 * with an optional payload, and queues it on RemoteServices, returning without waiting. Results
 * come back through the public call objects, for example the OnComplete event that TutorialManager
 * attaches to registerTutorialUser before calling RegisterTutorialUser.
 */
namespace GalsaNia.Quatatia.Modules.Tutorial
{
  using GalsaNia.Core.WebServices;
#region

using System.Collections.Generic;

using GalsaNia.Quatatia.Modules.Friends;
using GalsaNia.Quatatia.WebServices;

#endregion

/// <summary>
/// Webservice mediation
/// </summary>
public class TutorialService : BaseService
{
    #region Fields

    /// <summary>
    /// These call objects are public so callers can subscribe to their results before queuing a
    /// request.
    /// </summary>
    public UpJsonCall<List<TutorialProgress>> getTutorialProgress;

    public UpJsonCall<NullResult> updateTutorialProgressEntry;

    public UpJsonCall<NullResult> tutorialFinished;

    public UpJsonCall<string> registerTutorialUser;
    #endregion

    #region Constructors and Destructors

    /// <summary>
    /// Initializes a new instance of the <see cref="TutorialService" /> class.
    /// </summary>
    /// <param name="remoting"></param>
    public TutorialService(IRemoteServices remoting)
        : base(remoting, "User")
    {
        // Each string names the remote method the call object targets, matching its field name.
        this.getTutorialProgress = new UpJsonCall<List<TutorialProgress>>(this, "getTutorialProgress");
        this.updateTutorialProgressEntry = new UpJsonCall<NullResult>(this, "updateTutorialProgressEntry");
        this.tutorialFinished = new UpJsonCall<NullResult>(this, "tutorialFinished");
        this.registerTutorialUser = new UpJsonCall<string>(this, "registerTutorialUser");
    }

    #endregion

    #region Public Methods

    public void GetTutorialProgress()
    {
            WebMessage message = this.RemoteServices.CreateMessage();
            this.getTutorialProgress.PrepareMessage(message);
        this.RemoteServices.QueueMessage(this.getTutorialProgress, message);
    }

    /// <summary>
        /// Updates Tutorial Progress
        /// </summary>
    public void UpdateTutorialProgressEntry(ProgressEntry entry)
    {
            WebMessage message = this.RemoteServices.CreateMessage();
            // The whole progress entry is the payload: tutorial type, step id, fulfilled flag and
            // condition progress.
            this.updateTutorialProgressEntry.PrepareMessage(message, entry);
        this.RemoteServices.QueueMessage(this.updateTutorialProgressEntry, message);
    }

/// <summary>
        /// The set Tutorial finished
        /// </summary>
        /// <param name="tutorialType"></param>
        public void SetTutorialFinished(string tutorialType)
    {
        WebMessage message = this.RemoteServices.CreateMessage();
        // Only the tutorial type string is sent to mark that tutorial finished.
        this.tutorialFinished.PrepareMessage(message, tutorialType);
        RemoteServices.QueueMessage(this.tutorialFinished, message);
    }

        public void RegisterTutorialUser()
        {
            WebMessage message = this.RemoteServices.CreateMessage();
            // Carries no payload. The resulting user name arrives through the call object's
            // completion event.
            this.registerTutorialUser.PrepareMessage(message);
            this.RemoteServices.QueueMessage(this.registerTutorialUser, message);
        }
    #endregion
}
}
