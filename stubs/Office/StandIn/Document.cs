// Stand-in for the Word editor of an appointment (in memory): ranges, find and replace, and fonts over the item's body text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Word = Microsoft.Office.Interop.Word;

namespace OfficeStandIn
{
    /// <summary>
    /// The one text of an appointment's body and its Word document. An edit moves the ranges that
    /// lie after it, as Word does; its line breaks are stored as "\r\n", as Outlook
    /// gives the body back.
    /// </summary>
    public class TextStore
    {
        private readonly List<WeakReference> _ranges = new List<WeakReference>();

        public string Text { get; private set; } = "";
        internal Action Edited { get; set; }

        internal void Track(Range range)
        {
            _ranges.RemoveAll(r => !r.IsAlive);
            _ranges.Add(new WeakReference(range));
        }

        internal string Replace(int start, int end, string text)
        {
            text = text.Replace("\r\n", "\n").Replace("\n", "\r\n");
            Text = Text.Substring(0, start) + text + Text.Substring(end);
            int delta = text.Length - (end - start);
            foreach (Range r in _ranges.Select(w => w.Target).OfType<Range>())
            {
                r.Move(start, end, delta);
            }
            Edited?.Invoke();
            return text;
        }
    }

    public class Document : Word.Document
    {
        public Document(TextStore text)
        {
            Text = text;
            Bookmarks = new Bookmarks();
        }

        internal TextStore Text { get; }
        public Bookmarks Bookmarks { get; }
        Word.Bookmarks Word.Document.Bookmarks => Bookmarks;
        public Word.Range Content => new Range(this, 0, Text.Text.Length);
        public Word.StoryRanges StoryRanges => new StoryRanges(this);

        /// <summary>An omitted start is the beginning, an omitted end the end of the document.</summary>
        public Word.Range Range([Optional] ref object Start, [Optional] ref object End)
        {
            int length = Text.Text.Length;
            int start = Given(Start) ? Convert.ToInt32(Start) : 0;
            int end = Given(End) ? Convert.ToInt32(End) : length;
            return new Range(this, Math.Min(start, length), Math.Min(end, length));
        }

        public void Select()
        {
        }

        internal static bool Given(object argument)
        {
            return argument != null && argument != Type.Missing;
        }
    }

    public class Range : Word.Range
    {
        private Find _find;
        private Font _font;

        public Range(Document document, int start, int end)
        {
            Document = document;
            Start = start;
            End = Math.Max(start, end);
            document.Text.Track(this);
        }

        public Document Document { get; }
        Word.Document Word.Range.Document => Document;
        public int Start { get; set; }
        public int End { get; set; }
        public Word.Find Find => _find ?? (_find = new Find(this));

        public Word.Font Font
        {
            get { return _font ?? (_font = new Font()); }
        }

        /// <summary>Setting the text replaces the range, which then covers the new text.</summary>
        public string Text
        {
            get { return Document.Text.Text.Substring(Start, End - Start); }
            set { Replace(value ?? ""); }
        }

        public Word.Range FormattedText
        {
            get { return new Range(Document, Start, End); }
        }

        public void Select()
        {
        }

        public void Collapse([Optional] ref object Direction)
        {
            if (Document.Given(Direction) && Convert.ToInt32(Direction) == (int)Word.WdCollapseDirection.wdCollapseEnd)
            {
                Start = End;
            }
            else
            {
                End = Start;
            }
        }

        /// <summary>Deletes the range, or Count characters after a collapsed one; the range collapses.</summary>
        public int Delete([Optional] ref object Unit, [Optional] ref object Count)
        {
            if (Start == End)
            {
                End = Math.Min(Start + (Document.Given(Count) ? Convert.ToInt32(Count) : 1), Document.Text.Text.Length);
            }
            int deleted = End - Start;
            Replace("");
            return deleted;
        }

        internal void Replace(string text)
        {
            int start = Start, end = End;
            End = start + Document.Text.Replace(start, end, text).Length;
            Start = start;
        }

        internal void Move(int start, int end, int delta)
        {
            Start = Moved(Start, start, end, delta);
            End = Moved(End, start, end, delta);
        }

        private static int Moved(int position, int start, int end, int delta)
        {
            if (position >= end)
            {
                return position + delta;
            }
            return position > start ? Math.Min(position, end + delta) : position;
        }
    }

    /// <summary>The document's stories; an appointment body has the main text only.</summary>
    public class StoryRanges : Word.StoryRanges
    {
        private readonly Document _document;

        public StoryRanges(Document document)
        {
            _document = document;
        }

        public IEnumerator GetEnumerator()
        {
            yield return _document.Content;
        }
    }

    public class Replacement : Word.Replacement
    {
        public string Text { get; set; } = "";

        public void ClearFormatting()
        {
        }
    }

    /// <summary>
    /// Replaces every match of Text in the whole story with the replacement text, ignoring case:
    /// the add-in always wraps (wdFindContinue) and replaces all (wdReplaceAll).
    /// </summary>
    public class Find : Word.Find
    {
        private readonly Range _range;

        public Find(Range range)
        {
            _range = range;
        }

        public string Text { get; set; } = "";
        public Word.WdFindWrap Wrap { get; set; }
        public Word.Replacement Replacement { get; } = new Replacement();

        public void ClearFormatting()
        {
        }

        public bool Execute([Optional] ref object FindText, [Optional] ref object MatchCase, [Optional] ref object MatchWholeWord,
            [Optional] ref object MatchWildcards, [Optional] ref object MatchSoundsLike, [Optional] ref object MatchAllWordForms,
            [Optional] ref object Forward, [Optional] ref object Wrap, [Optional] ref object Format, [Optional] ref object ReplaceWith,
            [Optional] ref object Replace, [Optional] ref object MatchKashida, [Optional] ref object MatchDiacritics,
            [Optional] ref object MatchAlefHamza, [Optional] ref object MatchControl)
        {
            string what = Text;
            string with = Replacement.Text;
            if (string.IsNullOrEmpty(what))
            {
                return false;
            }

            TextStore store = _range.Document.Text;
            int from = 0;
            int to = store.Text.Length;
            bool found = false;
            int at;
            while (from <= to - what.Length && (at = store.Text.IndexOf(what, from, to - from, StringComparison.OrdinalIgnoreCase)) >= 0)
            {
                found = true;
                Range match = new Range(_range.Document, at, at + what.Length);
                match.Replace(with);
                to += match.End - at - what.Length;
                from = match.End;
            }
            return found;
        }
    }

    /// <summary>Character formatting set on a range (the text itself carries none).</summary>
    public class Font : Word.Font
    {
        public string Name { get; set; } = "Calibri";
        public float Size { get; set; } = 11;
        public int Bold { get; set; }
        public int Italic { get; set; }
        public int AllCaps { get; set; }
        public Word.WdColorIndex ColorIndex { get; set; }
        public Word.WdUnderline Underline { get; set; }
    }

    /// <summary>The document's bookmarks: the add-in only takes the collection and releases it.</summary>
    public class Bookmarks : Word.Bookmarks
    {
    }
}
