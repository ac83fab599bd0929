using GalsaNia.Quatatia.Park;
using GalsaNia.Quatatia.Park.Factories;

namespace GalsaNia.Quatatia.Modules.Tasks.Progress
{
	/// <summary>
	/// Base for progress calculations that count animals by their card; offspring count with the card of their parent.
	/// </summary>
	public abstract class BuildNewAnimalProgress
	{
		protected IQuataTiaEntityFactory _animalFactory;

		public BuildNewAnimalProgress(IFactoryManager factoryManager)
		{
			_animalFactory = factoryManager.GetFactory<AnimalFactory>();
		}

		/// <summary>
		/// data must be non-null; a parent ID is required whenever HasParent is true.
		/// </summary>
		protected int GetAnimalCardId(AnimalDataProvider data)
		{
			int cardId;
			if (data.HasParent)
			{
				cardId = _animalFactory.GetTemplate(data.ParentID.Value).card_id;
			}
			else
			{
				cardId = data.CardId;
			}
			return cardId;
		}
	}
}
