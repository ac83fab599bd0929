/*
 * Wraps the remote 'products' service with three JSON calls. Each public method creates a message,
 * fills in its arguments and queues it. Results and errors arrive later through the matching
 * call's OnComplete and OnError events, which ProductManager subscribes to.
 */
using GalsaNia.Core.WebServices;
using GalsaNia.Quatatia.WebServices;

using GalsaNia.Quatatia.Modules.Items.Products.DataTransfer;



namespace GalsaNia.Quatatia.Modules.Items.Products
{
    public class ProductService : BaseService
    {
        public UpJsonCall<VOProductTemplate[]> getProducts;
        public UpJsonCall<WarehouseData> getWarehouse;
        public UpJsonCall<SellProductResponse> sellProduct;

        public ProductService(IRemoteServices remoting) : base(remoting, "products")
        {
            getProducts = new UpJsonCall<VOProductTemplate[]>(this, "getProducts");
            getWarehouse = new UpJsonCall<WarehouseData>(this, "getWarehouse");
            sellProduct = new UpJsonCall<SellProductResponse>(this, "sellProduct");
        }

        /// <summary>
        /// Sends only the template id and amount; local stock changes when the reply is handled.
        /// </summary>
        public void SellProduct(IProductTemplate productTemplate, int amount)
        {
            WebMessage message = RemoteServices.CreateMessage();
            sellProduct.PrepareMessage(message, productTemplate.Id, amount);
            RemoteServices.QueueMessage(sellProduct, message);
        }

        public void GetProducts()
        {
            WebMessage message = RemoteServices.CreateMessage();
            getProducts.PrepareMessage(message);
            RemoteServices.QueueMessage(getProducts, message);
        }

        public void GetWarehouse()
        {
            WebMessage message = RemoteServices.CreateMessage();
            getWarehouse.PrepareMessage(message);
            RemoteServices.QueueMessage(getWarehouse, message);
        }
    }
}
