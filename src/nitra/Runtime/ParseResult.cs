/*
 * Parses a source snapshot with one rule as soon as it is built, trying recovery when the plain
 * parse fails and flagging text left after the end it reaches. The parser is handed this object,
 * whose AddRawTree and AddRecoveredSequence store raw tree records in per-position chains and the
 * best repairs of sequences, which TryGetRawTree, GetRuleParser and TryGetRecoveredSequence read
 * back. Repair errors and leftover text share one error list, which alone decides IsSuccess.
 */
using System;
using System.Collections.Generic;

using Nitra.Internal;
using Nitra.Internal.Recovery;

namespace Nitra
{
    // The parse of a text by a rule. The raw trees are records in one int array: at ptr (always > 0) the rule id,
    // the next record at the same position, the state, then the size of each subrule from ptr + 3 on.
    public sealed class ParseResult : ISourceSnapshotProvider, IPrettyPrintSource
    {
        private readonly SourceSnapshot _sourceSnapshot;
        private readonly SimpleRuleDescriptor _rule;
        private readonly CompositeGrammar _grammar;
        /// <summary>
        /// Slot 0 is filled up front so no record starts there, which lets 0 mean no record, both
        /// at the end of a chain and as the default head of a position.
        /// </summary>
        private readonly List<int> _rawTree = new List<int> { 0 };
        /// <summary>
        /// Head of each position's chain; one slot per position from 0 to the text length
        /// inclusive, so a record can start at the very end of the text.
        /// </summary>
        private readonly int[] _firstRawTree;
        private readonly List<RecoveredSubrules> _recoveredSubrules = new List<RecoveredSubrules>();
        private readonly Dictionary<Tuple<int, int, ParsingSequence>, RecoveredSequence> _recoveredSequences = new Dictionary<Tuple<int, int, ParsingSequence>, RecoveredSequence>();
        private readonly List<string> _errors = new List<string>();
        private readonly int _endPos;

        internal ParseResult(SourceSnapshot sourceSnapshot, SimpleRuleDescriptor rule, CompositeGrammar grammar)
        {
            _sourceSnapshot = sourceSnapshot;
            _rule = rule;
            _grammar = grammar;
            // Allocated before Parse runs, since the parser is given this object and AddRawTree
            // writes heads into this array.
            _firstRawTree = new int[sourceSnapshot.Text.Length + 1];
            SimpleRuleParser parser = grammar.GetSimpleRuleParser(rule);
            _endPos = parser.Parse(0, sourceSnapshot.Text, this);
            if (_endPos < 0)
                _endPos = parser.Recover(0, sourceSnapshot.Text, this);
            // Example: on a 10-character text an end of 7 adds "7: unexpected text", while an end
            // of 10 adds nothing.
            if (_endPos < sourceSnapshot.Text.Length)
                _errors.Add(_endPos + ": unexpected text");
        }

        public SourceSnapshot SourceSnapshot
        {
            get { return _sourceSnapshot; }
        }

        public bool IsSuccess
        {
            get { return _errors.Count == 0; }
        }

        // One a problem, each beginning with its position.
        public IList<string> Errors
        {
            get { return _errors.AsReadOnly(); }
        }

        public IList<RecoveredSubrules> RecoveredSubrules
        {
            get { return _recoveredSubrules.AsReadOnly(); }
        }

        public SourceSnapshot GetSource()
        {
            return _sourceSnapshot;
        }

        public string GetText(NSpan span)
        {
            return _sourceSnapshot.GetText(span);
        }

        public ParseTree CreateParseTree()
        {
            return _rule.CreateParseTree(0, _endPos, this, _grammar);
        }

        public int TryGetRawTree(int pos, int ruleId)
        {
            // Walks from the newest record to the oldest, so if a rule has two records at one
            // position the later one is found.
            for (int rawTreePtr = _firstRawTree[pos]; rawTreePtr > 0; rawTreePtr = _rawTree[rawTreePtr + 1])
                if (_rawTree[rawTreePtr] == ruleId)
                    return rawTreePtr;
            return 0;
        }

