using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Modules.Breeding;

namespace GalsaNia.Quatatia.Park
{
    /// <summary>
    /// Keeps the animals and enclosure objects that stand inside an enclosure and decides what may
    /// go in. An animal needs an enclosure of an allowed type, no animals of another species
    /// there, fewer roommates than its template allows and enough inner space
    /// (animals times required space); an enclosure object needs an allowed type. Both must stand
    /// on free inner cells, not on the fence.
    /// </summary>
    public class EnclosureContainerModule : IGameEntityModule, IHostsEntities, IDisposable
    {
        private readonly List<GameEntity> _containedUnits = new List<GameEntity>();
        private readonly IMessageBus _messageBus;
        private MessageSubscriptionToken _token;

        public EnclosureContainerModule(GameEntity owner, IMessageBus messageBus)
        {
            Owner = owner;
            _messageBus = messageBus;
            // Units removed from the park leave the enclosure too.
            _token = _messageBus.Subscribe<EntitiesRemovedMessage>(OnEntitiesRemoved);
        }

        public GameEntity Owner { get; set; }

        public IEnumerable<GameEntity> ContainedUnits
        {
            get { return _containedUnits; }
        }

        /// <summary>
        /// True while a barn in this enclosure runs a breeding.
        /// </summary>
        public bool IsBreeding
        {
            get { return GetContainedModules<EnclosureObjectBreedingModule>().Any(each => each.CurrentBreeding != null); }
        }

        public IEnumerable<T> GetContainedModules<T>()
        {
            return _containedUnits.SelectMany(each => each.GetModules<T>());
        }

        public IEnumerable<AnimalDataProvider> GetAllAnimals()
        {
            return GetContainedModules<AnimalDataProvider>();
        }

        public IEnumerable<AnimalDataProvider> GetAllAnimals(AnimalGender gender)
        {
            return GetAllAnimals().Where(each => each.Gender == gender);
        }

        public AnimalDataProvider GetAnyAnimal()
        {
            return GetAllAnimals().FirstOrDefault();
        }

        /// <summary>
        /// The species of the animals inside, or null while there is none.
        /// </summary>
        public string GetAnimalType()
        {
            AnimalDataProvider animal = GetAnyAnimal();
            return animal != null ? animal.SpeciesType : null;
        }

        public int GetGrownAnimalsCount()
        {
            return GetAllAnimals().Count(each => !each.IsBaby);
        }

        /// <summary>
        /// True when a grown male and a grown female live here.
        /// </summary>
        public bool IsCoupleAvailable()
        {
            var grown = GetAllAnimals().Where(each => !each.IsBaby).ToArray();
            return grown.Any(each => each.Gender == AnimalGender.MALE) && grown.Any(each => each.Gender == AnimalGender.FEMALE);
        }

        /// <summary>
        /// The gender of which fewer animals live here; on a tie the preferred one, or female
        /// when none is preferred.
        /// </summary>
        public AnimalGender GetNextGender(AnimalGender preferred)
        {
            int males = GetAllAnimals(AnimalGender.MALE).Count();
            int females = GetAllAnimals(AnimalGender.FEMALE).Count();
            if (males < females)
            {
                return AnimalGender.MALE;
            }
            if (females < males)
            {
                return AnimalGender.FEMALE;
            }
            return preferred ?? AnimalGender.FEMALE;
        }

        /// <summary>
        /// The inner cells of the enclosure, where its units may stand, in park coordinates.
        /// </summary>
        public CellSet GetInnerCells()
        {
            Cell cell = Owner.Spatial.Cell;
            return Owner.GetModule<BorderModule>().InnerCells.Translated(cell.X, cell.Y);
        }

        /// <summary>
        /// The inner cells that no enclosure object covers.
        /// </summary>
        public IEnumerable<Cell> GetValidWorkerCells()
        {
            var objectCells = GetContainedModules<EnclosureObjectDataProvider>().SelectMany(each => each.Owner.Spatial.OccupiedCells);
            return GetInnerCells().Except(objectCells).ToArray();
        }

        /// <summary>
        /// Registers the unit and points the unit at this enclosure; a unit already held is left
        /// as it is.
        /// </summary>
        public void RegisterContainedEntity(GameEntity entity)
        {
            if (_containedUnits.Contains(entity))
            {
                return;
            }
            _containedUnits.Add(entity);

            AnimalDataProvider animal = entity.GetModule<AnimalDataProvider>();
            if (animal != null)
            {
                animal.EnclosureEntity = Owner;
                // The gender the enclosure lacks, until the server gives the animal its own.
                animal.SetTempGender(GetNextGender(null));
            }
            EnclosureObjectDataProvider enclosureObject = entity.GetModule<EnclosureObjectDataProvider>();
            if (enclosureObject != null)
            {
                enclosureObject.EnclosureEntity = Owner;
            }
        }

        public void UnregisterContainedEntity(GameEntity entity)
        {
            _containedUnits.Remove(entity);
        }

