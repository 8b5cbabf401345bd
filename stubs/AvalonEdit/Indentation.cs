// Stand-in for the AvalonEdit editor library (see README.md): indentation strategies are kept by the
// text area, not applied.
namespace ICSharpCode.AvalonEdit.Indentation
{
    public interface IIndentationStrategy
    {
    }

    public class DefaultIndentationStrategy : IIndentationStrategy
    {
    }
}

namespace ICSharpCode.AvalonEdit.Indentation.CSharp
{
    public class CSharpIndentationStrategy : DefaultIndentationStrategy
    {
        public CSharpIndentationStrategy(TextEditorOptions options)
        {
        }
    }
}
