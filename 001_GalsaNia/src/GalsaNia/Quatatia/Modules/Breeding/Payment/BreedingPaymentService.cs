/*
 * Client for the remote "Payment" service with two JSON calls. "breed" takes the male animal
 * instance id and then the female one; "buyBreedingFodder" takes a breeding id. Arguments travel
 * as a positional array, so their order matters.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.Breeding.Payment
{
	public class BreedingPaymentService : BaseService
	{

		public BreedingPaymentService(IRemoteServices remoting)
			: base(remoting, "Payment")
		{
		}

		public void Breed(int maleAnimalInstanceId, int femaleAnimalInstanceId, System.Action<StartBreedingResponse> resultCallback, System.Action<WebError> errorCallback)
		{
			UpJsonCall<StartBreedingResponse> jsonCall = new UpJsonCall<StartBreedingResponse>(this, "breed");
			jsonCall.Call(resultCallback, errorCallback, new object[] { maleAnimalInstanceId, femaleAnimalInstanceId });
		}

        public void BuyFodder(int breedingId, System.Action<BuyBreedingFodderResponse> resultCallback, System.Action<WebError> errorCallback)
        {
            UpJsonCall<BuyBreedingFodderResponse> jsonCall = new UpJsonCall<BuyBreedingFodderResponse>(this, "buyBreedingFodder");
            jsonCall.Call(resultCallback, errorCallback, new object[] { breedingId });
        }

	}
}
