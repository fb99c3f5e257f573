/*
 * Checks the Markdown parser extension through the framework's public surface. Parse writes the
 * given Markdown to a new temporary file, runs a freshly activated parser on it and asserts
 * success, so each test works on its own Document. All flattens the outline in pre-order and Tree
 * renders it as one string, so a whole heading hierarchy is compared in one assertion.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using LightningReview.ExtensionFramework;
using Xunit;

namespace GalviZo.Lakewood.Extensions.MarkdownDocumentParser.Tests
{
    public class MarkdownDocumentParserTests
    {
        private static DocumentParser ActivatedParser()
        {
            MarkdownDocumentParserExtension extension = new MarkdownDocumentParserExtension();
            extension.Activate();
            return extension.DocumentParsers.Single();
        }

        private static Document Parse(string markdown)
        {
            // The ampersand forces the path to be escaped in each node's location XML: the
            // FileName check below parses that XML with XElement.Parse, which rejects a bare
            // ampersand.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + "&.md");
            File.WriteAllText(path, markdown);
            Document document = new Document(path);
            Assert.True(ActivatedParser().Parse(document));
            return document;
        }

        private static IEnumerable<OutlineNode> All(OutlineNode node)
        {
            return node.Children.SelectMany(c => new[] { c }.Concat(All(c)));
        }

        private static string Tree(OutlineNode node)
        {
            // Siblings are joined by commas and a node's children follow in parentheses, so A with
            // child A1, which has child A1a, gives "A(A1(A1a))"; a heading with an empty title
            // renders as nothing, as in "Y1,".
            return string.Join(",", node.Children.Select(c => c.Title + (c.Children.Count > 0 ? "(" + Tree(c) + ")" : "")));
        }

        [Fact]
        public void ActivationRegistersParserForMarkdownFiles()
        {
            Assert.Equal("GalviZo.MarkdownDocumentParser", typeof(MarkdownDocumentParserExtension).GetCustomAttribute<ExtensionExportAttribute>().Id);
            DocumentParser parser = ActivatedParser();
            Assert.IsType<MarkdownDocumentParser>(parser);
            Assert.Contains(".md", parser.FileExtensions);
        }

        [Fact]
        public void ParseSkipsSingleLevelOneAndNestsByLevel()
        {
            Document document = Parse("# Title\n## A\n### A1\n#### A1a\n## B\n#### B1\n### B2\n## C\n");
            Assert.Equal("A(A1(A1a)),B(B1,B2),C", Tree(document.OutlineTree));
            Assert.All(All(document.OutlineTree), n => Assert.Equal(document.AbsolutePath, XElement.Parse(n.PhysicalLocationXml).Element("FileName").Value));
        }

        [Fact]
        public void ParseKeepsSeveralLevelOneHeadingsAtRoot()
        {
            // Titles lose their inline code and bold markers, and the empty level-two heading
            // still becomes a child of Y.
            Assert.Equal("X(X1),Y(Y1,)", Tree(Parse("# X\n## `X1`\n# **Y**\n## Y1\n##\n").OutlineTree));
        }

        [Fact]
        public void JumpOpensExistingFileAndRefusesMissingOne()
        {
            Document document = Parse("## A\n");
            Assert.True(ActivatedParser().Jump(document, document.OutlineTree.Children[0].PhysicalLocationXml));
            Assert.False(ActivatedParser().Jump(new Document(document.AbsolutePath + ".missing"), null));
        }
    }
}
