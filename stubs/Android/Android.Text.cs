// Stand-in for Android.Text, Android.Text.Method and Android.Text.Style (Mono.Android): text watchers, input
// types and filters, spannable text and spans (kept, not drawn).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Text
{
    [Flags]
    public enum InputTypes
    {
        Null = 0,
        ClassText = 1,
        ClassNumber = 2,
        ClassPhone = 3,
        ClassDatetime = 4,
        TextVariationEmailAddress = 32,
        TextVariationPassword = 128,
        TextVariationVisiblePassword = 144,
        NumberVariationPassword = 16,
        TextFlagNoSuggestions = 524288,
    }

    public interface IEditable : Java.Lang.ICharSequence
    {
        void Clear();
        IEditable Append(string text);
        IEditable Replace(int start, int end, string text);
    }

    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public interface ITextWatcher : Android.Runtime.IJavaObject
    {
        void AfterTextChanged(IEditable s);
        void BeforeTextChanged(Java.Lang.ICharSequence s, int start, int count, int after);
        void OnTextChanged(Java.Lang.ICharSequence s, int start, int before, int count);
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int before, int after)
        {
            Text = text;
            Start = start;
            BeforeCount = before;
            AfterCount = after;
        }

        public TextChangedEventArgs(Java.Lang.ICharSequence text, int start, int before, int after) : this(text?.ToString(), start, before, after)
        {
        }

        public IEnumerable<char> Text { get; }
        public int Start { get; }
        public int BeforeCount { get; }
        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
        public AfterTextChangedEventArgs(IEditable editable)
        {
            Editable = editable;
        }

        public IEditable Editable { get; }
    }

    public interface IInputFilter : Android.Runtime.IJavaObject
    {
        /// <summary>The replacement for source[start..end) put over dest[dstart..dend), or null to keep it.</summary>
        Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend);
    }

    /// <summary>Keeps the text at most Max characters long.</summary>
    public class InputFilterLengthFilter : Java.Lang.Object, IInputFilter
    {
        public InputFilterLengthFilter(int max)
        {
            Max = max;
        }

        public int Max { get; }

        public Java.Lang.ICharSequence FilterFormatted(Java.Lang.ICharSequence source, int start, int end, ISpanned dest, int dstart, int dend)
        {
            // No surrogate-pair check is made here. Android's LengthFilter keeps one character
            // fewer when the kept part would end on a high surrogate.
            int keep = Max - ((dest?.Length() ?? 0) - (dend - dstart));
            if (keep >= end - start)
                return null;
            if (keep <= 0)
                return new Java.Lang.String(string.Empty);
            return new Java.Lang.String(source.ToString().Substring(start, keep));
        }
    }

    [Flags]
    public enum SpanTypes
    {
        InclusiveExclusive = 17,
        InclusiveInclusive = 18,
        ExclusiveExclusive = 33,
        ExclusiveInclusive = 34,
    }

    /// <summary>Text with spans (styles over ranges) attached.</summary>
    public class SpannableString : Java.Lang.Object, ISpanned
    {
        readonly string text;
        readonly List<(Java.Lang.Object Span, int Start, int End, SpanTypes Flags)> spans = new List<(Java.Lang.Object, int, int, SpanTypes)>();

        public SpannableString(string text)
        {
            this.text = text ?? string.Empty;
        }

        public int Length() => text.Length;

        public char CharAt(int index) => text[index];

        public override string ToString() => text;

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
            if (start < 0 || end > text.Length || start > end)
                throw new Java.Lang.IndexOutOfBoundsException($"setSpan ({start} ... {end}) ends beyond length {text.Length}");
            spans.Add((what, start, end, flags));
        }

        /// <summary>The spans with their ranges, in the order set.</summary>
        public IReadOnlyList<(Java.Lang.Object Span, int Start, int End, SpanTypes Flags)> Spans => spans.ToList();
    }

    public static class TextUtils
    {
        public static bool IsEmpty(Java.Lang.ICharSequence text) => text == null || text.Length() == 0;

        public enum TruncateAt
        {
            None = -1,
            Start = 0,
            Middle = 1,
            End = 2,
            Marquee = 3,
        }
    }
}

namespace Android.Text.Method
{
    public interface ITransformationMethod : Android.Runtime.IJavaObject
    {
    }

    /// <summary>Shows each character of the text as a dot.</summary>
    public class PasswordTransformationMethod : Java.Lang.Object, ITransformationMethod
    {
    }
}

namespace Android.Text.Style
{
    public class UnderlineSpan : Java.Lang.Object
    {
    }

    public class ForegroundColorSpan : Java.Lang.Object
    {
        public ForegroundColorSpan(Android.Graphics.Color color)
        {
            ForegroundColor = color.ToArgb();
        }

        public int ForegroundColor { get; }
    }
}
