/*
 * Card object representing a random part of a given rarity, used as the requested item of a trade
 * instead of a specific card. It implements ICard only in part. Identity, rarity, type, card
 * infos, translation and description work, and a few members return fixed values. The remaining
 * members throw NotImplementedException. Translation and description are built lazily from
 * localization keys and cached. Binary serialization goes through ISerializable, which writes and
 * reads seven named values.
 */
using System;
using GalsaNia.Quatatia.CardParts;
using GalsaNia.Quatatia.Modules.Cards;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Services;

namespace GalsaNia.Quatatia.Modules.Trade
{
	[Serializable]
	[JsonObject]
    public partial class VORandomCard : ISerializable, ICard, ITradable
    {
        public VORandomCard(){}

		/// <summary>
		/// Deserialization constructor: the keys read here must match those written in
		/// GetObjectData. parts and redeemCardId are not among them, so they stay null.
		/// </summary>
		public VORandomCard(SerializationInfo info, StreamingContext ctxt)
		{
		  Id = (int)info.GetValue("Id", typeof(int));
		  name = (string)info.GetValue("name", typeof(string));
		  rarity = (CardRarity?)info.GetValue("rarity", typeof(CardRarity?));
		  type = (CardType)info.GetValue("type", typeof(CardType));
		  
		  Translation = (string)info.GetValue("Translation", typeof(string));
		  Description = (string)info.GetValue("Description", typeof(string));
		  _cardInfos = (List<ICardInfo>) info.GetValue("cardInfos", typeof(List<ICardInfo>));
		}

		/// <summary>
		/// Sets Id to -1 and type to Part and adds no card infos. If rarity is null here,
		/// Description throws later when it reads rarity.Value.
		/// </summary>
		public VORandomCard(string name, CardRarity? rarity)
		{
			Id = -1;
			this.name = name;
			this.rarity = rarity;
			type = CardType.Part;
		}

		/// <summary>
		/// Explicit ICard implementation: reading or writing rarity through an ICard reference
		/// throws. The public rarity property below works only through a VORandomCard reference.
		/// </summary>
		CardRarity? ICard.rarity
		{
			get {throw new NotImplementedException();}
			set {throw new NotImplementedException();}
		}

		#region ICardInfo

		/// <summary>
		/// Filled only by AddCardInfo or by deserialization. The generic lookups below filter it by
		/// type.
		/// </summary>
		private List<ICardInfo> _cardInfos = new List<ICardInfo>();

		public IEnumerable<T> GetCardInfos<T>() where T : ICardInfo
		{
			return _cardInfos.OfType<T>();
		}

		public bool HasCardInfo<T>() where T : ICardInfo
		{
			return GetCardInfos<T>().Any();
		}

		public T GetCardInfo<T>() where T : ICardInfo
		{
			// Returns the first info of type T, or the default (null for reference types) when
			// there is none.
			return GetCardInfos<T>().FirstOrDefault();
		}

		public IEnumerable<ICardInfo> GetCardInfos()
		{
			// Returns the list itself, not a copy.
			return _cardInfos;
		}

		public void AddCardInfo(ICardInfo cardInfo)
		{
			_cardInfos.Add(cardInfo);
		}
		#endregion

		#region ICard

		public int Id { get; set; }
		public string name { get; set; }
        public CardRarity? rarity { get; set; }
        public CardType type { get; set; }
		public int? parts { get; set; }
		public int? redeemCardId { get; set; }
		
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("Id", Id);
			info.AddValue("name", name);
			info.AddValue("rarity", rarity);
			info.AddValue("type", type);
			info.AddValue("Translation", Translation);
			info.AddValue("Description", Description);
			info.AddValue("cardInfos", _cardInfos);
		}

		private string translation;
		public string Translation
		{
			get
			{
				// Cached only when non-null, so a null result from Loca.Get is looked up again on
				// the next read.
				if (translation == null)
				{
					// Example: the name "gear" looks up "gear_name". If a CardPartInfo is present,
					// that text is then put into the "name" slot of the "part_name" string.
					translation = Loca.Get(name + "_name");

					if (HasCardInfo<CardPartInfo>())
					{
						translation = Loca.Get("part_name", "name", translation);
					}
				}
				return translation;
			}
			set
			{
				translation = value;
			}
		}

		private string description;
		public string Description
		{
			get
			{
				if (description == null)
				{
					// Rarity is inserted as its integer value, e.g. an enum value of 2 becomes
					// "2". Throws InvalidOperationException when rarity is null.
					description = Loca.Get("random_part_description", "rarity", ((int) rarity.Value).ToString());
				}
				return description;
			}
			set
			{
				description = value;
			}
		}

		#region not supported

		public int category
		{
		    get { throw new NotImplementedException(); }
		    set { throw new NotImplementedException(); }
		}

		public int stack_size
		{
		    get { throw new NotImplementedException();}
		    set { throw new NotImplementedException();}
		}

		public int max_stock_amount
		{
		    get { throw new NotImplementedException();}
		    set { throw new NotImplementedException();}
		}

		public int placement_xp
		{
		    get { throw new NotImplementedException();}
		    set { throw new NotImplementedException();}
		}
		

		/// <summary>
		/// Always null; this card has no price.
		/// </summary>
		public IPrice Price
		{
		    get { return null; }
		}

		/// <summary>
		/// Always one; setting the count throws.
		/// </summary>
		public int Count
		{
			get { return 1; }
			set { throw new NotImplementedException(); }
		}

		public int LastAction
		{
		    get { throw new NotImplementedException(); }
		    set { throw new NotImplementedException(); }
		}

		public int ReleaseXp
		{
		    get { throw new NotImplementedException(); }
		}

		public string Dimension
		{
		    get { throw new NotImplementedException(); }
		    set { throw new NotImplementedException(); }
		}

		public string FreeSpace
		{
		    get { throw new NotImplementedException(); }
		    set { throw new NotImplementedException(); }
		}

		public bool unique
		{
		    get { return false; }
		    set { throw new NotImplementedException(); }
		}

		public bool in_shop
		{
		    get { return false; }
		    set { throw new NotImplementedException(); }
		}

		/// <summary>
		/// in_trade reports true, while unique, in_shop and ManuallyUnlocked report false. All four
		/// setters throw.
		/// </summary>
		public bool in_trade
		{
		    get { return true; } 
		    set { throw new NotImplementedException(); }
		}

		public bool ManuallyUnlocked
		{
		    get {return false;}
		    set { throw new NotImplementedException(); }
		}
		
		public void Update(ICard card)
		{
		    throw new NotImplementedException();
		}

		public void FullyUpdate(ICard card)
		{
		    throw new NotImplementedException();
		}

		public void UpdateUserHasCardInfos(UserHasCardData data)
		{   
		    throw new NotImplementedException();
		}

		public int max_build_amount
		{
		    get { return 0; }
		    set { throw new NotImplementedException(); }
		}

		#endregion

		#endregion
    }
}
