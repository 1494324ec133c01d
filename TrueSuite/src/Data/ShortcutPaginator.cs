/*
 * Lays printable elements onto pages for a WPF print dialog. AddElement measures each element at
 * the content width and stacks it on the last page, opening a new page when it would overflow.
 * GetPage then arranges the stored page at full page size. All elements must be added before
 * printing, since PageCount reports the pages built so far.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace TrueSuite.Data
{
    /// <summary>
    /// Lays printed elements out top to bottom, starting a new page when the next one does not
    /// fit in the printable area less the margins.
    /// </summary>
    public class ShortcutPaginator : DocumentPaginator
    {
        public ShortcutPaginator(Size printArea, Thickness margins)
        {
            _pageSize = printArea;
            _margins = margins;
        }

        public void AddElement(UIElement element)
        {
            // The content area is the page less its margins, clamped at zero. For example,
            // 816x1056 with margins of 96 gives 624x864.
            Size content = new Size(Math.Max(0, _pageSize.Width - _margins.Left - _margins.Right),
                                    Math.Max(0, _pageSize.Height - _margins.Top - _margins.Bottom));
            // The height is unbounded so that DesiredSize holds the element's full height.
            element.Measure(new Size(content.Width, double.PositiveInfinity));
            double height = element.DesiredSize.Height;

            // A page starts for the first element, or on overflow of a page that already has
            // children. An element taller than the content area goes alone on a page and is not
            // split.
            if (_pages.Count == 0 || (_usedHeight + height > content.Height && _pages[_pages.Count - 1].Children.Count > 0))
            {
                StackPanel page = new StackPanel();
                page.Margin = _margins;
                _pages.Add(page);
                _usedHeight = 0;
            }
            _pages[_pages.Count - 1].Children.Add(element);
            _usedHeight += height;
        }

        public override DocumentPage GetPage(int pageNumber)
        {
            StackPanel page = _pages[pageNumber];
            page.Measure(_pageSize);
            page.Arrange(new Rect(_pageSize));
            page.UpdateLayout();
            // The content box starts at the top-left margin and takes the panel's arranged size.
            return new DocumentPage(page, _pageSize, new Rect(_pageSize),
                new Rect(_margins.Left, _margins.Top, page.ActualWidth, page.ActualHeight));
        }

        public override bool IsPageCountValid
        {
            get { return true; }
        }

        public override int PageCount
        {
            get { return _pages.Count; }
        }

        public override Size PageSize
        {
            get { return _pageSize; }
            set { _pageSize = value; }
        }

        public override IDocumentPaginatorSource Source
        {
            get { return null; }
        }

        private readonly List<StackPanel> _pages = new List<StackPanel>();
        /// <summary>
        /// This is the height filled on the last page, reset when a new page opens.
        /// </summary>
        private double _usedHeight;
        private Size _pageSize;
        private Thickness _margins;
    }
}
