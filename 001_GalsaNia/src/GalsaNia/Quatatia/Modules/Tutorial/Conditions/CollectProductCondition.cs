/*
 * Counts products collected after activation toward an amount target. InitParam runs once per
 * parameter node and fills the product id and the amount. Init then looks up the product template
 * whose GameObjectType equals that id and subscribes to product-change messages. The amount each
 * message reports for that template is added to Progress.
 */
using System.Linq;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Modules.Items.Products;
using GalsaNia.Quatatia.Modules.Settings.Messages;

namespace GalsaNia.Quatatia.Modules.Tutorial.Conditions
{
    public class CollectProductCondition : TutorialCondition
    {
        private string _productId;
        private IProductTemplate _productTemplate;
        private IProductManager _productManager;

        public CollectProductCondition(int id, IMessageBus bus) : base(id, bus, 1)
        {
        }
        
        public override void InitParam(IGraphSerializer param)
        {
            if (param.GetAttribute("name", string.Empty) == "product")
                _productId = param.GetAttribute("value", string.Empty);
            // int.Parse throws FormatException if "value" is missing, because the default it falls
            // back to is an empty string.
            if (param.GetAttribute("name", string.Empty) == "amount")
                _target = int.Parse(param.GetAttribute("value", string.Empty));
        }

        protected override void Init()
        {
            _productManager = ServiceLocator.Instance.GetService<IProductManager>();
            _productTemplate = _productManager.GetTemplates().FirstOrDefault(each => each.GameObjectType == _productId);
            Subscribed(_bus.Subscribe<ProductsChangedMessage>(OnProductChanged));
        }
        
        protected override void Deinit()
        {
        }
        
        private void OnProductChanged(ProductsChangedMessage msg)
        {
            // Adds the amount reported for this template, so a message carrying 3 of it raises
            // Progress by 3. Stock held before Init is never counted.
            if (msg.Products.ContainsKey(_productTemplate))
                Progress += msg.Products[_productTemplate];
        }
    }
    
    
}
