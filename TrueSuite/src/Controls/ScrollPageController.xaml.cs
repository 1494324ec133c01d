/*
 * Keeps a list box of page indices in step with PageCount and reports SelectedPage changes through
 * OnSelectedPageChanged. Both values are dependency properties, so they can be bound, and their
 * change callbacks do all the work.
 */
namespace TrueSuite.Controls
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ScrollPageController.xaml
    /// </summary>
    public partial class ScrollPageController : UserControl
    {
        public delegate void SelectedPageChanged(int newPage);

        public event SelectedPageChanged OnSelectedPageChanged;
       
        public ScrollPageController()
        {
            InitializeComponent();
        }

        public int PageCount
        {
            get
            {
                return (int)this.GetValue(PageCountProperty);
            }
            set
            {
                this.SetValue(PageCountProperty, value);
            }
        }

        public static readonly DependencyProperty PageCountProperty =
            DependencyProperty.Register("PageCount", typeof(int), typeof(ScrollPageController), new UIPropertyMetadata(0, OnPageCountChangedCallback));

        /// <summary>
        /// Rebuilds the list from scratch: PageCount 3 gives items 0, 1 and 2, and zero or a
        /// negative count leaves the list empty.
        /// </summary>
        private static void OnPageCountChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScrollPageController scrollPageController = d as ScrollPageController;

            if (null != scrollPageController)
            {
                int newPageCount = (int)e.NewValue;

                scrollPageController._ListBox.Items.Clear();

                for (int i = 0; i < newPageCount; i++)
                {
                    scrollPageController._ListBox.Items.Add(i);
                }
            }
        }

        public int SelectedPage
        {
            get
            {
                return (int)this.GetValue(SelectedPageProperty);
            }
            set
            {
                this.SetValue(SelectedPageProperty, value);
            }
        }

        /// <summary>
        /// Defaults to -1; setting the same value again raises nothing, because the callback runs
        /// only on a real change.
        /// </summary>
        public static readonly DependencyProperty SelectedPageProperty =
            DependencyProperty.Register("SelectedPage", typeof(int), typeof(ScrollPageController), new UIPropertyMetadata(-1, OnSelectedPageChangedCallback));

        private static void OnSelectedPageChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ScrollPageController scrollPageController = d as ScrollPageController;

            // With no subscriber, the new value is stored but not reported.
            if (null != scrollPageController && null != scrollPageController.OnSelectedPageChanged)
            {
                scrollPageController.OnSelectedPageChanged((int)(e.NewValue));
            }
        }
    }
}
