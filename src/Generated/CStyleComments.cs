/*
 * Describes a grammar of two comment rules and builds their parsers. CompositeGrammar reads
 * StaticDescriptor's Rules and calls each rule descriptor's NewParser once, which builds a
 * CommentParser that takes its rule ids and Earley states from that grammar. Parse matches Start,
 * scans Body to the first End and stores one raw-tree record of the three sizes. Recover offers
 * repairs that insert a missing Start or End. The single-line parser reads its End, a line break,
 * itself and keeps a record of it under a second rule id.
 */
using System;
using System.Collections.Generic;
using Nitra;
using Nitra.Internal;
using Nitra.Internal.Recovery;

public static class CStyleComments
{
  private static readonly GrammarDescriptor _staticDescriptor;

  public static readonly SimpleRuleDescriptor SingleLineComment;
  public static readonly SimpleRuleDescriptor MultiLineComment;

  static CStyleComments()
  {
    _staticDescriptor = new __GrammarDescriptorImpl();
    SingleLineComment = new __RuleDescriptorImpl("SingleLineComment", grammar => new GrammarImpl.SingleLineCommentParser(grammar), CStyleCommentsParseTree.SingleLineComment.CreateParseTree);
    MultiLineComment = new __RuleDescriptorImpl("MultiLineComment", grammar => new GrammarImpl.CommentParser(grammar, 5, "/*", "*/"), CStyleCommentsParseTree.MultiLineComment.CreateParseTree);
  }

  public static GrammarDescriptor StaticDescriptor
  {
    get
    {
      return _staticDescriptor;
    }
  }

  private sealed class __GrammarDescriptorImpl : GrammarDescriptor
  {
    public __GrammarDescriptorImpl()
    {
    }

    public override string Name
    {
      get
      {
        return "CStyleComments";
      }
    }

    public override string FullName
    {
      get
      {
        return "CStyleComments";
      }
    }

    public override string Namespace
    {
      get
      {
        return "";
      }
    }

    public override void ParseAllGrammarTokens(int pos, string text, HashSet<int> results)
    {
      foreach (string token in new string[] { "//", "/*", "*/" })
        if (string.CompareOrdinal(text, pos, token, 0, token.Length) == 0)
          results.Add(pos + token.Length);
    }

    public override Nemerle.Builtins.Tuple<ExtensibleRuleDescriptor, Nemerle.Builtins.Tuple<string, string>[]>[] BindingPowerRelations
    {
      get
      {
        return new Nemerle.Builtins.Tuple<ExtensibleRuleDescriptor, Nemerle.Builtins.Tuple<string, string>[]>[0];
      }
    }

    public override Nemerle.Builtins.Tuple<ExtensibleRuleDescriptor, string[]>[] AllPrecedences
    {
      get
      {
        return new Nemerle.Builtins.Tuple<ExtensibleRuleDescriptor, string[]>[0];
      }
    }

    public override RuleDescriptor[] Rules
    {
      get
      {
        // The array is built on each call from the static fields, which the static constructor has
        // set by then; CompositeGrammar casts each entry to SimpleRuleDescriptor.
        return new RuleDescriptor[] { SingleLineComment, MultiLineComment };
      }
    }

    public override GrammarDescriptor[] Dependencies
    {
      get
      {
        // There are no dependencies, so a CompositeGrammar built from this grammar holds it alone.
        return new GrammarDescriptor[0];
      }
    }
  }

  private sealed class __RuleDescriptorImpl : SimpleRuleDescriptor
  {
    private readonly string _name;
    private readonly Func<CompositeGrammar, SimpleRuleParser> _newParser;
    private readonly Func<int, int, ParseResult, CompositeGrammar, ParseTree> _createParseTree;

    public __RuleDescriptorImpl(string name, Func<CompositeGrammar, SimpleRuleParser> newParser, Func<int, int, ParseResult, CompositeGrammar, ParseTree> createParseTree)
    {
      _name = name;
      _newParser = newParser;
      _createParseTree = createParseTree;
    }

    public override string Name
    {
      get
      {
        return _name;
      }
    }

    /// <summary>
    /// Each call builds a new parser, which takes fresh rule ids and Earley states from grammar;
    /// CompositeGrammar calls this once per rule.
    /// </summary>
    public override SimpleRuleParser NewParser(CompositeGrammar grammar)
    {
      return _newParser(grammar);
    }

    public override ParseTree CreateParseTree(int startPos, int endPos, ParseResult parseResult, CompositeGrammar grammar)
    {
      return _createParseTree(startPos, endPos, parseResult, grammar);
    }
  }

  public static class GrammarImpl
  {
    // The parser of a comment: Start (state 0), Body (state 1) up to the first End, and End (state 4).
    public class CommentParser : SimpleRuleParser
    {
      private readonly string _start;
      private readonly string _end;

