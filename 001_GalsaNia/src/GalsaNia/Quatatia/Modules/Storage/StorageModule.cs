/*
 * Entity module that holds a storage. UpdateStorageSpace passes the storage's Space to the product
 * manager as the warehouse space, and Owner links the module to its entity.
 */
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Items.Products;

namespace GalsaNia.Quatatia.Modules.Storage
{
	public class StorageModule : IGameEntityModule
	{
        private IProductManager _manager;

        public GameEntity Owner { get; set; }
		public IStorage Storage { get; set; }

        public StorageModule(IProductManager manager, IStorage storage)
		{
            _manager = manager;

			Storage = storage;
		}

        public void UpdateStorageSpace()
        {
            _manager.ChangeWarehouseSpace(Storage.Space);
        }
    }
}
