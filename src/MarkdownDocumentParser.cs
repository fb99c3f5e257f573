/*
 * Builds a nested outline from a Markdown file's headings, and opens that file on request.
 * Headings are read in document order and placed under the document's outline tree by level. Two
 * stacks that change together hold the chain of open ancestors: outline nodes and their headings.
 * A deeper heading pushes the previous node as the new parent. A shallower heading pops entries
 * until a shallower ancestor is on top.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using LightningReview.ExtensionFramework;
using Markdig;
using Markdig.Extensions;
using Markdig.Renderers;
using Markdig.Syntax;
using Markdig.Syntax.Inlines;

namespace GalviZo.Lakewood.Extensions.MarkdownDocumentParser
{
    /// <summary>
    /// Markdown文書解析
    /// </summary>
    public class MarkdownDocumentParser : DocumentParser
    {
        public MarkdownDocumentParser()
        {
            AddFileExtension(".md");
        }


        public override bool Parse(IDocument document)
        {
            List<HeadingBlock> headingBlocks = Markdown.Parse(File.ReadAllText(document.AbsolutePath)).Descendants<HeadingBlock>().ToList();
            Stack<IOutlineNode> outlineNodeStack = new Stack<IOutlineNode>();
            Stack<HeadingBlock> headingBlockStack = new Stack<HeadingBlock>();
            HeadingBlock currentHeadingBlock = null;

            IOutlineNode currentOutlineNode = null;
            IOutlineNode parentOutlineNode = null;
            // The root sits alone at the bottom of outlineNodeStack with no paired heading, so
            // that stack always holds one more entry than headingBlockStack, and Peek after
            // popping never meets an empty stack.
            outlineNodeStack.Push(document.OutlineTree);

            // Counted once before the loop: with zero or one level-one headings, such a heading is
            // skipped; with two or more, each one becomes a node.
            int levelOneHeadingCount = headingBlocks.Count(h => h.Level == 1);

            foreach (HeadingBlock head in headingBlocks)
            {
                // 見出しレベル1が1つだけの場合はスキップ
                if (head.Level == 1 && levelOneHeadingCount <= 1)
                {
                    continue;
                }

                // currentHeadingBlock is the last heading actually added, so skipped headings
                // never affect nesting; the first added heading goes under the root whatever its
                // level, and an equal level keeps the same parent.
                if (currentHeadingBlock == null)
                {
                    // 先頭アウトライン
                    parentOutlineNode = document.OutlineTree;
                }
                else if (head.Level != currentHeadingBlock.Level)
                {
                    if (head.Level > currentHeadingBlock.Level)
                    {
                        // Any deeper level, even a jump from two to four, nests exactly one step
                        // under the previous node.
                        parentOutlineNode = currentOutlineNode;

                        // プッシュ
                        outlineNodeStack.Push(parentOutlineNode);
                        headingBlockStack.Push(currentHeadingBlock);
                    }
                    else if (head.Level < currentHeadingBlock.Level)
                    {
                        // Count is captured first because popping shrinks it. Example "## A, ###
                        // B, #### C, ## D": at D the stack holds A(2), B(3); both are at least
                        // level 2 and are popped, so D's parent is the root.
                        int stackCount = headingBlockStack.Count;
                        for (int i = 0; i < stackCount; i++)
                        {
                            // スタックの大カテゴリが変換先よりも小さい場合は抜ける
                            if (headingBlockStack.Peek().Level < head.Level)
                            {
                                break;
                            }

                            outlineNodeStack.Pop();
                            headingBlockStack.Pop();
                        }
                        parentOutlineNode = outlineNodeStack.Peek();
                    }
                }

                // Only the first and last inline pieces are used; middle inline elements are left
                // out of the title. A heading with no text gets an empty title.
                string openTitle = InlineText(head.Inline.FirstChild); 
                string closeTitle = InlineText(head.Inline.LastChild); 
                // A one-piece heading has the same first and last child, so its text is used once;
                // two different pieces with identical text also appear only once.
                string outlineTitle = openTitle != closeTitle ? openTitle + closeTitle : openTitle;

                IOutlineNode outlineNode = parentOutlineNode.AddChild(outlineTitle);

                // Only the escaped file path is stored, so every node of a document carries the
                // same location.
                outlineNode.PhysicalLocationXml = "<PhysicalLocation>\r\n  <Version>1</Version>\r\n  <FileName>" + System.Security.SecurityElement.Escape(document.AbsolutePath) + "</FileName>\r\n</PhysicalLocation>";

                currentHeadingBlock = head;
                currentOutlineNode = outlineNode;
            }

            // There is no other return; read errors from File.ReadAllText propagate as exceptions.
            return true;
        }

        public override bool Jump(IDocument document, string physicalLocationXml)
        {
            if (!File.Exists(document.AbsolutePath))
            {
                return false;
            }
            else
            {
                // Shell execution opens the file with its associated program; a null result,
                // meaning no new process was started, is reported as failure.
                if (System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(document.AbsolutePath) { UseShellExecute = true }) == null)
                {
                    return false;
                }
            }

            return true;
        }

        // Text of an inline piece: emphasis and links give their inner text, code spans their code.
        private static string InlineText(Inline inline)
        {
            // Containers such as emphasis and links are flattened recursively; code spans give
            // Content without backticks; a null inline gives an empty string.
            if (inline is ContainerInline container)
            {
                return string.Concat(container.Select(InlineText));
            }
            return inline is CodeInline code ? code.Content : inline?.ToString() ?? "";
        }
    }
}
