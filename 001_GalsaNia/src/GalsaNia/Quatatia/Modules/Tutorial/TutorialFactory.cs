/*
 * Gathers tutorial definition nodes and pointer presets from whatever nodes are passed to Load,
 * then builds tutorial objects from the stored nodes when CreateTutorials is called. Load sorts
 * each node by its name: single "tutorial" nodes and the "tutorial" children of a "tutorials" node
 * are stored unparsed, while a "tutorialPresets" node is parsed at once into a preset dictionary
 * keyed by id. CreateTutorials filters the stored nodes by their "type" attribute and builds each
 * tutorial with its fulfilled actions and its steps, recursing into composite steps. Each leaf
 * step gets buttons, pointer settings, actions, rewards and a condition built from its type and
 * params. Presets are looked up while steps are built, so presets loaded after CreateTutorials has
 * run do not reach tutorials it already made.
 */
namespace GalsaNia.Quatatia.Modules.Tutorial
{
    using GalsaNia.Core.Util;
    using GalsaNia.Core.Messages;
    using GalsaNia.Core.Resources;
    using GalsaNia.Core.Utils;
    using GalsaNia.Quatatia.Modules.Tutorial.Conditions;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using CollectProductCondition = GalsaNia.Quatatia.Modules.Tutorial.Conditions.CollectProductCondition;
    using HaveProductCondition = GalsaNia.Quatatia.Modules.Tutorial.Conditions.HaveProductCondition;


    /// <summary>
    /// Creates tutorials from the loaded tutorial data
    /// </summary>
    public class TutorialFactory : IGraphLoader
    {
        /// <summary>
        /// The _tutorials data
        /// </summary>
        private List<IGraphSerializer> _tutorialsData;
        /// <summary>
        /// The _bus
        /// </summary>
        private IMessageBus _bus;
        /// <summary>
        /// Preset values keyed by the preset's id attribute. They are filled by Load and read by
        /// LoadPointer; the first preset loaded for an id is kept.
        /// </summary>
        private Dictionary<string, PointerPreset> _pointerPresets;
 
        /// <summary>
        /// Initializes a new instance of the <see cref="TutorialFactory"/> class.
        /// </summary>
        /// <param name="bus"></param>
        public TutorialFactory(IMessageBus bus)
        {
            _bus = bus;
            
            // Both collections start empty, so Load can be called many times and each call adds to
            // what earlier calls stored.
            _pointerPresets = new Dictionary<string, PointerPreset>();
            _tutorialsData = new List<IGraphSerializer>();
 
        }

