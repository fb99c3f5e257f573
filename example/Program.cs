// Does the review tool's part: loads the extension by its export, activates it, and parses the
// file named on the command line (with --jump after it, jumps to the first outline node).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using LightningReview.ExtensionFramework;

Type extensionType = Assembly.Load("MarkdownDocumentParser").GetTypes().Single(t => t.GetCustomAttribute<ExtensionExportAttribute>() != null);
Extension plugin = (Extension)Activator.CreateInstance(extensionType);
plugin.Activate();
Console.WriteLine(extensionType.GetCustomAttribute<ExtensionExportAttribute>().DisplayName);

string path = Path.GetFullPath(args[0]);
DocumentParser parser = plugin.DocumentParsers.FirstOrDefault(p => p.FileExtensions.Contains(Path.GetExtension(path)));
if (parser == null)
{
    Console.WriteLine("No parser handles " + path);
    return 1;
}

Document document = new Document(path);
parser.Parse(document);
Print(document.OutlineTree, 0);
if (args.Length > 1 && args[1] == "--jump")
{
    Console.WriteLine(parser.Jump(document, document.OutlineTree.Children[0].PhysicalLocationXml));
}
return 0;

void Print(OutlineNode node, int depth)
{
    foreach (OutlineNode child in node.Children)
    {
        Console.WriteLine(new string(' ', depth * 2) + child.Title);
        Print(child, depth + 1);
    }
}
