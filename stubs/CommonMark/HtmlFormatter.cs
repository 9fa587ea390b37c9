// Stand-in for CommonMark.Formatters.HtmlFormatter (CommonMark.NET): walks the block/inline tree and calls WriteBlock/WriteInline, which subclasses override; its own writing is plain text.
using System.Collections.Generic;
using System.IO;
using CommonMark.Syntax;

namespace CommonMark.Formatters
{
    public class HtmlFormatter
    {
        readonly TextWriter m_target;

        public HtmlFormatter(TextWriter target, CommonMarkSettings settings)
        {
            m_target = target;
            Settings = settings ?? CommonMarkSettings.Default;
            RenderTightParagraphs.Push(false);
            RenderPlainTextInlines.Push(false);
        }

        public CommonMarkSettings Settings { get; }
        // Top: paragraphs inside a tight list are written without their wrapping.
        protected Stack<bool> RenderTightParagraphs { get; } = new Stack<bool>();
        // Top: inlines are written as plain text (inside an image's description).
        protected Stack<bool> RenderPlainTextInlines { get; } = new Stack<bool>();

        public void WriteDocument(Block block)
        {
            Visit(block);
            m_target.Flush();
        }

        // A node without children gets one call with isOpening and isClosing both true; others an opening and a closing call around their children.
        void Visit(Block block)
        {
            bool hasChildren = block.FirstChild != null || block.InlineContent != null;
            WriteBlock(block, true, !hasChildren, out bool ignoreChildNodes);
            if (!hasChildren) return;
            if (!ignoreChildNodes)
            {
                for (Block b = block.FirstChild; b != null; b = b.NextSibling) Visit(b);
                for (Inline i = block.InlineContent; i != null; i = i.NextSibling) Visit(i);
            }
            WriteBlock(block, false, true, out ignoreChildNodes);
        }

        void Visit(Inline inline)
        {
            bool hasChildren = inline.FirstChild != null;
            WriteInline(inline, true, !hasChildren, out bool ignoreChildNodes);
            if (!hasChildren) return;
            if (!ignoreChildNodes)
            {
                RenderPlainTextInlines.Push(RenderPlainTextInlines.Peek() || inline.Tag == InlineTag.Image);
                for (Inline i = inline.FirstChild; i != null; i = i.NextSibling) Visit(i);
                RenderPlainTextInlines.Pop();
            }
            WriteInline(inline, false, true, out ignoreChildNodes);
        }

        protected virtual void WriteBlock(Block block, bool isOpening, bool isClosing, out bool ignoreChildNodes)
        {
            ignoreChildNodes = false;
            if (block.StringContent != null && isOpening) Write(block.StringContent);
            if (isClosing && block.Tag != BlockTag.Document) WriteLine();
        }

        protected virtual void WriteInline(Inline inline, bool isOpening, bool isClosing, out bool ignoreChildNodes)
        {
            ignoreChildNodes = false;
            if (inline.LiteralContent != null && isOpening) Write(inline.LiteralContent);
            if (inline.Tag == InlineTag.LineBreak || inline.Tag == InlineTag.SoftBreak) WriteLine();
        }

        protected void Write(string text) { m_target.Write(text); }
        protected void Write(StringContent text) { m_target.Write(text?.ToString()); }
        protected void WriteLine() { m_target.Write('\n'); }
        protected void WriteLine(string text) { m_target.Write(text); m_target.Write('\n'); }
    }
}
