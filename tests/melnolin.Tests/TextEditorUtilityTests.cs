using melnolin.Wpf.TextEditor;
using Xunit;

namespace melnolin.Tests
{
    public class TextEditorUtilityTests
    {
        [Theory]
        [InlineData("今日は晴天です", 1, "今日")]                        // kanji run, ending at hiragana
        [InlineData("これはテキストエディタです", 5, "テキストエディタ")]  // katakana run inside mixed text
        [InlineData("open Sample.txt now", 7, "Sample")]                 // ASCII word, ending at a symbol
        [InlineData("hello world", 5, "hello")]                          // caret on the space just after a word
        [InlineData("hello", 5, "hello")]                                // caret at the end of the text
        [InlineData("hello  world", 6, "")]                              // caret on a space after a space
        [InlineData("", 0, "")]                                          // empty text
        public void SearchWordIsTheRunOfOneCharTypeAtOrJustBeforeTheCaret(string text, int offset, string expected)
        {
            Assert.Equal(expected, TextEditorUtility.GetWordFromCaretPosition(text, offset));
        }
    }
}
