/*
 * Declares the product and warehouse contracts. A manager tracks warehouse space and stock, adds,
 * removes, drops and sells products, and resolves templates by id, card id or category. Alongside
 * it are the fields of a product template, a user's stack of one product, and the warehouse view
 * of space and stock. Templates carry sell, grow and merchant data.
 */
using Newtonsoft.Json.Linq;
using GalsaNia.Quatatia.Payment;
using GalsaNia.Quatatia.Modules.Effects.Interfaces;

namespace GalsaNia.Quatatia.Modules.Items.Products
{
    /// <summary>
    /// Bit values without a Flags attribute: Wood 1 through Ore 512 each use one bit. All is 0xFFFF
    /// (65535), which sets bits 0 to 15 and so covers every member plus six unused bits.
    /// </summary>
    public enum ProductCategory
    {
        None = 0,
        Wood = 1 << 0,
		Fruits = 1 << 1, 
        Animals = 1 << 2, 
        Vegetables = 1 << 3,
        Corn = 1 << 4,
        Misc = 1 << 5,
        Fish = 1 << 6,
        Herbal = 1 << 7,
        Fiber = 1 << 8,
        Ore = 1 << 9,
        All = 0xFFFF
    }

    public interface IProductManager : Core.Application.IInitializable
    {
        IWarehouseData GetWarehouse ();

		Park.BuildingDataProvider GetWarehouseBuilding ();

        /// <summary>
        /// showExceededPopup defaults to true, so a caller that only wants to test the space must
        /// pass false.
        /// </summary>
        bool HasWarehouseSpace (int productsToAdd, bool showExceededPopup = true);

		bool WarehouseUpgradesLeft();

		void ShowWarehouseSpaceExceeded();

        void ChangeWarehouseSpace (int amount);

        /// <summary>
        /// UpdateProducts takes one ProductsChanged object, while RemoveProducts takes a list of
        /// ProductChanged entries.
        /// </summary>
        void UpdateProducts (ProductsChanged productsChanged);

        void RemoveProducts (System.Collections.Generic.List<ProductChanged> productsChanged);

        /// <summary>
        /// The overloads add a product either by its template or by its raw product id.
        /// </summary>
        void AddProduct (IProductTemplate product, int amount);

        void AddProduct (int prodId, int amount);

        void RemoveProduct (IProductTemplate product, int amount);

        /// <summary>
        /// Takes the target grid cell as two separate int coordinates.
        /// </summary>
        void DropProduct (Galsania.Assets.Quatatia.Modules.Items.Products.VODroppedResource res, int cellX, int cellY);

        void RefreshWarehouse();

        System.Collections.Generic.IEnumerable<int> GetTemplateIdsOfCategory (ProductCategory cat);

        IProductTemplate GetTemplate (int templateId);

        IProductTemplate GetTemplateByCardId (int cardId);

        System.Collections.Generic.IEnumerable<IProductTemplate> GetTemplates ();

        int GetProductCount (int templateId);

        System.Collections.Generic.IEnumerable<ProductCount> GetMissingProducts (System.Collections.Generic.IEnumerable<ProductCount> neededProducts);
        void SellProduct (IUserProduct product);
    }

    public interface IProductTemplate
    {
        int Id { get; }
        string GameObjectType { get; }
        int SellPriceId { get; }
        ProductCategory Category { get; }
        int IncludeCategory { get; }
        int Size { get; }
        int Stage { get; }
        int CollectXP { get; }
        int MerchantDuration { get; }
        int GrowDuration { get; }
        int SellPrice { get; }
        /// <summary>
        /// Price and currency are separate: SellPrice is an int amount counted in SellCurrency.
        /// </summary>
        Currency SellCurrency { get; }
        int SellNormalized { get; }
        string Translation { get; }
        string DescriptionTranslation { get; }
        bool MarketGood { get; }
    }

    public interface IUserProduct
    {
        int Count { get; set; }
        int ProductId { get; }
        IProductTemplate ProductTemplate { get; }
    }

    /// <summary>
    /// Used by extensions to allow a UserProduct member variable
    /// </summary>
    public interface IUserProductExtension
    {
        IUserProduct UserProduct { get; set; }
    }

    public interface IWarehouseData
    {
        int WarehouseSpace { get; }
        System.Collections.Generic.IEnumerable<IUserProduct> Products { get; }
    }
}
