// Stand-in for CommonMark.CommonMarkConverter (CommonMark.NET): Markdig parses, the result becomes CommonMark.NET's block/inline tree, the settings' writer writes it.
using System.IO;
using CommonMark.Formatters;
using CommonMark.Syntax;
using Md = Markdig.Syntax;
using MdInlines = Markdig.Syntax.Inlines;

namespace CommonMark
{
    public static class CommonMarkConverter
    {
        public static string Convert(string source, CommonMarkSettings settings = null)
        {
            settings = settings ?? CommonMarkSettings.Default;
            Block document = ToBlock(Markdig.Markdown.Parse(source ?? ""));
            using (var writer = new StringWriter())
            {
                if (settings.OutputDelegate != null) settings.OutputDelegate(document, writer, settings);
                else new HtmlFormatter(writer, settings).WriteDocument(document);
                return writer.ToString();
            }
        }

        static Block ToBlock(Md.Block b)
        {
            var block = new Block();
            switch (b)
            {
                case Md.MarkdownDocument _: block.Tag = BlockTag.Document; break;
                case Md.QuoteBlock _: block.Tag = BlockTag.BlockQuote; break;
                case Md.ListBlock list: block.Tag = BlockTag.List; block.ListData = new ListData { IsTight = !list.IsLoose }; break;
                case Md.ListItemBlock _: block.Tag = BlockTag.ListItem; break;
                case Md.HeadingBlock h:
                    block.Tag = h.IsSetext ? BlockTag.SetextHeading : BlockTag.AtxHeading;
                    block.Heading = new HeadingData { Level = (byte)h.Level };
                    break;
                case Md.FencedCodeBlock code: block.Tag = BlockTag.FencedCode; block.StringContent = new StringContent(code.Lines.ToString()); break;
                case Md.CodeBlock code: block.Tag = BlockTag.IndentedCode; block.StringContent = new StringContent(code.Lines.ToString()); break;
                case Md.HtmlBlock html: block.Tag = BlockTag.HtmlBlock; block.StringContent = new StringContent(html.Lines.ToString()); break;
                case Md.ThematicBreakBlock _: block.Tag = BlockTag.ThematicBreak; break;
                case Md.LinkReferenceDefinitionGroup _:
                case Md.LinkReferenceDefinition _: block.Tag = BlockTag.ReferenceDefinition; return block;
                default: block.Tag = BlockTag.Paragraph; break;
            }
            if (b is Md.LeafBlock leaf && leaf.Inline != null && !(b is Md.CodeBlock) && !(b is Md.HtmlBlock))
                block.InlineContent = ToInlines(leaf.Inline);
            if (b is Md.ContainerBlock container)
            {
                Block last = null;
                foreach (Md.Block child in container)
                {
                    Block c = ToBlock(child);
                    if (last == null) block.FirstChild = c; else last.NextSibling = c;
                    last = c;
                }
            }
            return block;
        }

        // The children of a Markdig container inline, as a sibling chain.
        static Inline ToInlines(MdInlines.ContainerInline container)
        {
            Inline first = null, last = null;
            foreach (MdInlines.Inline child in container)
            {
                Inline i = ToInline(child);
                if (i == null) continue;
                if (last == null) first = i; else last.NextSibling = i;
                last = i;
            }
            return first;
        }

        static Inline ToInline(MdInlines.Inline m)
        {
            switch (m)
            {
                case MdInlines.LiteralInline lit: return new Inline { Tag = InlineTag.String, LiteralContent = lit.Content.ToString() };
                case MdInlines.HtmlEntityInline entity: return new Inline { Tag = InlineTag.String, LiteralContent = entity.Transcoded.ToString() };
                case MdInlines.CodeInline code: return new Inline { Tag = InlineTag.Code, LiteralContent = code.Content };
                case MdInlines.HtmlInline html: return new Inline { Tag = InlineTag.RawHtml, LiteralContent = html.Tag };
                case MdInlines.LineBreakInline br: return new Inline { Tag = br.IsHard ? InlineTag.LineBreak : InlineTag.SoftBreak };
                case MdInlines.AutolinkInline auto:
                    return new Inline
                    {
                        Tag = InlineTag.Link,
                        TargetUrl = auto.IsEmail ? "mailto:" + auto.Url : auto.Url,
                        FirstChild = new Inline { Tag = InlineTag.String, LiteralContent = auto.Url }
                    };
                case MdInlines.LinkInline link:
                    return new Inline { Tag = link.IsImage ? InlineTag.Image : InlineTag.Link, TargetUrl = link.GetDynamicUrl?.Invoke() ?? link.Url, FirstChild = ToInlines(link) };
                case MdInlines.EmphasisInline em:
                    InlineTag tag = em.DelimiterChar == '~' ? InlineTag.Strikethrough : em.DelimiterCount >= 2 ? InlineTag.Strong : InlineTag.Emphasis;
                    return new Inline { Tag = tag, FirstChild = ToInlines(em) };
                case MdInlines.ContainerInline c: return new Inline { Tag = InlineTag.Placeholder, FirstChild = ToInlines(c) };
                default: return new Inline { Tag = InlineTag.String, LiteralContent = m.ToString() };
            }
        }
    }
}
