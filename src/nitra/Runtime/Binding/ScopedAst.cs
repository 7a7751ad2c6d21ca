/*
 * Defines a scoped AST node with one dependent property, ContainingScope of type TableScope, plus
 * nested holders for a missing or ambiguous node, a list, an option, and ambiguous variants of the
 * list and option. Each concrete holder stores the scope once, guarded by bit 0 of a private bit
 * field. The setter writes only while that bit is clear, the getter throws while it is clear, and
 * ResetProperties clears it. Ambiguous holders forward writes to every alternative and read from
 * the first one. List and option evaluation pass their own scope down to children that have none,
 * then evaluate each child, so the container's scope must be set before evaluation to reach the
 * children.
 */
using System;
using System.Diagnostics;

using Nitra;
using Nitra.Declarations;
using Nitra.Internal;

namespace Nitra.Runtime.Binding
{
    public interface ScopedAst : Nitra.Declarations.IDependentPropertyContainer, Nitra.Declarations.IAst
    {
        /// <summary>
        /// In the concrete holders below, the scope is write-once: the first assignment wins and
        /// later ones are dropped until ResetProperties runs.
        /// </summary>
        [Nitra.Internal.Property("Nitra.Runtime.Binding.ScopedAst.ContainingScope", 0, true, false)]
        TableScope ContainingScope { get; set; }
        /// <summary>
        /// Lets callers test before reading, because reading an unset scope throws in the concrete
        /// holders.
        /// </summary>
        bool IsContainingScopeEvaluated { get; }

        /// <summary>
        /// One class covers two states. With an alternatives array it is ambiguous; built by the
        /// file/span constructor it is missing. IsAmbiguous and IsMissing both depend only on
        /// whether Ambiguities is null.
        /// </summary>
        public sealed class AmbiguousOrMissing : Nitra.Declarations.AstBase, ScopedAst, Nitra.Declarations.IAmbiguousAst
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            private readonly ScopedAst[] _ambiguities;
            [Nemerle.Internal.IgnoreField]
            private int _bitField;
            private TableScope _containingScope;

            public AmbiguousOrMissing(ScopedAst[] ambiguities)
            {
                if (ambiguities == null)
                    throw new ArgumentNullException("ambiguities");
                // File and Span are taken from the first alternative, so an empty array fails here
                // with IndexOutOfRangeException.
                var first = ambiguities[0];
                this.File = first.File;
                this.Span = first.Span;
                _ambiguities = ambiguities;
            }

            /// <summary>
            /// Leaves _ambiguities null, which makes the node report IsMissing.
            /// </summary>
            public AmbiguousOrMissing(Nitra.ProjectSystem.File file, NSpan span)
            {
                this.File = file;
                this.Span = span;
            }

            public override bool IsAmbiguous { get { return Ambiguities != null; } }
            public override bool IsMissing { get { return Ambiguities == null; } }
            public ScopedAst[] Ambiguities { get { return _ambiguities; } }

            Nitra.Declarations.IAst[] Nitra.Declarations.IAmbiguousAst.Ambiguities
            {
                get
                {
                    // The IAmbiguousAst view is valid only for the ambiguous state; a missing node
                    // throws instead of returning null.
                    if (!IsAmbiguous)
                        throw new InvalidOperationException("this.IsAmbiguous");
                    return Ambiguities;
                }
            }

            public override void EvalProperties(Nitra.Declarations.DependentPropertyEvalContext context)
            {
                // Ambiguous nodes hand evaluation to AstUtils for the alternatives; a missing node
                // uses the base evaluation.
                if (IsAmbiguous)
                    AstUtils.EvalAmbiguitiesProperties(context, this);
                else
                    base.EvalProperties(context);
            }

            [Nitra.Internal.Property("Nitra.Runtime.Binding.ScopedAst.ContainingScope", 0, true, false)]
            public TableScope ContainingScope
            {
                get
                {
                    // Reads only the first alternative, relying on the setter having given every
                    // alternative the same value.
                    if (IsAmbiguous)
                        return Ambiguities[0].ContainingScope;
                    // Before any assignment _bitField is 0, so 0 & 1 == 0 and the read throws
                    // rather than returning null.
                    if ((_bitField & 1) == 0)
                        throw new InvalidOperationException("Property 'Nitra.Runtime.Binding.ScopedAst.ContainingScope' is not set'");
                    return _containingScope;
                }
                set
                {
                    if (IsAmbiguous)
                    {
                        // Each alternative applies its own write-once rule, so an alternative that
                        // already holds a scope keeps it.
                        foreach (var e in Ambiguities)
                            e.ContainingScope = value;
                    }
                    else if ((_bitField & 1) == 0)
                    {
                        // Runs only while bit 0 is clear; a second assignment skips this branch,
                        // so the first scope wins.
                        _containingScope = value;
                        _bitField |= 1;
                    }
                }
            }

