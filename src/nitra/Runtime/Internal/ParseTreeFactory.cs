using Nitra.Internal.Recovery;

namespace Nitra.Internal
{
    // Reads the sequences inside a parse tree, by the id that the tree gives each.
    public interface ISequenceParseTreeLoader<T>
    {
        /// <summary>
        /// Reads the sequence that starts at pos and moves pos to its end.
        /// </summary>
        T ReadSequence(int id, ref int pos);
        /// <summary>
        /// Reads a sequence that recovery built, found by recoveredSubrulesIndex, not by a text
        /// position.
        /// </summary>
        T ReadSequence(int id, int recoveredSubrulesIndex);
        T ReadEmptySequence(int id, int pos);
        T CreateAmbiguousSequence(int id, T[] ambiguities);
    }

    public abstract class ParseTreeCast<TLoader, T>
    {
        public abstract T Cast(TLoader value);
    }

    /// <summary>
    /// The identity cast, for loaders whose items are already spans. It holds no state, so one
    /// shared instance serves every call.
    /// </summary>
    public sealed class NSpanCast : ParseTreeCast<NSpan, NSpan>
    {
        public static readonly NSpanCast Instance = new NSpanCast();

        public override NSpan Cast(NSpan value)
        {
            return value;
        }
    }

    public static class ParseTreeFactory
    {
        // The option whose size stands at rawTreePtr + offset, read from pos on.
        public static OptionParseTree<T> CreateOption<TLoader, T>(ParseResult parseResult, ISequenceParseTreeLoader<TLoader> loader, int id, ParseTreeCast<TLoader, T> cast, int rawTreePtr, int offset, ref int pos)
        {
            // A size of 0 means the option was not parsed. The result is None with an empty
            // location at pos, and pos does not move.
            if (parseResult.GetSize(rawTreePtr + offset) == 0)
                return new OptionParseTree<T>.None(new Location(parseResult, pos));
            // Kept here because ReadSequence moves pos past the value.
            int startPos = pos;
            T value = cast.Cast(loader.ReadSequence(id, ref pos));
            return new OptionParseTree<T>.Some(new Location(parseResult, startPos, pos), value);
        }

        // The option found among recovered subrules in state, over [startPos, endPos): its sequence parsed whole.
        public static OptionParseTree<T> CreateOption<TLoader, T>(ParseResult parseResult, ISequenceParseTreeLoader<TLoader> loader, int id, ParseTreeCast<TLoader, T> cast, int state, int startPos, int endPos)
        {
            // The location is the given [startPos, endPos), not where ReadSequence stops.
            int pos = startPos;
            T value = cast.Cast(loader.ReadSequence(id, ref pos));
            return new OptionParseTree<T>.Some(new Location(parseResult, startPos, endPos), value);
        }

        // The span of the subrule in state; false where there is none (its token was inserted), with
        // subruleStart where it would stand: the end of the subrule before it.
        public static bool FindRecoveredSubrule(ParsedSubrule[] subrules, int state, out int subruleStart, out int subruleEnd)
        {
            // subrules must not be empty: subrules[0] throws IndexOutOfRangeException on an empty
            // array.
            subruleStart = subrules[0].Begin;
            foreach (ParsedSubrule subrule in subrules)
            {
                if (subrule.State == state)
                {
                    subruleStart = subrule.Begin;
                    subruleEnd = subrule.End;
                    return true;
                }
                // Subrules of earlier states push the start forward, so a missing subrule starts
                // where the one before it ends. Example: state 0 is at [0,2), state 2 is at [5,7)
                // and state 1 is absent; then state 1 gives start 2 and end 2.
                if (subrule.State < state)
                    subruleStart = subrule.End;
            }
            // A subrule that is not found gets an empty span.
            subruleEnd = subruleStart;
            return false;
        }
    }
}
