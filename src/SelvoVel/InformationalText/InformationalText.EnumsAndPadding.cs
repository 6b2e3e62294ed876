/*
 * Enums for book sides, alignment, content kinds, tab kinds, paragraph kinds and caption
 * positions, plus page padding of 4 in both directions. Side values 0 and 1 index TextBookTab's
 * x-position table.
 */
using System;

namespace SelvoVel.InformationalText
{
    public enum Side
    {
        Left = 0,
        Right
    }

    public enum VisualAidHorizontalAlignment
    {
        Left = 0,
        Right
    }

    public enum ContentType
    {
        TableOfContents = 0,
        Section,
        Glossary,
        Index,
        Blank
    }

    public enum TextBookTabType
    {
        ToCTab = 0,
        GlossTab,
        IndexTab,
    }

    public enum ParagraphType
    {
        Title = 0,
        Heading,
        Paragraph
    }

    public enum CaptionPosition
    {
        top = 0,
        right,
        bottom,
        left
    }

    public static class PagePadding
    {
        public const double VERTICAL = 4;
        public const double HORIZONTAL = 4;
    }
}
