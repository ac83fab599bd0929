/*
 * Sends card requests to the remote Shop service. The constructor creates one UpJsonCall per
 * action. Each public method asks RemoteServices for a new message, has the matching call object
 * fill in the action's arguments, and queues the message. No method returns a reply. The call
 * objects are public fields, so code outside this class can reach them directly.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Cards.DataTransfer;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.Cards
{
    public class CardService : BaseService
    {
        /// <summary>
        /// The action methods depend on these call objects, because each method uses its call both
        /// to prepare and to queue the message.
        /// </summary>
        public CardService(IRemoteServices remoting) : base(remoting, "Shop")
        {
            getAllCards = new UpJsonCall<GetAllCardsResponse>(this, "getAllCards");
            getLibraryCards = new UpJsonCall<GetLibraryCardsResponse>(this, "getLibraryCards");
            sellCard = new UpJsonCall<SellCardResponse>(this, "sellCard");
			releaseCard = new UpJsonCall<ReleaseCardResponse>(this, "releaseCard");
            getUnlockCardPrice = new UpJsonCall<VOPrice>(this, "getUnlockCardPrice");
            trashCard = new UpJsonCall<TrashCardResponse>(this, "trashCard");
        }

        #region actions
		
		public UpJsonCall<GetAllCardsResponse> getAllCards;
        public UpJsonCall<GetLibraryCardsResponse> getLibraryCards;
        public UpJsonCall<SellCardResponse> sellCard;
        public UpJsonCall<ReleaseCardResponse> releaseCard;
        public UpJsonCall<VOPrice> getUnlockCardPrice;
        public UpJsonCall<TrashCardResponse> trashCard;
        
        public virtual void GetAllCards()
        {
            WebMessage msg = RemoteServices.CreateMessage();

            getAllCards.PrepareMessage(msg);

            RemoteServices.QueueMessage(getAllCards, msg);
        }

        public virtual void GetLibraryCards()
        {
            WebMessage msg = RemoteServices.CreateMessage();

            getLibraryCards.PrepareMessage(msg);

            RemoteServices.QueueMessage(getLibraryCards, msg);
        }

        public void SellCard(ICard card, int amount)
        {
            WebMessage msg = RemoteServices.CreateMessage();

            // The amount is sent with the card id. SellCard and ReleaseCard send the same pair to
            // different actions.
            sellCard.PrepareMessage(msg, card.Id, amount);

            RemoteServices.QueueMessage(sellCard, msg);
        }

        public void ReleaseCard(ICard card, int amount)
        {
            WebMessage msg = RemoteServices.CreateMessage();
            
            releaseCard.PrepareMessage(msg, card.Id, amount);

            RemoteServices.QueueMessage(releaseCard, msg);
        }

        public void GetUnlockCardPrice()
        {
            WebMessage msg = RemoteServices.CreateMessage();

            getUnlockCardPrice.PrepareMessage(msg);

            RemoteServices.QueueMessage(getUnlockCardPrice, msg);
        }

        public void TrashCard(ICard card)
        {
            WebMessage msg = RemoteServices.CreateMessage();

            // Unlike SellCard and ReleaseCard, this takes no amount from the caller and sends the
            // card's current Count instead.
            trashCard.PrepareMessage(msg, card.Id, card.Count);

            RemoteServices.QueueMessage(trashCard, msg);
        }

        #endregion
    }
}
