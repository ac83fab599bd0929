/*
 * Reads every "gameobject" child of a graph node into a GameObjectDefinition and registers each
 * one with the factory manager under its type and id. LoadElement parses the attributes, the
 * occupation and influence cell sets, the component references and any character info, which it
 * attaches as an extension. Offsets and scales fall back to zero and one when parsing fails. Cell
 * sets, spot range and character info have no such fallback, so bad text there throws out of Load.
 */
using System;
using GalsaNia.Core.Game;
using GalsaNia.Core.Resources;
using GalsaNia.Core.Service;
using UnityEngine;

namespace GalsaNia.Quatatia.Park
{
    public class GameObjectDefinitionsLoader : IGraphLoader
    {
        public void Load(IGraphSerializer element) {
            foreach (IGraphSerializer e in element.GetChildNodes("gameobject"))
                LoadElement(e);
        }

        private void LoadElement(IGraphSerializer element) {
            String idGO = element.GetAttribute("id", String.Empty);
            String typeGO = element.GetAttribute("type", String.Empty);
            String skinGO = element.GetAttribute("skin", String.Empty);

            GameObjectDefinition tmpDef = new GameObjectDefinition {
                type = typeGO,
                skin = skinGO
            };

            tmpDef.PinIcon = element.GetAttribute("pinIcon", String.Empty);

            String off_x = element.GetAttribute("x_offset", "0");
            String off_y = element.GetAttribute("y_offset", "0");

            String off_baby_x = element.GetAttribute("x_offset_baby", "0");
            String off_baby_y = element.GetAttribute("y_offset_baby", "0");

            String scale = element.GetAttribute("scale", "1");
            String scaleBaby = element.GetAttribute("scale_baby", "1");

            // Offsets are parsed as whole numbers, so text such as "2.5" throws. Both axes then
            // fall back to Vector2.zero, not just the bad one.
            try {
                tmpDef.offset = new Vector2(Int32.Parse(off_x), Int32.Parse(off_y));
            } catch (Exception) {
                tmpDef.offset = Vector2.zero;
            }

            try {
                tmpDef.offsetBaby = new Vector2(Int32.Parse(off_baby_x), Int32.Parse(off_baby_y));
            } catch (Exception) {
                tmpDef.offsetBaby = Vector2.zero;
            }

            // Any parse failure, including empty text, leaves the scale at 1f.
            try {
                tmpDef.scale = Single.Parse(scale);
            } catch (Exception) {
                tmpDef.scale = 1f;
            }

            try {
                tmpDef.scaleBaby = Single.Parse(scaleBaby);
            } catch (Exception) {
                tmpDef.scaleBaby = 1f;
            }

            // A missing occupation or influence node leaves that cell set null rather than empty.
            tmpDef.occupation = LoadCellSet(element.GetChildNode("occupation"));

            IGraphSerializer influenceNode = element.GetChildNode("influence");
            tmpDef.influence = LoadCellSet(influenceNode);
            // spotrange is read only when an influence node exists; otherwise it keeps the int
            // default of zero.
            if (influenceNode != null) {
                tmpDef.spotrange = Int32.Parse(influenceNode.GetAttribute("spotrange", "0"));
            }

            // Components is assigned on every load, so a registered definition has a list even
            // when it has no component nodes.
            tmpDef.Components = new System.Collections.Generic.List<GameObjectComponentRef>();
            foreach (IGraphSerializer componentNode in element.GetChildNodes("component")) {
                GameObjectComponentRef componentRef = LoadComponentRef(componentNode);
                if (componentRef != null) {
                    tmpDef.Components.Add(componentRef);
                }
            }

            // Each characterinfo node adds a separate GameObjectCharacterInfo extension, but
            // GetExtension returns only the first. A missing attribute passes empty text to
            // float.Parse, which throws.
            foreach (IGraphSerializer componentNode in element.GetChildNodes("characterinfo")) {
                GameObjectCharacterInfo characterInfo = new GameObjectCharacterInfo();
                characterInfo.idleProbability = float.Parse(componentNode.GetAttribute("idleProbability", string.Empty));
                characterInfo.walkVariationProbabilty = float.Parse(componentNode.GetAttribute("walkVariationProbabilty", string.Empty));
                characterInfo.speed = float.Parse(componentNode.GetAttribute("speed", string.Empty));

                tmpDef.AddExtension(characterInfo);
            }

            // Registration comes after all parsing, so an exception anywhere above means the
            // definition is never registered.
            ServiceLocator.Instance.GetService<IInitializableFactoryManager>().SetGameObjectDefinition(typeGO, idGO, tmpDef);
        }

        /// <summary>
        /// Returns null for a null node. Otherwise it starts from CellSet(0, 0, 0, 0), adds each
        /// rect, and then adds each single cell as a 1 by 1 rect; a cell with x 3 and y 4 becomes
        /// Add(3, 4, 1, 1).
        /// </summary>
        private static CellSet LoadCellSet(IGraphSerializer cellSetNode) {
            CellSet cs = null;
            if (cellSetNode != null) {
                cs = new CellSet(0, 0, 0, 0);
                foreach (IGraphSerializer rectNode in cellSetNode.GetChildNodes("rect")) {
                    int x = int.Parse(rectNode.GetAttribute("x", String.Empty));
                    int y = int.Parse(rectNode.GetAttribute("y", String.Empty));
                    int width = int.Parse(rectNode.GetAttribute("width", String.Empty));
                    int height = int.Parse(rectNode.GetAttribute("height", String.Empty));
                    cs.Add(x, y, width, height);
                }

                foreach (IGraphSerializer cellNode in cellSetNode.GetChildNodes("cell")) {
                    int x = int.Parse(cellNode.GetAttribute("x", String.Empty));
                    int y = int.Parse(cellNode.GetAttribute("y", String.Empty));
                    cs.Add(x, y, 1, 1);
                }
            }
            return cs;
        }

        /// <summary>
        /// Builds a component reference from its node's attributes. A "constructionsite" component
        /// gets the state fallback "under_construction" and any other id gets null; the remaining
        /// attributes fall back to empty text.
        /// </summary>
        private GameObjectComponentRef LoadComponentRef(IGraphSerializer componentRefNode) {
            GameObjectComponentRef componentRef = new GameObjectComponentRef();
            componentRef.id = componentRefNode.GetAttribute("id", String.Empty);

            if (componentRef.id == "constructionsite") {
                componentRef.state = componentRefNode.GetAttribute("state", "under_construction");
            } else {
                componentRef.state = componentRefNode.GetAttribute("state", null);
            }

            componentRef.type = componentRefNode.GetAttribute("type", String.Empty);
            componentRef.compref = componentRefNode.GetAttribute("compref", String.Empty);
            componentRef.skin = componentRefNode.GetAttribute("skin", String.Empty);
            componentRef.resourcePack = componentRefNode.GetAttribute("resourcepack", String.Empty);

            return componentRef;
        }
    }
}
