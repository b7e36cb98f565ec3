/*
 * Shows a cancelable task dialog with four custom buttons (yes, yes to all, no, no to all) and
 * reports which one was pressed as a TaskDialogResult. Each button's click handler stores its own
 * result in a captured local and closes the dialog. That local is read after td.Show() and
 * returned.
 */
using BuCoClient.Properties;
using System.Windows;
using Microsoft.WindowsAPICodePack.Dialogs;

namespace BuCoClient.Controls
{
    public static class MessageBoxHelpers
    {
        public static TaskDialogResult ShowYes2All(string message, string caption, TaskDialogStandardIcon icon, string description = null)
        {
            // Stays None if the dialog closes without any of the four buttons being clicked, which
            // Cancelable = true allows.
            var result = TaskDialogResult.None;
            var td = new TaskDialog
                {
                    Cancelable = true,
                    Caption = Resources.strConfirmMoveTitle,
                    Text = description,
                    InstructionText = message,
                    Icon = icon
                };

            var yesButton = new TaskDialogButton("yesButton", Resources.strYes);
            yesButton.Click += (s, e) =>
                {
                    result = TaskDialogResult.Yes;
                    td.Close();

                };

            td.Controls.Add(yesButton);

            var yes2AllButton = new TaskDialogButton("yes2AllButton", Resources.strYesToAll);
            yes2AllButton.Click += (s, e) =>
            {
                // TaskDialogResult has no yes-to-all member, so this choice is reported as
                // CustomButtonClicked, and callers must read it that way.
                result = TaskDialogResult.CustomButtonClicked;
                td.Close();

            };

            td.Controls.Add(yes2AllButton);

            var noButton = new TaskDialogButton("noButton", Resources.strNo);
            noButton.Click += (s, e) =>
            {
                result = TaskDialogResult.No;
                td.Close();
            };

            td.Controls.Add(noButton);


            var no2AllButton = new TaskDialogButton("no2AllButton", Resources.strNoToAll);
            no2AllButton.Click += (s, e) =>
            {
                // No to all is reported as Cancel, not No.
                result = TaskDialogResult.Cancel;
                td.Close();
            };

            td.Controls.Add(no2AllButton);

            // The result returned by Show itself is discarded, and the value set by a click
            // handler is returned instead.
            td.Show();
            return result;
        }

    }
}
