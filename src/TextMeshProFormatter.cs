/*
 * Renders a CommonMark syntax tree as TextMesh Pro rich text by overriding the block and inline
 * callbacks of the library's HTML formatter, which still walks the tree and calls them with
 * opening and closing flags. Blocks become line breaks and indent, margin, mark, color and size
 * tags. Inlines become bold, strike and link tags, and raw HTML is passed through so TextMesh Pro
 * tags in the source survive. The RenderTightParagraphs stack is shared between lists, quotes and
 * code blocks and the paragraphs inside them, so every push on opening needs its pop on closing.
 */
using System;
using System.IO;
using CommonMark;
using CommonMark.Formatters;
using CommonMark.Syntax;

namespace BrataRen.Framework.Services.DataPolicy.Plugin
{
    public class TextMeshProFormatter : HtmlFormatter
    {
        public TextMeshProFormatter(TextWriter target, CommonMarkSettings settings) : base(target, settings)
        {
        }

        protected override void WriteBlock(Block block, bool isOpening, bool isClosing, out bool ignoreChildNodes)
        {
            // Only the HtmlBlock case sets this to true; every other case lets the base walker
            // visit child nodes.
            ignoreChildNodes = false;
            switch (block.Tag)
            {
                case BlockTag.Document:
                    break;
                case BlockTag.Paragraph:
                    // Inside a tight list a paragraph adds no breaks, so item text stays on the
                    // item's line.
                    if (this.RenderTightParagraphs.Peek())
                    {
                        break;
                    }
                    if (isOpening)
                    {
                        Write("\n");
                    }
                    if (isClosing)
                    {
                        WriteLine();
                    }
                    break;
                case BlockTag.BlockQuote:
                case BlockTag.IndentedCode:
                case BlockTag.FencedCode:
                    if (isOpening)
                    {
                        // Quotes and code share one indented, highlighted style. Pushing false
                        // makes paragraphs inside them get their own breaks even within a tight
                        // list, and the pop on closing restores the enclosing setting.
                        Write("\n<margin=5em><mark=#cecece><color=#000000>");
                        this.RenderTightParagraphs.Push(false);
                    }
                    if (isClosing)
                    {
                        this.RenderTightParagraphs.Pop();
                        WriteLine("</color></mark></margin>\n");
                    }
                    break;
                case BlockTag.ListItem:
                    if (isOpening)
                    {
                        Write("<indent=15%>");
                    }
                    if (isClosing)
                    {
                        WriteLine("</indent>");
                    }
                    break;
                case BlockTag.List:
                    ListData data = block.ListData;
                    if (isOpening)
                    {
                        WriteLine();
                        // The list's IsTight value decides, through the stack, whether its item
                        // paragraphs add breaks.
                        this.RenderTightParagraphs.Push(data.IsTight);
                    }
                    if (isClosing)
                    {
                        WriteLine();
                        this.RenderTightParagraphs.Pop();
                    }
                    break;
                case BlockTag.AtxHeading:
                case BlockTag.SetextHeading:
                    int level = block.Heading.Level;
                    if (isOpening)
                    {
                        // The heading level is added to the font size: a level 2 heading becomes
                        // <size=+2>text</size> on a new line, so higher level numbers come out
                        // larger.
                        Write("\n<size=+"+level+">");
                    }
                    if (isClosing)
                    {
                        WriteLine("</size>");
                    }
                    break;
                case BlockTag.HtmlBlock:
                    // HTML blocks are copied verbatim and their children skipped, so rich-text
                    // tags written as block HTML reach TextMesh Pro unchanged.
                    ignoreChildNodes = true;
                    base.Write(block.StringContent);
                    break;
                case BlockTag.ReferenceDefinition:
                // Reference definitions and thematic breaks produce no output.
                case BlockTag.ThematicBreak:
                    break;
                default:
                    throw new CommonMarkException("Block type " + block.Tag + " is not supported.", block);
            }

            // A block that skips its children must be visited as a closing call; an HtmlBlock
            // visited with isClosing false throws here.
            if (ignoreChildNodes && !isClosing)
            {
                throw new InvalidOperationException("Block of type " + block.Tag + " cannot contain child nodes.");
            }
        }

