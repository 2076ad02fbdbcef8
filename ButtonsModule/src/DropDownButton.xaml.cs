/*
 * Pairs a main button with a combo box of checkboxes and uses mouse-tracking flags to tell a click
 * on the button from a click on the dropdown. While the pointer is over the combo, main-button
 * clicks are marked handled. When the dropdown closes with the pointer over the main button and
 * not over the combo, a Click is raised on MainButton, which applies the checked selection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ButtonsModule
{
    /// <summary>
    /// Interaction logic for DropDownButton.xaml
    /// </summary>
    public partial class DropDownButton : UserControl
    {
        private bool IsDropDownBusy { get; set; }
        private bool IsDropDownClick { get; set; }
        private bool IsMouseOverButton { get; set; }

        public DropDownButton()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Marking the event handled stops only those handlers that run after this one and were not
        /// registered to receive handled events.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (this.IsDropDownClick)
            {
                e.Handled = true;
            }
        }

        private void DropDownCombo_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void DropDownCombo_DropDownClosed(object sender, EventArgs e)
        {
            // Raises Click only when the pointer rests on the main button and not on the combo.
            if (this.IsMouseOverButton && !this.IsDropDownClick)
            {
                this.MainButton.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
            }
        }

        private void DropDownCombo_MouseDown(object sender, MouseButtonEventArgs e)
        {

        }

        private void DropDownCombo_MouseEnter(object sender, MouseEventArgs e)
        {
            this.IsDropDownClick = true;
        }

        private void DropDownCombo_MouseLeave(object sender, MouseEventArgs e)
        {
            this.IsDropDownClick = false;
        }

        private void MainButton_MouseEnter(object sender, MouseEventArgs e)
        {
            this.IsMouseOverButton = true;
        }

        private void MainButton_MouseLeave(object sender, MouseEventArgs e)
        {
            this.IsMouseOverButton = false;
        }

    }
}
