// Stand-in for the AvalonEdit editor library (see README.md), written from this project's callers:
// definitions carry a name only; there is no highlighting engine and no colouring.
using System;
using System.Collections.Generic;
using System.Xml;

namespace ICSharpCode.AvalonEdit.Highlighting
{
    public interface IHighlightingDefinition
    {
        string Name { get; }
    }

    public interface IHighlightingDefinitionReferenceResolver
    {
        IHighlightingDefinition GetDefinition(string name);
    }

    internal class HighlightingDefinition : IHighlightingDefinition
    {
        public HighlightingDefinition(string name)
        {
            Name = name;
        }
        public string Name { get; }
    }

    public class HighlightingManager : IHighlightingDefinitionReferenceResolver
    {
        private readonly Dictionary<string, IHighlightingDefinition> FByName = new Dictionary<string, IHighlightingDefinition>();
        private readonly Dictionary<string, IHighlightingDefinition> FByExtension = new Dictionary<string, IHighlightingDefinition>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Only these four definitions exist here; AvalonEdit's manager ships many more built-in
        /// languages.
        /// </summary>
        private HighlightingManager()
        {
            Register("C#", ".cs");
            Register("VBNET", ".vb");
            Register("HTML", ".htm", ".html");
            Register("XML", ".xml", ".xaml", ".xshd");
        }

        public static HighlightingManager Instance { get; } = new HighlightingManager();

        public IHighlightingDefinition GetDefinition(string name)
        {
            IHighlightingDefinition definition;
            FByName.TryGetValue(name, out definition);
            return definition;
        }

        public IHighlightingDefinition GetDefinitionByExtension(string extension)
        {
            IHighlightingDefinition definition;
            FByExtension.TryGetValue(extension, out definition);
            return definition;
        }

        private void Register(string name, params string[] extensions)
        {
            FByName[name] = new HighlightingDefinition(name);
            foreach (string extension in extensions)
                FByExtension[extension] = FByName[name];
        }
    }
}

namespace ICSharpCode.AvalonEdit.Highlighting.Xshd
{
    public static class HighlightingLoader
    {
        /// <summary>A definition named by the root element's name attribute.</summary>
        public static IHighlightingDefinition Load(XmlReader reader, IHighlightingDefinitionReferenceResolver resolver)
        {
            reader.MoveToContent();
            // Reads only the name and ignores the resolver; AvalonEdit parses all the rules and
            // colours and resolves references to other definitions through it.
            return new HighlightingDefinition(reader.GetAttribute("name"));
        }
    }
}
