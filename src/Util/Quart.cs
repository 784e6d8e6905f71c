/*
 * Holds four values of one type, fixed at construction, with equality and hashing based on those
 * values rather than on the instance.
 */
using System;

namespace Belnelia.SupplyChain.PIMS.PimsModelData.Util {
    public class Quart<T> {
        private T m_first;
        private T m_second;
        private T m_third;
        private T m_fourth;

        public Quart(T first, T second, T third, T fourth) {
            m_first = first;
            m_second = second;
            m_third = third;
            m_fourth = fourth;
        }

        public T First {
            get { return m_first; }
        }

        public T Second {
            get { return m_second; }
        }

        public T Third {
            get { return m_third; }
        }

        public T Fourth {
            get { return m_fourth; }
        }

        /// <summary>
        /// Compares element by element using the elements' own Equals, so this instance's elements
        /// must be non-null. An instance of a subclass also passes the type test.
        /// </summary>
        public override bool Equals(object obj) {
            Quart<T> other = obj as Quart<T>;

            if (other == null) {
                return false;
            }

            return m_first.Equals(other.m_first)
                && m_second.Equals(other.m_second) 
                && m_third.Equals(other.m_third) 
                && m_fourth.Equals(other.m_fourth);
            
        }

        /// <summary>
        /// Starts at 17, then for each element sets hash to hash times 31 plus that element's hash,
        /// with null counting as 0 and overflow wrapping. Four zero hashes give 17 × 31^4 =
        /// 15699857.
        /// </summary>
        public override int GetHashCode() {
            unchecked {
                int hash = 17;
                hash = hash * 31 + (m_first == null ? 0 : m_first.GetHashCode());
                hash = hash * 31 + (m_second == null ? 0 : m_second.GetHashCode());
                hash = hash * 31 + (m_third == null ? 0 : m_third.GetHashCode());
                hash = hash * 31 + (m_fourth == null ? 0 : m_fourth.GetHashCode());
                return hash;
            }
        }
    }
}