        public int GetRawTree(int pos, int ruleId)
        {
            int rawTreePtr = TryGetRawTree(pos, ruleId);
            if (rawTreePtr == 0)
                throw new InvalidOperationException(string.Format("No raw tree of rule {0} at {1}.", ruleId, pos));
            return rawTreePtr;
        }

        public int GetSize(int rawTreePtr)
        {
            return _rawTree[rawTreePtr];
        }

        // A negative pointer stands for a recovered sequence, ~ptr being the index of its subrules.
        public SimpleRuleParser GetRuleParser(int rawTreePtr)
        {
            // Example: pointer -1 gives index ~(-1) = 0, the first recovered subrules, whose
            // parsing sequence supplies the parser.
            if (rawTreePtr < 0)
                return _recoveredSubrules[~rawTreePtr].ParsingSequence.RuleParser;
            return _grammar.GetRuleParser(_rawTree[rawTreePtr]);
        }

        public RecoveredSequence TryGetRecoveredSequence(int startPos, int endPos, ParsingSequence parsingSequence)
        {
            RecoveredSequence recoveredSequence;
            _recoveredSequences.TryGetValue(Tuple.Create(startPos, endPos, parsingSequence), out recoveredSequence);
            return recoveredSequence;
        }

        // Records a sequence parsed whole at pos: its state is the number of its subrules.
        internal void AddRawTree(int pos, int ruleId, params int[] sizes)
        {
            int rawTreePtr = _rawTree.Count;
            _rawTree.Add(ruleId);
            _rawTree.Add(_firstRawTree[pos]);
            _rawTree.Add(sizes.Length);
            _rawTree.AddRange(sizes);
            _firstRawTree[pos] = rawTreePtr;
        }

        // Keeps, of the repairs of a sequence at startPos, those that reach furthest with the fewest insertions,
        // and gives the position they reach.
        internal int AddRecoveredSequence(int startPos, List<RecoveredSubrules> repairs)
        {
            // Starting at startPos with no count yet lets a repair ending at startPos win, while
            // one ending before it never does.
            int endPos = startPos;
            int insertions = int.MaxValue;
            // Example: repairs ending at 10 with 2 errors, at 12 with 3, and twice at 12 with 1
            // give end 12 and 1 insertion.
            foreach (RecoveredSubrules repair in repairs)
                if (repair.EndPos > endPos || repair.EndPos == endPos && repair.Errors.Length < insertions)
                {
                    endPos = repair.EndPos;
                    insertions = repair.Errors.Length;
                }
            var subrules = new List<int>();
            // Here the two repairs at 12 with 1 error are appended with their errors and recorded
            // as Ambiguous; a lone survivor would be Unambiguous.
            foreach (RecoveredSubrules repair in repairs)
                if (repair.EndPos == endPos && repair.Errors.Length == insertions)
                {
                    subrules.Add(_recoveredSubrules.Count);
                    _recoveredSubrules.Add(repair);
                    _errors.AddRange(repair.Errors);
                }
            // repairs must not be empty, as its first element supplies the key's parsing sequence;
            // an existing entry with the same key is replaced.
            _recoveredSequences[Tuple.Create(startPos, endPos, repairs[0].ParsingSequence)] = subrules.Count == 1
                ? (RecoveredSequence)new RecoveredSequence.Unambiguous(subrules[0])
                : new RecoveredSequence.Ambiguous(subrules.ToArray());
            return endPos;
        }

        /// <summary>
        /// Indices point into the recovered subrules list; their bitwise complements are the
        /// negative pointers GetRuleParser accepts.
        /// </summary>
        public abstract class RecoveredSequence
        {
            public sealed class Unambiguous : RecoveredSequence
            {
                private readonly int _subrules;

                public Unambiguous(int subrules)
                {
                    _subrules = subrules;
                }

                // The index of the recovered subrules.
                public int Subrules
                {
                    get { return _subrules; }
                }
            }

            public sealed class Ambiguous : RecoveredSequence
            {
                private readonly int[] _subrules;

                public Ambiguous(int[] subrules)
                {
                    _subrules = subrules;
                }

                // The indices of the recovered subrules, one an alternative.
                public int[] Subrules
                {
                    get { return _subrules; }
                }
            }
        }
    }
}
