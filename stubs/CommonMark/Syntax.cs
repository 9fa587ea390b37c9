// Stand-in for CommonMark.NET's syntax tree (CommonMark.Syntax): the blocks and inlines that a formatter walks.
namespace CommonMark.Syntax
{
    public enum BlockTag { Document, BlockQuote, List, ListItem, FencedCode, IndentedCode, HtmlBlock, Paragraph, AtxHeading, SetextHeading, ThematicBreak, ReferenceDefinition }

    public enum InlineTag { String, SoftBreak, LineBreak, Code, RawHtml, Emphasis, Strong, Link, Image, Strikethrough, Placeholder }

    public struct HeadingData
    {
        public byte Level { get; set; }
    }

    public class ListData
    {
        public bool IsTight { get; set; }
    }

    public class StringContent
    {
        readonly string m_text;
        public StringContent(string text) { m_text = text ?? ""; }
        public override string ToString() { return m_text; }
    }

    public class Block
    {
        public BlockTag Tag { get; set; }
        public HeadingData Heading { get; set; }
        public ListData ListData { get; set; }
        public StringContent StringContent { get; set; }
        public Inline InlineContent { get; set; }
        public Block FirstChild { get; set; }
        public Block NextSibling { get; set; }
    }

    public class Inline
    {
        public InlineTag Tag { get; set; }
        public string LiteralContent { get; set; }
        public string TargetUrl { get; set; }
        public Inline FirstChild { get; set; }
        public Inline NextSibling { get; set; }
    }
}