        protected override void WriteInline(Inline inline, bool isOpening, bool isClosing, out bool ignoreChildNodes)
        {
            // When the base formatter's RenderPlainTextInlines stack reports plain text, only
            // literal text reaches the output. Markup inlines emit nothing, while their children
            // are still visited.
            if (RenderPlainTextInlines.Peek())
            {
                switch (inline.Tag)
                {
                    case InlineTag.String:
                        Write(inline.LiteralContent);
                        break;
                    case InlineTag.Code:
                    case InlineTag.RawHtml:
                        // noparse stops TextMesh Pro from reading code or HTML text as its own
                        // tags.
                        Write("<noparse>");
                        Write(inline.LiteralContent);
                        Write("</noparse>");
                        break;
                    case InlineTag.LineBreak:
                    case InlineTag.SoftBreak:
                        WriteLine();
                        break;
                    case InlineTag.Image:
                    case InlineTag.Emphasis:
                    case InlineTag.Strong:
                    case InlineTag.Link:
                    case InlineTag.Strikethrough:
                    case InlineTag.Placeholder:
                        break;
                    default:
                        throw new CommonMarkException("Inline type " + inline.Tag + " is not supported.", inline);
                }
                ignoreChildNodes = false;
                return;
            }
            switch (inline.Tag)
            {
                case InlineTag.String:
                    {
                        ignoreChildNodes = true;
                        Write(inline.LiteralContent);
                        break;
                    }
                case InlineTag.LineBreak:
                case InlineTag.SoftBreak:
                    ignoreChildNodes = true;
                    WriteLine();
                    break;
                case InlineTag.Code:
                    {
                        ignoreChildNodes = true;
                        // Inline code is set off on its own lines in the same highlighted style as
                        // code blocks, so it breaks the surrounding sentence.
                        Write("\n<margin=5em><mark=#cecece><color=#000000>");
                        Write(inline.LiteralContent);
                        WriteLine("</color></mark></margin>\n");
                        break;
                    }
                case InlineTag.RawHtml:
                    {
                        ignoreChildNodes = true;
                        // Raw inline HTML is written unescaped, so TextMesh Pro tags such as color
                        // or link in the Markdown reach the label as tags.
                        Write(inline.LiteralContent);
                        break;
                    }
                case InlineTag.Link:
                    {
                        ignoreChildNodes = false;
                        if (isOpening)
                        {
                            // Produces the same markup the phrase strings use for links:
                            // [Terms](tosLink) becomes
                            // <color=#1078FC><b><link="tosLink">Terms</link></b></color>. A
                            // configured UriResolver maps the URL first.
                            Write("<color=#1078FC><b><link=\"");
                            var resolver = Settings.UriResolver;
                            if (resolver != null)
                            {
                                Write(resolver(inline.TargetUrl));
                            }
                            else
                            {
                                Write(inline.TargetUrl);
                            }
                            Write("\">");
                        }
                        if (isClosing)
                        {
                            Write("</link></b></color>");
                        }
                        break;
                    }
                case InlineTag.Image:
                    {
                        // Images and emphasis add no tags, but their child text is still written,
                        // so *word* comes out as plain word.
                        ignoreChildNodes = false;
                        break;

                    }
                case InlineTag.Strong:
                    {
                        ignoreChildNodes = false;
                        if (isOpening)
                        {
                            Write("<b>");
                        }
                        if (isClosing)
                        {
                            Write("</b>");
                        }
                        break;
                    }
                case InlineTag.Emphasis:
                    {
                        ignoreChildNodes = false;
                        break;
                    }
                case InlineTag.Strikethrough:
                    {
                        ignoreChildNodes = false;
                        if (isOpening)
                        {
                            Write("<s>");
                        }
                        if (isClosing)
                        {
                            Write("</s>");
                        }
                        break;
                    }
                case InlineTag.Placeholder:
                    {
                        ignoreChildNodes = false;
                        break;
                    }
                default:
                    throw new CommonMarkException("Inline type " + inline.Tag + " is not supported.", inline);
            }
        }
    }
}
