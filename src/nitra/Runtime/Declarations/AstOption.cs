/*
 * Holds an optional AST with its file and span. The constructors without a value leave HasValue
 * false and Value at default(T). AmbiguousAstOption reads HasValue and Value from its first
 * alternative and forwards evaluation, reset and visiting to all of them.
 */
using Nitra.ProjectSystem;

namespace Nitra.Declarations
{
    public interface IAstOption<T> : IAst where T : IAst
    {
        bool HasValue { get; }
        T Value { get; }
    }

    public class AstOption<T> : AstBase, IAstOption<T> where T : IAst
    {
        /// <summary>
        /// This is set only by the constructors that take a value, so a given value that is null
        /// still counts as present.
        /// </summary>
        private readonly bool _hasValue;
        protected readonly T _value;

        public AstOption(Located loc) : this(loc.File, loc.Span)
        {
        }

        public AstOption(File file, NSpan span)
        {
            File = file;
            Span = span;
        }

        public AstOption(Located loc, T value) : this(loc.File, loc.Span, value)
        {
        }

        /// <summary>
        /// Chains to the valueless constructor for File and Span, then marks the value present.
        /// </summary>
        public AstOption(File file, NSpan span, T value) : this(file, span)
        {
            _hasValue = true;
            _value = value;
        }

        public virtual bool HasValue
        {
            get { return _hasValue; }
        }

        public virtual T Value
        {
            get { return _value; }
        }
    }

    // The alternatives of an ambiguous option: its value is read from the first, and each call is passed on to them all.
    public class AmbiguousAstOption<T> : AstOption<T>, IAmbiguousAst where T : IAst
    {
        private readonly IAstOption<T>[] _ambiguities;

        /// <summary>
        /// The option is built as if empty. HasValue and Value are overridden to read the first
        /// alternative, so ambiguities must not be empty.
        /// </summary>
        public AmbiguousAstOption(IAstOption<T>[] ambiguities) : base(ambiguities[0].File, ambiguities[0].Span)
        {
            _ambiguities = ambiguities;
        }

        public IAstOption<T>[] Ambiguities
        {
            get { return _ambiguities; }
        }

        IAst[] IAmbiguousAst.Ambiguities
        {
            get { return _ambiguities; }
        }

        public override bool HasValue
        {
            get { return _ambiguities[0].HasValue; }
        }

        public override T Value
        {
            get { return _ambiguities[0].Value; }
        }

        public override bool IsAmbiguous
        {
            get { return true; }
        }

        public override bool IsAllPropertiesEvaluated
        {
            // Only the first alternative is reported, though evaluation runs on all of them.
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
            // This visits each alternative option, not the value inside it.
            AstUtils.AcceptToAll(visitor, _ambiguities);
        }
    }
}
