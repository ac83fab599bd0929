/*
 * Defines result kinds for a job check as instances told apart by a sequential integer drawn from
 * a shared static counter. Equality and hashing use only that integer.
 */
namespace GalsaNia.Quatatia.Modules.Employees {
    [System.Serializable]
    public class HasJobResultType {
        public int InternalType { get; private set; }

        /// <summary>
        /// Runs before the static constructor body, so the six built-in kinds get 0 to 5 in
        /// declaration order: None 0, Accept 1, up to WrongLifePhase 5.
        /// </summary>
        private static int _nextType = 0;

        /// <summary>
        /// Each construction, including one through a subclass, takes the current counter value and
        /// advances it, so later instances get 6, 7 and so on.
        /// </summary>
        protected HasJobResultType() {
            InternalType = _nextType;
            _nextType++;
        }

        protected static HasJobResultType Add() {
            var type = new HasJobResultType();
            return type;
        }

        static HasJobResultType() {
            None = Add();
            Accept = Add();
            MissingTool = Add();
            TooManyWorkers = Add();
            WorkersFoodNeeded = Add();
            WrongLifePhase = Add();
        }

        public static HasJobResultType None { get; private set; }

        public static HasJobResultType Accept { get; private set; }

        public static HasJobResultType MissingTool { get; private set; }

        public static HasJobResultType TooManyWorkers { get; private set; }

        public static HasJobResultType WorkersFoodNeeded { get; private set; }

        public static HasJobResultType WrongLifePhase { get; private set; }

        //　値での比較演算の実装
        public override bool Equals(object obj) {
            if (obj is HasJobResultType) {
                var loc = (HasJobResultType)obj;
                if (loc.InternalType.Equals(InternalType))
                {
                    return true;
                }
            }
            return false;
        }

        //　ハッシュ値を求める処理
        public override int GetHashCode()
        {
            return InternalType.GetHashCode();
        }

        //　値での演算の実装
        public static bool operator == (HasJobResultType a, HasJobResultType b) {
            // Null on either side yields false, so two null references are not equal here.
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return false;
            }
            return a.Equals(b);
        }
        public static bool operator != (HasJobResultType a, HasJobResultType b) {
            return !(a == b);
        }
    }
}
