/*
 * Controls the advisor panel, which shows either a tutorial hint or text from AdvisorTextProvider
 * in an expanded or a minimized container. Hint, popup, navigation and refresh messages from the
 * bus, together with the public methods, change the flags _tutorialText, _hideAdvisor and
 * _minimizeAdvisor. Most of these changes end in RefreshAdvisorVisibility, which picks the text
 * and then decides which container is active. Init must run first, because it fetches the tutorial
 * manager that the refresh reads.
 */
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Highscores;
using GalsaNia.Quatatia.Modules.Notifications.Messages;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Modules.Windows;
using UnityEngine;
using UnityEngine.UI;

namespace GalsaNia.Quatatia.Modules.Hints
{
    public class AdvisorViewModel : ViewModelBehavior
    {
        public ViewModelBehavior AdvisorTextProvider;

        public GameObject AdvisorTextContainerActive;
        public GameObject AdvisorTextContainerMinimize;
        public Text AdvisorText;

        /// <summary>
        /// Counts popups that are open at once; the advisor returns only when the last one closes.
        /// More closes than opens take it below zero, which still counts as none open.
        /// </summary>
        private int _openPopups;

        private ITutorialManager _tutorialManager;

        /// <summary>
        /// Hint text from ShowHintMessage. Null means no hint, and the refresh shows the hint only
        /// while the tutorial manager reports InTutorial.
        /// </summary>
        private string _tutorialText;

        private bool _hideAdvisor;
        private bool _minimizeAdvisor;

        private Canvas _canvas;

        public string TutorialText
        {
            get { return _tutorialText; }
            set { _tutorialText = value; }
        }

        public override void OnAwake()
        {
            if (AdvisorTextContainerActive != null && AdvisorTextContainerActive.activeSelf)
            {
                AdvisorTextContainerActive.SetActive(false);
            }
        }

        protected override void Init()
        {
            base.Init();

            _tutorialManager = _serviceLocator.GetService<ITutorialManager>();
            _tutorialText = null;
            // The advisor starts minimized; a hint or MaximizeAdvisor expands it.
            _minimizeAdvisor = true;

            // This first refresh runs before _canvas is looked up below, so it leaves the sorting
            // order alone.
            RefreshAdvisorVisibility();
            // Subscribe to tutorial event
            AddSubscribtionForCleanup(_bus.Subscribe<ShowHintMessage>(OnShowHint));
            AddSubscribtionForCleanup(_bus.Subscribe<HideHintMessage>(OnHideHint));
            AddSubscribtionForCleanup(_bus.Subscribe<RefreshAdvisorMessage>(OnRefreshAdvisor));
            AddSubscribtionForCleanup(_bus.Subscribe<Navigate>(OnNavigate));
            AddSubscribtionForCleanup(_bus.Subscribe<ShowPopupMessage>(OnShowPopup));
            AddSubscribtionForCleanup(_bus.Subscribe<PopupClosedMessage>(OnPopupClosed));

            _canvas = GetComponent<Canvas>();
        }

        private void RefreshAdvisorVisibility()
        {
            var text = string.Empty;
            if (_canvas != null)
            {
                // The sorting order is reset to 3 on each refresh, so the raise to 6 below lasts
                // only while one of the listed steps is active.
                _canvas.sortingOrder = 3;
            }

            if (_tutorialManager.InTutorial && _tutorialText != null)
            {
                text = _tutorialText;
                
                if (_canvas != null)
                {
                    // In these three tutorial steps, the advisor canvas gets order 6 and is drawn
                    // above canvases with a lower order on the same sorting layer.
                    if (_tutorialManager.GetActiveTutorial().CurrentStep.StepID == "tutorial_016_05" 
                    || _tutorialManager.GetActiveTutorial().CurrentStep.StepID == "tutorial_017_07"
                    || _tutorialManager.GetActiveTutorial().CurrentStep.StepID == "tutorial_017_06")
                    {
                        _canvas.sortingOrder = 6;
                    }
                }
            }
            else if (AdvisorTextProvider != null)
            {
                // Provider text is used only when no tutorial hint applies; empty text hides both
                // containers below.
                text = AdvisorTextProvider.GetAdvisorText();
                AdvisorTextContainerActive.SetActive(!string.IsNullOrEmpty(text));

                AdvisorText.text = text;
            }

            AdvisorText.text = text;

            // Hidden wins over minimized. For example, a popup opened while the advisor is
            // minimized hides both containers, and when it closes the minimized container returns.
            if (string.IsNullOrEmpty(text) || _hideAdvisor)
            {
                AdvisorTextContainerActive.SetActive(false);
                AdvisorTextContainerMinimize.SetActive(false);
            }
            else if (_minimizeAdvisor)
            {
                AdvisorTextContainerActive.SetActive(false);
                AdvisorTextContainerMinimize.SetActive(true);
            }
            else
            {
                AdvisorTextContainerActive.SetActive(true);
                AdvisorTextContainerMinimize.SetActive(false);
            }
        }

        private void OnRefreshAdvisor(RefreshAdvisorMessage msg)
        {
            RefreshAdvisorVisibility();
        }

        private void OnShowPopup(ShowPopupMessage msg)
        {
            _openPopups++;
            _hideAdvisor = true;
            RefreshAdvisorVisibility();
        }

        private void OnPopupClosed(PopupClosedMessage msg)
        {
            _openPopups--;

            // While popups are still open, the advisor stays hidden; the last close calls
            // ShowAdvisor, which clears the hide flag.
            if (_openPopups <= 0)
            {
                ShowAdvisor();
            }
        }

        private void OnNavigate(Navigate msg)
        {
            if (msg.Action == NavigateAction.Hide)
            {
                HideAdvisor();
            }
            else
            {
                ShowAdvisor();
            }
        }

        public void MaximizeAdvisor()
        {
            _minimizeAdvisor = false;
            RefreshAdvisorVisibility();
        }

        public void MinimizeAdvisor()
        {
            _minimizeAdvisor = true;
            RefreshAdvisorVisibility();
        }

        public void HideAdvisor()
        {
            _hideAdvisor = true;
            RefreshAdvisorVisibility();
        }

        public void ShowAdvisor()
        {
            _hideAdvisor = false;

            if (_tutorialText != null)
            {
                AdvisorText.text = _tutorialText;
            }

            RefreshAdvisorVisibility();
        }

        private void OnShowHint(ShowHintMessage msg)
        {
            _tutorialText = msg.Config.Text;
            // A new hint always opens expanded, even if the user had minimized the advisor.
            _minimizeAdvisor = false;
            
            ShowAdvisor();
        }

        private void OnHideHint(HideHintMessage msg)
        {
            _tutorialText = null;
            RefreshAdvisorVisibility();
        }


        public void ToggleText()
        {
            var text = AdvisorTextProvider.GetAdvisorText();

            // Only non-empty provider text lets the panel toggle. It flips the expanded container
            // without touching the flags, so the next refresh can override it.
            if (AdvisorTextContainerActive != null && text != null && text != string.Empty)
            {
                AdvisorTextContainerActive.SetActive(!AdvisorTextContainerActive.activeInHierarchy);
                if (AdvisorTextContainerActive.activeInHierarchy)
                {
                    // When tutorial text is set, it wins over provider text, whether or not
                    // InTutorial is true.
                    if (_tutorialText == null)
                    {
                        AdvisorText.text = AdvisorTextProvider.GetAdvisorText();
                    }
                    else
                    {
                        AdvisorText.text = _tutorialText;
                    }
                }
            }
        }
    }
}
