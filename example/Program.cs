using System;

using Nitra;

// dotnet run --project example -- RULE TEXT: parses TEXT by the CStyleComments rule named RULE and prints
// the parse errors, the comment's Body (and End for a // comment) and the pretty-printed text.
internal static class Program
{
    private static int Main(string[] args)
    {
        // A wrong argument count and an unknown rule name both leave rule null and print the
        // usage.
        RuleDescriptor rule = args.Length == 2 ? Array.Find(CStyleComments.StaticDescriptor.Rules, r => r.Name == args[0]) : null;
        if (rule == null)
        {
            string[] names = Array.ConvertAll(CStyleComments.StaticDescriptor.Rules, r => r.Name);
            Console.WriteLine("usage: dotnet run --project example -- " + string.Join("|", names) + " TEXT");
            return 1;
        }

        ParseResult parseResult = new CompositeGrammar(CStyleComments.StaticDescriptor).Parse(rule, new SourceSnapshot(args[1]));
        foreach (string error in parseResult.Errors)
            Console.WriteLine("error " + error);
        ParseTree tree = parseResult.CreateParseTree();
        if (!tree.IsAmbiguous && !tree.IsMissing)
        {
            var singleLine = tree as CStyleCommentsParseTree.SingleLineComment;
            if (singleLine != null)
            {
                // EndData is an option; the as-cast gives null for None, which is printed as None.
                var end = singleLine.EndData as Nemerle.Core.option<string>.Some;
                Console.WriteLine("Body: \"" + singleLine.BodyData + "\", End: " + (end != null ? "Some \"" + end.val.Replace("\r", "\\r").Replace("\n", "\\n") + "\"" : "None"));
            }
            else
                Console.WriteLine("Body: \"" + ((CStyleCommentsParseTree.MultiLineComment)tree).BodyData + "\"");
        }
        // The tree is printed even when it is ambiguous or missing.
        Console.WriteLine("Pretty-printed: " + tree);
        return 0;
    }
}
