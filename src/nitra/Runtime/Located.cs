/*
 * Holds text positions and where they come from. NSpan is a pair of positions, SourceSnapshot is
 * the text with an optional file, and Location ties a span to a source provider. Located derives
 * Span and File from its Location, so a subclass only supplies Location.
 */
using Nitra.ProjectSystem;

namespace Nitra
{
    public struct NSpan
    {
        private readonly int _startPos;
        private readonly int _endPos;

        /// <summary>
        /// A zero-width span at pos.
        /// </summary>
        public NSpan(int pos) : this(pos, pos)
        {
        }

        /// <summary>
        /// There is no check that startPos &lt;= endPos, and GetText relies on it.
        /// </summary>
        public NSpan(int startPos, int endPos)
        {
            _startPos = startPos;
            _endPos = endPos;
        }

        public int StartPos
        {
            get { return _startPos; }
        }

        public int EndPos
        {
            get { return _endPos; }
        }
    }

    public interface ISourceSnapshotProvider
    {
        SourceSnapshot GetSource();
    }

    // The text under a span, for the pretty printer.
    public interface IPrettyPrintSource
    {
        string GetText(NSpan span);
    }

    public sealed class SourceSnapshot : ISourceSnapshotProvider, IPrettyPrintSource
    {
        private readonly string _text;
        private readonly File _file;

        /// <summary>
        /// A snapshot without a file, so File then returns null.
        /// </summary>
        public SourceSnapshot(string text) : this(text, null)
        {
        }

        public SourceSnapshot(string text, File file)
        {
            _text = text;
            _file = file;
        }

        public string Text
        {
            get { return _text; }
        }

        public File File
        {
            get { return _file; }
        }

        public SourceSnapshot GetSource()
        {
            return this;
        }

        /// <summary>
        /// Takes a Substring from StartPos of length EndPos - StartPos: for text "abcdef" and span
        /// (2, 5) it returns "cde". A span outside the text throws ArgumentOutOfRangeException.
        /// </summary>
        public string GetText(NSpan span)
        {
            return _text.Substring(span.StartPos, span.EndPos - span.StartPos);
        }
    }

    public struct Location
    {
        /// <summary>
        /// This has no source and an empty span at 0, so File on a Located using it throws.
        /// </summary>
        public static readonly Location Default = new Location();

        private readonly ISourceSnapshotProvider _source;
        private readonly NSpan _span;

        public Location(ISourceSnapshotProvider source, int pos) : this(source, new NSpan(pos))
        {
        }

        public Location(ISourceSnapshotProvider source, int startPos, int endPos) : this(source, new NSpan(startPos, endPos))
        {
        }

        public Location(ISourceSnapshotProvider source, NSpan span)
        {
            _source = source;
            _span = span;
        }

        public ISourceSnapshotProvider Source
        {
            get { return _source; }
        }

        public NSpan Span
        {
            get { return _span; }
        }
    }

    public abstract class Located
    {
        public abstract Location Location { get; }

        public virtual NSpan Span
        {
            get { return Location.Span; }
        }

        public virtual File File
        {
            // Goes from the location's source provider to its snapshot; a snapshot made without a
            // file gives null.
            get { return Location.Source.GetSource().File; }
        }
    }
}

namespace Nitra.ProjectSystem
{
    public class File
    {
        private readonly string _fullName;

        public File(string fullName)
        {
            _fullName = fullName;
        }

        public string FullName
        {
            get { return _fullName; }
        }
    }
}
