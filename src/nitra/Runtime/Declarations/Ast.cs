/*
 * Defines what every AST node offers: a file, a span, ambiguity and missing flags, a visitor
 * entry, and dependent properties that are evaluated and reset. AstBase gives the defaults of a
 * node that has none of these. AstUtils lets an ambiguous node pass evaluation, reset and visiting
 * on to each of its alternatives.
 */
using Nitra.ProjectSystem;

namespace Nitra.Declarations
{
    // What the dependent properties are evaluated in: handed through the whole tree.
    public sealed class DependentPropertyEvalContext
    {
    }

    public interface IDependentPropertyContainer
    {
        void EvalProperties(DependentPropertyEvalContext context);
        void ResetProperties();
        bool IsAllPropertiesEvaluated { get; }
    }

    public interface IAst : IDependentPropertyContainer
    {
        File File { get; }
        NSpan Span { get; }
        bool IsAmbiguous { get; }
        bool IsMissing { get; }
        void Accept(IAstVisitor visitor);
    }

    public interface IAmbiguousAst : IAst
    {
        IAst[] Ambiguities { get; }
    }

    public interface IAstVisitor
    {
        void Visit(IAst ast);
    }

    // An AST with no dependent properties and nothing inside; its subclasses override what they have.
    public abstract class AstBase : IAst
    {
        /// <summary>
        /// These are set only through the protected setters, which subclass constructors use.
        /// </summary>
        private File _file;
        private NSpan _span;

        public File File
        {
            get { return _file; }
            protected set { _file = value; }
        }

        public NSpan Span
        {
            get { return _span; }
            protected set { _span = value; }
        }

        public virtual bool IsAmbiguous
        {
            get { return false; }
        }

        public virtual bool IsMissing
        {
            get { return false; }
        }

        /// <summary>
        /// This is true since a node without dependent properties has none left to evaluate.
        /// </summary>
        public virtual bool IsAllPropertiesEvaluated
        {
            get { return true; }
        }

        public virtual void EvalProperties(DependentPropertyEvalContext context)
        {
        }

        public virtual void ResetProperties()
        {
        }

        public virtual void Accept(IAstVisitor visitor)
        {
        }
    }

    public static class AstUtils
    {
        public static void EvalAmbiguitiesProperties(DependentPropertyEvalContext context, IAmbiguousAst ast)
        {
            // Each alternative is evaluated with the same context, in array order.
            foreach (IAst ambiguity in ast.Ambiguities)
                ambiguity.EvalProperties(context);
        }

        public static void ResetAmbiguitiesProperties(IAmbiguousAst ast)
        {
            foreach (IAst ambiguity in ast.Ambiguities)
                ambiguity.ResetProperties();
        }

        // Visits each item; a missing node has none (null).
        public static void AcceptToAll<T>(IAstVisitor visitor, T[] items) where T : IAst
        {
            if (items == null)
                return;
            // This calls visitor.Visit on each item rather than item.Accept, so the visitor
            // decides whether to go inside.
            foreach (T item in items)
                visitor.Visit(item);
        }
    }
}
