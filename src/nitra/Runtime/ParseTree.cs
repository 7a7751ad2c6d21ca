/*
 * Defines the base of parse trees and the types around it: a tree prints itself through a
 * PrettyPrintWriter, reads its text through a source snapshot provider found from its location,
 * and takes part in rebuilding by handing itself to a visitor. Option trees wrap a value that may
 * be absent, and ambiguous trees expose their alternatives together with the kind of ambiguity.
 */
using System;
using System.Collections.Generic;

namespace Nitra
{
    public abstract class ParseTree : Located
    {
        // The rule that the tree is parsed by; null for a tree of no rule of its own, such as an option.
        public virtual RuleDescriptor RuleDescriptor
        {
            get { return null; }
        }

        public virtual bool IsAmbiguous
        {
            get { return false; }
        }

        public virtual bool IsMissing
        {
            get { return false; }
        }

        protected virtual IPrettyPrintSource PrettyPrintSource
        {
            get { return GetSourceSnapshotProvider().GetSource(); }
        }

        /// <summary>
        /// Subclasses can override this to read text from elsewhere; PrettyPrintSource and GetText
        /// both go through it.
        /// </summary>
        protected virtual ISourceSnapshotProvider GetSourceSnapshotProvider()
        {
            return Location.Source;
        }

        public string GetText(NSpan span)
        {
            return GetSourceSnapshotProvider().GetSource().GetText(span);
        }

        public abstract void PrettyPrint(PrettyPrintWriter writer, int callerBindingPower, SpanClass spanClass);

        // For a tree with nothing inside to visit.
        public virtual ParseTree Apply(ParseTreeVisitor visitor)
        {
            // Enter and Leave still run so a visitor's hooks fire for this node too; the tree
            // comes back unchanged, passed as both the old and the new tree.
            visitor.Enter(this);
            visitor.Leave(this, this);
            return this;
        }

        public override string ToString()
        {
            var writer = new PrettyPrintWriter();
            PrettyPrint(writer, 0, null);
            return writer.ToString();
        }
    }

    public abstract class OptionParseTree<T> : ParseTree
    {
        private readonly Location _location;
        private readonly bool _hasValue;
        private readonly T _value;

        /// <summary>
        /// Private, so only the nested Some and None can derive from it, which keeps HasValue
        /// consistent with the case.
        /// </summary>
        private OptionParseTree(Location location, bool hasValue, T value)
        {
            _location = location;
            _hasValue = hasValue;
            _value = value;
        }

        public override Location Location
        {
            get { return _location; }
        }

        public bool HasValue
        {
            get { return _hasValue; }
        }

        public T Value
        {
            get
            {
                // A None has no value to give, so reading it throws rather than returning
                // default(T).
                if (!_hasValue)
                    throw new InvalidOperationException("The option has no value.");
                return _value;
            }
        }

        public override void PrettyPrint(PrettyPrintWriter writer, int callerBindingPower, SpanClass spanClass)
        {
            // A None prints nothing; a Some prints the source text of its whole span as one token,
            // not its value's own printing.
            if (_hasValue)
                writer.Token(PrettyPrintSource, Span, true, "Option", spanClass);
        }

        public sealed class Some : OptionParseTree<T>
        {
            public Some(Location location, T value) : base(location, true, value)
            {
            }
        }

        public sealed class None : OptionParseTree<T>
        {
            public None(Location location) : base(location, false, default(T))
            {
            }
        }
    }

    public enum ParseTreeAmbiguityType
    {
        Recovery
    }

    public interface IAmbiguousParseTree
    {
        IList<ParseTree> Ambiguities { get; }
        ParseTreeAmbiguityType AmbiguityType { get; }
    }

    // Rebuilds a tree: Visit gives the tree to put in the place of the one visited.
    public abstract class ParseTreeVisitor
    {
        public virtual void Enter(ParseTree parseTree)
        {
        }

        /// <summary>
        /// The default hands the tree to its own Apply, so each tree type decides how its parts are
        /// visited.
        /// </summary>
        public virtual ParseTree Visit(ParseTree parseTree)
        {
            return parseTree.Apply(this);
        }

        public virtual void Leave(ParseTree oldParseTree, ParseTree newParseTree)
        {
        }
    }
}
