using System;
using System.Collections.Generic;
using Nitra;

public static class Identifiers
{
  private static readonly GrammarDescriptor _staticDescriptor;

  static Identifiers()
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
        return "Identifiers";
      }
    }

    public override string FullName
    {
      get
      {
        return "Identifiers";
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
