using System.Collections.Generic;

using Nitra.Internal;

namespace Nitra
{
    // The grammars given with all that they depend on, each once, and a parser for each of their rules.
    public sealed class CompositeGrammar
    {
        private readonly List<GrammarDescriptor> _grammars = new List<GrammarDescriptor>();
        private readonly Dictionary<RuleDescriptor, SimpleRuleParser> _simpleRuleParsers = new Dictionary<RuleDescriptor, SimpleRuleParser>();
        private readonly List<SimpleRuleParser> _ruleParsers = new List<SimpleRuleParser>();
        private int _earleyStateCount;

        public CompositeGrammar(params GrammarDescriptor[] grammars)
        {
            // Dependencies are added before the grammar that needs them. A grammar already added
            // is skipped, so each grammar appears once.
            foreach (GrammarDescriptor grammar in grammars)
                Add(grammar);
            // Parsers are created only after every grammar is added. Every rule must be a
            // SimpleRuleDescriptor, and a rule listed twice makes Dictionary.Add throw.
            foreach (GrammarDescriptor grammar in _grammars)
                foreach (RuleDescriptor rule in grammar.Rules)
                    _simpleRuleParsers.Add(rule, ((SimpleRuleDescriptor)rule).NewParser(this));
        }

        private void Add(GrammarDescriptor grammar)
        {
            if (_grammars.Contains(grammar))
                return;
            foreach (GrammarDescriptor dependency in grammar.Dependencies)
                Add(dependency);
            _grammars.Add(grammar);
        }

        public GrammarDescriptor[] Grammars
        {
            get { return _grammars.ToArray(); }
        }

        public SimpleRuleParser GetSimpleRuleParser(RuleDescriptor rule)
        {
            // Throws KeyNotFoundException for a rule of no grammar here.
            return _simpleRuleParsers[rule];
        }

        public ParseResult Parse(RuleDescriptor rule, SourceSnapshot source)
        {
            return new ParseResult(source, (SimpleRuleDescriptor)rule, this);
        }

        // The rule ids number the raw trees' records: a parser takes one for its rule and one for each sequence inside it.
        internal int NewRuleId(SimpleRuleParser parser)
        {
            _ruleParsers.Add(parser);
            // Ids are 0, 1, 2 in the order they are requested, and each one indexes _ruleParsers.
            return _ruleParsers.Count - 1;
        }

        internal SimpleRuleParser GetRuleParser(int ruleId)
        {
            return _ruleParsers[ruleId];
        }

        // The first of count Earley states that no other parsing sequence of this grammar has.
        internal int NewEarleyStates(int count)
        {
            // For example, requests of 5 then 6 states return 0 and then 5.
            int firstState = _earleyStateCount;
            _earleyStateCount += count;
            return firstState;
        }
    }
}