            public bool IsContainingScopeEvaluated
            {
                get
                {
                    if (IsAmbiguous)
                        return Ambiguities[0].IsContainingScopeEvaluated;
                    return (_bitField & 1) != 0;
                }
            }

            public override void Accept(Nitra.Declarations.IAstVisitor visitor)
            {
                // Passes the alternatives array, which is null for a missing node.
                AstUtils.AcceptToAll<ScopedAst>(visitor, Ambiguities);
            }

            public override bool IsAllPropertiesEvaluated
            {
                // Compares the whole field with 1, so it is true only when bit 0 is the sole bit
                // set, meaning the one property is assigned.
                get { return IsAmbiguous ? Ambiguities[0].IsAllPropertiesEvaluated : _bitField == 1; }
            }

            public override void ResetProperties()
            {
                if (IsAmbiguous)
                    AstUtils.ResetAmbiguitiesProperties(this);
                else
                {
                    // Clearing the flag lets the next assignment take effect; the old
                    // _containingScope value stays but the getter can no longer return it.
                    _bitField = 0;
                }
            }
        }

        /// <summary>
        /// List of scoped nodes with its own write-once scope, which evaluation passes down to the
        /// items.
        /// </summary>
        public sealed class AstList : Nitra.Declarations.AstList<ScopedAst>, ScopedAst.IAstList
        {
            [Nemerle.Internal.IgnoreField]
            private int _bitField;
            [Nemerle.Internal.IgnoreField]
            private TableScope _containingScope;

            public AstList(Located loc) : base(loc, null) { }
            public AstList(Located loc, params ScopedAst[] items) : base(loc, items) { }
            public AstList(Nitra.ProjectSystem.File file, NSpan span) : base(file, span, null) { }
            public AstList(Nitra.ProjectSystem.File file, NSpan span, params ScopedAst[] items) : base(file, span, items) { }

            [Nitra.Internal.Property("Nitra.Runtime.Binding.ScopedAst.ContainingScope", 0, true, false)]
            public TableScope ContainingScope
            {
                get
                {
                    if ((_bitField & 1) == 0)
                        throw new InvalidOperationException("Property 'Nitra.Runtime.Binding.ScopedAst.ContainingScope' is not set'");
                    return _containingScope;
                }
                set
                {
                    if ((_bitField & 1) == 0)
                    {
                        _containingScope = value;
                        _bitField |= 1;
                    }
                }
            }

            public bool IsContainingScopeEvaluated
            {
                get { return (_bitField & 1) != 0; }
            }

            public override void ResetProperties()
            {
                _bitField = 0;
            }

            public override bool IsAllPropertiesEvaluated
            {
                get { return _bitField == 1; }
            }

            public override void EvalProperties(Nitra.Declarations.DependentPropertyEvalContext context)
            {
                // Example: list scope S, item A unset, item B already holding T. A receives S, B
                // keeps T, and both are then evaluated.
                int count = _items.Length;
                for (int i = 0; i < count; i++)
                {
                    ScopedAst item = _items[i];
                    // When the list itself has no scope, nothing is propagated, but every item is
                    // still evaluated.
                    if ((_bitField & 1) != 0 && !item.IsContainingScopeEvaluated)
                        item.ContainingScope = ContainingScope;
                    item.EvalProperties(context);
                }
            }
        }

        /// <summary>
        /// Ambiguous list with no scope storage of its own; all scope access goes through its
        /// alternatives.
        /// </summary>
        public sealed class AmbiguousAstList : Nitra.Declarations.AmbiguousAstList<ScopedAst>, ScopedAst.IAstList
        {
            public AmbiguousAstList(ScopedAst.IAstList[] ambiguities) : base(ambiguities) { }

            /// <summary>
            /// Exposes the base alternatives as IAstList so their ContainingScope members can be
            /// reached.
            /// </summary>
            public new ScopedAst.IAstList[] Ambiguities
            {
                get { return (ScopedAst.IAstList[])base.Ambiguities; }
            }

            [Nitra.Internal.Property("Nitra.Runtime.Binding.ScopedAst.ContainingScope", 0, true, false)]
            public TableScope ContainingScope
            {
                get
                {
                    // Reads only the first alternative, which throws if that alternative's scope
                    // is unset.
                    return Ambiguities[0].ContainingScope;
                }
                set
                {
                    // Writes to every alternative, each keeping its own first-wins rule.
                    foreach (var e in Ambiguities)
                        e.ContainingScope = value;
                }
            }

