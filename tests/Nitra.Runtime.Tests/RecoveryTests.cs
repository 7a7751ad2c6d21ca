/*
 * Checks parse recovery on broken comments: a missing marker is inserted as an empty span with an
 * error, equally costly repairs give an ambiguous node, and empty text gives the missing node.
 */
using Nitra;
using Xunit;

using SingleLineComment = CStyleCommentsParseTree.SingleLineComment;
using MultiLineComment = CStyleCommentsParseTree.MultiLineComment;

public class RecoveryTests
{
    [Fact]
    public void MissingEndIsInserted()
    {
        ParseResult result = CommentParsingTests.Parse(CStyleComments.MultiLineComment, "/* open");
        var comment = (MultiLineComment)result.CreateParseTree();
        Assert.Equal(new[] { "7: expected \"*/\"" }, result.Errors);
        Assert.Equal(new NSpan(2, 7), comment.Body);
        Assert.Equal(" open", comment.BodyData);
        Assert.Equal(new NSpan(7, 7), comment.End);
        Assert.Equal("/* open*/", comment.ToString());
    }

    [Fact]
    public void MissingStartIsInsertedAndTheLineBreakRead()
    {
        ParseResult result = CommentParsingTests.Parse(CStyleComments.SingleLineComment, "abc\n");
        var comment = (SingleLineComment)result.CreateParseTree();
        Assert.Equal(new[] { "0: expected \"//\"" }, result.Errors);
        // The missing "//" becomes the empty span 0 to 0, so all of "abc" is read as body before
        // the line break.
        Assert.Equal(new NSpan(0, 0), comment.Start);
        Assert.Equal("abc", comment.BodyData);
        Assert.Equal("\n", ((Nemerle.Core.option<string>.Some)comment.EndData).val);
    }

    [Fact]
    public void RepairsOfEqualCostMakeAnAmbiguousTree()
    {
        ParseResult result = CommentParsingTests.Parse(CStyleComments.MultiLineComment, "/*/");
        var comment = Assert.IsType<MultiLineComment.AmbiguousOrMissingNode>(result.CreateParseTree());
        Assert.True(comment.IsAmbiguous);
        Assert.Equal(2, comment.Ambiguities.Length);
        Assert.Equal(ParseTreeAmbiguityType.Recovery, comment.AmbiguityType);
        Assert.Equal(new NSpan(2, 3), comment.Ambiguities[0].Body);
        Assert.Equal(new NSpan(0, 1), comment.Ambiguities[1].Body);
        Assert.Equal("<ambiguous MultiLineComment: /*/*/ | /*/*/>", comment.ToString());
    }

    [Fact]
    public void EmptyTextGivesTheMissingNode()
    {
        ParseTree tree = CommentParsingTests.Parse(CStyleComments.MultiLineComment, "").CreateParseTree();
        Assert.True(tree.IsMissing);
        Assert.Equal("<missing: MultiLineComment>", tree.ToString());
    }
}
