namespace Nitra.Internal
{
    public abstract class SimpleRuleParser
    {
        private readonly int _ruleId;
        private readonly ParsingSequence _parsingSequence;

        /// <summary>
        /// GetEarleyState adds a local state to the first Earley state returned here. So the local
        /// states 0 to earleyStateCount - 1 map onto earleyStateCount Earley states that start
        /// there.
        /// </summary>
        protected SimpleRuleParser(CompositeGrammar grammar, int earleyStateCount)
        {
            // grammar receives this before the derived constructor has run.
            _ruleId = grammar.NewRuleId(this);
            _parsingSequence = new ParsingSequence(this, grammar.NewEarleyStates(earleyStateCount));
        }

        public int RuleId
        {
            get { return _ruleId; }
        }

        public ParsingSequence ParsingSequence
        {
            get { return _parsingSequence; }
        }

        public abstract bool CanParseEmptyString { get; }

        // Parses the rule at pos, recording its raw tree in parseResult: the end of the rule, or -1 where it can't parse.
        public abstract int Parse(int pos, string text, ParseResult parseResult);

        // Recovers the rule at pos where it can't parse (ParseResult.AddRecoveredSequence): the end that the repair reaches.
        public abstract int Recover(int pos, string text, ParseResult parseResult);
    }

    // The sequence of a rule's subrules, whose states are numbered from 0; in the grammar they are Earley states of their own.
    public sealed class ParsingSequence
    {
        private readonly SimpleRuleParser _ruleParser;
        private readonly int _firstEarleyState;

        public ParsingSequence(SimpleRuleParser ruleParser, int firstEarleyState)
        {
            _ruleParser = ruleParser;
            _firstEarleyState = firstEarleyState;
        }

        public SimpleRuleParser RuleParser
        {
            get { return _ruleParser; }
        }

        /// <summary>
        /// Example: with a first Earley state of 40, state 2 gives 42. The value of state is not
        /// checked.
        /// </summary>
        public int GetEarleyState(int state)
        {
            return _firstEarleyState + state;
        }
    }
}
