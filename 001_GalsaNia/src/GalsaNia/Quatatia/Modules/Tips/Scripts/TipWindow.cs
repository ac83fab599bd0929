/*
 * Window that lists tips in a swipe list and shows the selected tip's localized title and text in
 * a detail area, with tabs that navigate to the story task and system log windows. Init builds the
 * list provider once, loads the tips from the tip manager, shows the first and feeds the list.
 * Rows report selection with an OnTipSelected message sent upwards, which swaps the detail text,
 * records the current tip and scrolls the content back to the top.
 */
using GalsaNia.Core.Messages;
using System.Linq;
using GalsaNia.Quatatia.Helper;
using GalsaNia.Quatatia.Modules.Windows;
using GalsaNia.Quatatia.Modules.Windows.Scripts;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Tips.Scripts
{
    public class TipWindow : BaseWindow
    {
        public SwipeListConfig SwipeListConfig;
        public Text TipTitle;
        public Text TipText;
        public Scrollbar TipScrollViewScrollbar;
        public ScrollRect ContentScrollRect;

        private SwipeListContentProvider<TipSelectionViewModel, ITip> _tipProvider;

        private ITipManager _manager;

        /// <summary>
        /// Compared by reference in UpdateStoryTask to decide which row's toggle is on.
        /// </summary>
        private ITip _current;

        private ILocalization _loca;

        protected override void Init()
        {
            base.Init();
            RefreshTasks();
        }
            
        protected override void registerServices()
        {
            base.registerServices();
            _manager = _serviceLocator.GetService<ITipManager>();
            _loca = _serviceLocator.GetService<ILocalization>();
        }

        /// <summary>
        /// Navigates only when the tab's toggle turns on, not when it turns off.
        /// </summary>
        public void OnStoryTabClicked(Toggle t)
        {
            if (t.isOn)
            {
                _bus.Publish(new Navigate(this,
                    typeof(StoryTasks.Scripts.StoryTaskWindow), NavigateAction.Show, WindowMode.FullyModal));
            }
        }

        public void OnSystemLogTabClicked(Toggle t)
        {
            if (t.isOn)
            {
                _bus.Publish(new Navigate(this,
                    typeof(SystemLog.Scripts.SystemLogWindow), NavigateAction.Show, WindowMode.FullyModal));
            }
        }

        public void OnTipSelected(TipSelectionViewModel vm)
        {
            // Rows cleared by ResetStoryTask hold a null Tip and are ignored.
            if (vm == null || vm.Tip == null) return;
            UpdateTip(vm.Tip);
            vm.Selected = true;
            _current = vm.Tip;
            RepositionScrollRect();
        }

        private void RepositionScrollRect()
        {
            if (ContentScrollRect != null)
            {
                RectTransform trans = ContentScrollRect.content.transform as  RectTransform;
                trans.anchoredPosition = new Vector2(trans.anchoredPosition.x, 0);
                ContentScrollRect.velocity = new Vector2(0, -100000); //scrolls to top
            }
        }

        private void RefreshTasks()
        {
            if (_tipProvider == null)
            {
                // Created only on the first refresh and reused afterwards; UpdateStoryTask and
                // ResetStoryTask are its callbacks for binding and clearing a row at an index.
                _tipProvider = new SwipeListContentProvider<TipSelectionViewModel, ITip>(SwipeListConfig)
                {
                    UpdateDelegate = UpdateStoryTask,
                    ResetDelegate = ResetStoryTask
                };
            }

            var tasks = _manager.GetTips();
            // Enumerable.First throws on an empty sequence, so GetTips must return at least one
            // tip.
            _current = tasks.First();
            UpdateTip(_current);

            _tipProvider.UpdateData(tasks);
            SwipeListConfig.UpdateDataProvider(_tipProvider);
            RepositionScrollRect();
        }

        private void UpdateTip(ITip tip)
        {
            TipText.text = _loca.GetString(tip.GetContent());
            TipTitle.text = _loca.GetString(tip.GetName());
            TipScrollViewScrollbar.value = 0;
        }

        private void UpdateStoryTask(TipSelectionViewModel comp, ITip data, int index)
        {
            comp.Tip = data;
            // Only the row holding the same instance as _current gets its toggle on.
            comp.Selected = _current == data;
        }

        private void ResetStoryTask(TipSelectionViewModel comp, int index)
        {
            comp.Tip = null;
        }
    }
}
