/*
 * A plain data holder with only public fields and no behavior. StartDataManager receives one when
 * the getStartData call completes, caches it and publishes it inside a StartDataMessage. Any field
 * left unset stays at its default, which is null for every reference field and 0 for the message
 * count, so readers should check a field before using it.
 */
using System;
using System.Collections.Generic;
using GalsaNia.Quatatia.Modules.Achievements.DataTransfer;
using GalsaNia.Quatatia.Modules.Achievements;
using GalsaNia.Quatatia.Modules.Booster.DataTransfer;
using GalsaNia.Quatatia.Modules.Breeding;
using GalsaNia.Quatatia.Modules.Cards.DataTransfer;
using GalsaNia.Quatatia.Modules.CardParts.DataTransfer;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Items.Production;
using GalsaNia.Quatatia.Modules.Employees;
using GalsaNia.Quatatia.Modules.Market;
using GalsaNia.Quatatia.Modules.Customers;
using Galsania.Quatatia.Modules.Merchant.ValueObjects;
using GalsaNia.Quatatia.Modules.Notifications.DataTransfer;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Modules.StoryTasks.DataTransfer;
using GalsaNia.Quatatia.Modules.Tasks.DataTransfer;
using GalsaNia.Quatatia.Modules.Tutorial;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.User.DataTransfer;
using GalsaNia.Quatatia.WebServices;
using GalsaNia.Quatatia.WebServices.DataTransfer;

namespace Galsania.Quatatia.Modules.StartData.DataTransfer
{
	public class GetStartDataResponse
	{
		 public GetUserAchievementsResponse Achievements_getUserAchievementsAndProgress; 
		 public List<VOAchievement> Achievements_getAchievements; 
		 public GetBoosterCountResponse Booster_getBoosterCount; 
		 public List<VOBreedingProcess> Breeding_getBreedings; 
		 public GetEmployeeDataResponse Employees_getEmployeeData; 
		 /// <summary>
		 /// This is a value type, so it cannot show that the count is missing; an unset count reads
		 /// as 0.
		 /// </summary>
		 public Int32 Friends_getUnreadMessageCount; 
		 public GetForeignParkStateResponse Park_getForeignParkState; 
		 public GetCompleteParkOfUserResponse Park_getCompleteParkOfUser; 
		 public GetBuyOptionsResponse Payment_getBuyOptions; 
		 public GetLibraryCardsResponse Shop_getLibraryCards; 
		 public VOPrice Shop_getUnlockCardPrice; 
		 public GetCardPartsResponse Trade_getCardParts; 
		 public GetTasksResponse Tasks_getTasks; 
		 public GetStoryTasksInfoResponse Tasks_getStoryTasksInfo; 
		 public List<UserTaskAndProgress> Tasks_UserTasksAndProgress; 
		 /// <summary>
		 /// Maps string keys to float values; a missing key must be checked with TryGetValue or
		 /// ContainsKey to avoid an exception.
		 /// </summary>
		 public Dictionary<String, Single> User_getStatistics; 
		 public GetAccountSettingsResponse User_getAccountSettings; 
		 public Balance User_getBalance; 
		 public List<AnimalAction> User_getAnimalActions; 
		 public GetLevelInfoResponse User_getLevelInfo; 
		 public List<TutorialProgress> User_getTutorialProgress; 
		 public GetNotificationsResponse User_getNotifications; 
		 /// <summary>
		 /// This field and Market_getMarketSlots are arrays while the others are lists, so readers
		 /// use Length here instead of Count.
		 /// </summary>
		 public VOProductTemplate[] Products_getProducts;
		 public WarehouseData Products_getWarehouse; 
		 public List<ProductAction> Products_getProductActions;  
		 public List<VOProductConversion> Production_getProductConversions;
		 public List<VOProductionSlot> Production_getProductionSlots;
		 public List<VOMerchantTaskSlot> Merchant_getMerchantTaskSlots;
		 public VOMarketShelf[] Market_getMarketSlots;
         public List<VOCustomerTaskSlot> Customer_getCustomerTaskSlots;
    }
}
