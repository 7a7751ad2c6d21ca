/*
 * Builds and exposes parse-tree nodes for two comment rules: a single-line form whose end part is
 * optional, and a multi-line form with required start and end parts. Each rule has an abstract
 * node class with three kinds of concrete node. One reads its spans lazily from a ParseResult's
 * raw tree or recovered subrules. One holds spans supplied directly, either by a
 * ChemicalParseTreeContext or by a visitor rewrite. The third stands for a missing match or for
 * several recovered alternatives. The static CreateParseTree overloads choose among these from the
 * parse result, and the text, pretty-print and visitor code reads only through the abstract Start,
 * Body and End properties, so it works on every node kind.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using SCG = System.Collections.Generic;

using Nitra;
using Nitra.Internal;
using Nitra.Internal.Recovery;
using Nitra.Runtime;

/// <summary>
/// Holds the node types of both comment rules; it keeps no state of its own.
/// </summary>
public static class CStyleCommentsParseTree
{
  /// <summary>
  /// Base of every single-line comment node. Start and Body are plain spans, while End is an
  /// optional span, so a comment can be complete without an end part.
  /// </summary>
  public abstract class SingleLineComment : ParseTree
  {
    /// <summary>
    /// Each part is reported as a span into the source text rather than as text; BodyData and
    /// EndData turn the spans into strings through GetText.
    /// </summary>
    public abstract NSpan Start { get; }
    public abstract NSpan Body { get; }
    public abstract OptionParseTree<NSpan> End { get; }

    /// <summary>
    /// Every node of this type, whatever its concrete kind, reports the same rule descriptor; the
    /// missing or ambiguous node re-exposes this value unchanged.
    /// </summary>
    public override RuleDescriptor RuleDescriptor
    {
      get { return CStyleComments.SingleLineComment; }
    }

    /// <summary>
    /// Builds a node from a normal parse at pos, where size is the length the caller has for the
    /// match. A nonzero size, or a rule that can match empty text, means a raw tree must be
    /// recorded at pos, and the node constructor moves pos past all three parts. Otherwise a
    /// missing node is returned and pos is left where it was.
    /// </summary>
    [Nemerle.Diagnostics.CompileStatistic("ParseTree")]
    public static CStyleCommentsParseTree.SingleLineComment CreateParseTree(ref int pos, int size, ParseResult parseResult, CompositeGrammar grammar)
    {
      SimpleRuleParser parser = grammar.GetSimpleRuleParser(CStyleComments.SingleLineComment);
      if (size > 0 || parser.CanParseEmptyString)
      {
        // A positive pointer means a raw tree for this rule was recorded at pos; zero or less
        // fails the assertion below.
        int rawTreePtr = parseResult.TryGetRawTree(pos, parser.RuleId);
        if (!(rawTreePtr > 0))
          throw new Nemerle.Core.AssertionException("C:\\Users\\builduser\\AppData\\Local\\Temp\\_N_GeneratedSource_Nitra.Runtime.n", 221, "rawTreePtr > 0", "");
        return new __Parsed__Node(ref pos, rawTreePtr, parseResult);
      }
      else
        return new AmbiguousOrMissingNode(parseResult, pos);
    }

    /// <summary>
    /// Builds a node for an exact range, as error recovery needs. A recovered sequence recorded for
    /// the range takes precedence over any raw tree. An empty range on a rule that cannot match
    /// empty text yields a missing node at startPos.
    /// </summary>
    [Nemerle.Diagnostics.CompileStatistic("ParseTree")]
    public static CStyleCommentsParseTree.SingleLineComment CreateParseTree(int startPos, int endPos, ParseResult parseResult, CompositeGrammar grammar)
    {
      SimpleRuleParser parser = grammar.GetSimpleRuleParser(CStyleComments.SingleLineComment);
      if (startPos < endPos || parser.CanParseEmptyString)
      {
        ParseResult.RecoveredSequence recoveredSequence = parseResult.TryGetRecoveredSequence(startPos, endPos, parser.ParsingSequence);
        if (recoveredSequence == null)
        {
          // With no recovery for this range, the raw tree at startPos must end exactly at endPos.
          // The constructor advances the local pos, and the assertion checks where it landed:
          // startPos 10 with part sizes 2, 5 and 1 gives pos 18, which must equal endPos.
          int pos = startPos;
          int rawTreePtr = parseResult.TryGetRawTree(pos, parser.RuleId);
          var node = new __Parsed__Node(ref pos, rawTreePtr, parseResult);
          if (!(pos == endPos))
            throw new Nemerle.Core.AssertionException("C:\\Users\\builduser\\AppData\\Local\\Temp\\_N_GeneratedSource_Nitra.Runtime.n", 240, "pos == endPos", "");
          return node;
        }
        else if (recoveredSequence is ParseResult.RecoveredSequence.Unambiguous)
        {
          // One recovered reading: the node keeps this subrules index, stored complemented, in
          // place of a raw tree pointer.
          int recoveredSubrulesIndex = ((ParseResult.RecoveredSequence.Unambiguous)recoveredSequence).Subrules;
          return new __Parsed__Node(startPos, endPos, recoveredSubrulesIndex, parseResult);
        }
        else
        {
          // Several recovered readings: one node is built per subrules index, and all of them are
          // wrapped together so callers can inspect the alternatives.
          int[] subrules = ((ParseResult.RecoveredSequence.Ambiguous)recoveredSequence).Subrules;
          var ambiguities = new CStyleCommentsParseTree.SingleLineComment[subrules.Length];
          for (int i = 0; i < subrules.Length; i++)
            ambiguities[i] = new __Parsed__Node(startPos, endPos, subrules[i], parseResult);
          return new AmbiguousOrMissingNode(ambiguities);
        }
      }
      else
        return new AmbiguousOrMissingNode(parseResult, startPos);
    }

    /// <summary>
    /// Text of the Body span, read from the node's source.
    /// </summary>
    public string BodyData
    {
      [Nemerle.Diagnostics.CompileStatistic("ParseTree")]
      get { return GetText(Body); }
    }

    /// <summary>
    /// Converts the optional End span into an optional string. It gives Some holding the end text
    /// when the part is present, and otherwise the shared None value.
    /// </summary>
    public Nemerle.Core.option<string> EndData
    {
      [Nemerle.Diagnostics.CompileStatistic("ParseTree")]
      get
      {
        OptionParseTree<NSpan> end = End;
        if (end.HasValue)
          return new Nemerle.Core.option<string>.Some(GetText(end.Value));
        else
          return Nemerle.Core.option<string>.None._N_constant_object;
      }
    }

    /// <summary>
    /// Builds a node from strings rather than from parsed input. The context supplies spans for the
    /// keyword and for the given body and end text, and the whole-node span is the empty span at 0.
    /// A Some End becomes a present option span and None becomes an absent one, both at the default
    /// location.
    /// </summary>
    [Nemerle.Diagnostics.CompileStatistic("ParseTree")]
    public static CStyleCommentsParseTree.SingleLineComment CreateParseTree(ChemicalParseTreeContext context, string Body, Nemerle.Core.option<string> End)
    {
      NSpan span  = new NSpan(0);
      NSpan start = context.GetKeywordSpan("//");
      NSpan body  = context.GetSpan(Body);
      OptionParseTree<NSpan> end;
      var someEnd = End as Nemerle.Core.option<string>.Some;
      if (someEnd != null)
        end = new OptionParseTree<NSpan>.Some(Location.Default, context.GetSpan(someEnd.val));
      else
        end = new OptionParseTree<NSpan>.None(Location.Default);

      return new __Chemical__Node(context, span, start, body, end);
    }

    /// <summary>
    /// Lets a visitor rewrite the node. Only End is passed to the visitor, since Start and Body are
    /// plain spans. If the visitor returns the same End instance, the node itself is the result.
    /// Otherwise a new directly-held node copies Span, Start and Body and takes the new End. Leave
    /// receives both the original node and the result.
    /// </summary>
    [Nemerle.Diagnostics.CompileStatistic("ParseTree")]
    public sealed override ParseTree Apply(ParseTreeVisitor visitor)
    {
      visitor.Enter(this);
      var newEnd = (OptionParseTree<NSpan>)visitor.Visit(End);
      // Reference comparison, not value equality, decides whether anything changed, so a visitor
      // that returns an equal but new option still causes a copy.
      bool isUnchanged = object.ReferenceEquals(newEnd, End);
      CStyleCommentsParseTree.SingleLineComment result = isUnchanged ? this : new __Chemical__Node(GetSourceSnapshotProvider(), Span, Start, Body, newEnd);
      visitor.Leave(this, result);
      return result;
    }

    /// <summary>
    /// Writes the optional End part. An ambiguous option is handed to the writer together with this
    /// same method, so each alternative is printed the same way. An absent End writes nothing.
    /// </summary>
    private static void PrettyPrintEndOption(PrettyPrintWriter writer, IPrettyPrintSource source, OptionParseTree<NSpan> parseTree, SpanClass spanClass)
    {
      if (parseTree.IsAmbiguous)
        writer.AmbiguousNode<OptionParseTree<NSpan>>((IAmbiguousParseTree)parseTree, "Option", source, spanClass, PrettyPrintEndOption);
      else if (parseTree.HasValue)
        writer.Token(source, parseTree.Value, false, "NewLine", spanClass);
    }

    /// <summary>
    /// Prints the three parts in order: Start as the literal "//", then Body as a token, then the
    /// optional End. Body is written with a null span class, unlike the other two parts.
    /// </summary>
    [Nemerle.Diagnostics.CompileStatistic("PrettyPrint")]
    public override void PrettyPrint(PrettyPrintWriter writer, int callerBindingPower, SpanClass spanClass)
    {
      IPrettyPrintSource source = PrettyPrintSource;
      writer.String(source, Start, "//", spanClass);
      writer.Token(source, Body, true, "SkipAnyPattern", null);
      PrettyPrintEndOption(writer, source, End, spanClass);
    }

    /// <summary>
    /// Node backed by a ParseResult. rawTreePtr has three cases. A positive value points to a raw
    /// tree whose sizes at offsets 3, 4 and 5 are the lengths of Start, Body and End. Zero means
    /// there is no raw tree, so every part is an empty span at startPos. A negative value is the
    /// bitwise complement of an index into RecoveredSubrules: index 0 is stored as -1 and index 5
    /// as -6.
    /// </summary>
    private sealed class __Parsed__Node : CStyleCommentsParseTree.SingleLineComment, ISequenceParseTreeLoader<NSpan>, ISequenceParseTreeLoader<ParseTree>
    {
      private readonly ParseResult parseResult;
      private readonly int rawTreePtr;
      private readonly int startPos;
      private readonly int endPos;
      /// <summary>
      /// Cache for End, filled on the first read and reused after that; Start and Body are
      /// recomputed on every read.
      /// </summary>
      private OptionParseTree<NSpan> end;

      /// <summary>
      /// Constructor for a normal parse. The node's end is startPos plus the three part sizes, and
      /// pos is advanced to that point so the caller can go on reading after the comment. For
      /// instance, pos 100 with sizes 2, 10 and 1 gives endPos 113. With no raw tree the node is
      /// empty and pos stays where it was.
      /// </summary>
      [Nemerle.Diagnostics.CompileStatistic("ParseTree")]
      public __Parsed__Node(ref int pos, int rawTreePtr, ParseResult parseResult)
      {
        this.parseResult = parseResult;
        this.rawTreePtr  = rawTreePtr;
        this.startPos    = pos;

        if (rawTreePtr > 0)
        {
          this.endPos = pos + parseResult.GetSize(rawTreePtr + 3) + parseResult.GetSize(rawTreePtr + 4) + parseResult.GetSize(rawTreePtr + 5);
          pos = this.endPos;
        }
        else
          this.endPos = pos;
      }

      /// <summary>
      /// Constructor for a recovered reading. The range comes from the caller, and the index is
      /// stored complemented, so a non-negative index becomes negative and is kept apart from both
      /// raw tree pointers and zero.
      /// </summary>
      [Nemerle.Diagnostics.CompileStatistic("ParseTree")]
      public __Parsed__Node(int startPos, int endPos, int recoveredSubrulesIndex, ParseResult parseResult)
      {
        this.parseResult = parseResult;
        this.rawTreePtr  = ~recoveredSubrulesIndex;
        this.startPos    = startPos;
        this.endPos      = endPos;
      }

      /// <summary>
      /// Start runs from startPos for the size stored at offset 3. In the recovered case, the
      /// subrule for the parsing sequence's state at index 0 is looked up. If that subrule was not
      /// recovered, the result is an empty span at the position FindRecoveredSubrule reports.
      /// </summary>
      public override NSpan Start
      {
        get
        {
          if (rawTreePtr > 0)
          {
            int pos = startPos;
            int endPtr = pos;
            endPtr += parseResult.GetSize(rawTreePtr + 3);
            return new NSpan(pos, endPtr);
          }
          else if (rawTreePtr == 0)
            return new NSpan(startPos);
          else
          {
            var recoveredSubrules = parseResult.RecoveredSubrules[~rawTreePtr];
            var subrules          = recoveredSubrules.Subrules;
            var parsingSequence   = recoveredSubrules.ParsingSequence;
            int subruleStart;
            int subruleEnd;
            int state = parsingSequence.GetEarleyState(0);
            if (ParseTreeFactory.FindRecoveredSubrule(subrules, state, out subruleStart, out subruleEnd))
              return new NSpan(subruleStart, subruleEnd);
            else
              return new NSpan(subruleStart);
          }
        }
      }

      /// <summary>
      /// Body begins where Start ends, at startPos plus the Start size: with sizes 2 and 10 from
      /// startPos 100 it covers 102 to 112. A recovered node looks up the subrule for state index 1
      /// instead.
      /// </summary>
      public override NSpan Body
      {
        get
        {
          if (rawTreePtr > 0)
          {
            int endPtr = startPos;
            endPtr += parseResult.GetSize(rawTreePtr + 3);
            int pos = endPtr;
            endPtr += parseResult.GetSize(rawTreePtr + 4);
            return new NSpan(pos, endPtr);
          }
          else if (rawTreePtr == 0)
            return new NSpan(startPos);
          else
          {
            var recoveredSubrules = parseResult.RecoveredSubrules[~rawTreePtr];
            var subrules          = recoveredSubrules.Subrules;
            var parsingSequence   = recoveredSubrules.ParsingSequence;
            int subruleStart;
            int subruleEnd;
            int state = parsingSequence.GetEarleyState(1);
            if (ParseTreeFactory.FindRecoveredSubrule(subrules, state, out subruleStart, out subruleEnd))
              return new NSpan(subruleStart, subruleEnd);
            else
              return new NSpan(subruleStart);
          }
        }
      }

      /// <summary>
      /// End is built once and then cached. A parsed node passes the offset just past Body to
      /// CreateOption, which reads the option from raw tree slot 5 and may call back into
      /// ReadSequence with id 0. A node with no raw tree gets an absent option at startPos. A
      /// recovered node uses state index 4 and falls back to an absent option at the reported
      /// position.
      /// </summary>
      public override OptionParseTree<NSpan> End
      {
        get
        {
          if (end == null)
          {
            if (rawTreePtr > 0)
            {
              int offset = startPos;
              offset += parseResult.GetSize(rawTreePtr + 3);
              offset += parseResult.GetSize(rawTreePtr + 4);
              end = ParseTreeFactory.CreateOption<NSpan, NSpan>(parseResult, this, 0, NSpanCast.Instance, rawTreePtr, 5, ref offset);
            }
            else if (rawTreePtr == 0)
            {
              end = new OptionParseTree<NSpan>.None(new Location(parseResult, startPos));
            }
            else
            {
              var recoveredSubrules = parseResult.RecoveredSubrules[~rawTreePtr];
              var subrules          = recoveredSubrules.Subrules;
              var parsingSequence   = recoveredSubrules.ParsingSequence;
              int subruleStart;
              int subruleEnd;
              int state = parsingSequence.GetEarleyState(4);
              if (ParseTreeFactory.FindRecoveredSubrule(subrules, state, out subruleStart, out subruleEnd))
                end = ParseTreeFactory.CreateOption<NSpan, NSpan>(parseResult, this, 0, NSpanCast.Instance, state, subruleStart, subruleEnd);
              else
                end = new OptionParseTree<NSpan>.None(new Location(parseResult, subruleStart));
            }
          }
          return end;
        }
      }

      /// <summary>
      /// The ParseResult serves as the source provider, the pretty-print source and the origin of
      /// File, and the node's location covers startPos to endPos.
      /// </summary>
      protected override ISourceSnapshotProvider GetSourceSnapshotProvider() { return parseResult; }
      public override Location Location { get { return new Location(parseResult, startPos, endPos); } }
      public override NSpan Span { get { return new NSpan(startPos, endPos); } }
      public override Nitra.ProjectSystem.File File { get { return parseResult.SourceSnapshot.File; } }
      protected override IPrettyPrintSource PrettyPrintSource { get { return parseResult; } }

      /// <summary>
      /// No sequence of this rule produces a ParseTree, so every id is rejected.
      /// </summary>
      ParseTree ISequenceParseTreeLoader<ParseTree>.ReadSequence(int id, ref int pos)
      {
        throw new ArgumentOutOfRangeException("id");
      }

      /// <summary>
      /// Reads the one nested sequence, id 0, from a raw tree. It gets the rule parser from this
      /// node's raw tree pointer, takes the nested raw tree at pos for RuleId2, advances pos by the
      /// size at that tree's offset 3, and returns the span it passed over. Any other id throws.
      /// </summary>
      NSpan ISequenceParseTreeLoader<NSpan>.ReadSequence(int id, ref int pos)
      {
        if (id == 0)
        {
          var parser = (CStyleComments.GrammarImpl.SingleLineCommentParser)parseResult.GetRuleParser(this.rawTreePtr);
          int startPos = pos;
          int rawTreePtr = parseResult.GetRawTree(pos, parser.RuleId2);
          pos += parseResult.GetSize(rawTreePtr + 3);
          return new NSpan(startPos, pos);
        }
        throw new ArgumentOutOfRangeException("id");
      }

      /// <summary>
      /// As with the other ParseTree loaders, no id is valid here.
      /// </summary>
      ParseTree ISequenceParseTreeLoader<ParseTree>.ReadSequence(int id, int recoveredSubrulesIndex)
      {
        throw new ArgumentOutOfRangeException("id");
      }

      /// <summary>
      /// Recovered counterpart of the read above. For id 0 it looks up the subrule for state index
      /// 5 in the given recovered subrules, and returns an empty span at the reported start when
      /// that subrule was not recovered.
      /// </summary>
      NSpan ISequenceParseTreeLoader<NSpan>.ReadSequence(int id, int recoveredSubrulesIndex)
      {
        var recoveredSubrules = parseResult.RecoveredSubrules[recoveredSubrulesIndex];
        var subrules          = recoveredSubrules.Subrules;
        var parsingSequence   = recoveredSubrules.ParsingSequence;
        int subruleStart;
        int subruleEnd;
        if (id == 0)
        {
          int state = parsingSequence.GetEarleyState(5);
          if (ParseTreeFactory.FindRecoveredSubrule(subrules, state, out subruleStart, out subruleEnd))
            return new NSpan(subruleStart, subruleEnd);
          else
            return new NSpan(subruleStart);
        }
        throw new ArgumentOutOfRangeException("id");
      }

      ParseTree ISequenceParseTreeLoader<ParseTree>.ReadEmptySequence(int id, int _subruleStartPos)
      {
        throw new ArgumentOutOfRangeException("id");
      }

      /// <summary>
      /// An empty nested sequence becomes an empty span at its start position; only id 0 is
      /// accepted.
      /// </summary>
      NSpan ISequenceParseTreeLoader<NSpan>.ReadEmptySequence(int id, int _subruleStartPos)
      {
        if (id == 0)
          return new NSpan(_subruleStartPos);
        throw new ArgumentOutOfRangeException("id");
      }

      ParseTree ISequenceParseTreeLoader<ParseTree>.CreateAmbiguousSequence(int id, ParseTree[] ambiguities)
      {
        throw new ArgumentOutOfRangeException("id");
      }

      /// <summary>
      /// A span cannot hold alternatives, so an ambiguous nested sequence is refused outright.
      /// </summary>
      NSpan ISequenceParseTreeLoader<NSpan>.CreateAmbiguousSequence(int id, NSpan[] ambiguities)
      {
        throw new System.NotSupportedException("Ambiguous NSpan is not supported");
      }
    }

    /// <summary>
    /// Node whose spans are held directly rather than read from a parse result. It is built by the
    /// string-based factory and by Apply, and every part property returns its stored value.
    /// </summary>
    private sealed class __Chemical__Node : CStyleCommentsParseTree.SingleLineComment
    {
      private readonly ISourceSnapshotProvider _sourceProvider;
      private readonly NSpan _span;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly NSpan _start;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly NSpan _body;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly OptionParseTree<NSpan> _end;

      /// <summary>
      /// Location and File both resolve the source through the provider each time they are read.
      /// </summary>
      public override Location Location { get { return new Location(_sourceProvider.GetSource(), _span); } }
      public override NSpan Span { get { return _span; } }
      public override Nitra.ProjectSystem.File File { get { return _sourceProvider.GetSource().File; } }
      public override NSpan Start { get { return _start; } }
      public override NSpan Body { get { return _body; } }
      public override OptionParseTree<NSpan> End { get { return _end; } }

      /// <summary>
      /// Stores the parts exactly as given; nothing checks that they lie inside span or follow one
      /// another.
      /// </summary>
      public __Chemical__Node(ISourceSnapshotProvider sourceProvider, NSpan span, NSpan Start, NSpan Body, OptionParseTree<NSpan> End)
      {
        _sourceProvider = sourceProvider;
        _span           = span;

        _start = Start;
        _body  = Body;
        _end   = End;
      }

      protected override ISourceSnapshotProvider GetSourceSnapshotProvider() { return _sourceProvider; }
    }

    /// <summary>
    /// Stands for either a missing match or a set of recovered alternatives, depending on whether
    /// ambiguities is null. The array constructor makes an ambiguous node, and the
    /// provider-and-position constructor makes a missing one.
    /// </summary>
    public sealed class AmbiguousOrMissingNode : CStyleCommentsParseTree.SingleLineComment, IAmbiguousParseTree
    {
      private readonly CStyleCommentsParseTree.SingleLineComment[] ambiguities;
      private readonly ISourceSnapshotProvider sourceProvider;
      private readonly int pos;
      private readonly NSpan _start;
      private readonly NSpan _body;
      private readonly OptionParseTree<NSpan> _end;

      public override RuleDescriptor RuleDescriptor { get { return base.RuleDescriptor; } }

      /// <summary>
      /// The array must not be null, because null is how a missing node is marked.
      /// </summary>
      public AmbiguousOrMissingNode(CStyleCommentsParseTree.SingleLineComment[] ambiguities)
      {
        if (!(ambiguities != null))
          throw new Nemerle.Core.AssertionException("Z:\\Sources\\Nitra\\Nitra\\Nitra.Runtime\\CStyleComments.nitra", 5, "ambiguities != null", "");
        this.ambiguities = ambiguities;
      }

      /// <summary>
      /// Both flags test the same field, so exactly one of IsMissing and IsAmbiguous is true for
      /// any node.
      /// </summary>
      public override bool IsMissing   { get { return ambiguities == null; } }
      public override bool IsAmbiguous { get { return ambiguities != null; } }
      /// <summary>
      /// An ambiguous node reports the first alternative's location; a missing node reports an
      /// empty location at pos.
      /// </summary>
      public override Location Location
      {
        get
        {
          if (IsAmbiguous) return ambiguities[0].Location;
          else return new Location(sourceProvider, pos);
        }
      }

      /// <summary>
      /// Reading the alternatives of a missing node fails the assertion.
      /// </summary>
      public CStyleCommentsParseTree.SingleLineComment[] Ambiguities
      {
        get
        {
          if (!IsAmbiguous)
            throw new Nemerle.Core.AssertionException("Z:\\Sources\\Nitra\\Nitra\\Nitra.Runtime\\CStyleComments.nitra", 5, "IsAmbiguous", "");
          return ambiguities;
        }
      }

      /// <summary>
      /// Alternatives held by this node only ever come from recovery.
      /// </summary>
      public ParseTreeAmbiguityType AmbiguityType
      {
        get
        {
          if (!IsAmbiguous)
            throw new Nemerle.Core.AssertionException("Z:\\Sources\\Nitra\\Nitra\\Nitra.Runtime\\CStyleComments.nitra", 5, "IsAmbiguous", "");
          return ParseTreeAmbiguityType.Recovery;
        }
      }

      /// <summary>
      /// When the node is ambiguous, the part accessors defer to the first alternative; a missing
      /// node returns its stored empty spans.
      /// </summary>
      public override NSpan Start { get { return IsAmbiguous ? ambiguities[0].Start : _start; } }
      public override NSpan Body  { get { return IsAmbiguous ? ambiguities[0].Body  : _body; } }
      public override OptionParseTree<NSpan> End { get { return IsAmbiguous ? ambiguities[0].End : _end; } }

      /// <summary>
      /// Missing node at pos. Every part, End included, is empty or absent at that position, so
      /// callers can read a missing node like any other.
      /// </summary>
      public AmbiguousOrMissingNode(ISourceSnapshotProvider sourceProvider, int pos)
      {
        if (!(sourceProvider != null))
          throw new Nemerle.Core.AssertionException("Z:\\Sources\\Nitra\\Nitra\\Nitra.Runtime\\CStyleComments.nitra", 5, "sourceProvider != null", "");
        this.sourceProvider = sourceProvider;
        this.pos            = pos;
        _start = new NSpan(pos);
        _body  = new NSpan(pos);
        _end   = new OptionParseTree<NSpan>.None(new Location(sourceProvider, pos));
      }

      /// <summary>
      /// An ambiguous node is printed through the writer's ambiguity handling; a missing one only
      /// reports its rule as missing.
      /// </summary>
      [Nemerle.Diagnostics.CompileStatistic("PrettyPrint")]
      public override void PrettyPrint(PrettyPrintWriter writer, int _callerBindingPower, SpanClass spanClass)
      {
        if (IsAmbiguous) writer.AmbiguousNode(this, spanClass);
        else writer.MissingNode(CStyleComments.SingleLineComment);
      }

      /// <summary>
      /// Exposes the typed array through the interface; like the typed property, it fails on a
      /// missing node.
      /// </summary>
      SCG.IList<ParseTree> IAmbiguousParseTree.Ambiguities { get { return Ambiguities; } }
    }
  }

  /// <summary>
  /// Base of multi-line comment nodes. Unlike the single-line form, End is a required span, so
  /// there is no option handling and no cache.
  /// </summary>
  public abstract class MultiLineComment : ParseTree
  {
    public abstract NSpan Start { get; }
    public abstract NSpan Body { get; }
    public abstract NSpan End { get; }

    public override RuleDescriptor RuleDescriptor
    {
      get { return CStyleComments.MultiLineComment; }
    }

    /// <summary>
    /// Same decision as in the single-line version. A raw tree is required when the match has a
    /// size or the rule can match empty text; otherwise a missing node is returned at pos and pos
    /// is left unchanged.
    /// </summary>
    [Nemerle.Diagnostics.CompileStatistic("ParseTree")]
    public static CStyleCommentsParseTree.MultiLineComment CreateParseTree(ref int pos, int size, ParseResult parseResult, CompositeGrammar grammar)
    {
      SimpleRuleParser parser = grammar.GetSimpleRuleParser(CStyleComments.MultiLineComment);
      if (size > 0 || parser.CanParseEmptyString)
      {
        int rawTreePtr = parseResult.TryGetRawTree(pos, parser.RuleId);
        if (!(rawTreePtr > 0))
          throw new Nemerle.Core.AssertionException("C:\\Users\\builduser\\AppData\\Local\\Temp\\_N_GeneratedSource_Nitra.Runtime.n", 721, "rawTreePtr > 0", "");
        return new __Parsed__Node(ref pos, rawTreePtr, parseResult);
      }
      else
        return new AmbiguousOrMissingNode(parseResult, pos);
    }

    /// <summary>
    /// Range-based builder, as for the single-line rule. Recovered readings are checked first;
    /// otherwise a raw tree must end exactly at endPos.
    /// </summary>
    [Nemerle.Diagnostics.CompileStatistic("ParseTree")]
    public static CStyleCommentsParseTree.MultiLineComment CreateParseTree(int startPos, int endPos, ParseResult parseResult, CompositeGrammar grammar)
    {
      SimpleRuleParser parser = grammar.GetSimpleRuleParser(CStyleComments.MultiLineComment);
      if (startPos < endPos || parser.CanParseEmptyString)
      {
        ParseResult.RecoveredSequence recoveredSequence = parseResult.TryGetRecoveredSequence(startPos, endPos, parser.ParsingSequence);
        if (recoveredSequence == null)
        {
          int pos = startPos;
          int rawTreePtr = parseResult.TryGetRawTree(pos, parser.RuleId);
          var node = new __Parsed__Node(ref pos, rawTreePtr, parseResult);
          if (!(pos == endPos))
            throw new Nemerle.Core.AssertionException("C:\\Users\\builduser\\AppData\\Local\\Temp\\_N_GeneratedSource_Nitra.Runtime.n", 740, "pos == endPos", "");
          return node;
        }
        else if (recoveredSequence is ParseResult.RecoveredSequence.Unambiguous)
        {
          // A single recovered reading becomes one node that holds the complemented subrules
          // index.
          int recoveredSubrulesIndex = ((ParseResult.RecoveredSequence.Unambiguous)recoveredSequence).Subrules;
          return new __Parsed__Node(startPos, endPos, recoveredSubrulesIndex, parseResult);
        }
        else
        {
          // Each recovered alternative becomes its own node over the same range.
          int[] subrules = ((ParseResult.RecoveredSequence.Ambiguous)recoveredSequence).Subrules;
          var ambiguities = new CStyleCommentsParseTree.MultiLineComment[subrules.Length];
          for (int i = 0; i < subrules.Length; i++)
            ambiguities[i] = new __Parsed__Node(startPos, endPos, subrules[i], parseResult);
          return new AmbiguousOrMissingNode(ambiguities);
        }
      }
      else
        return new AmbiguousOrMissingNode(parseResult, startPos);
    }

    /// <summary>
    /// Text of the Body span, read from the node's source.
    /// </summary>
    public string BodyData
    {
      [Nemerle.Diagnostics.CompileStatistic("ParseTree")]
      get { return GetText(Body); }
    }

    [Nemerle.Diagnostics.CompileStatistic("ParseTree")]
    public static CStyleCommentsParseTree.MultiLineComment CreateParseTree(ChemicalParseTreeContext context, string Body)
    {
      return new __Chemical__Node(context, new NSpan(0), context.GetKeywordSpan("/*"), context.GetSpan(Body), context.GetKeywordSpan("*/"));
    }

    [Nemerle.Diagnostics.CompileStatistic("PrettyPrint")]
    public override void PrettyPrint(PrettyPrintWriter writer, int callerBindingPower, SpanClass spanClass)
    {
      IPrettyPrintSource source = PrettyPrintSource;
      writer.String(source, Start, "/*", spanClass);
      writer.Token(source, Body, true, "SkipAnyPattern", null);
      writer.String(source, End, "*/", spanClass);
    }

    /// <summary>
    /// Uses the same rawTreePtr encoding as the single-line parsed node. No part here is a nested
    /// sequence, so every loader method throws.
    /// </summary>
    private sealed class __Parsed__Node : CStyleCommentsParseTree.MultiLineComment, ISequenceParseTreeLoader<NSpan>, ISequenceParseTreeLoader<ParseTree>
    {
      private readonly ParseResult parseResult;
      private readonly int rawTreePtr;
      private readonly int startPos;
      private readonly int endPos;

      /// <summary>
      /// The node's end is startPos plus the three part sizes: pos 40 with sizes 2, 7 and 2 gives
      /// endPos 51, and pos is moved there. With no raw tree, pos stays put.
      /// </summary>
      [Nemerle.Diagnostics.CompileStatistic("ParseTree")]
      public __Parsed__Node(ref int pos, int rawTreePtr, ParseResult parseResult)
      {
        this.parseResult = parseResult;
        this.rawTreePtr  = rawTreePtr;
        this.startPos    = pos;

        if (rawTreePtr > 0)
        {
          this.endPos = pos + parseResult.GetSize(rawTreePtr + 3) + parseResult.GetSize(rawTreePtr + 4) + parseResult.GetSize(rawTreePtr + 5);
          pos = this.endPos;
        }
        else
          this.endPos = pos;
      }

      /// <summary>
      /// The recovered index is stored complemented, which keeps it apart from raw tree pointers.
      /// </summary>
      [Nemerle.Diagnostics.CompileStatistic("ParseTree")]
      public __Parsed__Node(int startPos, int endPos, int recoveredSubrulesIndex, ParseResult parseResult)
      {
        this.parseResult = parseResult;
        this.rawTreePtr  = ~recoveredSubrulesIndex;
        this.startPos    = startPos;
        this.endPos      = endPos;
      }

      /// <summary>
      /// Start covers the size at offset 3; a recovered node uses state index 0.
      /// </summary>
      public override NSpan Start
      {
        get
        {
          if (rawTreePtr > 0)
          {
            int pos = startPos;
            int endPtr = pos;
            endPtr += parseResult.GetSize(rawTreePtr + 3);
            return new NSpan(pos, endPtr);
          }
          else if (rawTreePtr == 0)
            return new NSpan(startPos);
          else
          {
            var recoveredSubrules = parseResult.RecoveredSubrules[~rawTreePtr];
            var subrules          = recoveredSubrules.Subrules;
            var parsingSequence   = recoveredSubrules.ParsingSequence;
            int subruleStart;
            int subruleEnd;
            int state = parsingSequence.GetEarleyState(0);
            if (ParseTreeFactory.FindRecoveredSubrule(subrules, state, out subruleStart, out subruleEnd))
              return new NSpan(subruleStart, subruleEnd);
            else
              return new NSpan(subruleStart);
          }
        }
      }

      /// <summary>
      /// Body starts after Start; with sizes 2 and 7 from startPos 40 it covers 42 to 49. A
      /// recovered node uses state index 1.
      /// </summary>
      public override NSpan Body
      {
        get
        {
          if (rawTreePtr > 0)
          {
            int endPtr = startPos;
            endPtr += parseResult.GetSize(rawTreePtr + 3);
            int pos = endPtr;
            endPtr += parseResult.GetSize(rawTreePtr + 4);
            return new NSpan(pos, endPtr);
          }
          else if (rawTreePtr == 0)
            return new NSpan(startPos);
          else
          {
            var recoveredSubrules = parseResult.RecoveredSubrules[~rawTreePtr];
            var subrules          = recoveredSubrules.Subrules;
            var parsingSequence   = recoveredSubrules.ParsingSequence;
            int subruleStart;
            int subruleEnd;
            int state = parsingSequence.GetEarleyState(1);
            if (ParseTreeFactory.FindRecoveredSubrule(subrules, state, out subruleStart, out subruleEnd))
              return new NSpan(subruleStart, subruleEnd);
            else
              return new NSpan(subruleStart);
          }
        }
      }

      /// <summary>
      /// End starts after both Start and Body; with sizes 2, 7 and 2 from startPos 40 it covers 49
      /// to 51. A recovered node looks up state index 4, and gets an empty span at the reported
      /// start when that subrule was not recovered.
      /// </summary>
      public override NSpan End
      {
        get
        {
          if (rawTreePtr > 0)
          {
            int endPtr = startPos;
            endPtr += parseResult.GetSize(rawTreePtr + 3);
            endPtr += parseResult.GetSize(rawTreePtr + 4);
            int pos = endPtr;
            endPtr += parseResult.GetSize(rawTreePtr + 5);
            return new NSpan(pos, endPtr);
          }
          else if (rawTreePtr == 0)
            return new NSpan(startPos);
          else
          {
            var recoveredSubrules = parseResult.RecoveredSubrules[~rawTreePtr];
            var subrules          = recoveredSubrules.Subrules;
            var parsingSequence   = recoveredSubrules.ParsingSequence;
            int subruleStart;
            int subruleEnd;
            int state = parsingSequence.GetEarleyState(4);
            if (ParseTreeFactory.FindRecoveredSubrule(subrules, state, out subruleStart, out subruleEnd))
              return new NSpan(subruleStart, subruleEnd);
            else
              return new NSpan(subruleStart);
          }
        }
      }

      /// <summary>
      /// The ParseResult serves as the source provider, the pretty-print source and the origin of
      /// File.
      /// </summary>
      protected override ISourceSnapshotProvider GetSourceSnapshotProvider() { return parseResult; }
      public override Location Location { get { return new Location(parseResult, startPos, endPos); } }
      public override NSpan Span { get { return new NSpan(startPos, endPos); } }
      public override Nitra.ProjectSystem.File File { get { return parseResult.SourceSnapshot.File; } }
      protected override IPrettyPrintSource PrettyPrintSource { get { return parseResult; } }

      /// <summary>
      /// This rule has no nested sequences, so every loader call below is refused whatever its id.
      /// </summary>
      ParseTree ISequenceParseTreeLoader<ParseTree>.ReadSequence(int id, ref int pos)
      {
        throw new ArgumentOutOfRangeException("id");
      }

      NSpan ISequenceParseTreeLoader<NSpan>.ReadSequence(int id, ref int pos)
      {
        throw new ArgumentOutOfRangeException("id");
      }

      ParseTree ISequenceParseTreeLoader<ParseTree>.ReadSequence(int id, int recoveredSubrulesIndex)
      {
        throw new ArgumentOutOfRangeException("id");
      }

      NSpan ISequenceParseTreeLoader<NSpan>.ReadSequence(int id, int recoveredSubrulesIndex)
      {
        throw new ArgumentOutOfRangeException("id");
      }

      ParseTree ISequenceParseTreeLoader<ParseTree>.ReadEmptySequence(int id, int _subruleStartPos)
      {
        throw new ArgumentOutOfRangeException("id");
      }

      NSpan ISequenceParseTreeLoader<NSpan>.ReadEmptySequence(int id, int _subruleStartPos)
      {
        throw new ArgumentOutOfRangeException("id");
      }

      ParseTree ISequenceParseTreeLoader<ParseTree>.CreateAmbiguousSequence(int id, ParseTree[] ambiguities)
      {
        throw new ArgumentOutOfRangeException("id");
      }

      /// <summary>
      /// Spans cannot represent alternatives, so ambiguous sequences are refused.
      /// </summary>
      NSpan ISequenceParseTreeLoader<NSpan>.CreateAmbiguousSequence(int id, NSpan[] ambiguities)
      {
        throw new System.NotSupportedException("Ambiguous NSpan is not supported");
      }
    }

    /// <summary>
    /// Directly-held multi-line node, built by the string-based factory; it returns its stored
    /// spans unchanged.
    /// </summary>
    private sealed class __Chemical__Node : CStyleCommentsParseTree.MultiLineComment
    {
      private readonly ISourceSnapshotProvider _sourceProvider;
      private readonly NSpan _span;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly NSpan _start;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly NSpan _body;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] private readonly NSpan _end;

      /// <summary>
      /// Location and File resolve the source through the provider each time they are read.
      /// </summary>
      public override Location Location { get { return new Location(_sourceProvider.GetSource(), _span); } }
      public override NSpan Span { get { return _span; } }
      public override Nitra.ProjectSystem.File File { get { return _sourceProvider.GetSource().File; } }
      public override NSpan Start { get { return _start; } }
      public override NSpan Body { get { return _body; } }
      public override NSpan End { get { return _end; } }

      /// <summary>
      /// Stores the parts as given, without checking their order or that they lie inside span.
      /// </summary>
      public __Chemical__Node(ISourceSnapshotProvider sourceProvider, NSpan span, NSpan Start, NSpan Body, NSpan End)
      {
        _sourceProvider = sourceProvider;
        _span           = span;

        _start = Start;
        _body  = Body;
        _end   = End;
      }

      protected override ISourceSnapshotProvider GetSourceSnapshotProvider() { return _sourceProvider; }
    }

    /// <summary>
    /// Missing or recovery-ambiguous multi-line node; a null ambiguities array marks it as missing.
    /// </summary>
    public sealed class AmbiguousOrMissingNode : CStyleCommentsParseTree.MultiLineComment, IAmbiguousParseTree
    {
      private readonly CStyleCommentsParseTree.MultiLineComment[] ambiguities;
      private readonly ISourceSnapshotProvider sourceProvider;
      private readonly int pos;
      private readonly NSpan _start;
      private readonly NSpan _body;
      private readonly NSpan _end;

      public override RuleDescriptor RuleDescriptor { get { return base.RuleDescriptor; } }

      /// <summary>
      /// The array must not be null, because null is how a missing node is marked.
      /// </summary>
      public AmbiguousOrMissingNode(CStyleCommentsParseTree.MultiLineComment[] ambiguities)
      {
        if (!(ambiguities != null))
          throw new Nemerle.Core.AssertionException("Z:\\Sources\\Nitra\\Nitra\\Nitra.Runtime\\CStyleComments.nitra", 6, "ambiguities != null", "");
        this.ambiguities = ambiguities;
      }

      /// <summary>
      /// Both flags test the same field, so exactly one of them is true.
      /// </summary>
      public override bool IsMissing   { get { return ambiguities == null; } }
      public override bool IsAmbiguous { get { return ambiguities != null; } }
      public override Location Location
      {
        get
        {
          // An ambiguous node reports the first alternative's location; a missing node reports an
          // empty location at pos.
          if (IsAmbiguous) return ambiguities[0].Location;
          else return new Location(sourceProvider, pos);
        }
      }

      public CStyleCommentsParseTree.MultiLineComment[] Ambiguities
      {
        get
        {
          // Only an ambiguous node has alternatives to return.
          if (!IsAmbiguous)
            throw new Nemerle.Core.AssertionException("Z:\\Sources\\Nitra\\Nitra\\Nitra.Runtime\\CStyleComments.nitra", 6, "IsAmbiguous", "");
          return ambiguities;
        }
      }

      public ParseTreeAmbiguityType AmbiguityType
      {
        get
        {
          if (!IsAmbiguous)
            throw new Nemerle.Core.AssertionException("Z:\\Sources\\Nitra\\Nitra\\Nitra.Runtime\\CStyleComments.nitra", 6, "IsAmbiguous", "");
          return ParseTreeAmbiguityType.Recovery;
        }
      }

      /// <summary>
      /// When the node is ambiguous, the part accessors defer to the first alternative; otherwise
      /// they return the empty spans at pos.
      /// </summary>
      public override NSpan Start { get { return IsAmbiguous ? ambiguities[0].Start : _start; } }
      public override NSpan Body  { get { return IsAmbiguous ? ambiguities[0].Body  : _body; } }
      public override NSpan End   { get { return IsAmbiguous ? ambiguities[0].End   : _end; } }

      /// <summary>
      /// Missing node: all three parts, End included, are empty spans at pos.
      /// </summary>
      public AmbiguousOrMissingNode(ISourceSnapshotProvider sourceProvider, int pos)
      {
        if (!(sourceProvider != null))
          throw new Nemerle.Core.AssertionException("Z:\\Sources\\Nitra\\Nitra\\Nitra.Runtime\\CStyleComments.nitra", 6, "sourceProvider != null", "");
        this.sourceProvider = sourceProvider;
        this.pos            = pos;
        _start = new NSpan(pos);
        _body  = new NSpan(pos);
        _end   = new NSpan(pos);
      }

      [Nemerle.Diagnostics.CompileStatistic("PrettyPrint")]
      public override void PrettyPrint(PrettyPrintWriter writer, int _callerBindingPower, SpanClass spanClass)
      {
        // An ambiguous node prints through the writer's ambiguity handling; a missing node only
        // reports its rule as missing.
        if (IsAmbiguous) writer.AmbiguousNode(this, spanClass);
        else writer.MissingNode(CStyleComments.MultiLineComment);
      }

      /// <summary>
      /// Exposes the typed array through the interface, with the same assertion on a missing node.
      /// </summary>
      SCG.IList<ParseTree> IAmbiguousParseTree.Ambiguities { get { return Ambiguities; } }
    }
  }
}
