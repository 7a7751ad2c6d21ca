/*
 * Wraps an array of ASTs as a read-only IList, with File and Span kept from construction. Every
 * mutating member throws NotSupportedException. AmbiguousAstList takes its items, file and span
 * from the first alternative and forwards evaluation, reset and visiting to all alternatives
 * through AstUtils.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Nitra.ProjectSystem;

namespace Nitra.Declarations
{
    public interface IAstList<T> : IAst, IList<T> where T : IAst
    {
    }

    // A read-only list of ASTs.
    public class AstList<T> : AstBase, IAstList<T> where T : IAst
    {
        protected readonly T[] _items;

        public AstList(Located loc, T[] items) : this(loc.File, loc.Span, items)
        {
        }

        public AstList(File file, NSpan span, T[] items)
        {
            File = file;
            Span = span;
            // A null array becomes an empty one, so Count is 0 and enumeration works without null
            // checks.
            _items = items ?? new T[0];
        }

        public int Count
        {
            get { return _items.Length; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        public T this[int index]
        {
            get { return _items[index]; }
            // Assigning throws even though the getter works, keeping the array as built.
            set { throw ReadOnly(); }
        }

        public int IndexOf(T item)
        {
            // Array.IndexOf uses the default equality comparer and gives -1 where item is absent,
            // which Contains turns into false.
            return Array.IndexOf(_items, item);
        }

        public bool Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            _items.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            // The cast yields the array's generic enumerator.
            return ((IEnumerable<T>)_items).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// The mutators are explicit interface members, so they are reachable only through
        /// IList&lt;T&gt; or ICollection&lt;T&gt;, and then they throw.
        /// </summary>
        void IList<T>.Insert(int index, T item)
        {
            throw ReadOnly();
        }

        void IList<T>.RemoveAt(int index)
        {
            throw ReadOnly();
        }

        void ICollection<T>.Add(T item)
        {
            throw ReadOnly();
        }

        void ICollection<T>.Clear()
        {
            throw ReadOnly();
        }

        bool ICollection<T>.Remove(T item)
        {
            throw ReadOnly();
        }

        private static NotSupportedException ReadOnly()
        {
            return new NotSupportedException("An AST list is read-only.");
        }
    }

    // The alternatives of an ambiguous list: its items are read from the first, and each call is passed on to them all.
    public class AmbiguousAstList<T> : AstList<T>, IAmbiguousAst where T : IAst
    {
        private readonly IAstList<T>[] _ambiguities;

        /// <summary>
        /// ambiguities must hold at least one alternative, or indexing [0] throws. Its items are
        /// copied by ToArray at construction, so Count and the indexer show the first alternative
        /// as it was then.
        /// </summary>
        public AmbiguousAstList(IAstList<T>[] ambiguities) : base(ambiguities[0].File, ambiguities[0].Span, ambiguities[0].ToArray())
        {
            _ambiguities = ambiguities;
        }

        public IAstList<T>[] Ambiguities
        {
            get { return _ambiguities; }
        }

        IAst[] IAmbiguousAst.Ambiguities
        {
            get { return _ambiguities; }
        }

        public override bool IsAmbiguous
        {
            get { return true; }
        }

        public override bool IsAllPropertiesEvaluated
        {
            // Only the first alternative is checked, though EvalProperties runs on all of them.
            get { return _ambiguities[0].IsAllPropertiesEvaluated; }
        }

        public override void EvalProperties(DependentPropertyEvalContext context)
        {
            AstUtils.EvalAmbiguitiesProperties(context, this);
        }

        public override void ResetProperties()
        {
            AstUtils.ResetAmbiguitiesProperties(this);
        }

        public override void Accept(IAstVisitor visitor)
        {
            // This visits the alternatives themselves, not their items.
            AstUtils.AcceptToAll(visitor, _ambiguities);
        }
    }
}
