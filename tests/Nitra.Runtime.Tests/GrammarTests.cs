/*
 * Checks how a composite grammar gathers its grammars and how a grammar descriptor finds the
 * tokens it can match at a position.
 */
using System;
using System.Collections.Generic;

using Nitra;
using Xunit;

public class GrammarTests
{
    [Fact]
    public void CompositeGrammarTakesEachDependencyOnce()
    {
        var grammar = new CompositeGrammar(StandardSpanClasses.StaticDescriptor, Identifiers.StaticDescriptor);
        Assert.Equal(new[] { "Identifiers", "StandardSpanClasses" }, Array.ConvertAll(grammar.Grammars, g => g.Name));
    }

    [Fact]
    public void GrammarTokensAtAPositionAreFound()
    {
        var results = new HashSet<int>();
        CStyleComments.StaticDescriptor.ParseAllGrammarTokens(1, "x/*/", results);
        CStyleComments.StaticDescriptor.ParseAllGrammarTokens(2, "x/*/", results);
        Assert.Equal(new[] { 3, 4 }, results);
    }
}
