/*
 * Counts distinct decoration card ids among decoration entities of the given DecorationType, so
 * several decorations built from one card add only one. The method is virtual so that subclasses
 * can replace the counting rule.
 */
using System.Linq;
using System.Collections.Generic;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Quatatia.Modules.Tasks;
using GalsaNia.Quatatia.Park;

namespace GalsaNia.Quatatia.Modules.Tasks.Progress
{
	/// <summary>
	/// Calculates progress for BUILD_NEW_DECORATION based on the number of unique decoration cards in the decorations
	/// of the given decoration type.
	/// </summary>
	public class BuildNewDecorationProgress : ITaskProgress
	{
		protected IEntityManager _entityManager;
		DecorationType _decorationType;
		
		public BuildNewDecorationProgress(IEntityManager entityManager, DecorationType decorationType)
		{
			_entityManager = entityManager;
			_decorationType = decorationType;
		}

		public virtual float CalcProgress ()
		{
			List<int> decorationCardIds = new List<int>();

			var decorations = _entityManager.GetEntitiesOfType(GameEntityTypeZoo.DECORATIONS);

			foreach(GameEntity decoration in decorations)
			{
				DecorationDataProvider data = decoration.GetModule<DecorationDataProvider>();
				
				// Example: three matching decorations with card ids 4, 4 and 7 leave the list as
				// [4, 7], giving progress 2; entities without the data module are skipped.
				if(data != null  &&  _decorationType == data.DecorationType  &&  ! decorationCardIds.Contains(data.CardId))
				{
					decorationCardIds.Add(data.CardId);
				}

			}
			
			return decorationCardIds.Count;
		}
	}
}