      // end: the End token, or null where End is optional and the parser reads it itself (ParseEnd).
      public CommentParser(CompositeGrammar grammar, int earleyStateCount, string start, string end) : base(grammar, earleyStateCount)
      {
        _start = start;
        _end = end;
      }

      public override bool CanParseEmptyString
      {
        get
        {
          // Start is always two characters, so a successful parse never ends where it began.
          return false;
        }
      }

      // The size of End at pos, or -1 where there is none.
      protected virtual int ParseEnd(int pos, string text, ParseResult parseResult)
      {
        return At(text, pos, _end) ? _end.Length : -1;
      }

      public override int Parse(int pos, string text, ParseResult parseResult)
      {
        if (!At(text, pos, _start))
          return -1;
        int bodyStart = pos + _start.Length;
        int endSize;
        int bodyEnd = ParseBody(bodyStart, text, parseResult, out endSize);
        // A required End that the text lacks fails the rule. An optional one counts as size 0, so
        // "// x" with no line break still parses, ending at the end of the text.
        if (endSize < 0 && _end != null)
          return -1;
        endSize = Math.Max(endSize, 0);
        parseResult.AddRawTree(pos, RuleId, _start.Length, bodyEnd - bodyStart, endSize);
        return bodyEnd + endSize;
      }

      public override int Recover(int pos, string text, ParseResult parseResult)
      {
        var repairs = new List<RecoveredSubrules>();
        // Where Start stands at pos, the repair that keeps it comes first. The repair that inserts
        // Start and reads Body from pos is added in every case.
        if (At(text, pos, _start))
          repairs.Add(Repair(pos, _start.Length, text, parseResult));
        repairs.Add(Repair(pos, 0, text, parseResult));
        return parseResult.AddRecoveredSequence(pos, repairs);
      }

      // The repair with Start parsed (startSize > 0) or inserted; a missing End is inserted unless it is optional.
      private RecoveredSubrules Repair(int pos, int startSize, string text, ParseResult parseResult)
      {
        var subrules = new List<ParsedSubrule>();
        var errors = new List<string>();
        if (startSize > 0)
          subrules.Add(new ParsedSubrule(pos, pos + startSize, ParsingSequence.GetEarleyState(0)));
        else
          errors.Add(Expected(pos, _start));
        int endSize;
        int bodyEnd = ParseBody(pos + startSize, text, parseResult, out endSize);
        subrules.Add(new ParsedSubrule(pos + startSize, bodyEnd, ParsingSequence.GetEarleyState(1)));
        if (endSize >= 0)
          subrules.Add(new ParsedSubrule(bodyEnd, bodyEnd + endSize, ParsingSequence.GetEarleyState(4)));
        else if (_end != null)
          errors.Add(Expected(bodyEnd, _end));
        return new RecoveredSubrules(ParsingSequence, subrules.ToArray(), errors.ToArray());
      }

      // Body: any text up to the first End, or to the end of the text.
      private int ParseBody(int pos, string text, ParseResult parseResult, out int endSize)
      {
        // ParseEnd runs once more at text.Length, where nothing matches. So when no End is found,
        // Body reaches the end of the text with endSize -1.
        while ((endSize = ParseEnd(pos, text, parseResult)) < 0 && pos < text.Length)
          pos++;
        return pos;
      }

      private static string Expected(int pos, string token)
      {
        return pos + ": expected \"" + token + "\"";
      }

      protected static bool At(string text, int pos, string token)
      {
        return string.CompareOrdinal(text, pos, token, 0, token.Length) == 0;
      }
    }

    // The parser of SingleLineComment, whose optional End holds a line break.
    public sealed class SingleLineCommentParser : CommentParser
    {
      private readonly int _ruleId2;

      public SingleLineCommentParser(CompositeGrammar grammar) : base(grammar, 6, "//", null)
      {
        // This id is taken after the base constructor took RuleId, so it is the one that follows
        // it.
        _ruleId2 = grammar.NewRuleId(this);
      }

      // The id of the sequence inside End (state 5), whose record holds the line break's size.
      public int RuleId2
      {
        get
        {
          return _ruleId2;
        }
      }

      // A line break, \r\n, \n or \r, parsed once at a position.
      protected override int ParseEnd(int pos, string text, ParseResult parseResult)
      {
        // A record left at this position by an earlier call, from Parse or Recover, gives the size
        // without matching again.
        int rawTreePtr = parseResult.TryGetRawTree(pos, RuleId2);
        if (rawTreePtr > 0)
          return parseResult.GetSize(rawTreePtr + 3);
        // "\r\n" is tried first, so it is taken as one break of size 2 rather than "\r" of size 1.
        int size = At(text, pos, "\r\n") ? 2 : At(text, pos, "\n") || At(text, pos, "\r") ? 1 : -1;
        if (size > 0)
          parseResult.AddRawTree(pos, RuleId2, size);
        return size;
      }
    }
  }
}
