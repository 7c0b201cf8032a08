/*
 * Holds a read-only value together with an order key, with value equality. Equals needs the same
 * closed generic type and compares both parts through EqualityComparer.Default. GetHashCode
 * combines both parts, so equal pairs hash alike. ToString prints a null part as empty text.
 */
using System.Diagnostics;

namespace TownOfImpostors.Roles
{
    [DebuggerDisplay("\\{ value = {storedValue}, order = {storedOrder} }")]
    sealed class ValueOrderPair<TValue, TOrder>
    {
        private readonly TValue storedValue;
        private readonly TOrder storedOrder;
        [DebuggerHidden] public ValueOrderPair(TValue value, TOrder order) { storedValue = value; storedOrder = order; }
        [DebuggerHidden] public TValue GetValue() => storedValue;
        [DebuggerHidden] public TOrder GetOrder() => storedOrder;
        [DebuggerHidden] public override bool Equals(object value) => value is ValueOrderPair<TValue, TOrder> other && System.Collections.Generic.EqualityComparer<TValue>.Default.Equals(storedValue, other.storedValue) && System.Collections.Generic.EqualityComparer<TOrder>.Default.Equals(storedOrder, other.storedOrder);
        /// <summary>
        /// Both parts feed the hash, matching Equals, and a null part hashes through
        /// EqualityComparer.Default without throwing.
        /// </summary>
        [DebuggerHidden] public override int GetHashCode() => (316527651 + System.Collections.Generic.EqualityComparer<TValue>.Default.GetHashCode(storedValue)) * -1521134295 + System.Collections.Generic.EqualityComparer<TOrder>.Default.GetHashCode(storedOrder);
        [DebuggerHidden] public override string ToString() => string.Format(null, "{{ value = {0}, order = {1} }}", new object[] { storedValue?.ToString(), storedOrder?.ToString() });
    }
}
