/*
 * Checks BraceFoldingStrategy on small texts: each brace pair that spans lines folds from its
 * opening brace to just past its closing brace, outer pairs come before inner ones, and the first
 * error offset is -1 when the braces balance. A pair whose braces share one line, like the array
 * initializer, gives no folding.
 */
using System.Collections.Generic;
using System.Linq;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Folding;
using melnolin.Wpf.TextEditor;
using Xunit;

namespace melnolin.Tests
{
    public class BraceFoldingStrategyTests
    {
        private static List<(int, int)> Fold(string text, out int firstErrorOffset)
        {
            IEnumerable<NewFolding> foldings = new BraceFoldingStrategy().CreateNewFoldings(new TextDocument(text), out firstErrorOffset);
            return foldings.Select(folding => (folding.StartOffset, folding.EndOffset)).ToList();
        }

        [Fact]
        public void NestedMultiLinePairsFoldInStartOrder()
        {
            string text = "class A\n{\n    void M()\n    {\n    }\n}\n";
            int outer = text.IndexOf('{');
            int inner = text.IndexOf('{', outer + 1);

            List<(int, int)> foldings = Fold(text, out int firstErrorOffset);

            // The first '}' in the text closes the inner pair and the last closes the outer one;
            // +1 puts each folding's end just past its brace.
            Assert.Equal(new[] { (outer, text.LastIndexOf('}') + 1), (inner, text.IndexOf('}') + 1) }, foldings);
            Assert.Equal(-1, firstErrorOffset);
        }

        [Fact]
        public void PairOnOneLineGivesNoFolding()
        {
            string text = "void M()\r\n{\r\n    int[] a = { 1, 2 };\r\n}";

            List<(int, int)> foldings = Fold(text, out _);

            Assert.Equal(new[] { (text.IndexOf('{'), text.Length) }, foldings);
        }
    }
}
