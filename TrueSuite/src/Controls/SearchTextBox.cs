using System;
using System.Windows.Controls;

namespace TrueSuite.Controls
{
    /// <summary>
    /// DefaultMode: the box is empty and its hint shows; SearchMode: the box holds search text.
    /// </summary>
    public enum TextBoxMode
    {
        DefaultMode,
        SearchMode
    }

    /// <summary>
    /// A TextBox that searches as the user types: every text change reports the current mode, and
    /// listeners read Text for the search.
    /// </summary>
    public class SearchTextBox : TextBox
    {
        public delegate void SearchModeChanged(TextBoxMode mode);

        public event SearchModeChanged OnSearchModeChanged;

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);
            RaiseSearchEvent();
        }

        /// <summary>
        /// Runs the search again with the current text, e.g. after the list it filters changed.
        /// </summary>
        public void RaiseSearchEvent()
        {
            if (OnSearchModeChanged != null)
            {
                OnSearchModeChanged(String.IsNullOrEmpty(Text) ? TextBoxMode.DefaultMode : TextBoxMode.SearchMode);
            }
        }
    }
}
