using System.Text;

namespace Nitra
{
    // The text of the parse trees built from strings: each keyword and string appended takes its span in it.
    public sealed class ChemicalParseTreeContext : ISourceSnapshotProvider
    {
        private readonly StringBuilder _text = new StringBuilder();

        public NSpan GetKeywordSpan(string keyword)
        {
            return GetSpan(keyword);
        }

        public NSpan GetSpan(string text)
        {
            // The span runs from the old length to the new one. For example, after "ab",
            // GetSpan("cde") gives 2..5.
            int startPos = _text.Length;
            _text.Append(text);
            return new NSpan(startPos, _text.Length);
        }

        public SourceSnapshot GetSource()
        {
            // A snapshot of the text appended so far. Later appends are not in it.
            return new SourceSnapshot(_text.ToString());
        }
    }
}
