/*
 * Describes the result of recovering a parsing sequence: the spans the repair kept, each tagged
 * with its Earley state, and the errors for tokens it inserted.
 */
namespace Nitra.Internal.Recovery
{
    /// <summary>
    /// State holds the Earley state from ParsingSequence.GetEarleyState, not the sequence's own
    /// state number; Begin and End are text positions.
    /// </summary>
    public struct ParsedSubrule
    {
        private readonly int _begin;
        private readonly int _end;
        private readonly int _state;

        public ParsedSubrule(int begin, int end, int state)
        {
            _begin = begin;
            _end = end;
            _state = state;
        }

        public int Begin
        {
            get { return _begin; }
        }

        public int End
        {
            get { return _end; }
        }

        public int State
        {
            get { return _state; }
        }
    }

    // A repair of a parsing sequence: the subrules parsed, in the order of their states, and an error
    // for each token inserted where the text lacked it.
    public sealed class RecoveredSubrules
    {
        private readonly ParsingSequence _parsingSequence;
        private readonly ParsedSubrule[] _subrules;
        private readonly string[] _errors;

        public RecoveredSubrules(ParsingSequence parsingSequence, ParsedSubrule[] subrules, string[] errors)
        {
            _parsingSequence = parsingSequence;
            _subrules = subrules;
            // The arrays are kept as given, so later changes to them show here.
            _errors = errors;
        }

        public ParsingSequence ParsingSequence
        {
            get { return _parsingSequence; }
        }

        public ParsedSubrule[] Subrules
        {
            get { return _subrules; }
        }

        public string[] Errors
        {
            get { return _errors; }
        }

        public int EndPos
        {
            // This is the end of the last subrule, so subrules must not be empty. For [0,2) and
            // [2,5) it is 5.
            get { return _subrules[_subrules.Length - 1].End; }
        }
    }
}
