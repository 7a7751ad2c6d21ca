/*
 * Builds comment parse trees straight from strings and checks how they print, then applies
 * visitors to a parsed comment. A visitor that rewrites a node should yield a new tree, and one
 * that changes nothing should give back the same instance.
 */
using Nitra;
using Xunit;

using SingleLineComment = CStyleCommentsParseTree.SingleLineComment;
using MultiLineComment = CStyleCommentsParseTree.MultiLineComment;

public class ChemicalTests
{
    [Fact]
    public void SingleLineCommentIsBuiltFromStrings()
    {
        // The line break is passed as an option of string: Some supplies it, and the shared None
        // object gives a comment printed without one.
        SingleLineComment comment = SingleLineComment.CreateParseTree(new ChemicalParseTreeContext(), " made", new Nemerle.Core.option<string>.Some("\n"));
        Assert.Equal(" made", comment.BodyData);
        Assert.Equal("\n", ((Nemerle.Core.option<string>.Some)comment.EndData).val);
        Assert.Equal("// made\n", comment.ToString());

        SingleLineComment noEnd = SingleLineComment.CreateParseTree(new ChemicalParseTreeContext(), " made", Nemerle.Core.option<string>.None._N_constant_object);
        Assert.Equal("// made", noEnd.ToString());
    }

    [Fact]
    public void MultiLineCommentIsBuiltFromStrings()
    {
        Assert.Equal("/* x */", MultiLineComment.CreateParseTree(new ChemicalParseTreeContext(), " x ").ToString());
    }

    /// <summary>
    /// Answers each Visit call with an empty option at the visited node's location, which is
    /// expected to drop the comment's line break.
    /// </summary>
    private sealed class DropEnd : ParseTreeVisitor
    {
        public override ParseTree Visit(ParseTree parseTree)
        {
            return new OptionParseTree<NSpan>.None(parseTree.Location);
        }
    }

    private sealed class KeepAll : ParseTreeVisitor
    {
    }

    [Fact]
    public void VisitorRewritesTheEnd()
    {
        ParseTree comment = CommentParsingTests.Parse(CStyleComments.SingleLineComment, "// hello\n").CreateParseTree();
        ParseTree rewritten = comment.Apply(new DropEnd());
        Assert.NotSame(comment, rewritten);
        Assert.Equal("// hello", rewritten.ToString());
        Assert.Same(comment, comment.Apply(new KeepAll()));
    }
}