        /// <summary>
        /// Load
        /// </summary>
        /// <param name="element"></param>
        public void Load(IGraphSerializer element)
        {
            // The three name checks are separate and compare case-sensitively, so a node with any
            // other name, such as "Tutorial", is ignored without a message.
            if (element.Name == "tutorial")
            {
                _tutorialsData.Add(element);
            }
            if (element.Name == "tutorials")
            {
                // Only the child nodes matched by the name "tutorial" are kept; other children of
                // the container are skipped.
                foreach (IGraphSerializer data in element.GetChildNodes("tutorial"))
                {
                    _tutorialsData.Add(data);
                }
            }

            if (element.Name == "tutorialPresets")
            {
                // Each preset needs anchorMin, anchorMax and offset child nodes with x and y
                // attributes, and a rotation node with a value attribute.
                IEnumerable<IGraphSerializer> presetsXml = element.GetChildNode("pointerPresets").GetChildNodes("pointerPreset");
                foreach (IGraphSerializer presetXml in presetsXml)
                {
                    string id = presetXml.GetAttribute("id", string.Empty);
                    IGraphSerializer anchorMinXml = presetXml.GetChildNode("anchorMin");
                    // An absent attribute comes back as an empty string, which float.Parse rejects
                    // with a FormatException that ends this Load call partway through the presets.
                    Vector2 anchorMin = new Vector2(float.Parse(anchorMinXml.GetAttribute("x", string.Empty)), float.Parse(anchorMinXml.GetAttribute("y", string.Empty)));
                    IGraphSerializer anchorMaxXml = presetXml.GetChildNode("anchorMax");
                    Vector2 anchorMax = new Vector2(float.Parse(anchorMaxXml.GetAttribute("x", string.Empty)), float.Parse(anchorMaxXml.GetAttribute("y", string.Empty)));
                    IGraphSerializer offsetXml = presetXml.GetChildNode("offset");
                    Vector2 offset = new Vector2(float.Parse(offsetXml.GetAttribute("x", string.Empty)), float.Parse(offsetXml.GetAttribute("y", string.Empty)));
                    float rotation = float.Parse(presetXml.GetChildNode("rotation").GetAttribute("value", string.Empty));
                    // All values are parsed before this check, so a malformed duplicate still
                    // throws, while a well-formed duplicate id is dropped and the first preset
                    // stays.
                    if (!_pointerPresets.ContainsKey(id))
                    {
                        _pointerPresets.Add(id, new PointerPreset
                        {
                            Id = id,
                            AnchorMin = anchorMin,
                            AnchorMax = anchorMax,
                            Offset = offset,
                            Rotation = rotation
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Creates the tutorials.
        /// </summary>
        /// <param name="tutorialsToDo"></param>
        /// <param name="manager"></param>
        /// <returns></returns>
        public IEnumerable<ITutorial> CreateTutorials(List<string> tutorialsToDo, ITutorialManager manager)
        {
            // Every call builds new tutorial instances from the stored nodes; nothing is cached
            // between calls.
            List<ITutorial> tutorials = new List<ITutorial>();
            foreach (IGraphSerializer tutorialData in _tutorialsData)
            {
                // A null list builds every stored tutorial. Otherwise the "type" attribute must
                // match a list entry exactly: with the list ["t1"], only nodes with type="t1" are
                // built, and an empty list builds none. Two stored nodes with the same type give
                // two tutorials.
                if (tutorialsToDo == null || tutorialsToDo.Contains(tutorialData.GetAttribute("type", string.Empty)))
                {
                    tutorials.Add(CreateTutorial(tutorialData, manager));
                }
            }
            return tutorials;
        }

        /// <summary>
        /// Creates the tutorial.
        /// </summary>
        /// <param name="tutorialNode"></param>
        /// <param name="manager"></param>
        /// <returns></returns>
        private ITutorial CreateTutorial(IGraphSerializer tutorialNode, ITutorialManager manager)
        {
            string id = tutorialNode.GetAttribute("type", string.Empty);
            // The tutorial's id is taken from the node's "type" attribute, the same value
            // CreateTutorials filters on.
            Tutorial tutorial = new Tutorial(id, false);


            // This block is optional. Without this child node, SetFulfilledActions is never called
            // for the tutorial.
            IGraphSerializer fulfilledActionNode = tutorialNode.GetChildNode("tutorialfullfilled");
            if (fulfilledActionNode != null)
            {
                List<TutorialFulfilledAction> actions = new List<TutorialFulfilledAction>();
                IEnumerable<IGraphSerializer> actionNodes = fulfilledActionNode.GetChildNodes("action");
                foreach (IGraphSerializer actionNode in actionNodes)
                {
                    // Each action pairs the converted "name" attribute with the "value" attribute,
                    // which becomes an empty string when absent.
                    actions.Add(new TutorialFulfilledAction(EnumConverter<FulfilledActionType>.Convert(actionNode.GetAttribute("name", string.Empty), true), actionNode.GetAttribute("value", string.Empty)));
                }
                tutorial.SetFulfilledActions(actions);
            }
            IEnumerable<IGraphSerializer> tutorialStepNodes = tutorialNode.GetChildNodes("tutorialstep");   
            IEnumerable<TutorialStep> steps = CreateTutorialSteps(manager, id, tutorialStepNodes);
            tutorial.SetTutorialSteps(steps);

            return tutorial;
        }

        /// <summary>
        /// Creates the tutorial steps.
        /// </summary>
        /// <param name="tutorialStepNodes"></param>
        /// <param name="manager"></param>
        /// <param name="tutorialType"></param>
        /// <returns></returns>
        private IEnumerable<TutorialStep> CreateTutorialSteps(ITutorialManager manager, string tutorialType, IEnumerable<IGraphSerializer> tutorialStepNodes)
        {
            List<TutorialStep> steps = new List<TutorialStep>();
            // Numbering restarts at 1 on each nesting level. With steps A, composite{B, C}, D, the
            // outer steps get 1, 2 and 3, and B and C get 1 and 2.
            int stepNum = 1;
            foreach (IGraphSerializer tutorialStepNode in tutorialStepNodes)
            {
                TutorialStep step;
                // Only the exact lowercase "composite" makes a composite step. Its child
                // "tutorialstep" nodes are built by the same method, recursively.
                if (tutorialStepNode.GetAttribute("type", string.Empty) == "composite")
                {
                    CompositeTutorialStep compositeStep = new CompositeTutorialStep(stepNum);
                    IEnumerable<IGraphSerializer> childTutorialStepNodes = tutorialStepNode.GetChildNodes("tutorialstep");
                    compositeStep.SetTutorialSteps(CreateTutorialSteps(manager, tutorialType, childTutorialStepNodes));
                    step = compositeStep;
                }
                else
                {
                    string stepId = tutorialStepNode.GetChildNode("stepID").Text;
                    // Leaf steps are always created unfulfilled and with no saved condition
                    // progress.
                    step = CreateTutorialStepFromData(tutorialStepNode,
                                                      stepNum,
                                                      false);
                }
                stepNum++;
                steps.Add(step);
            }
            return steps;
        }

        /// <summary>
        /// Creates the tutorial step from data.
        /// </summary>
        /// <param name="stepData"></param>
        /// <param name="step"></param>
        /// <param name="fulfilled"></param>
        /// <param name="conditionsProgress"></param>
        /// <returns></returns>
        private TutorialStep CreateTutorialStepFromData(IGraphSerializer stepData, int step, bool fulfilled, IEnumerable<ConditionProgress> conditionsProgress = null)
        {
            // The stepID text builds the step's key strings. A stepID of "main3" gives the
            // headline key "tutorial_step_main3_headline" and, when there is text,
            // "tutorial_step_main3_text".
            string stepId = stepData.GetChildNode("stepID").Text;

            // The text node's content is never copied into the step. It only decides whether a
            // text key is set or an empty string is used instead.
            bool stepHasText = !string.IsNullOrEmpty(stepData.GetChildNode("text").Text);
            TutorialStep newStep = null;
            // A FormatException from building the condition, such as a non-numeric condition id,
            // is logged with the step id and newStep stays null. Every other exception, including
            // ArgumentException from an unknown enum name, passes on to the caller.
            try
            {
            newStep = new TutorialStep(stepId, step, "tutorial_step_" + stepId + "_headline"  , stepHasText ? "tutorial_step_" + stepId + "_text" : string.Empty, fulfilled)
            {
                Condition = CreateCondition(stepData, conditionsProgress)
            };
            }
            catch (FormatException e)
            {
                Logger.Log("[Tutorial] Error while creating " + stepId + "\n" + e.Message, LogLevel.Error);
            }
            catch (Exception e)
            {
                throw e;
            }

            // bool.Parse accepts "true" or "false" in any letter case. Any other value throws a
            // FormatException outside the try block above.
            if (stepData.HasAttribute("keepButtonsEnabled"))
            {
                newStep.KeepButtonsActive = bool.Parse(stepData.GetAttribute("keepButtonsEnabled", string.Empty));
            }
            else
            {
                newStep.KeepButtonsActive = false;
            }

			IEnumerable<IGraphSerializer> buttonNodes;
			buttonNodes = stepData.GetChildNodes("activebutton");
			List<TutorialActiveButton> buttons = new List<TutorialActiveButton>();
			foreach (IGraphSerializer buttonNode in buttonNodes)
			{
			    // The pointer child node is optional. Without it the button gets a null config
			    // rather than one with zero values.
			    IGraphSerializer pointerXml = buttonNode.GetChildNode("pointer");
			    PointerConfig pointerConfig = null;
			    if (pointerXml != null)
			    {
			        pointerConfig = LoadPointer(pointerXml);
			    }
			    // An absent id or subId becomes an empty string, and an absent animate or
			    // pathAnimate defaults to "false".
			    buttons.Add(new TutorialActiveButton(buttonNode.GetAttribute("id", string.Empty), buttonNode.GetAttribute("subId", string.Empty), pointerConfig, bool.Parse(buttonNode.GetAttribute("animate", "false")), bool.Parse(buttonNode.GetAttribute("pathAnimate", "false"))));
			}
			newStep.SetTutorialButtons(buttons);

            // Inactive buttons carry only their id; any pointer or animation attributes on these
            // nodes are not read.
            IEnumerable<IGraphSerializer> inactiveButtonNodes = stepData.GetChildNodes("inactivebutton");
            List<string> inactiveButtons = new List<string>();
            foreach (IGraphSerializer buttonNode in inactiveButtonNodes)
            {
                inactiveButtons.Add(buttonNode.GetAttribute("id", string.Empty));
                Logger.Log("debuglog add inactive button: " + buttonNode.GetAttribute("id", string.Empty), LogLevel.Info);
            }
            newStep.SetInactiveTutorialButtons(inactiveButtons);


            IEnumerable<IGraphSerializer> actionNodes = stepData.GetChildNodes("action");
            List<TutorialStepAction> actions = new List<TutorialStepAction>();
            foreach (IGraphSerializer actionNode in actionNodes)
            {
                // Each action is given the shared bus. Its name is parsed ignoring case, and a
                // name not in TutorialStepActionType throws.
                TutorialStepAction action = new TutorialStepAction(_bus);
                action.Name = (TutorialStepActionType)Enum.Parse(typeof(TutorialStepActionType), actionNode.GetAttribute("name", string.Empty), true);
                // The param nodes are stored raw and are not parsed here.
                action.Params = actionNode.GetChildNodes("param");
                actions.Add(action);
            }
            newStep.Actions = actions;

            // Rewards are kept as their "name" attribute strings, each logged as it is read.
            IEnumerable<IGraphSerializer> rewardNodes = stepData.GetChildNodes("reward");
            List<string> rewards = new List<string>();
            foreach (IGraphSerializer rewardNode in rewardNodes)
            {
                rewards.Add(rewardNode.GetAttribute("name", string.Empty));
                Logger.Log("[Tutorial] reward: " + rewardNode.GetAttribute("name", string.Empty), LogLevel.Info);
            }
            newStep.Rewards = rewards;

            return newStep;
        }

        /// <summary>
        /// Builds a pointer config from a named preset. An empty preset id silently gives zero
        /// anchors, zero offset and zero rotation. A non-empty id that no loaded preset matches
        /// gives the same zero values, but logs a warning first.
        /// </summary>
        private PointerConfig LoadPointer(IGraphSerializer pointerXml)
        {
            string presetId = pointerXml.GetAttribute("preset", string.Empty);
            Vector2 anchorMin = Vector2.zero;
            Vector2 anchorMax = Vector2.zero;
            Vector2 offset = Vector2.zero;
            float rotation = 0;
            if (_pointerPresets.ContainsKey(presetId))
            {
                PointerPreset preset = _pointerPresets[presetId];
                anchorMin = preset.AnchorMin;
                anchorMax = preset.AnchorMax;
                offset = preset.Offset;
                rotation = preset.Rotation;
            }
            else if (presetId != string.Empty)
            {
                Logger.Log("[Tutorial]Preset not found! Tried to load pointer presetId '" + presetId + "'", LogLevel.Warning);
            }

            return new PointerConfig(anchorMin, anchorMax, offset, rotation);
        }

        /// <summary>
        /// Creates the condition.
        /// </summary>
        /// <param name="stepData"></param>
        /// <param name="conditionsProgress"></param>
        /// <returns></returns>
        private ICondition CreateCondition(IGraphSerializer stepData, IEnumerable<ConditionProgress> conditionsProgress)
        {
            // Each condition's "type" text is parsed ignoring case. A name that is not an enum
            // member throws, while a member with no case in GetConditionForType returns null and
            // is skipped.
            List<ICondition> conditions = new List<ICondition>();
            IEnumerable<IGraphSerializer> conditionNodes = stepData.GetChildNodes("condition");
            foreach (IGraphSerializer conditionNode in conditionNodes)
            {
                TutorialConditionType type = (TutorialConditionType)Enum.Parse(typeof(TutorialConditionType), conditionNode.GetChildNode("type").Text, true);
                ICondition condition = GetConditionForType(type, conditionNode);
                if (condition != null)
                {
                    if (conditionsProgress != null)
                    {
                        // Saved progress is matched by condition id, and the first entry with that
                        // id wins; an unmatched condition keeps its fresh progress.
                        ConditionProgress progress = conditionsProgress.FirstOrDefault(each => each.Id == condition.Id);
                        if (progress != null)
                            condition.Progress = progress.Progress;
                    }
                    conditions.Add(condition);
                }
            }
            // Two or more conditions are wrapped in a composite with id 0, kept in document order.
            // One condition is returned by itself, and none gives null, so a step may end up with
            // no condition.
            if (conditions.Count > 1)
            {
                return new CompositeCondition(0, _bus, conditions);
            }
            if (conditions.Count == 1)
                return conditions[0];

            return null;
        }

        /// <summary>
        /// Gets the condition for type.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="conditionData"></param>
        /// <returns></returns>
        private ICondition GetConditionForType(TutorialConditionType type, IGraphSerializer conditionData)
        {
            TutorialCondition condition = null;
            // The id must be an integer. A non-numeric value throws a FormatException, which
            // CreateTutorialStepFromData catches and logs.
            int id = int.Parse(conditionData.GetChildNode("id").Text);
            switch (type)
            {
                case TutorialConditionType.PinClicked:
                    condition = new PinClickedCondition(id, _bus);
                    break;
                case TutorialConditionType.PopupClosed:
                    condition = new PopupClosedCondition(id, _bus);
                    break;
                case TutorialConditionType.TutorialButtonClicked:
                    condition = new TutorialButtonClickedCondition(id, _bus);
                    break;
                case TutorialConditionType.TutorialButtonActive:
                    condition = new TutorialButtonActiveCondition(id, _bus);
                    break;
                case TutorialConditionType.WindowClosed:
                    condition = new WindowClosedCondition(id, _bus);
                    break;
                case TutorialConditionType.WindowOpened:
                    condition = new WindowOpenedCondition(id, _bus);
                    break;
                case TutorialConditionType.EntityInPark:
                    condition = new GameEntityInParkCondition(id, _bus, 1);
                    break;
                case TutorialConditionType.StoryTaskActive:
                    condition = new StoryTaskActiveCondition(id, _bus);
                    break;
                case TutorialConditionType.PopupOpened:
                    condition = new PopupOpenedCondition(id, _bus);
                    break;
                case TutorialConditionType.BuyCard:
                    condition = new BuyCardCondition(id, _bus, 1);
                    break;
                case TutorialConditionType.BuildCard:
                    condition = new BuildCardCondition(id, _bus, 1);
                    break;
                case TutorialConditionType.BuildAllCardsInLibrary:
                    condition = new BuildAllCardsInLibraryCondition(id, _bus, 1);
                    break;
                case TutorialConditionType.SelectCard:
                    condition = new SelectCardCondition(id, _bus, 1);
                    break;
                case TutorialConditionType.TutorialFinished:
                    condition = new TutorialFinishedCondition(id, _bus);
                    break;
                case TutorialConditionType.PinVisible:
                    condition = new PinVisibleCondition(id, _bus);
                    break;
                case TutorialConditionType.StoryTaskDone:
                    condition = new StoryTaskDoneCondition(id, _bus);
                    break;
                case TutorialConditionType.CollectProduct:
                    condition = new CollectProductCondition(id, _bus);
                    break;
                case TutorialConditionType.HaveProduct:
                    condition = new HaveProductCondition(id, _bus);
                    break;
                case TutorialConditionType.CardInLibrary:
                    condition = new CardInLibraryCondition(id, _bus, 1);
                    break;
                case TutorialConditionType.ExtendPark:
                    condition = new ParkExtendedCondition(id, _bus);
                    break;
                case TutorialConditionType.EmployeesAssigned:
                    condition = new EmployeeAssignedCondition(id, _bus);
                    break;
                case TutorialConditionType.StorySubTaskDone:
                    condition = new StorySubTaskDoneCondition(id, _bus);
                    break;
                case TutorialConditionType.BoosterCardRevealed:
                    condition = new RevealCardCondition(id, _bus, 1);
                    break;
                case TutorialConditionType.MiniTasksCompleted:
                    condition = new MiniTaskCompletedCondition(id, _bus, 1);
                    break;
                case TutorialConditionType.ContextMenuOpened:
                    condition = new ContextMenuOpenedCondition(id, _bus, 1);
                    break;
                case TutorialConditionType.ContextMenuClosed:
                    condition = new ContextMenuClosedCondition(id, _bus, 1);
                    break;
                case TutorialConditionType.CardPlacementStarted:
                    condition = new CardPlacementStartedCondition(id, _bus, 1);
                    break;
                // For an enum value without a case here, a warning is logged and null is returned
                // before any params are read.
                default:
                    Logger.Log("[Tutorial]No condition class found for type '" + type + "'", LogLevel.Warning);
                    return null;
            }

            // Params are handed to the condition one at a time in document order, after it is
            // built, so InitParam can override constructor defaults.
            IEnumerable<IGraphSerializer> conditionParameters = conditionData.GetChildNodes("param");
            foreach (IGraphSerializer param in conditionParameters)
            {
                condition.InitParam(param);
            }
            return condition;
        }

        /// <summary>
        /// Plain data holder filled in Load and read only by LoadPointer. Id repeats the dictionary
        /// key.
        /// </summary>
        private class PointerPreset
        {
            public string Id { get; set; }
            public Vector2 AnchorMin { get; set; }
            public Vector2 AnchorMax { get; set; }
            public Vector2 Offset { get; set; }
            public float Rotation { get; set; }
        }
    }
 
}
