/*
 * Listens on the message bus for story task received, bulk received, done and read messages, and
 * routes each one to RefreshRead, which also runs on enable. On disable it stops the
 * JumpingQuestionmark clip. It then puts the transform back to unit scale and identity rotation.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.StoryTasks.Messages;
using UnityEngine;
using Logger = GalsaNia.Core.Utils.Logger;

namespace GalsaNia.Quatatia.Modules.StoryTasks.Scripts
{
    public class NewQuestEffect : MonoBehaviour
    {
        public Animation NewQuestAnimation;
        private IMessageBus _bus;
        private IStoryTaskManager _storyTasks;

        private void Awake()
        {
            _storyTasks = ServiceLocator.Instance.GetService<IStoryTaskManager>();
            _bus = ServiceLocator.Instance.GetService<IMessageBus>();
            // Subscriptions are made in Awake, so they are in place before the first OnEnable.
            _bus.Subscribe<StoryTaskReceivedMessage>(OnTaskReceived);
            _bus.Subscribe<StoryTaskDoneMessage>(OnTaskDone);
            _bus.Subscribe<StoryTasksReceivedMessage>(OnTasksReceived);
            _bus.Subscribe<StoryTaskReadMessage>(OnTaskRead);
        }


        private void OnEnable()
        {
            RefreshRead();
        }


        private void RefreshRead()
        {
        }

        private void OnDisable()
        {
            StopAnimation();
        }

        private void StopAnimation()
        {
            Logger.Log("[ExcludeFromTutorial] StopAnimation", LogLevel.Info);
            // Stopping the clip leaves the transform at whatever pose the last played frame gave
            // it. That is why scale and rotation are reset explicitly afterwards.
            NewQuestAnimation.Stop("JumpingQuestionmark");
            // back to old scale
            transform.localScale = new Vector3(1f, 1f, 1f);

            transform.localRotation = Quaternion.identity;
        }


        private void OnTasksReceived(StoryTasksReceivedMessage message)
        {
            RefreshRead();
        }

        private void OnTaskReceived(StoryTaskReceivedMessage message)
        {
            RefreshRead();
        }

        private void OnTaskDone(StoryTaskDoneMessage message)
        {
            RefreshRead();
        }

        private void OnTaskRead(StoryTaskReadMessage message)
        {
            RefreshRead();
        }
    }
}
