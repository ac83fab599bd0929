/*
 * Shows the rewards granted when a season event has ended. ProcessData fills the title and summary
 * text, destroys items spawned by an earlier call and spawns a card view for each card reward and
 * a booster image for each booster reward under ParentObject. Close runs the stored close
 * callback, reports the notification id as fetched to the backend notification manager and closes
 * the current popup; OnClose is the parameterless hook for buttons.
 */
using System.Collections.Generic;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Booster;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Notifications;
using GalsaNia.Quatatia.Modules.Notifications.Scripts;
using GalsaNia.Quatatia.Modules.Rewards;
using GalsaNia.Quatatia.Services;
using UnityEngine;
using UnityEngine.UI;

public class SeasonEventFinishedNotification : BackendNotification <SeasonEventFinishedNotificationData>
{
	public Texture2D[] BoosterImages;
    public Transform BoosterPrefab;
    public Transform CardPrefab;
    public GameObject ParentObject;
    public Text Title;
    private List<Transform> contentList;
    private SeasonEventFinishedNotificationData notificationData;
    public Text UpperText;

    public override void Close()
    {
        if (_onClose != null)
        {
            _onClose(this);
        }

        ServiceLocator.Instance.GetService<IBackendNotificationManager>().SetNotificationFetched(notificationData.NotificationId);
        Manager.CloseCurrentPopup();
    }

    public void OnClose()
    {
        Close();
    }

    /// <summary>
    /// The data is stored before the base call because Close later needs its NotificationId.
    /// </summary>
    protected override void ProcessData(SeasonEventFinishedNotificationData data)
    {
        notificationData = data;
        base.ProcessData(data);
        Title.text = data.Title;
        // Keys are built from the data, e.g. EventName "winter" reads "season_winter_title" and
        // Currency "gold" reads "currency_gold".
        UpperText.text = Loca.Get("season_event_finished").Replace("%%event%%", Loca.Get("season_" + data.EventName + "_title")).Replace("%%currency%%", Loca.Get("currency_" + data.Currency)).Replace("%%amount%%", data.EventProgress.ToString());

        // The list is created on first use and emptied on later calls, so repeated ProcessData
        // calls do not stack rewards.
        if (contentList != null)
        {
            for (int i = 0; i < contentList.Count; i++)
            {
                Destroy(contentList[i].gameObject);
            }
            contentList.Clear();
        }
        else
        {
            contentList = new List<Transform>();
        }

        foreach (var reward in data.Rewards)
        {
            switch (reward.Type)
            {
                case RewardType.Card:
                    var spawnedCard = Instantiate(CardPrefab);
                    spawnedCard.SetParent(ParentObject.transform);
                    spawnedCard.localScale = Vector3.one;
                    spawnedCard.localPosition = Vector3.zero;
                    contentList.Add(spawnedCard);

                    var card = ServiceLocator.Instance.GetService<ICardManager>().GetCard(reward.Value);
                    var boosterCardViewModel = spawnedCard.GetComponent<BoosterCardViewModel>();
                    // Sets up the card view as an already revealed card with no parts or rarity;
                    // the revealed-state object is switched on and its reference cleared before
                    // Refresh redraws the view.
                    boosterCardViewModel.Revealing = true;
                    boosterCardViewModel.Parts = null;
                    boosterCardViewModel.Rarity = null;
                    boosterCardViewModel.Card = card;
                    (boosterCardViewModel.Card as VOBoosterCard).Revealed = true;
                    boosterCardViewModel.RevealedState.gameObject.SetActive(true);
                    boosterCardViewModel.RevealedState = null;
                    boosterCardViewModel.Refresh();
                    break;
                case RewardType.Booster:
                    var spawnedBooster = Instantiate(BoosterPrefab);
                    spawnedBooster.SetParent(ParentObject.transform);
                    spawnedBooster.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    spawnedBooster.localPosition = Vector3.zero;
                    // Booster values are 1-based like in the choice popup, so value 1 uses the
                    // first texture.
                    var boosterTexture = BoosterImages[reward.Value - 1];
                    spawnedBooster.GetChild(0).GetComponent<Image>().sprite = Sprite.Create(boosterTexture, new Rect(0f, 0f, boosterTexture.width, boosterTexture.height), new Vector2(0.5f, 0.5f));
                    contentList.Add(spawnedBooster);
                    break;
            }
        }
    }
}
