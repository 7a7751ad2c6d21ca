/*
 * Abstract descriptions of a grammar and its rules, which CompositeGrammar reads to collect
 * grammars and build one parser per rule.
 */
using System.Collections.Generic;

using Nitra.Internal;

namespace Nitra
{
    public abstract class GrammarDescriptor
    {
        public abstract string Name { get; }
        public abstract string FullName { get; }
        public abstract string Namespace { get; }
        public abstract Nemerle.Builtins.Tuple<ExtensibleRuleDescriptor, Nemerle.Builtins.Tuple<string, string>[]>[] BindingPowerRelations { get; }
        public abstract Nemerle.Builtins.Tuple<ExtensibleRuleDescriptor, string[]>[] AllPrecedences { get; }
        public abstract RuleDescriptor[] Rules { get; }
        /// <summary>
        /// CompositeGrammar adds these recursively, before the grammar itself, taking each grammar
        /// once.
        /// </summary>
        public abstract GrammarDescriptor[] Dependencies { get; }

        // Adds to results the end of each token of the grammar that stands in text at pos.
        public abstract void ParseAllGrammarTokens(int pos, string text, HashSet<int> results);
    }

    public abstract class RuleDescriptor
    {
        public abstract string Name { get; }
    }

    public abstract class SimpleRuleDescriptor : RuleDescriptor
    {
        /// <summary>
        /// CompositeGrammar calls this once per rule; the parser takes its ids and Earley states
        /// from grammar.
        /// </summary>
        public abstract SimpleRuleParser NewParser(CompositeGrammar grammar);
        /// <summary>
        /// Builds the tree of this rule between startPos and endPos of parseResult.
        /// </summary>
        public abstract ParseTree CreateParseTree(int startPos, int endPos, ParseResult parseResult, CompositeGrammar grammar);
    }

    public abstract class ExtensibleRuleDescriptor : RuleDescriptor
    {
    }

    public sealed class SpanClass
    {
        /// <summary>
        /// A span class here is only its name.
        /// </summary>
        private readonly string _name;

        public SpanClass(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }
    }
}