        /// <summary>
        /// Takes in the loaded animals and enclosure objects whose record names this enclosure.
        /// </summary>
        public void InitializeContainedEntities()
        {
            int id = Owner.GetModule<EnclosureDataProvider>().Id;
            foreach (GameEntity entity in Owner.EntityManager.GetEntities().ToArray())
            {
                AnimalDataProvider animal = entity.GetModule<AnimalDataProvider>();
                EnclosureObjectDataProvider enclosureObject = entity.GetModule<EnclosureObjectDataProvider>();
                if ((animal != null && animal.Data.enclosure_instance_id == id) ||
                    (enclosureObject != null && enclosureObject.Data.EnclosureInstanceId == id))
                {
                    RegisterContainedEntity(entity);
                }
            }
        }

        #region IHostsEntities implementation

        public bool CanHost(GameEntity entity)
        {
            return !GetHostReasons(entity, false).Any();
        }

        public bool CanHostType(GameEntity entity)
        {
            return !GetHostReasons(entity, true).Any();
        }

        public bool HasActualSpaceFor(GameEntity entity)
        {
            if (entity.HasModule<AnimalDataProvider>())
            {
                return CanHost(entity);
            }
            // An object needs as many inner cells free of other units as it covers.
            var otherCells = _containedUnits.Where(each => each != entity).SelectMany(each => each.Spatial.OccupiedCells);
            return GetInnerCells().Except(otherCells).Count() >= entity.Spatial.LocalCells.Count;
        }

        public bool ShowRedArrowFor(GameEntity entity)
        {
            return CanHostType(entity);
        }

        #endregion

        /// <summary>
        /// The cells of the entity's footprint that may not stand here, and why. The footprint
        /// must lie on inner cells not covered by another unit; with ignoreSpace the number of
        /// roommates and the space they need are not checked.
        /// </summary>
        public IEnumerable<Cell> GetInvalidCells(GameEntity entity, out IEnumerable<NotPlacableReason> reasons, bool ignoreSpace)
        {
            var reasonList = GetHostReasons(entity, ignoreSpace).ToList();
            var invalidCells = new List<Cell>();
            if (reasonList.Any())
            {
                invalidCells.AddRange(entity.Spatial.OccupiedCells);
            }

            CellSet inner = GetInnerCells();
            var onFence = entity.Spatial.OccupiedCells.Where(each => !inner.Contains(each)).ToArray();
            if (onFence.Any())
            {
                reasonList.Add(NotPlacableReason.PlacedOnFence);
                invalidCells.AddRange(onFence);
            }

            var otherCells = _containedUnits.Where(each => each != entity).SelectMany(each => each.Spatial.OccupiedCells);
            var occupied = entity.Spatial.OccupiedCells.Intersect(otherCells).ToArray();
            if (occupied.Any())
            {
                reasonList.Add(NotPlacableReason.PlaceOccupied);
                invalidCells.AddRange(occupied);
            }

            reasons = reasonList;
            return invalidCells.Distinct().ToArray();
        }

        private IEnumerable<NotPlacableReason> GetHostReasons(GameEntity entity, bool ignoreSpace)
        {
            EnclosureDataProvider enclosure = Owner.GetModule<EnclosureDataProvider>();
            AnimalDataProvider animal = entity.GetModule<AnimalDataProvider>();
            if (animal == null)
            {
                EnclosureObjectDataProvider enclosureObject = entity.GetModule<EnclosureObjectDataProvider>();
                if (enclosureObject == null)
                {
                    yield return NotPlacableReason.NotAnAnimal;
                }
                else if ((enclosureObject.Template.allowed_enclosure_types & enclosure.EnclosureTypes) == 0)
                {
                    yield return NotPlacableReason.WrongEnclosureType;
                }
                yield break;
            }

            if ((animal.AllowedEnclosureTypes & enclosure.EnclosureTypes) == 0)
            {
                yield return NotPlacableReason.WrongEnclosureType;
            }

            var others = GetAllAnimals().Where(each => each.Owner != entity).ToArray();
            if (others.Any(each => each.SpeciesType != animal.SpeciesType))
            {
                yield return NotPlacableReason.WrongSpecies;
            }

            if (ignoreSpace)
            {
                yield break;
            }

            if (others.Length + 1 > animal.MaxRoommates)
            {
                yield return NotPlacableReason.TooManyRoomMates;
            }

            if ((others.Length + 1) * animal.RequiredSpace > enclosure.Size)
            {
                yield return NotPlacableReason.NotEnoughPlace;
            }
        }

        private void OnEntitiesRemoved(EntitiesRemovedMessage message)
        {
            foreach (GameEntity entity in message.Entities)
            {
                _containedUnits.Remove(entity);
            }
        }

        public void Dispose()
        {
            if (_token != null)
            {
                _messageBus.Unsubscribe(_token);
                _token = null;
            }
        }
    }
}
