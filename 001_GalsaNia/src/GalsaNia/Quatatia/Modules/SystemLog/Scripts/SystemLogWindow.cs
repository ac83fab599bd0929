/*
 * Pages through the system log. Init subscribes to SystemNotificationsReceivedMessage and requests
 * the current page. The manager's reply triggers OnNotificationsReceived, which pulls the cached
 * entries into the paged list provider and updates the pager label and buttons. NextPage and
 * PrevPage change _currentPage and request again, so the shown rows change only when the response
 * arrives. The two tab handlers switch to other windows through Navigate messages.
 */
namespace GalsaNia.Quatatia.Modules.SystemLog.Scripts
{
    using System.Collections.Generic;
    using System.Linq;
    using System;
    using GalsaNia.Core.Application;
    using GalsaNia.Core.Messages;
    using GalsaNia.Quatatia.Helper;
    using GalsaNia.Quatatia.Modules.Settings;
    using GalsaNia.Quatatia.Modules.StoryTasks.Scripts;
    using GalsaNia.Quatatia.Modules.Tips.Scripts;
    using GalsaNia.Quatatia.Modules.Windows;
    using Messages;
    using GalsaNia.Quatatia.Services;
    using UnityEngine;
    using UnityEngine.UI;

    public class SystemLogWindow : BaseWindow
    {
        public PagedListConfig pagedListConfig;
        /// <summary>
        /// Zero-based page index; the request offset is _currentPage * ItemsPerPage, e.g. page 2 at
        /// 10 per page gives offset 20.
        /// </summary>
        private int _currentPage;
        /// <summary>
        /// Page count from the last response, at least 1 once set. It is zero before any response,
        /// which makes NextPage do nothing.
        /// </summary>
        private int _maxPage;
        private ILogManager _logManager;
        private PagedListProvider<ILogEntry, LogEntryViewModel> _logsDataProvider;

        protected override void Init()
        {
            base.Init();

            // The provider is built once and kept if Init runs again. Its delegates fill a row
            // with an entry or clear it to null.
            if (_logsDataProvider == null)
            {
                _logsDataProvider = new PagedListProvider<ILogEntry, LogEntryViewModel>(pagedListConfig)
                {
                    UpdateDelegate = UpdateEntry,
                    ResetDelegate = ClearEntry
                };
            }

            // Subscribing before RefreshLog ensures the reply to its request is not missed. The
            // subscription is registered for cleanup with the window.
            AddSubscribtionForCleanup(_bus.Subscribe<SystemNotificationsReceivedMessage>(OnNotificationsReceived));
            RefreshLog();
        }

        private void UpdateEntry(LogEntryViewModel vm, ILogEntry entry)
        {
            vm.Data = entry;
        }

        private void ClearEntry(LogEntryViewModel vm)
        {
            vm.Data = null;
        }

        protected override void registerServices()
        {
            base.registerServices();
            _logManager = _serviceLocator.GetService<ILogManager>();
        }

        private void RefreshLog()
        {
            _logManager.RetrieveNotifications(pagedListConfig.ItemsPerPage, _currentPage * pagedListConfig.ItemsPerPage);
        }

        private void OnNotificationsReceived(SystemNotificationsReceivedMessage message)
        {
            IEnumerable<ILogEntry> entries = _logManager.GetEntries(pagedListConfig.ItemsPerPage, _currentPage * pagedListConfig.ItemsPerPage);
            CreateEntries(entries);
        }

        private void CreateEntries(IEnumerable<ILogEntry> entries)
        {
            _logsDataProvider.UpdateData(entries);
            // Example: 45 messages at 10 per page gives ceil(4.5) = 5 pages. Zero messages still
            // gives 1, so the label reads "1/1".
            _maxPage = (int) Math.Max(Math.Ceiling((double) _logManager.TotalMessages / pagedListConfig.ItemsPerPage), 1);
            pagedListConfig.Pager.Label.text = (_currentPage + 1) + "/" + _maxPage;

            // Next is disabled on the last page (index _maxPage - 1) and Prev on the first. With
            // one page, both are disabled.
            if (_currentPage >= _maxPage - 1)
            {
                pagedListConfig.Pager.NextPage.interactable = false;
            }
            else
            {
                pagedListConfig.Pager.NextPage.interactable = true;
            }

            if (_currentPage <= 0)
            {
                pagedListConfig.Pager.PrevPage.interactable = false;
            }
            else
            {
                pagedListConfig.Pager.PrevPage.interactable = true;
            }
        }

        public void NextPage()
        {
            // Only advances within range. The label and buttons update later, when the new page
            // arrives.
            if (_currentPage < _maxPage - 1)
            {
                _currentPage++;
                RefreshLog();
            }
        }

        public void PrevPage()
        {
            if (_currentPage > 0)
            {
                _currentPage--;
                RefreshLog();
            }
        }

        public void OnTipsTabClicked(Toggle t)
        {
            // Reacts only when the toggle turns on, ignoring the off event.
            if (t.isOn)
            {
                _bus.Publish(new Navigate(this, typeof(TipWindow), NavigateAction.Show, WindowMode.FullyModal));
            }
        }

        public void OnStoryTabClicked(Toggle t)
        {
            if (t.isOn)
            {
                _bus.Publish(new Navigate(this, typeof(StoryTaskWindow), NavigateAction.Show, WindowMode.FullyModal));
            }
        }
    }
}
