// Stand-in for the Word interop types the add-in calls on an appointment's editor; OfficeStandIn implements them in memory.
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Word
{
    /// <summary>
    /// These enums hold only the listed members, at Word's values; Word defines many more.
    /// </summary>
    public enum WdCollapseDirection { wdCollapseEnd = 0, wdCollapseStart = 1 }

    public enum WdColorIndex { wdBlack = 1 }

    public enum WdFindWrap { wdFindContinue = 1 }

    public enum WdReplace { wdReplaceAll = 2 }

    public enum WdUnderline { wdUnderlineNone = 0 }

    [ComImport, Guid("6A2F4D90-57C1-4B0E-8D3A-2E9B1C7F4E01")]
    public interface Document
    {
        Range Content { get; }
        Bookmarks Bookmarks { get; }
        StoryRanges StoryRanges { get; }
        Range Range([Optional] ref object Start, [Optional] ref object End);
        void Select();
    }

    [ComImport, Guid("6A2F4D90-57C1-4B0E-8D3A-2E9B1C7F4E02")]
    public interface Range
    {
        int Start { get; set; }
        int End { get; set; }
        string Text { get; set; }
        Range FormattedText { get; }
        Document Document { get; }
        Find Find { get; }
        Font Font { get; }
        void Select();
        void Collapse([Optional] ref object Direction);
        int Delete([Optional] ref object Unit, [Optional] ref object Count);
    }

    [ComImport, Guid("6A2F4D90-57C1-4B0E-8D3A-2E9B1C7F4E03")]
    public interface StoryRanges : IEnumerable
    {
    }

    [ComImport, Guid("6A2F4D90-57C1-4B0E-8D3A-2E9B1C7F4E04")]
    public interface Find
    {
        string Text { get; set; }
        WdFindWrap Wrap { get; set; }
        Replacement Replacement { get; }
        void ClearFormatting();
        bool Execute([Optional] ref object FindText, [Optional] ref object MatchCase, [Optional] ref object MatchWholeWord,
            [Optional] ref object MatchWildcards, [Optional] ref object MatchSoundsLike, [Optional] ref object MatchAllWordForms,
            [Optional] ref object Forward, [Optional] ref object Wrap, [Optional] ref object Format, [Optional] ref object ReplaceWith,
            [Optional] ref object Replace, [Optional] ref object MatchKashida, [Optional] ref object MatchDiacritics,
            [Optional] ref object MatchAlefHamza, [Optional] ref object MatchControl);
    }

    [ComImport, Guid("6A2F4D90-57C1-4B0E-8D3A-2E9B1C7F4E05")]
    public interface Replacement
    {
        string Text { get; set; }
        void ClearFormatting();
    }

    [ComImport, Guid("6A2F4D90-57C1-4B0E-8D3A-2E9B1C7F4E06")]
    public interface Font
    {
        string Name { get; set; }
        float Size { get; set; }
        int Bold { get; set; }
        int Italic { get; set; }
        int AllCaps { get; set; }
        WdColorIndex ColorIndex { get; set; }
        WdUnderline Underline { get; set; }
    }

    /// <summary>
    /// Bookmarks and Bookmark have no members here, while Word's Bookmarks has Add, Exists and
    /// Count, and Bookmark has Name and Range.
    /// </summary>
    [ComImport, Guid("6A2F4D90-57C1-4B0E-8D3A-2E9B1C7F4E07")]
    public interface Bookmarks
    {
    }

    [ComImport, Guid("6A2F4D90-57C1-4B0E-8D3A-2E9B1C7F4E08")]
    public interface Bookmark
    {
    }
}
