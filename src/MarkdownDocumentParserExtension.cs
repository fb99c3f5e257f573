/*
 * Plugin entry point: when the framework activates this extension, it registers the Markdown
 * parser that turns .md files into heading outlines.
 */
using LightningReview.ExtensionFramework;
using Markdig;
using Markdig.Extensions;
using Markdig.Renderers;
using Markdig.Syntax;

namespace GalviZo.Lakewood.Extensions.MarkdownDocumentParser
{
    [ExtensionExport("GalviZo.MarkdownDocumentParser", "Markdownのアウトライン解析", "MarkdownDocumentParser", "")]
    /// <summary>
    /// Markdownのアウトライン解析拡張
    /// </summary>
    public class MarkdownDocumentParserExtension : Extension
    {
        protected override void OnActivate()
        {
            RegisterDocumentParser<MarkdownDocumentParser>();
        }
    }
}
