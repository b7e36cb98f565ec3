/*
 * A content control that switches between read-only content and a text box for renaming in place.
 * The template must supply parts named EditBox and ReadOnlyContent, which OnApplyTemplate caches;
 * without either of them, StartEdit and StopEdit do nothing. Editing starts from the rename
 * command, from F2 or from setting IsEditing to true. It ends when the box loses focus, on Tab or
 * Return, or on Escape, which cancels. A commit raises the tunnelling Renaming event, which may
 * veto the change, then pushes the text to its bindings and raises Renamed.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
namespace AnimeoGUIControls
{
    public class EditableLabel : ContentControl
    {
        TextBox textBox;
        ContentPresenter readOnlyContent;
        /// <summary>
        /// Set only around the Escape path, so that clearing IsEditing there does not commit the
        /// discarded text through OnIsEditingChanged.
        /// </summary>
        bool cancelling;

        static EditableLabel()
        {
            // Makes WPF look up the default style keyed by this type, which is where the template
            // with the named parts comes from.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(EditableLabel), new FrameworkPropertyMetadata(typeof(EditableLabel)));
        }

        public EditableLabel()
        {
            this.CommandBindings.Add(new CommandBinding(Commands.CmdRename, Rename, CanRename));
            this.InputBindings.Add(new KeyBinding(Commands.CmdRename, Key.F2, ModifierKeys.None));
            this.AddHandler(UIElement.PreviewKeyDownEvent, new KeyEventHandler(this.FrameWorkElement_KeyDown));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            textBox = this.Template.FindName("EditBox", this) as TextBox;
            readOnlyContent = this.Template.FindName("ReadOnlyContent", this) as ContentPresenter;
            // Losing focus commits the text but leaves IsEditing as it was.
            if (textBox != null)
                textBox.LostFocus += TextBox_LostFocus;
        }

        public static readonly DependencyProperty IsEditingProperty = DependencyProperty.Register("IsEditing", typeof(Boolean), typeof(EditableLabel), new UIPropertyMetadata(false, OnIsEditingChanged));
        public bool IsEditing
        {
            get
            {
                return (bool)this.GetValue(IsEditingProperty);
            }
            set
            {
                this.SetValue(IsEditingProperty, value);
            }
        }
        /// <summary>
        /// Setting IsEditing to true calls StartEdit, and setting it to false calls StopEdit(false)
        /// unless cancelling is set.
        /// </summary>
        static void OnIsEditingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            EditableLabel myControl = d as EditableLabel;
            if (myControl != null)
            {
                if ((bool)e.NewValue == true)
                {
                    myControl.StartEdit();
                }
                else if (!myControl.cancelling)
                {
                    myControl.StopEdit(false);
                }
            }
        }

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(EditableLabel), new UIPropertyMetadata());
        public string Text
        {
            get
            {
                return (string)this.GetValue(TextProperty);
            }
            set
            {
                this.SetValue(TextProperty, value);
            }
        }

        public static readonly DependencyProperty MaxLengthProperty = DependencyProperty.Register("MaxLength", typeof(int), typeof(EditableLabel), new UIPropertyMetadata(0));
        public int MaxLength
        {
            get
            {
                return (int)this.GetValue(MaxLengthProperty);
            }
            set
            {
                this.SetValue(MaxLengthProperty, value);
            }
        }

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(string), typeof(EditableLabel), new UIPropertyMetadata());
        public string Value
        {
            get
            {
                return (string)this.GetValue(ValueProperty);
            }
            set
            {
                this.SetValue(ValueProperty, value);
            }
        }

        #region events
        /// <summary>
        /// With tunnel routing, handlers on ancestors run before handlers on this control.
        /// </summary>
        public static readonly RoutedEvent RenamedEvent = EventManager.RegisterRoutedEvent("Renamed", RoutingStrategy.Tunnel, typeof(RoutedEventHandler), typeof(EditableLabel));
        public event RoutedEventHandler Renamed
        {
            add { this.AddHandler(RenamedEvent, value); }
            remove { this.RemoveHandler(RenamedEvent, value); }
        }

        /// <summary>
        /// Handlers receive RenamingArgs and can set Cancel to keep the old text.
        /// </summary>
        public static readonly RoutedEvent RenamingEvent = EventManager.RegisterRoutedEvent("Renaming", RoutingStrategy.Tunnel, typeof(RenamingHandler), typeof(EditableLabel));
        public event RenamingHandler Renaming
        {
            add { this.AddHandler(RenamingEvent, value); }
            remove { this.RemoveHandler(RenamingEvent, value); }
        }
        #endregion
        
        #region commands
        void Rename(object sender, ExecutedRoutedEventArgs e)
        {
            this.StartEdit();
        }
        void CanRename(object sender, CanExecuteRoutedEventArgs e)
        {
            // Renaming is always allowed.
            e.CanExecute = true;
        }
        #endregion
        #region event Handlers

        void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            StopEdit(false);
        }
        void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            this.StartEdit();
        }

        void FrameWorkElement_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F2)
            {
                this.StartEdit();
            }
            else if (e.Key == Key.Tab || e.Key == Key.Return)
            {
                // If IsEditing was true, clearing it on the next line runs StopEdit(false) a
                // second time through OnIsEditingChanged.
                this.StopEdit(false);
                IsEditing = false;
            }
            else if (e.Key == Key.Escape)
            {
                // The typed text is discarded first; cancelling then keeps the change to IsEditing
                // from committing, and marking the event handled stops Escape from being processed
                // further as a normal key press.
                this.StopEdit(true);
                cancelling = true;
                IsEditing = false;
                cancelling = false;
                e.Handled = true;
            }
        }
        #endregion

        public void StartEdit()
        {
            if (textBox != null && readOnlyContent != null)
            {
                textBox.Visibility = Visibility.Visible;
                // Selecting all the text before focusing lets the user replace the whole name just
                // by typing.
                textBox.SelectAll();
                textBox.Focus();
                readOnlyContent.Visibility = Visibility.Hidden;
            }
        }
        public void StopEdit(bool cancel = false)
        {
            if (textBox != null && readOnlyContent != null)
            {
                if (!cancel)
                {
                   // The event is raised with the box's current text; a handler that sets Cancel
                   // sends control to the restore branch below.
                   var renamingArgs = new RenamingArgs(RenamingEvent, textBox.Text);
                    this.RaiseEvent(renamingArgs);
                    cancel = renamingArgs.Cancel;
                }

                if (!cancel)
                {
                    // Both the EditBox text and this control's Value must be bound, because the
                    // binding expressions are used without a null check. The box's text is written
                    // to its source first, and then Value is written to its own source.
                    textBox.GetBindingExpression(TextBox.TextProperty).UpdateSource();
                    this.GetBindingExpression(ValueProperty).UpdateSource();

                    // On a validation error the box stays visible and Renamed is not raised, so
                    // the user can correct the text.
                    if (!Validation.GetHasError(this))
                    {
                        textBox.Visibility = Visibility.Hidden;
                        readOnlyContent.Visibility = Visibility.Visible;
                        // The DataContext, not the control itself, is passed as the event source.
                        this.RaiseEvent(new RoutedEventArgs(RenamedEvent, this.DataContext));
                    }
                }
                else
                {
                    // Reads the text back from the binding source, dropping what was typed, before
                    // the read-only content is shown again.
                    textBox.GetBindingExpression(TextBox.TextProperty).UpdateTarget();
                    textBox.Visibility = Visibility.Hidden;
                    readOnlyContent.Visibility = Visibility.Visible;
                }
            }
        }
    }
}
