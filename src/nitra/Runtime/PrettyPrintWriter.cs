/*
 * Builds the printed text of parse trees in one string buffer: literals as given, tokens as their
 * source text, and missing or ambiguous nodes as bracketed markers.
 */
using System;
using System.Text;

namespace Nitra
{
    public class PrettyPrintWriter
    {
        private readonly StringBuilder _text = new StringBuilder();

        // A literal of the rule: written as the grammar has it, whether or not the text held it.
        public void String(IPrettyPrintSource source, NSpan span, string text, SpanClass spanClass)
        {
            _text.Append(text);
        }

        public void Token(IPrettyPrintSource source, NSpan span, bool canBeEmpty, string ruleName, SpanClass spanClass)
        {
            _text.Append(source.GetText(span));
        }

        public void AmbiguousNode(IAmbiguousParseTree ambiguousTree, SpanClass spanClass)
        {
            // The label is the rule name of the first alternative, so there must be at least one
            // and it must have a rule descriptor.
            Ambiguities(ambiguousTree, ambiguousTree.Ambiguities[0].RuleDescriptor.Name, ambiguity => ambiguity.PrettyPrint(this, 0, spanClass));
        }

        public void AmbiguousNode<T>(IAmbiguousParseTree ambiguousTree, string ruleType, IPrettyPrintSource source, SpanClass spanClass, Action<PrettyPrintWriter, IPrettyPrintSource, T, SpanClass> printer)
            where T : ParseTree
        {
            // Each alternative is cast to T, so one of another type throws an
            // InvalidCastException.
            Ambiguities(ambiguousTree, ruleType, ambiguity => printer(this, source, (T)ambiguity, spanClass));
        }

        public void MissingNode(RuleDescriptor ruleDescriptor)
        {
            _text.Append("<missing: ").Append(ruleDescriptor.Name).Append('>');
        }

        /// <summary>
        /// Example: alternatives a and b under rule Expr print as &lt;ambiguous Expr: a | b&gt;,
        /// the separator going only between alternatives.
        /// </summary>
        private void Ambiguities(IAmbiguousParseTree ambiguousTree, string ruleName, Action<ParseTree> print)
        {
            _text.Append("<ambiguous ").Append(ruleName).Append(": ");
            for (int i = 0; i < ambiguousTree.Ambiguities.Count; i++)
            {
                if (i > 0)
                    _text.Append(" | ");
                print(ambiguousTree.Ambiguities[i]);
            }
            _text.Append('>');
        }

        public override string ToString()
        {
            return _text.ToString();
        }
    }
}
