/*
 * Lets flow-document content be hidden through an attached Visible flag, and lets a run take its
 * text from a binding. BindableRun copies BoundText into Text only while Visible is true. The
 * handler for changes to Visible blanks or restores such runs. When a block is hidden, the handler
 * removes it from its parent Section, or else empties it if it is a Paragraph.
 */
using System.Windows;
using System.Windows.Documents;

namespace AnimeoGUIControls
{
    public class BindableRun : Run
    {
        public string BoundText
        {
            get { return (string)GetValue(BoundTextProperty); }
            set { SetValue(BoundTextProperty, value); }
        }
        public static readonly DependencyProperty BoundTextProperty = DependencyProperty.Register(
            "BoundText",
            typeof(string),
            typeof(BindableRun),
            new UIPropertyMetadata(onBoundTextChanged));

        private static void onBoundTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var r = (BindableRun)d;
            // A hidden run keeps its bound text in BoundText but shows an empty string.
            r.Text = DocumentExtensions.GetVisible(r) ? r.BoundText : "";
        }
    }

    public static class DocumentExtensions
    {
        public static bool GetVisible(DependencyObject obj)
        {
            return (bool)obj.GetValue(VisibleProperty);
        }
        public static void SetVisible(DependencyObject obj, bool value)
        {
            obj.SetValue(VisibleProperty, value);
        }
        /// <summary>
        /// Defaults to true, so content is shown unless the flag is set to false.
        /// </summary>
        public static readonly DependencyProperty VisibleProperty =
            DependencyProperty.RegisterAttached(
            "Visible",
            typeof(bool),
            typeof(DocumentExtensions),
            new UIPropertyMetadata(true, onVisibleChanged));

        private static void onVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var v = (bool)e.NewValue;

            var run = d as BindableRun;
            if (run != null)
            {
                if (v)
                {
                    run.Text = run.BoundText;
                }
                else
                {
                    run.Text = "";
                }
            }
            var block = d as Block;
            // Blocks are handled only when they are hidden; setting Visible back to true does not
            // add a removed block back or refill an emptied paragraph.
            if (block != null && !v)
            {
                var section = block.Parent as Section;
                if (section != null)
                {
                    section.Blocks.Remove(block);
                    return;
                }
                var paragraph = d as Paragraph;
                if(paragraph != null)
                {
                    paragraph.Inlines.Clear();
                    // A paragraph that is not inside a Section is not removed; instead its inlines
                    // are cleared and its font size is shrunk to 1.
                    paragraph.FontSize = 1;
                }
            }
        }
    }
}
