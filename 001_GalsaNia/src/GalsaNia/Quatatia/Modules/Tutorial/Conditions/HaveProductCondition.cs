/*
 * Mirrors the player's current stock of one product into Progress. After InitParam sets the
 * product id and amount, Init resolves the template, subscribes to product-change messages and
 * reads the stock at once. Each later message re-reads the count from the product manager and
 * ignores the message contents.
 */
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class HaveProductCondition : TutorialCondition
    {
        private string _productId;
        private IProductTemplate _productTemplate;
        private IProductManager _productManager;

        public HaveProductCondition(int id, IMessageBus bus) : base(id, bus, 1)
        {
        }

        public override void InitParam(IGraphSerializer param)
        {
            if (param.GetAttribute("name", string.Empty) == "product")
                _productId = param.GetAttribute("value", string.Empty);
            if (param.GetAttribute("name", string.Empty) == "amount")
                _target = int.Parse(param.GetAttribute("value", string.Empty));
        }

        protected override void Init()
        {
            _productManager = ServiceLocator.Instance.GetService<IProductManager>();
            _productTemplate = _productManager.GetTemplates().FirstOrDefault(each => each.GameObjectType == _productId);
            Subscribed(_bus.Subscribe<ProductsChangedMessage>(OnProductsChanged));
            // The "product" value must equal a template's GameObjectType. Otherwise FirstOrDefault
            // yields null and reading Id throws NullReferenceException.
            Progress = _productManager.GetProductCount(_productTemplate.Id);
        }

        protected override void Deinit()
        {
        }
        
        private void OnProductsChanged(ProductsChangedMessage msg)
        {
            Progress = _productManager.GetProductCount(_productTemplate.Id);
        }
    }
}
