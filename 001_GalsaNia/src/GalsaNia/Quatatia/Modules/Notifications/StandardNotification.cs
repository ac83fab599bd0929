/*
 * Fills a notification view from a StandardNotificationData. ProcessData copies the close
 * callback, title, content and optional subtitle. It then shows at most one of a card or an icon,
 * with the card taking precedence. It chooses which price container to use and passes
 * AdditionalData to a list provider that binds each entry through SetMoreContent. InternalClose
 * deregisters the buttons and then closes either through IsOpen or by calling cleanUp at once.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Core.Utils;
using GalsaNia.Quatatia.Modules.Cards;
using UnityEngine;
using UnityEngine.UI;
using GalsaNia.Quatatia.Helper;
using System.Collections;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;

namespace GalsaNia.Quatatia.Modules.Notifications {

  public class StandardNotification : AbstractNotification<StandardNotificationData> {

    public Image Icon;
    public CardImage Card;
    public Text TextLabel;
    public Text TitleLabel;
    public Text SubTitle;
    public PriceDisplayConfig PriceDisplayContainer;
    public PriceDisplayConfig PriceExchangeDisplayContainer;
    public ListConfig MoreContent;
    public GameObject UpgradeIcon;

    /// <summary>
    /// Created lazily on the first ProcessData call and reused for every later notification shown
    /// in this view.
    /// </summary>
    private ListProvider<PopupDisplayData, PopupDisplayViewModel> _moreContentProvider;

    private StandardNotificationData _data;
    public Animator animator;

    protected override void ProcessData(StandardNotificationData data) {
      if (_moreContentProvider == null) {
        _moreContentProvider = new ListProvider<PopupDisplayData, PopupDisplayViewModel>(MoreContent) {
          UpdateDelegate = SetMoreContent
        };
      }
      _data = data;
      // Copies the data's close callback into the inherited field.
      _onClose = _data.OnClose;

      TitleLabel.text = _data.Title;
      TextLabel.text = _data.Content;
      if (SubTitle != null && !String.IsNullOrEmpty(_data.SubTitle)) {
        SubTitle.text = _data.SubTitle;
        SubTitle.gameObject.SetActive(true);
      }
      else if (SubTitle != null) {
        SubTitle.gameObject.SetActive(false);
      }

      // Both image slots are hidden first so a reused view does not keep the previous
      // notification's image; the branch below turns at most one back on.
      if (Icon != null) {
        Icon.gameObject.SetActive(false);
      }
      if (Card != null) {
        Card.gameObject.SetActive(false);
      }
      // This only logs a warning; when neither a card nor an icon name is given, both slots stay
      // hidden.
      if ((Icon != null || Card != null) && data.Card == null && string.IsNullOrEmpty(data.Icon)) {
        GalsaNia.Core.Utils.Logger.Log("[Popup] No icon or card was set! Displaying default icon!", LogLevel.WARN);

      }
      if (Card != null && data.Card != null) {

        if (UpgradeIcon != null) {
          UpgradeIcon.SetActive(data.ShowUpgradeIcon);
        }

        Card.gameObject.SetActive(true);
        // The coroutine is started on Bootstrap.Instance, so it runs on that object rather than on
        // this view.
        Bootstrap.Instance.StartCoroutine(SetCardImage(data));

      }
      else if (Icon != null && !string.IsNullOrEmpty(data.Icon)) {
        Icon.gameObject.SetActive(true);
        Icon.sprite = IconUtils.GetIcon(_data.Icon);
      }

      // The exchange container is filled only when both prices are set; otherwise its Price is
      // cleared, but the container is not hidden.
      if (PriceExchangeDisplayContainer != null && _data.Price != null && _data.ExchangePrice != null) {
        PriceExchangeDisplayContainer.Price = _data.Price;
        PriceExchangeDisplayContainer.Price_2 = _data.ExchangePrice;
      }
      else if (PriceExchangeDisplayContainer != null) {
        PriceExchangeDisplayContainer.Price = null;
      }
      // Example: with Price set and ExchangePrice null, this container is shown with Price; with
      // both set, the exchange container takes them and this one is hidden.
      if (PriceDisplayContainer != null && _data.Price != null && _data.ExchangePrice == null) {
        PriceDisplayContainer.gameObject.SetActive(true);
        PriceDisplayContainer.Price = _data.Price;
      }
      else if (PriceDisplayContainer != null) {
        PriceDisplayContainer.gameObject.SetActive(false);
        PriceDisplayContainer.Price = null;
      }

      // A null list is replaced on the data object itself, so the provider always receives a list,
      // which may be empty.
      if (_data.AdditionalData == null) {
        _data.AdditionalData = new List<PopupDisplayData>();
      }
      _moreContentProvider.UpdateData(_data.AdditionalData);

    }
    private void SetMoreContent(PopupDisplayViewModel vm, PopupDisplayData data) {
      vm.Data = data;
    }
    /// <summary>
    /// Waits through three end-of-frame yields before assigning the card.
    /// </summary>
    IEnumerator SetCardImage(StandardNotificationData data) {
      int i = 0;
      while (i < 3) {
        yield return new WaitForEndOfFrame();
        i++;
      }
      Card.Card = data.Card;
      yield return null;
    }

    protected override void InternalClose() {
      foreach (NotificationButton button in _buttons) {
        button.Deregister();
      }

      // With an animator present and DoNotAnimateOnClose false, closing goes through IsOpen =
      // false; in every other case cleanUp is called directly.
      if (!!_animator && !_data.DoNotAnimateOnClose) {
        IsOpen = false;
      }
      else {
        cleanUp();
      }
    }
  }

  public class StandardNotificationData : INotificationData {

    public const string ICON_ERROR = "b_animals_n";
    public string Title { get; set; }
    public string Content { get; set; }
    public string SubTitle { get; set; }
    public string Icon { get; set; }
    public PopupPriority Priority { get; set; }
    public bool ShowInForeignPark { get; set; }

    public ICard Card { get; set; }
    public GalsaNia.Quatatia.Payment.IPrice Price { get; set; }
    public GalsaNia.Quatatia.Payment.IPrice ExchangePrice { get; set; }

    public string IconOverlay { get; set; }
    public int FixedImageHeight { get; set; }
    public float FixedImageAspect { get; set; }
    public List<PopupDisplayData> AdditionalData { get; set; }
    public bool Minimizeable { get; set; }
    public NotificationDelegate OnClose { get; set; }
    public bool DoNotAnimateOnClose { get; set; }
    public bool ShowUpgradeIcon { get; set; }

  }

}
