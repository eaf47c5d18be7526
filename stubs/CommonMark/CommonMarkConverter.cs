// Stand-in for CommonMark.NET, which is not served here: the one member that EvraRix calls, handed
// on to Markdig.
namespace CommonMark
{
    public static class CommonMarkConverter
    {
        public static string Convert(string source) => Markdig.Markdown.ToHtml(source);
    }
}
