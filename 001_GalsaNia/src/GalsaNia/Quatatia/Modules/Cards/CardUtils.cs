/*
 * Finds image names and animation frames for cards in the AnimationRepository, which is fetched
 * through the ServiceLocator when none is passed in. It also converts API strings to card enums.
 * GetSearchNameForCard builds a lookup name from the card's type and name, and
 * GetCardAnimationFrame and GetCardImage look that name up. GetSprite instead prefers names taken
 * from a factory template. Most lookups check HasImage first and return null when nothing is
 * found.
 */
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Trade;
using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.ValueObjects;
using System;
using UnityEngine;

namespace GalsaNia.Quatatia.Modules.Cards
{
    public static class CardUtils
    {
        /// <summary>
        /// The repository is resolved once here and passed on, so neither helper call has to query
        /// the locator again.
        /// </summary>
        public static SetAnimationFrame GetCardAnimationFrame(ICard card, bool isPreview, AnimationRepository animationRepository = null)
        {
            if (animationRepository == null)
            {
                animationRepository = ServiceLocator.Instance.GetService<AnimationRepository>();
            }

            string imageIdentifier = GetSearchNameForCard(card, isPreview, animationRepository);
            return GetCardAnimationFrame(imageIdentifier, animationRepository);
        }

        /// <summary>
        /// Returns null when the repository has no image under the name, rather than calling
        /// GetImage for it.
        /// </summary>
        public static SetAnimationFrame GetCardAnimationFrame(string searchName, AnimationRepository animationRepository = null)
        {
            SetAnimationFrame cardAnimationFrame = null;

            if (animationRepository == null)
            {
                animationRepository = ServiceLocator.Instance.GetService<AnimationRepository>();
            }

            if (animationRepository.HasImage(searchName))
            {
                cardAnimationFrame = animationRepository.GetImage(searchName);
            }

            return cardAnimationFrame;
        }

        public static Sprite GetCardImage(ICard card)
        {
            Sprite cardSprite = null;
            SetAnimationFrame cardAnimationFrame = null;

            var animationRepository = ServiceLocator.Instance.GetService<AnimationRepository>();
            cardAnimationFrame = GetCardAnimationFrame(card, false, animationRepository);
            cardSprite = cardAnimationFrame != null ? cardAnimationFrame.Sprite : null;
            return cardSprite;
        }

        /// <summary>
        /// Example: a non-preview Plant named rose gets the candidate rose_card and the frame name
        /// 100Percent.rose_0. If the repository has rose_card, that is returned. Otherwise
        /// 100Percent.rose_0 is returned, or the question-mark icon if the card is a VORandomCard.
        /// </summary>
        public static string GetSearchNameForCard(ICard card, bool isPreview, AnimationRepository animationRepository = null)
        {
            if (animationRepository == null)
            {
                animationRepository = ServiceLocator.Instance.GetService<AnimationRepository>();
            }

            // redeemCardId.Value throws when a Part card has no redeem id. From here on, the
            // redeemed card's name and type decide the result.
            if (card.type == CardType.Part)
            {
                // Use search name of redeemed card instead
                card = ServiceLocator.Instance.GetService<ICardManager>().GetCard(card.redeemCardId.Value);
            }

            string searchName = card.name;
            string cardSearchImage = null;

            switch (card.type)
            {
                case CardType.Plant:
                    // In preview mode plants get no card-image candidate, so only the random-card
                    // icon can replace the frame name.
                    if (!isPreview)
                    {
                        cardSearchImage = searchName + "_card";
                    }
                    searchName = "100Percent." + searchName + "_0";
                    break;
                case CardType.Animal:
                    searchName += "_f_card";
                    break;
                case CardType.Enclosure_Object:
                case CardType.Decoration:
                    cardSearchImage = searchName + "_card";
                    searchName = "base." + searchName + "_0";
                    break;
                case CardType.Landmark:
                    searchName = "ready." + searchName;
                    break;
                default:
                    searchName = searchName + "_card";
                    break;
            }

            // Only Plant outside preview, Enclosure_Object and Decoration set a candidate. The
            // candidate wins when the repository has it; failing that, a random card falls back to
            // the question-mark icon.
            if (cardSearchImage != null && animationRepository.HasImage(cardSearchImage))
            {
                searchName = cardSearchImage;
            }
            else if (card is VORandomCard)
            {
                // unknown cards
                searchName = "icon_card_questionmark";
            }

            return searchName;
        }

