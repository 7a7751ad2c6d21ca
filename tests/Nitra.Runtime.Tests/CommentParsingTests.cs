/*
 * Parses C-style comments through a composite grammar built from the comment grammar's descriptor.
 * It checks the spans, the extracted text and the printed form of the resulting trees, and covers
 * a comment at the end of input, a multi-line body, building a tree from a position, and trailing
 * text.
 */
using Nitra;
using Xunit;

using SingleLineComment = CStyleCommentsParseTree.SingleLineComment;
using MultiLineComment = CStyleCommentsParseTree.MultiLineComment;

public class CommentParsingTests
{
    /// <summary>
    /// Other test classes call this too; each call builds a fresh composite grammar and parses the
    /// whole text as the given rule.
    /// </summary>
    internal static ParseResult Parse(RuleDescriptor rule, string text)
    {
        return new CompositeGrammar(CStyleComments.StaticDescriptor).Parse(rule, new SourceSnapshot(text));
    }

    [Fact]
    public void SingleLineCommentReadsItsSpansAndPrintsBack()
    {
        ParseResult result = Parse(CStyleComments.SingleLineComment, "// hello\n");
        var comment = (SingleLineComment)result.CreateParseTree();
        Assert.True(result.IsSuccess);
        // Spans are start and end offsets: in "// hello\n" the marker covers 0 to 2, the body 2 to
        // 8 and the line break 8 to 9.
        Assert.Equal(new NSpan(0, 2), comment.Start);
        Assert.Equal(new NSpan(2, 8), comment.Body);
        Assert.Equal(" hello", comment.BodyData);
        Assert.Equal(new NSpan(8, 9), comment.End.Value);
        Assert.Equal("\n", ((Nemerle.Core.option<string>.Some)comment.EndData).val);
        Assert.Equal("// hello\n", comment.ToString());

        var crLf = (SingleLineComment)Parse(CStyleComments.SingleLineComment, "//x\r\n").CreateParseTree();
        // With CRLF the end takes both characters: "//x" ends at 3, so the break spans 3 to 5.
        Assert.Equal(new NSpan(3, 5), crLf.End.Value);
    }

    [Fact]
    public void SingleLineCommentAtTheEndOfTheTextHasNoEnd()
    {
        var comment = (SingleLineComment)Parse(CStyleComments.SingleLineComment, "// tail").CreateParseTree();
        // Without a trailing line break, both the End span and EndData are empty options, and
        // nothing is printed after the body.
        Assert.False(comment.End.HasValue);
        Assert.IsType<Nemerle.Core.option<string>.None>(comment.EndData);
        Assert.Equal("// tail", comment.ToString());
    }

    [Fact]
    public void MultiLineCommentReadsItsBodyAndPrintsBack()
    {
        var comment = (MultiLineComment)Parse(CStyleComments.MultiLineComment, "/* a\n b */").CreateParseTree();
        Assert.Equal(" a\n b ", comment.BodyData);
        Assert.Equal(new NSpan(8, 10), comment.End);
        Assert.Equal("/* a\n b */", comment.ToString());
    }

    [Fact]
    public void CreateParseTreeAtAPositionMovesPastTheComment()
    {
        ParseResult result = Parse(CStyleComments.MultiLineComment, "/* a */");
        var grammar = new CompositeGrammar(CStyleComments.StaticDescriptor);
        int pos = 0;
        MultiLineComment comment = MultiLineComment.CreateParseTree(ref pos, 7, result, grammar);
        Assert.Equal(7, pos);
        Assert.Equal(" a ", comment.BodyData);
    }

    [Fact]
    public void TextAfterTheCommentIsAnError()
    {
        ParseResult result = Parse(CStyleComments.MultiLineComment, "/* a */ b");
        Assert.False(result.IsSuccess);
        // Errors are "offset: message" strings; the comment ends at 7, so the text from 7 on is
        // reported, yet the tree still covers only the comment.
        Assert.Equal(new[] { "7: unexpected text" }, result.Errors);
        Assert.Equal(new NSpan(0, 7), result.CreateParseTree().Span);
    }
}
