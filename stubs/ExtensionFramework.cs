// Stand-in for the review tool's extension framework, which no registry serves: only what the
// extension and the host's part (example/, tests/) call.
using System;
using System.Collections.Generic;

namespace LightningReview.ExtensionFramework
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ExtensionExportAttribute : Attribute
    {
        public ExtensionExportAttribute(string id, string displayName, string name, string description)
        {
            Id = id;
            DisplayName = displayName;
        }

        public string Id { get; }
        public string DisplayName { get; }
    }

    public abstract class Extension
    {
        public List<DocumentParser> DocumentParsers { get; } = new List<DocumentParser>();

        public void Activate()
        {
            OnActivate();
        }

        protected virtual void OnActivate()
        {
        }

        protected void RegisterDocumentParser<T>() where T : DocumentParser, new()
        {
            DocumentParsers.Add(new T());
        }
    }

    public abstract class DocumentParser
    {
        public List<string> FileExtensions { get; } = new List<string>();

        protected void AddFileExtension(string fileExtension)
        {
            FileExtensions.Add(fileExtension);
        }

        public abstract bool Parse(IDocument document);

        public abstract bool Jump(IDocument document, string physicalLocationXml);
    }

    public interface IDocument
    {
        string AbsolutePath { get; }
        IOutlineNode OutlineTree { get; }
    }

    public interface IOutlineNode
    {
        string PhysicalLocationXml { get; set; }
        IOutlineNode AddChild(string title);
    }

    public class Document : IDocument
    {
        public Document(string absolutePath)
        {
            AbsolutePath = absolutePath;
        }

        public string AbsolutePath { get; }
        public OutlineNode OutlineTree { get; } = new OutlineNode(null);
        IOutlineNode IDocument.OutlineTree => OutlineTree;
    }

    public class OutlineNode : IOutlineNode
    {
        public OutlineNode(string title)
        {
            Title = title;
        }

        public string Title { get; }
        public List<OutlineNode> Children { get; } = new List<OutlineNode>();
        public string PhysicalLocationXml { get; set; }

        public IOutlineNode AddChild(string title)
        {
            OutlineNode child = new OutlineNode(title);
            Children.Add(child);
            return child;
        }
    }
}
