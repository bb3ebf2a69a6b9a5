// Stand-in for nopCommerce 4.90 (served by no package registry): formatting of user text as HTML.
using System.Net;
using System.Text.RegularExpressions;

namespace Nop.Services.Html;

public interface IHtmlFormatter
{
    string FormatText(string text, bool stripTags, bool convertPlainTextToHtml, bool allowHtml, bool allowBBCode, bool resolveLinks, bool addNoFollowTag);
}

public partial class HtmlFormatter : IHtmlFormatter
{
    [GeneratedRegex("<[^>]*>")]
    private static partial Regex TagRegex();

    [GeneratedRegex(@"\[(b|i|u)\](.*?)\[/\1\]", RegexOptions.IgnoreCase)]
    private static partial Regex BBCodeRegex();

    [GeneratedRegex(@"(?<![""'=>])\bhttps?://[^\s<]+", RegexOptions.IgnoreCase)]
    private static partial Regex LinkRegex();

    public string FormatText(string text, bool stripTags, bool convertPlainTextToHtml, bool allowHtml, bool allowBBCode, bool resolveLinks, bool addNoFollowTag)
    {
        if (string.IsNullOrEmpty(text))
            return string.Empty;
        if (stripTags)
            text = TagRegex().Replace(text, string.Empty);
        text = allowHtml ? text : WebUtility.HtmlEncode(text);
        if (convertPlainTextToHtml)
            text = text.Replace("\r\n", "<br />").Replace("\n", "<br />").Replace("\r", "<br />");
        // Only [b], [i] and [u] are converted here, while nopCommerce's BBCode handling also
        // converts other tags such as [url] and [quote].
        if (allowBBCode)
            text = BBCodeRegex().Replace(text, m => $"<{m.Groups[1].Value.ToLowerInvariant()}>{m.Groups[2].Value}</{m.Groups[1].Value.ToLowerInvariant()}>");
        if (resolveLinks)
            text = LinkRegex().Replace(text, m => $"<a href=\"{m.Value}\"{(addNoFollowTag ? " rel=\"nofollow\"" : string.Empty)}>{m.Value}</a>");
        return text;
    }
}
