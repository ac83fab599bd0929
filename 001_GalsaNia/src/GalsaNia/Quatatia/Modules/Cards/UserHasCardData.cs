/*
 * Holds the user's ownership record for one card: copies held, last action, xp count, built flag
 * and manual unlock. VOCard.UpdateUserHasCardInfos copies these values into the matching card
 * fields.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;

namespace GalsaNia.Quatatia.Modules.Cards {
    public class UserHasCardData {
        public UserHasCardData() {
        }

        public int id {
            get;
            set;
        }

        public int count {
            get;
            set;
        }

        public int last_action {
            get;
            set;
        }

        public int xp_count {
            get;
            set;
        }

        public bool built {
            get;
            set;
        }

        public bool man_unlocked {
            get;
            set;
        }
    }
}
