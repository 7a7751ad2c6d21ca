using System;
using System.Collections.Generic;
using Nitra;

public static class Outline
{
  private static readonly GrammarDescriptor _staticDescriptor;

  static Outline()
  {
    _staticDescriptor = new __GrammarDescriptorImpl();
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
        return "Outline";
      }
    }

    public override string FullName
    {
      get
      {
        return "Outline";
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
        return new RuleDescriptor[0];
      }
    }

    public override GrammarDescriptor[] Dependencies
    {
      get
      {
        return new GrammarDescriptor[0];
      }
    }
  }
}

public static class PrettyPrint
{
  private static readonly GrammarDescriptor _staticDescriptor;

  static PrettyPrint()
  {
    _staticDescriptor = new __GrammarDescriptorImpl();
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
        return "PrettyPrint";
      }
    }

    public override string FullName
    {
      get
      {
        return "PrettyPrint";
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
        return new RuleDescriptor[0];
      }
    }

    public override GrammarDescriptor[] Dependencies
    {
      get
      {
        return new GrammarDescriptor[0];
      }
    }
  }
}

public static class StandardSpanClasses
{
  private static readonly GrammarDescriptor _staticDescriptor;

  public static readonly SpanClass SpanClass_CloseBrace;
  public static readonly SpanClass SpanClass_OpenBrace;
  public static readonly SpanClass SpanClass_Operator;
  public static readonly SpanClass SpanClass_Number;
  public static readonly SpanClass SpanClass_String;
  public static readonly SpanClass SpanClass_Char;
  public static readonly SpanClass SpanClass_Comment;

  static StandardSpanClasses()
  {
    _staticDescriptor = new __GrammarDescriptorImpl();
    SpanClass_CloseBrace = new SpanClass("CloseBrace");
    SpanClass_OpenBrace = new SpanClass("OpenBrace");
    SpanClass_Operator = new SpanClass("Operator");
    SpanClass_Number = new SpanClass("Number");
    SpanClass_String = new SpanClass("String");
    SpanClass_Char = new SpanClass("Char");
    SpanClass_Comment = new SpanClass("Comment");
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
        return "StandardSpanClasses";
      }
    }

    public override string FullName
    {
      get
      {
        return "StandardSpanClasses";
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
        return new RuleDescriptor[0];
      }
    }

    public override GrammarDescriptor[] Dependencies
    {
      get
      {
        return new GrammarDescriptor[] { Identifiers.StaticDescriptor };
      }
    }
  }
}

public static class TokenNames
{
  private static readonly GrammarDescriptor _staticDescriptor;

  static TokenNames()
  {
    _staticDescriptor = new __GrammarDescriptorImpl();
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
        return "TokenNames";
      }
    }

    public override string FullName
    {
      get
      {
        return "TokenNames";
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
        return new RuleDescriptor[0];
      }
    }

    public override GrammarDescriptor[] Dependencies
    {
      get
      {
        return new GrammarDescriptor[0];
      }
    }
  }
}
