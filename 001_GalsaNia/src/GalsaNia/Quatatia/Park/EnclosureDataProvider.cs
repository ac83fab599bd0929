/*
 * Manages a placed enclosure: its cell shape, its server requests, its extensions, its context
 * menu and its info text. The shape in LocalCells is stored as compact binary game_object_data.
 * The constructor restores it through Deserialize, and Serialize writes it into creation, update
 * and extension requests. The attachment count comes from how many cells the shape has beyond a
 * baseline taken at construction. The context menu buttons either open the shop filtered to this
 * enclosure's card category or queue the removal of the enclosure together with its objects. A
 * successful attachment creation bumps a statistic and publishes EnclosureExtendedMessage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalsaNia.Core.Game;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game.Entities.Modules;
using GalsaNia.Core.Messages;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Input.ContextMenu;
using GalsaNia.Quatatia.Input.Scripts;
using GalsaNia.Quatatia.Modules.Cards;
using GalsaNia.Quatatia.Modules.Employees.Assignment;
using GalsaNia.Quatatia.Modules.Statistics;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Quatatia.Park.Enclosures;
using GalsaNia.Quatatia.Park.Factories;
using GalsaNia.Quatatia.ValueObjects;
using Galsania.Quatatia.WebServices.DataTransfer;
using Galsania.Quatatia.Info;
using GalsaNia.Quatatia.Services;
using ContextMenuBase = Galsania.Quatatia.Input.Scripts.ContextMenuBase;

namespace GalsaNia.Quatatia.Park
{
    public class EnclosureDataProvider : ParkObjectDataProvider<VOEnclosureTemplate, VOEnclosure>, IContextMenuButtonProvider, IContextMenuProvider, IInfoProvider, IEntityClickedModule
    {
        /// <summary>
        /// Cell count before any saved shape is applied; GetAttachmentCount measures against it.
        /// </summary>
        private int _originalCellCount;
        private IMessageBus _bus;
        /// <summary>
        /// Raised in the constructor and lowered in the finalizer, like the decoration counter.
        /// </summary>
        public static int InstanceCount;

        private EnclosureFactory _enclosureFactory;
        private ICardManager _cards;
        private EnclosureObjectFactory _enclosureObjectFactory;
        private IStatistics _statistics;

        public EnclosureDataProvider(GameEntity owner, VOEnclosureTemplate template, VOEnclosure enclosure, ExecutionBatchManager executionBatchManager,
            EnclosureFactory enclosureFactory) :
            base(owner, template, enclosure, GameEntityTypeZoo.ENCLOSURES, executionBatchManager)
        {

            removalAction = "removeEnclosure";
            updateAction = "updateEnclosure";
            createAction = "createEnclosure";

            // Read before Deserialize replaces the cells, so attachments held in saved
            // game_object_data count as extra cells above this baseline.
            _originalCellCount = owner.Spatial.LocalCells.Count;

            if (enclosure.game_object_data != null)
            {
                // Without saved data the entity keeps its current cells.
                Deserialize(enclosure.game_object_data);
            }

            _bus = ServiceLocator.Instance.GetService<IMessageBus>();
            _cards = ServiceLocator.Instance.GetService<ICardManager>();
            _enclosureObjectFactory = ServiceLocator.Instance.GetService<IFactoryManager>().GetFactory<EnclosureObjectFactory>();
            _enclosureFactory = enclosureFactory;
            _statistics = ServiceLocator.Instance.GetService<IStatistics>();

            InstanceCount++;
        }

        ~EnclosureDataProvider()
        {
            InstanceCount--;
        }

        /// <summary>
        /// The update request carries the serialized shape and the attachment count, and always
        /// sends empty animals and enclosureObjects arrays.
        /// </summary>
        protected override void AddUpdateData(Dictionary<string, object> list)
        {
            base.AddUpdateData(list);
            list.Add("game_object_data", Serialize());
            list.Add("attachement_count", data.attachement_count);

            list.Add("animals", new object[] { });
            list.Add("enclosureObjects", new object[] { });
        }

        protected override void AddRemovalData(Dictionary< string, object> list)
        {
            base.AddRemovalData(list);
            list.Add("attachement_count", data.attachement_count);
        }

        protected override void AddCreationData(Dictionary<string, object> list)
        {
            base.AddCreationData(list);
            list.Add("game_object_data", Serialize());
        }

        /// <summary>
        /// Disposing the BinaryWriter flushes it into the stream before ToArray copies the bytes;
        /// ToArray still works on a closed MemoryStream.
        /// </summary>
        private byte[] Serialize()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (BinaryWriter bw = new BinaryWriter(ms))
                {
                    Owner.Spatial.LocalCells.SerializeCompact(bw);
                }
                return ms.ToArray();
            }
        }

        /// <summary>
        /// The parameter hides the data field inside this method. It loads the compact cells into
        /// an empty CellSet and resets the spatial component at its current X and Y with that
        /// shape.
        /// </summary>
        private void Deserialize(byte[] data)
        {
            using (MemoryStream ms = new MemoryStream(data))
            {
                using (BinaryReader br = new BinaryReader(ms))
                {
                    CellSet cells = new CellSet(0,0,0,0);
                    cells.DeserializeCompact(br);
                    Owner.Spatial.Reset(Owner.Spatial.X, Owner.Spatial.Y, cells);
                }
            }
        }

        public int Size
        {
            // Counts the inner cells of the BorderModule; both the capacity check and the info
            // text divide this by an animal's required space.
            get { return Owner.GetModule<BorderModule>().InnerCells.Count; }
        }

        public uint EnclosureTypes
        {
            get { return template.enclosure_types; }
        }

        /// <summary>
        /// Sends an immediate batch request whose shape and attachment count both reflect
        /// LocalCells at the moment of the call, along with the placement mode.
        /// </summary>
        public void CommitEnclosureExtension(int prototypeId, IPlacementInputMode placement)
        {
            Dictionary<string, object> customData = new Dictionary<string, object>()
            {
                { "action", "createEnclosureAttachement" },
                { "prototype_id", prototypeId },
                { "enclosure_id", Id },
                { "game_object_data", Serialize() },
                { "attachement_count", GetAttachmentCount() }
            };

            _executionBatchManager.ImmediateBatch.AddBatchActionForEntity(this, Owner.Spatial.Cell.X, Owner.Spatial.Cell.Y, customData, placement);
        }

        private int GetAttachmentCount()
        {
            // Each 16 extra cells count as one attachment, using integer division: a baseline of
            // 64 and 104 current cells gives 40 / 16 = 2.
            return (Owner.Spatial.LocalCells.Count - _originalCellCount) / 16;
        }

        public override void ActionDone(ExecutionBatchResult result)
        {
            base.ActionDone(result);
            // Counts the extension and notifies listeners only after the server reports success
            // for the attachment action.
            if (result.action == "createEnclosureAttachement" && result.success)
            {
                _statistics.IncrementStat("enclosure_extensions", 1);
                _bus.Publish(new EnclosureExtendedMessage(this, this));
            }
        }

        /// <summary>
        /// Opens the shop with animal, enclosure, object and attachment cards of this enclosure's
        /// card category, preselecting the drinking object template for this enclosure, or 0 if
        /// there is none.
        /// </summary>
        private void OnInsertObject(ContextMenuButton button)
        {
            ICard card = _cards.GetCard(_template.card_id);
            VOEnclosureObjectTemplate template = _enclosureObjectFactory.GetTemplateByEnclosure(this, EnclosureObjectType.DRINKING);
            _bus.Publish(new Navigate(this, typeof (ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable,
                new ShopWindowAction
                {
                    Filter =
                        new CardFilter(CardType.Animal | CardType.Enclosure | CardType.Enclosure_Object | CardType.Enclosure_Attachment,
                            card.category),
                    CardId = template != null ? template.card_id : 0
                }
                , true));
        }

        /// <summary>
        /// Uses the same shop filter, but preselects the card of the template's attachment, or 0
        /// without one.
        /// </summary>
        private void OnExpand(ContextMenuButton button)
        {

            ICard card = _cards.GetCard(_template.card_id);
            VOAttachementTemplate template = Template.AttachmentTemplate;

            _bus.Publish(new Navigate(this, typeof (ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable,
                new ShopWindowAction
                {
                    Filter =
                        new CardFilter(CardType.Animal | CardType.Enclosure | CardType.Enclosure_Object | CardType.Enclosure_Attachment,
                            card.category),
                    CardId = template != null ? template.card_id : 0
                }
                , true));
        }

        /// <summary>
        /// Filters the shop to animal cards only and preselects the card of any animal inside, or 0
        /// when the enclosure is empty.
        /// </summary>
        private void OnInsertAnimal(ContextMenuButton button)
        {
            ICard card = _cards.GetCard(_template.card_id);
            EnclosureContainerModule containerModule = Owner.GetModule<EnclosureContainerModule>();
            AnimalDataProvider animal = containerModule.GetAnyAnimal();

            int animalCardId = 0;
            if (animal != null)
            {
                animalCardId = animal.CardId;
            }

            _bus.Publish(new Navigate(this, typeof(ShopWindow), NavigateAction.Show, WindowMode.RessourcesUsable,
                new ShopWindowAction
                {
                    Filter =
                        new CardFilter(CardType.Animal
                        , card.category),
                    CardId = animalCardId
                }
                , true));
        }

        /// <summary>
        /// Unassigns workers first, then queues a removal for every contained object, marking each
        /// as removing, and finally queues the enclosure's own removal with its attachment count.
        /// All requests go into the lazy batch at the enclosure's cell.
        /// </summary>
        private void OnRemoveEnclosure(ContextMenuButton button)
        {
            WorkingPlaceAssignmentModule workingPlaceModule = Owner.GetModule<WorkingPlaceAssignmentModule>();
            if (workingPlaceModule != null)
            {
                workingPlaceModule.UnassignAll();
            }

            IEnumerable<EnclosureObjectDataProvider> objects =
                Owner.GetModule<EnclosureContainerModule>().GetContainedModules<EnclosureObjectDataProvider>();

            foreach (EnclosureObjectDataProvider element in objects)
            {
                element.IsRemoving = true;
                _executionBatchManager.LazyBatch.AddBatchActionForEntity(element, data.cell_x, data.cell_y, new Dictionary<string, object>()
                {
                    { "action", "removeEnclosureObject" },
                    { "id", element.Data.id }
                });
            }

            IsRemoving = true;
            _executionBatchManager.LazyBatch.AddBatchActionForEntity(this, data.cell_x, data.cell_y, new Dictionary<string, object>()
            {
                { "action", "removeEnclosure" },
                { "id", data.id }, { "attachement_count", GetAttachmentCount() }
            });
        }

        /// <summary>
        /// Passed as the extra callback of the insert-animal button; its body is empty.
        /// </summary>
        private void OnAddAnimalClicked(ContextMenuButton b)
        {
            
        }

        #region IEntityClickedModule Members

        public bool EntityClicked(bool ownPark)
        {
            return !ownPark;
        }

        #endregion

        #region IContextMenuButtonProvider Members

        /// <summary>
        /// Becomes true once OnRemoveEnclosure has set IsRemoving.
        /// </summary>
        public bool AvoidContextMenuWhenHandled
        {
            get { return IsRemoving; }
        }

        public IEnumerable<ContextMenuButtonConfig> GetButtons()
        {
            EnclosureContainerModule containerModule = Owner.GetModule<EnclosureContainerModule>();

            string toolTipType = "enclosure";
            // True if any contained unit has a gender provider that reports a baby; this only
            // changes the store button's tooltip key.
            bool hasBaby = containerModule.ContainedUnits.FirstOrDefault(ent => ent.GetModule<IContextMenuGenderProvider>() != null && ent.GetModule<IContextMenuGenderProvider>().IsBaby()) != null;

            // The store button is enabled only while no animal is inside.
            yield return new ContextMenuButtonConfig(
                ContextMenuButtonConfig.ContextMenuButtonPosition.BottomRight, "einlagern", OnRemoveEnclosure,
                containerModule.GetAnyAnimal() == null, "tt_context_menu_" + toolTipType + "_inventory" + (hasBaby ? "_disabled_baby" : string.Empty));
            yield return new ContextMenuButtonConfig(
                ContextMenuButtonConfig.ContextMenuButtonPosition.TopRight,
                "verschieben_n", ContextMenuButtonConfig.BaseButtonType.Move, true, "tt_context_menu_" + toolTipType + "_move");
            yield return new ContextMenuButtonConfig(
                ContextMenuButtonConfig.ContextMenuButtonPosition.MiddleRight,
                "objekt_drehen", ContextMenuButtonConfig.BaseButtonType.Flip, true,
                "tt_context_menu_" + toolTipType + "_flip");

            // These two tooltips are localized here, while the move and flip buttons pass raw
            // keys.
            yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.BottomLeft, "icon_enclosure_insert", OnInsertObject, true, Loca.Get("tt_context_menu_enclosure_objects"));
            yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.MiddleLeft, "icon_enclosure_expand", OnExpand, true, Loca.Get("tt_context_menu_enclosure_extend"));

            // The first animal serves as the reference: the button stays enabled if the enclosure
            // can host it and the animal count is below Size / required_space. With Size 60 and a
            // required space of 20 there are 3 slots, so the button is enabled with 2 animals and
            // disabled with 3. An empty enclosure always enables it.
            IEnumerable<AnimalDataProvider> allAnimals = containerModule.GetAllAnimals();
            bool canHost = true;
            if(allAnimals.Count() > 0)
            {
                canHost = containerModule.CanHost(allAnimals.ElementAt(0).Owner) 
                && containerModule.GetAllAnimals().Count() < (Size / allAnimals.ElementAt(0).Template.required_space);
            }
            yield return new ContextMenuButtonConfig(ContextMenuButtonConfig.ContextMenuButtonPosition.TopLeft, "icon_enclosure_animal", OnInsertAnimal, canHost, Loca.Get("tt_context_menu_enclosure_insert_animal_disabled"), true, -1.0f, OnAddAnimalClicked);
            yield break;
        }

        public Type GetContextMenu()
        {
            return typeof(ContextMenuBase);
        }

        #endregion

        #region IInfoProvider implementation

        public string GetInfo()
        {
            // Builds the name, then either the free-slot text or the empty-enclosure text, then
            // the description, joined with Environment.NewLine.
            IEnumerable<AnimalDataProvider> animals = Owner.GetModule<EnclosureContainerModule>().GetAllAnimals();

            List<string> lines = new List<string>();
            lines.Add(GetName());

            if (animals.Count() > 0)
            {
                UnityEngine.Debug.LogWarning(animals.ElementAt(0).Template.required_space);
                UnityEngine.Debug.LogWarning(animals.Count());

                // Slots are Size / required_space, capped at max_roommates, and the shown count is
                // slots minus animals. With Size 100, a required space of 20 and a cap of 4, three
                // animals show 1; the value can go negative.
                int freeSpace = Size / animals.ElementAt(0).Template.required_space;
                if(freeSpace > animals.ElementAt(0).Template.max_roommates)
                {
                    freeSpace = animals.ElementAt(0).Template.max_roommates;
                }

                lines.Add(Loca.Get("tt_game_enclosure", "count", "" + (freeSpace - animals.Count())));
            }
            else
            {
                lines.Add(Loca.Get("tt_empty_enclosure"));         
            }
            lines.Add(Loca.Get(template.game_object_type + "_description"));

            return string.Join(Environment.NewLine, lines.ToArray());
        }
        #endregion
    }
}
