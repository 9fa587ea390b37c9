// Stand-in for CommonMark.NET's settings, exception and Action delegate (namespace CommonMark).
using System;
using System.IO;
using CommonMark.Syntax;

namespace CommonMark
{
    public delegate void Action<in T1, in T2, in T3>(T1 arg1, T2 arg2, T3 arg3);

    public class CommonMarkSettings
    {
        public static CommonMarkSettings Default { get; } = new CommonMarkSettings();

        // Writes the parsed document; when null the plain HtmlFormatter does.
        public Action<Block, TextWriter, CommonMarkSettings> OutputDelegate { get; set; }
        public Func<string, string> UriResolver { get; set; }
    }

    public class CommonMarkException : Exception
    {
        public CommonMarkException(string message, Block block, Exception inner = null) : base(message, inner) { Block = block; }
        public CommonMarkException(string message, Inline inline, Exception inner = null) : base(message, inner) { Inline = inline; }

        public Block Block { get; }
        public Inline Inline { get; }
    }
}