        /// <summary>
        /// Male animals use the _m_card image and every other gender uses _f_card. Returns null
        /// when the repository lacks that image.
        /// </summary>
        public static SetAnimationFrame GetAnimalImage(AnimalDataProvider animalData)
        {
            ICardManager cardManager = ServiceLocator.Instance.GetService<ICardManager>();
            ICard card = cardManager.GetCard(animalData.CardId);

            string animalName = card.name;
            AnimationRepository animationRepository = ServiceLocator.Instance.GetService<AnimationRepository>();
            SetAnimationFrame cardAnimationFrame = null;

            if (animalData.Gender == AnimalGender.MALE)
            {
                animalName = animalName + "_m_card";
            }
            else
            {
                animalName = animalName + "_f_card";
            }
                
            if (animationRepository.HasImage(animalName))
            {
                cardAnimationFrame = animationRepository.GetImage(animalName);
            }

            return cardAnimationFrame;
        }

        public static SetAnimationFrame GetCardImageSprite(ICard card)
        {
            string suffix = "_card";

            return GetSprite(card, suffix);
        }

        /// <summary>
        /// The closeup is looked up without the factory image fallback. If it is missing, the full
        /// card-image lookup runs, and that one includes the fallback.
        /// </summary>
        public static SetAnimationFrame GetContextMenuImageSprite(ICard card)
        {
            string suffix = "_closeup";
            var result = GetSprite(card, suffix, false);

            if (result == null)
            {
                return GetCardImageSprite(card);
            }

            return result;
        }

        /// <summary>
        /// Returns null until the player's park manager is initialized. Cards with a factory,
        /// except those whose name starts with ground_path, try the template's game_object_type
        /// plus the suffix, then, if allowed, the factory's card image name. All other cards try
        /// the name plus the suffix, then the name plus _f plus the suffix.
        /// </summary>
        private static SetAnimationFrame GetSprite(ICard card, string suffix, bool includeFactories = true)
        {
            SetAnimationFrame result = null;
            var instanceManager = ServiceLocator.Instance.GetService<IInstanceManager>();
            var manager = instanceManager.Own.ParkManager;

            if (!manager.IsInitialized)
                return null;

            var factory = ServiceLocator.Instance.GetService<IFactoryManager>().GetFactoryByCard(card);
            var repo = ServiceLocator.Instance.GetService<AnimationRepository>();

            if (factory != null && !card.name.StartsWith("ground_path"))
            {
                var template = factory.GetTemplateByCardID(card.Id);

                if (template != null)
                {
                    string resource = template.game_object_type + suffix;

                    if (repo.HasImage(resource))
                    {
                        result = repo.GetImage(resource);
                    }
                    else if (includeFactories)
                    {
                        resource = factory.GetCardImageName(card.Id);

                        if (resource != null && repo.HasImage(resource))
                        {
                            result = repo.GetImage(resource);
                        }
                    }
                }
            }
            else
            {
                string noFemale = card.name + suffix;
                string female = card.name + "_f" + suffix;

                if (repo.HasImage(noFemale))
                {
                    result = repo.GetImage(noFemale);
                }
                else if (female != noFemale && repo.HasImage(female))
                {
                    result = repo.GetImage(female);
                }
            }

            if (result == null && card is VORandomCard)
            {
                result = repo.GetImage("icon_card_questionmark");
            }

            return result;
        }

        public static CardRarity ConvertToRarity(string aString)
        {
            return GalsaNia.Core.Util.EnumConverter<CardRarity>.Convert(aString, true);
        }


        /// <summary>
        /// Each underscore-separated part gets an upper-case first letter before the enum
        /// conversion, so enclosure_object becomes Enclosure_Object. An empty part, as in an empty
        /// string or a double underscore, makes s[0] throw.
        /// </summary>
        public static CardType ConvertToCardType(string aString)
        {
            // this is a very special case because API returns some weird type determination
            String[] splitted = aString.Split(new char[] { '_' });
            for (int i = 0; i < splitted.Length; i++)
            {
                string s = splitted[i];
                splitted[i] = Char.ToUpper(s[0]) + s.Substring(1);
            }
            aString = String.Join("_", splitted);

            return GalsaNia.Core.Util.EnumConverter<CardType>.Convert(aString, false);
        }
    }
}
