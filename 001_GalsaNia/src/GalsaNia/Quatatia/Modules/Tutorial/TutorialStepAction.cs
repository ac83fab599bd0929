/*
 * One configurable tutorial action, picked by Name and set up by Params, where each param carries
 * a "name" key and a "value" attribute. execute reads the params for its case and publishes one
 * message on the bus: restrict input, focus the camera on an entity or a cell, show highlight
 * arrows over matching entities, or limit which entities can be used. revert publishes messages
 * that undo input, highlight and interactable settings. onProgress refreshes highlights by
 * clearing them and running execute again. gameObjectName is a field, so it keeps its value
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using GalsaNia.Core.Resources;
using System.Xml.Serialization;
using GalsaNia.Core.Messages;
using GalsaNia.Quatatia.Input.Messages;
using GalsaNia.Quatatia.Input;
using UnityEngine;
using GalsaNia.Quatatia.Park;
using GalsaNia.Core.Service;
using GalsaNia.Quatatia.Park.EntityModules;
using GalsaNia.Core.Game.Entities;
using GalsaNia.Core.Game;
using System.Linq;

namespace GalsaNia.Quatatia.Modules.Tutorial{

	public class TutorialStepAction
	{

        public TutorialStepActionType Name { get; set; }
	    public IEnumerable<IGraphSerializer> Params { get; set; }

	    private IMessageBus _bus;
        /// <summary>
        /// Because this is a field and not a local, an execute whose params lack "id" reuses the id
        /// read by an earlier call.
        /// </summary>
        string gameObjectName;

        public TutorialStepAction(IMessageBus bus)
        {
            _bus = bus;
        }
        /// <summary>
        /// FocusEntity and FocusCell have no case here, so reverting them publishes nothing.
        /// </summary>
        public void revert()
        {
            switch (Name)
            {
                case TutorialStepActionType.SetAllowedInputType:
                    _bus.Publish<SetAllowedInputMessage>(new SetAllowedInputMessage(this,AllowedInput.All));
                    break;
                case TutorialStepActionType.HighlightEntity:
                    // The arrows message built with only a sender replaces the highlight set up by
                    // execute, which passes an entity list.
                    _bus.Publish<ShowEntityHighlightArrowsMessage>(new ShowEntityHighlightArrowsMessage(this));
                    break;
                case TutorialStepActionType.SetInteractableEntities:
                    _bus.Publish<ClearInteractableEntitiesMessage>(new ClearInteractableEntitiesMessage(this));
                    break;
            }
        }
        public void onProgress()
        {
            // Only HighlightEntity reacts to progress: it publishes the sender-only arrows message
            // and then re-runs execute, which queries the entities again.
            if(Name == TutorialStepActionType.HighlightEntity)
            {
                _bus.Publish<ShowEntityHighlightArrowsMessage>(new ShowEntityHighlightArrowsMessage(this));
                execute();
            }
        }
        public void execute()
        {
            // type stays null when no "type" param is given.
            GameEntityTypeZoo type = null;
            switch (Name)
            {
                case TutorialStepActionType.SetAllowedInputType:
                    foreach (IGraphSerializer param in Params)
                    {
                        // Params with other names are ignored, and a later "id" param overwrites
                        // an earlier one.
                        switch (param.GetAttribute("name"))
                        {
                            case "id":
                                gameObjectName = param.GetAttribute("value");
                                break;
                        }
                    }
                    // Enum.Parse matches the id against AllowedInput member names and is
                    // case-sensitive; it throws if nothing matches or if the id is null.
                    var inputType = (AllowedInput)Enum.Parse(typeof(AllowedInput), gameObjectName);
                    _bus.Publish<SetAllowedInputMessage>(new SetAllowedInputMessage(this, inputType));


                    break;
                case TutorialStepActionType.FocusEntity:


                    foreach (IGraphSerializer param in Params)
                    {
                        switch (param.GetAttribute("name"))
                        {
                            case "type":
                                type = (GameEntityTypeZoo)(GameEntityType)param.GetAttribute("value");
                                break;
                            case "id":
                                gameObjectName = param.GetAttribute("value");
                                break;
                        }
                    }

                    var manager = ServiceLocator.Instance.GetService<IInstanceManager>();
                    GameEntity e;
                    // The object casts make this a reference comparison, so type must be the same
                    // instance as GameEntityTypeZoo.NPC. For NPCs the first entity of the type is
                    // taken and the id is ignored; for other types the entity's template
                    // game_object_type must equal the id. First throws InvalidOperationException
                    // when nothing matches.
                    if ((object)type == (object)GameEntityTypeZoo.NPC)
                    {
                        e = manager.Own.EntityManager.GetEntitiesOfType(type).First();
                    }
                    else
                    {
                        e = manager.Own.EntityManager.GetEntitiesOfType(type).Where((each) => { return each.GetModule<ParkObjectDataProvider>().Template.game_object_type == gameObjectName; }).First();
                    }



                    // The int casts truncate toward zero, so a position of (3.7, -0.5) focuses
                    // cell (3, 0).
                    _bus.Publish<FocusMessage>(new FocusMessage(Cell.GetCell((int)e.Spatial.X, (int)e.Spatial.Y),this));
                    break;

                case TutorialStepActionType.HighlightEntity:
                    // offset defaults to 0; Int32.Parse throws FormatException on text that is not
                    // a number.
                    int offset = 0;
                    foreach (IGraphSerializer param in Params)
                    {
                        switch (param.GetAttribute("name"))
                        {
                            case "type":
                                type = (GameEntityTypeZoo)(GameEntityType)param.GetAttribute("value");
                                break;
                            case "id":
                                gameObjectName = param.GetAttribute("value");
                                break;
                            case "offset":
                                offset = Int32.Parse(param.GetAttribute("value"));
                                break;
                        }
                    }

                    manager = ServiceLocator.Instance.GetService<IInstanceManager>();
                    IEnumerable<GameEntity> entities = manager.Own.EntityManager.GetEntitiesOfType(type);
                    List<GameEntity> entitiesList = new List<GameEntity>();
                    // Every entity of the type whose template matches the id is collected. An
                    // empty list is still published.
                    foreach (GameEntity entity in entities)
                    {
                        ParkObjectDataProvider dataModule = entity.GetModule<ParkObjectDataProvider>();
                        if (dataModule.Template.game_object_type == gameObjectName)
                        {
                            entitiesList.Add(entity);
                        }
                    }
                    // Vector3(0f, offset) sets z to 0, so an offset of "40" raises the arrows by
                    // (0, 40, 0).
                    _bus.Publish<ShowEntityHighlightArrowsMessage>(new ShowEntityHighlightArrowsMessage(this, entitiesList, null, null, new Vector3(0f, offset), false));
                    break;
                case TutorialStepActionType.SetInteractableEntities:
                    foreach (IGraphSerializer param in Params)
                    {
                        switch (param.GetAttribute("name"))
                        {
                            case "id":
                                gameObjectName = param.GetAttribute("value");
                                break;
                        }
                    }

                    _bus.Publish<SetInteractableEntitiesMessage>(new SetInteractableEntitiesMessage(this, gameObjectName));
                    break;

                case TutorialStepActionType.FocusCell:


                    // A missing cell_x or cell_y param leaves that coordinate at 0.
                    int cellX = 0;
                    int cellY = 0;

                    foreach (IGraphSerializer param in Params)
                    {
                        switch (param.GetAttribute("name"))
                        {
                            case "cell_x":
                                cellX = Int32.Parse(param.GetAttribute("value"));
                                break;
                            case "cell_y":
                                cellY = Int32.Parse(param.GetAttribute("value"));
                                break;
                        }
                    }

                    _bus.Publish<FocusMessage>(new FocusMessage(Cell.GetCell(cellX, cellY), this));
                    break;
                 
            }
        }

	}

}