            public bool IsContainingScopeEvaluated
            {
                get
                {
                    return Ambiguities[0].IsContainingScopeEvaluated;
                }
            }
        }

        /// <summary>
        /// Optional scoped node. Like AstList, it holds a write-once scope that it pushes to the
        /// value during evaluation.
        /// </summary>
        public sealed class AstOption : Nitra.Declarations.AstOption<ScopedAst>, ScopedAst.IAstOption
        {
            [Nemerle.Internal.IgnoreField]
            private int _bitField;
            [Nemerle.Internal.IgnoreField]
            private TableScope _containingScope;

            public AstOption(Located loc) : base(loc) { }
            public AstOption(Nitra.ProjectSystem.File file, NSpan span) : base(file, span) { }
            public AstOption(Located loc, ScopedAst value) : base(loc, value) { }
            public AstOption(Nitra.ProjectSystem.File file, NSpan span, ScopedAst value) : base(file, span, value) { }

            [Nitra.Internal.Property("Nitra.Runtime.Binding.ScopedAst.ContainingScope", 0, true, false)]
            public TableScope ContainingScope
            {
                get
                {
                    if ((_bitField & 1) == 0)
                        throw new InvalidOperationException("Property 'Nitra.Runtime.Binding.ScopedAst.ContainingScope' is not set'");
                    return _containingScope;
                }
                set
                {
                    if ((_bitField & 1) == 0)
                    {
                        _containingScope = value;
                        _bitField |= 1;
                    }
                }
            }

            public bool IsContainingScopeEvaluated
            {
                get { return (_bitField & 1) != 0; }
            }

            public override void ResetProperties()
            {
                _bitField = 0;
            }

            public override bool IsAllPropertiesEvaluated
            {
                get { return _bitField == 1; }
            }

            public override void EvalProperties(Nitra.Declarations.DependentPropertyEvalContext context)
            {
                // With no value nothing is evaluated, and the scope stays only on the option.
                if (HasValue)
                {
                    ScopedAst item = _value;
                    // The value inherits the option's scope only if the option has one and the
                    // value does not.
                    if ((_bitField & 1) != 0 && !item.IsContainingScopeEvaluated)
                        item.ContainingScope = ContainingScope;
                    item.EvalProperties(context);
                }
            }
        }

        /// <summary>
        /// Ambiguous option that forwards scope writes to all alternatives and reads from the
        /// first.
        /// </summary>
        public sealed class AmbiguousAstOption : Nitra.Declarations.AmbiguousAstOption<ScopedAst>, ScopedAst.IAstOption
        {
            public AmbiguousAstOption(ScopedAst.IAstOption[] ambiguities) : base(ambiguities) { }

            public new ScopedAst.IAstOption[] Ambiguities
            {
                get { return (ScopedAst.IAstOption[])base.Ambiguities; }
            }

            [Nitra.Internal.Property("Nitra.Runtime.Binding.ScopedAst.ContainingScope", 0, true, false)]
            public TableScope ContainingScope
            {
                get
                {
                    return Ambiguities[0].ContainingScope;
                }
                set
                {
                    foreach (var e in Ambiguities)
                        e.ContainingScope = value;
                }
            }

            public bool IsContainingScopeEvaluated
            {
                get { return Ambiguities[0].IsContainingScopeEvaluated; }
            }
        }

        /// <summary>
        /// Shared by AstList and AmbiguousAstList, so callers can set or query the scope without
        /// knowing whether the list is ambiguous.
        /// </summary>
        public interface IAstList
            : System.Collections.IEnumerable, System.Collections.Generic.IEnumerable<ScopedAst>,
            Nitra.Declarations.IDependentPropertyContainer,
            Nitra.Declarations.IAst,
            Nitra.Declarations.IAstList<ScopedAst>,
            System.Collections.Generic.ICollection<ScopedAst>,
            System.Collections.Generic.IList<ScopedAst>
        {
            [Nitra.Internal.Property("Nitra.Runtime.Binding.ScopedAst.ContainingScope", 0, true, false)]
            TableScope ContainingScope { get; set; }
            bool IsContainingScopeEvaluated { get; }
        }

        /// <summary>
        /// Shared by AstOption and AmbiguousAstOption for the same reason as IAstList.
        /// </summary>
        public interface IAstOption
            : Nitra.Declarations.IDependentPropertyContainer, Nitra.Declarations.IAst, Nitra.Declarations.IAstOption<ScopedAst>
        {
            [Nitra.Internal.Property("Nitra.Runtime.Binding.ScopedAst.ContainingScope", 0, true, false)]
            TableScope ContainingScope { get; set; }
            bool IsContainingScopeEvaluated { get; }
        }
    }
}
