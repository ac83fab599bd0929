/*
 * Exposes the park's paid instant actions as remote calls: finishing a building, finishing one
 * plant or several, harvesting several plants, and finishing an animal. Every method follows one
 * pattern. It builds an UpJsonCall typed to its response class and named by a remote method
 * string, then passes its id or id array together with both callbacks. No method returns a result;
 * the outcome reaches the caller only through resultCallback or errorCallback.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Park.Plants;
using GalsaNia.Quatatia.WebServices;
using System;

namespace GalsaNia.Quatatia.Park.Payment
{
    public class ParkPaymentService : BaseService
    {
		/// <summary>
		/// The remoting instance and the name "Payment" go to BaseService, and every call below is
		/// created with this service as its owner.
		/// </summary>
		public ParkPaymentService(IRemoteServices remoting) : base(remoting, "Payment")
		{
		}

        #region Buildings
        public void FinishBuilding(int buildingInstanceId,
            Action<FinishBuildingResponse> resultCallback, Action<WebError> errorCallback)
        {
            var call = new UpJsonCall<FinishBuildingResponse>(this, "finishBuilding");
            call.Call(resultCallback, errorCallback, buildingInstanceId);
        }
        #endregion

        #region Plants
        public void HarvestAllPlants(int[] ids,
            Action<HarvestAllPlantsResponse> resultCallback, Action<WebError> errorCallback)
        {
            var call = new UpJsonCall<HarvestAllPlantsResponse>(this, "harvestAllPlants");
            call.Call(resultCallback, errorCallback, ids);
        }

        public void FinishAllPlants(int[] ids,
            Action<FinishAllPlantsResponse> resultCallback, Action<WebError> errorCallback)
        {
            var call = new UpJsonCall<FinishAllPlantsResponse>(this, "finishAllPlants");
            call.Call(resultCallback, errorCallback, ids);
        }

        public void FinishPlant(int plantId,
            Action<FinishPlantResponse> resultCallback, Action<WebError> errorCallback)
        {
            var call = new UpJsonCall<FinishPlantResponse>(this, "finishPlant");
            call.Call(resultCallback, errorCallback, plantId);
        }
        #endregion

        #region Animals
        public void FinishAnimal(int animalId,
            Action<FinishAnimalResponse> resultCallback, Action<WebError> errorCallback)
        {
            var call = new UpJsonCall<FinishAnimalResponse>(this, "finishAnimal");
            call.Call(resultCallback, errorCallback, animalId);
        }
        #endregion
    }
}
