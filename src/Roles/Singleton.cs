using System.Diagnostics;

namespace TownOfImpostors.Roles
{
    /// <summary>
    /// The debugger shows the pair in the same "{ value = ..., order = ... }" form that ToString
    /// produces.
    /// </summary>
    [DebuggerDisplay("\\{ value = {initializer}, order = {registry} }")]
    sealed class Singleton<T, TT>
    {
        private readonly T initializer;
        private readonly TT registry;
        [DebuggerHidden] public Singleton(T value, TT order) { initializer = value; registry = order; }
        [DebuggerHidden] public T CheckSingleton() => initializer;
        [DebuggerHidden] public TT DeleteSingleton() => registry;
        /// <summary>
        /// Two instances are equal only when both components match under their default comparers,
        /// so two null components count as equal.
        /// </summary>
        [DebuggerHidden] public override bool Equals(object value) => value is Singleton<T, TT> a && System.Collections.Generic.EqualityComparer<T>.Default.Equals(initializer, a.initializer) && System.Collections.Generic.EqualityComparer<TT>.Default.Equals(registry, a.registry);
        /// <summary>
        /// Hash mixes both components, so instances equal under Equals always hash the same.
        /// </summary>
        [DebuggerHidden] public override int GetHashCode() => (316527651 + System.Collections.Generic.EqualityComparer<T>.Default.GetHashCode(initializer)) * -1521134295 + System.Collections.Generic.EqualityComparer<TT>.Default.GetHashCode(registry);
        [DebuggerHidden] public override string ToString() => string.Format(null, "{{ value = {0}, order = {1} }}", new object[] { (object)initializer?.ToString(), (object)registry?.ToString() });
    }
}
