/*
 * C# 用の折りたたみ: { から対応する } までの組が複数行にわたるごとに、入れ子も含めて 1 つの折りたたみを作る。
 */
using System.Collections.Generic;
using ICSharpCode.AvalonEdit.Document;
using ICSharpCode.AvalonEdit.Folding;

namespace melnolin.Wpf.TextEditor
{
    public class BraceFoldingStrategy : AbstractFoldingStrategy
    {
        // 開始位置の順に返す。エラーの位置はない (-1)
        public override IEnumerable<NewFolding> CreateNewFoldings(TextDocument document, out int firstErrorOffset)
        {
            // firstErrorOffset is always -1 because brace matching never reports a parse error, so
            // the folding manager keeps nothing beyond the foldings returned here.
            firstErrorOffset = -1;
            List<NewFolding> foldings = new List<NewFolding>();
            Stack<int> openings = new Stack<int>();
            string text = document.Text;
            for (int i = 0; i < text.Length; i++)
            {
                // Every brace counts, including braces inside strings and comments. A '}' with no
                // open '{' left is skipped, and a '{' that never closes stays on the stack and
                // gives no folding.
                if (text[i] == '{')
                    openings.Push(i);
                else if (text[i] == '}' && openings.Count > 0)
                {
                    int start = openings.Pop();
                    // The search covers the '{' up to the character before the '}'. For "{ a\n}"
                    // (start 0, i 4) it finds '\n', so the folding is (0, 5); a pair on one line
                    // such as "{ }" gives none.
                    if (text.IndexOfAny(new[] { '\r', '\n' }, start, i - start) >= 0)
                        foldings.Add(new NewFolding(start, i + 1));
                }
            }
            // Pairs close inner-first, so in "{\n{\n}\n}" the inner pair is added before the outer
            // one; sorting puts them back in start order.
            foldings.Sort((a, b) => a.StartOffset.CompareTo(b.StartOffset));
            return foldings;
        }
    }
}
