/*
 * Checks how scoped AST nodes hand their containing scope down. Lists and options give their scope
 * to children that have none, and ambiguous nodes forward each call to all alternatives. Each test
 * sets the scope on the parent, runs EvalProperties with a fresh context, and then inspects the
 * children's scopes and evaluated flags. Reading an unset scope, or building an ambiguous node
 * from null, throws.
 */
using System;
using System.Collections.Generic;

using Nitra;
using Nitra.Declarations;
using Nitra.ProjectSystem;
using Nitra.Runtime.Binding;
using Xunit;

public class ScopedAstTests
{
    private static readonly File TestFile = new File("test.n");

    /// <summary>
    /// Builds a fresh leaf node at pos in the shared test file; each call gives a new, separate
    /// node.
    /// </summary>
    private static ScopedAst.AmbiguousOrMissing Item(int pos)
    {
        return new ScopedAst.AmbiguousOrMissing(TestFile, new NSpan(pos));
    }

    /// <summary>
    /// Records each node it is handed, in order, so a test can check which nodes Accept reached.
    /// </summary>
    private sealed class Recorder : IAstVisitor
    {
        public readonly List<IAst> Visited = new List<IAst>();

        public void Visit(IAst ast)
        {
            Visited.Add(ast);
        }
    }

    [Fact]
    public void ListPassesItsScopeToItemsWithoutOne()
    {
        var own = new TableScope();
        var scope = new TableScope();
        ScopedAst.AmbiguousOrMissing[] items = { Item(0), Item(1), Item(2) };
        // The middle item gets its own scope first; the list is expected to leave it alone and
        // fill only the other two.
        items[1].ContainingScope = own;
        var list = new ScopedAst.AstList(TestFile, new NSpan(0, 3), items);
        list.ContainingScope = scope;
        list.EvalProperties(new DependentPropertyEvalContext());
        Assert.Same(scope, items[0].ContainingScope);
        Assert.Same(own, items[1].ContainingScope);
        Assert.Same(scope, items[2].ContainingScope);
        // Evaluating the list is also expected to mark the items it filled as fully evaluated.
        Assert.True(items[2].IsAllPropertiesEvaluated);
    }

    [Fact]
    public void OptionPassesItsScopeToItsValue()
    {
        var scope = new TableScope();
        ScopedAst.AmbiguousOrMissing value = Item(0);
        var option = new ScopedAst.AstOption(TestFile, new NSpan(0), value);
        option.ContainingScope = scope;
        option.EvalProperties(new DependentPropertyEvalContext());
        Assert.Same(scope, value.ContainingScope);

        var none = new ScopedAst.AstOption(TestFile, new NSpan(0));
        none.ContainingScope = scope;
        none.EvalProperties(new DependentPropertyEvalContext());
        // An option with no value still counts as fully evaluated after EvalProperties.
        Assert.True(none.IsAllPropertiesEvaluated);
    }

    [Fact]
    public void AmbiguousNodePassesEachCallToAllAlternatives()
    {
        ScopedAst.AmbiguousOrMissing first = Item(0);
        ScopedAst.AmbiguousOrMissing second = Item(0);
        var ambiguous = new ScopedAst.AmbiguousOrMissing(new ScopedAst[] { first, second });
        var scope = new TableScope();
        ambiguous.ContainingScope = scope;
        // Setting the scope on the ambiguous node reaches the alternatives at once, with no
        // EvalProperties call.
        Assert.Same(scope, second.ContainingScope);
        Assert.True(ambiguous.IsAllPropertiesEvaluated);

        var recorder = new Recorder();
        ambiguous.Accept(recorder);
        Assert.Equal(new IAst[] { first, second }, recorder.Visited);

        // Reset is forwarded as well, clearing the scope flag on both alternatives.
        ambiguous.ResetProperties();
        Assert.False(first.IsContainingScopeEvaluated);
        Assert.False(second.IsContainingScopeEvaluated);
    }

    [Fact]
    public void AmbiguousListsAndOptionsPassTheScopeToAllAlternatives()
    {
        var firstList = new ScopedAst.AstList(TestFile, new NSpan(0), Item(0));
        var secondList = new ScopedAst.AstList(TestFile, new NSpan(0), Item(0), Item(1));
        var lists = new ScopedAst.AmbiguousAstList(new ScopedAst.IAstList[] { firstList, secondList });
        var scope = new TableScope();
        lists.ContainingScope = scope;
        lists.EvalProperties(new DependentPropertyEvalContext());
        Assert.Same(scope, secondList[1].ContainingScope);
        // The ambiguous list is expected to enumerate one item, the count of its first
        // alternative, although the second holds two.
        Assert.Single(lists);

        ScopedAst.AmbiguousOrMissing value = Item(0);
        var options = new ScopedAst.AmbiguousAstOption(new ScopedAst.IAstOption[] { new ScopedAst.AstOption(TestFile, new NSpan(0), value), new ScopedAst.AstOption(TestFile, new NSpan(0)) });
        options.ContainingScope = scope;
        options.EvalProperties(new DependentPropertyEvalContext());
        Assert.Same(scope, value.ContainingScope);
        // HasValue is expected to be true although the second alternative has no value.
        Assert.True(options.HasValue);
    }

    [Fact]
    public void UnsetScopeAndNullAmbiguitiesThrow()
    {
        // Reading ContainingScope before it is set throws rather than returning null.
        Assert.Throws<InvalidOperationException>(() => Item(0).ContainingScope);
        Assert.Throws<ArgumentNullException>(() => new ScopedAst.AmbiguousOrMissing(null));
    }
}
