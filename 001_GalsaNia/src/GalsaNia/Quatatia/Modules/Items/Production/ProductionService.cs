/*
 * Wraps the server's "products" remote service. Each public method creates a web message, adds the
 * call's arguments in order and queues it on the remote services. Results come back only through
 * the matching UpJsonCall object's OnComplete and OnError events, which ProductionManager
 * subscribes to.
 */
using System.Collections.Generic;
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.Modules.Items.Production.DataTransfer;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.WebServices;

namespace GalsaNia.Quatatia.Modules.Items.Production
{
    public class ProductionService : BaseService
    {
        /// <summary>
        /// Returns raw JTokens instead of typed slots, and ProductionManager merges them field by
        /// field into its existing slot objects.
        /// </summary>
        public UpJsonCall<List<JToken>> getProductionSlotsForBuilding;
        public UpJsonCall<List<VOProductConversion>> getProductConversions;
        public UpJsonCall<List<VOProductionSlot>> getProductionSlots;
        public UpJsonCall<StartProductionResponse> startProduction;
        public UpJsonCall<CollectProductsResponse> collectProducts;

        public ProductionService(IRemoteServices remoting)
            : base(remoting, "products")
        {
            // Each string names the remote method that its call object invokes within the
            // "products" service.
            this.getProductionSlotsForBuilding = new UpJsonCall<List<JToken>>(this, "getProductionSlotsForBuilding");
            this.getProductConversions = new UpJsonCall<List<VOProductConversion>>(this, "getProductConversions");
            this.getProductionSlots = new UpJsonCall<List<VOProductionSlot>>(this, "getProductionSlots");
            this.startProduction = new UpJsonCall<StartProductionResponse>(this, "startProduction");
            this.collectProducts = new UpJsonCall<CollectProductsResponse>(this, "collectProducts");
        }

        public void GetProductionSlotsForBuilding(int buildingInstanceId)
        {
            WebMessage msg = RemoteServices.CreateMessage();
            this.getProductionSlotsForBuilding.PrepareMessage(msg, new object[] { buildingInstanceId });
            this.RemoteServices.QueueMessage(this.getProductionSlotsForBuilding, msg);
        }

        public void GetProductConversions()
        {
            WebMessage msg = RemoteServices.CreateMessage();
            this.getProductConversions.PrepareMessage(msg);
            this.RemoteServices.QueueMessage(this.getProductConversions, msg);
        }

        public void GetProductionSlots()
        {
            WebMessage msg = RemoteServices.CreateMessage();
            this.getProductionSlots.PrepareMessage(msg);
            this.RemoteServices.QueueMessage(this.getProductionSlots, msg);
        }

        /// <summary>
        /// The arguments are sent by position in the order slot id, conversion id, quantity, so
        /// this order must match the server method's parameters.
        /// </summary>
        public void StartProduction(int slotId, int conversionId, int quantity)
        {
            WebMessage msg = this.RemoteServices.CreateMessage();
            this.startProduction.PrepareMessage(msg, new object[]{slotId, conversionId, quantity});
            this.RemoteServices.QueueMessage(this.startProduction, msg);
        }

        /// <summary>
        /// Sends only the slot id. The reply, a CollectProductsResponse, names the slot again
        /// through SlotId.
        /// </summary>
        public void CollectProducts(int slotId)
        {
            WebMessage msg = RemoteServices.CreateMessage();
            this.collectProducts.PrepareMessage(msg, new object[]{slotId});
            this.RemoteServices.QueueMessage(this.collectProducts, msg);
        }
    }
}
