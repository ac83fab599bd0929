/*
 * Loads tip definitions from "tipp" graph nodes into a list of Tip objects and hands that list out
 * on request. Load has to run before GetTips returns anything: the list is only created when the
 * first tip is added, so GetTips returns null until then.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.Core.Resources;

namespace GalsaNia.Quatatia.Modules.Tips
{

    public class TipManager : IGraphLoader, ITipManager
    {
        List<ITip> _tips;
        public TipManager()
        {

        }
        
        public void Load(IGraphSerializer element)
        {
            // Each "tipp" child becomes one tip, in document order, and is appended to tips that
            // earlier Load calls added.
            foreach (var tip in element.GetChildNodes("tipp"))
            {
                AddTip(tip);
            }
        }

        void AddTip(IGraphSerializer tip)
        {
            if (_tips == null)
            {
                _tips = new List<ITip>();
            }

            // The "loca" text is a key base: "hint_a" gives "hint_a_title" and "hint_a_content".
            var title = tip.GetChildNode("loca").Text;
            string[] resultParams = null;
            var paramsSerializers = tip.GetChildNodes("params");
            if (paramsSerializers != null)
            {
                // Params are flattened into key/gameconstant pairs, so two "params" nodes give
                // [key0, const0, key1, const1]. A missing attribute becomes an empty string. If
                // GetChildNodes returns null, the params stay null.
                resultParams = new string[paramsSerializers.Count() * 2];
                for (var i = 0; i < paramsSerializers.Count(); i++)
                {
                    var paramsSerializersArray = paramsSerializers.ToArray()[i];
                    resultParams[i * 2] = paramsSerializersArray.GetAttribute("key", string.Empty);
                    resultParams[i * 2 + 1] = paramsSerializersArray.GetAttribute("gameconstant", String.Empty);
                }
            }

            _tips.Add(new Tip(title + "_title", title + "_content", resultParams));
        }

        public IEnumerable<ITip> GetTips()
        {
            return _tips;
        }

    }

}
