/*
 * Lays out a facade as a grid, with one row per UIFloor and the floor's actuators sharing that row
 * in equal widths. The column count is the least common multiple of every non-empty floor's
 * actuator count, so each cell spans a whole number of columns. Assigning Floors rebuilds the
 * grid, and each new cell is stored in its UIActuator's Element so that click and drop handlers
 * can find the UIActuator again. A click either goes to ActuatorClicked or toggles selection, and
 * a drop that DoAllowDrop permits swaps the UIActuator's actuator and reports both the old and the
 * new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using ZalnoTo.DomainModel;

namespace AnimeoGUIControls
{
    /// <summary>
    /// Interaction logic for SimpleFacadeControl.xaml
    /// </summary>
    public partial class SimpleFacadeControl : UserControl
    {
        /// <summary>
        /// Passes the cell that took the drop, the actuator it held before, and the dropped
        /// actuator.
        /// </summary>
        public delegate void FacadeViewActuatorDelegate(
            SimpleFacadeControl sender, FacadeCellControl cell, Actuator oldact, Actuator newact);

        public delegate void UIActuatorEvent(
            SimpleFacadeControl sender, UIActuator actuator);

        /// <summary>
        /// Set only through Floors, so every assignment goes through RebuildLayout.
        /// </summary>
        List<UIFloor> floors;

        #region public fields / properties

        public event FacadeViewActuatorDelegate ActuatorDropped;

        public event UIActuatorEvent ActuatorClicked;

        /// <summary>
        /// Copied into each cell's AllowDrop while building, and also checked again on every drop.
        /// </summary>
        public bool DoAllowDrop { get; set; }

        public List<UIFloor> Floors
        {
            get { return floors; }
            set
            {
                floors = value;
                RebuildLayout();
            }
        }

        /// <summary>
        /// Rebuilt on each read by scanning floors in order, and gives an empty list when there are
        /// no floors.
        /// </summary>
        public List<UIActuator> Selected
        {
            get
            {
                List<UIActuator> tmp = new List<UIActuator>();
                if (floors == null)
                    return tmp;

                foreach (UIFloor floor in floors)
                    foreach (UIActuator act in floor.Actuators)
                        if (act.Selected)
                            tmp.Add(act);

                return tmp;
            }
        }

        #endregion

        #region ctor, event trigggers

        public SimpleFacadeControl()
        {
            DoAllowDrop = false;
            InitializeComponent();
        }

        /// <summary>
        /// Does nothing when drops are disabled or the cell has no UIActuator; the old actuator is
        /// read before it is replaced so the event can report both.
        /// </summary>
        private void Cell_ActuatorDropped(FacadeCellControl sender, Actuator act)
        {
            if (!DoAllowDrop)
                return;

            UIActuator uiact = GetUIActuator(sender);

            if (uiact == null)
                return;

            Actuator old = uiact.Actuator;
            uiact.Actuator = act;

            if (ActuatorDropped != null)
                ActuatorDropped(this, sender, old, act);
        }

        /// <summary>
        /// When a handler is attached, selection is left for it to change and is not toggled here.
        /// </summary>
        private void Cell_MouseDown(object sender, MouseButtonEventArgs e)
        {
            UIActuator act = GetUIActuator(sender as FacadeCellControl);

            if (act == null)
                return;

            if (ActuatorClicked != null)
                ActuatorClicked(this, act);
            else
                act.Selected = !act.Selected;
        }

        #endregion

        #region public interface

        /// <summary>
        /// Finds the UIActuator whose Actuator matches by == and assigns the given instance; does
        /// nothing when Floors is null or nothing matches.
        /// </summary>
        public void UpdateActuator(Actuator act)
        {
            UIActuator uiact = GetUIActuator(act);

            if (uiact == null)
                return;

            uiact.Actuator = act;
        }

        #endregion

        #region private / logic helpers

        private void RebuildLayout()
        {
            // Cleared before the null and empty checks, so a null or empty Floors leaves an empty
            // grid.
            Grid.Children.Clear();
            Grid.ColumnDefinitions.Clear();
            Grid.RowDefinitions.Clear();

            if (Floors == null)
                return;
            if (Floors.Count <= 0)
                return;

            int rowcount = Floors.Count<UIFloor>();
            int maxactuators = 1;

            int columncount = 1;

            foreach (UIFloor flr in Floors)
            {
                if (flr.Actuators.Count == 0)
                    continue;

                // For example, floors with 2, 3 and 4 actuators give LCM(1,2)=2, LCM(2,3)=6 and
                // LCM(6,4)=12, so 12 columns with spans of 6, 4 and 3.
                columncount = CalcLCM(columncount, flr.Actuators.Count);

                if (flr.Actuators.Count > maxactuators)
                    maxactuators = flr.Actuators.Count;
            }

            // prepare rows

            for (int i = 0; i < rowcount; i++)
            {
                RowDefinition rd = new RowDefinition();
                Grid.RowDefinitions.Add(rd);
            }

            // prepare columns

            for (int i = 0; i < columncount; i++)
            {
                ColumnDefinition cd = new ColumnDefinition();
                Grid.ColumnDefinitions.Add(cd);
            }

            // logic

            int ui_floor_index = 0;

            foreach (UIFloor floor in Floors)
            {
                int ui_actuator_index = 0;

                if (floor.Actuators.Count == 0)
                    continue;

                // Divides exactly, because columncount is a multiple of every non-empty floor's
                // count.
                int span = columncount / floor.Actuators.Count;

                foreach (UIActuator act in floor.Actuators)
                {
                    FacadeCellControl cell = new FacadeCellControl();
                    cell.DataContext = act;
                    cell.BorderThickness = new Thickness(1);
                    cell.Margin = new Thickness(1);
                    cell.AllowDrop = DoAllowDrop;

                    // Bound with act as the source, so the cell's border and background follow the
                    // UIActuator itself.
                    cell.SetBinding(FacadeCellControl.BorderBrushProperty,
                        new Binding("BorderBrush") { Source = act });

                    cell.SetBinding(FacadeCellControl.BackgroundProperty,
                        new Binding("Background") { Source = act });

                    // The column advances by span per cell: a span of 4 puts cells at columns 0, 4
                    // and 8.
                    cell.SetValue(Grid.ColumnProperty, ui_actuator_index);
                    cell.SetValue(Grid.RowProperty, ui_floor_index);
                    cell.SetValue(Grid.ColumnSpanProperty, span);

                    cell.ActuatorDropped += Cell_ActuatorDropped;
                    cell.MouseDown += Cell_MouseDown;

                    // This back-reference lets GetUIActuator(FacadeCellControl) match a cell by
                    // reference.
                    act.Element = cell;

                    Grid.Children.Add(cell);

                    ui_actuator_index += span;
                }

                ui_floor_index++;
            }
        }

        /// <summary>
        /// Searches every floor linearly for the UIActuator whose Element is this very cell; a null
        /// cell gives null.
        /// </summary>
        private UIActuator GetUIActuator(FacadeCellControl ctrl)
        {
            if (ctrl == null)
                return null;

            foreach (UIFloor flr in floors)
            foreach (UIActuator uiact in flr.Actuators)
                if (uiact.Element == ctrl)
                    return uiact;

            return null;
        }

        private UIActuator GetUIActuator(Actuator act)
        {
            if (floors == null)
                return null;

            foreach (UIFloor flr in floors)
            foreach (UIActuator uiact in flr.Actuators)
                if (uiact.Actuator == act)
                    return uiact;

            return null;
        }

        /// <summary>
        /// Euclid's algorithm, for example GCD(6,4): 6%4=2 gives (4,2), then 4%2=0 gives (2,0),
        /// which returns 2.
        /// </summary>
        int CalcGCD(int a, int b)
        {
            int q;

            while (b != 0)
            {
                q = a % b;
                a = b;
                b = q;
            }

            return a;
        }

        /// <summary>
        /// Divides by the GCD before multiplying to keep the product smaller, for example LCM(6,4)
        /// = (6/2)*4 = 12; it returns 0 only when both inputs are 0.
        /// </summary>
        int CalcLCM(int a, int b)
        {
            int res = 0;
            int div = CalcGCD(a, b);

            if (div != 0)
            {
                if (b > a)
                    res = (b / div) * a;
                else
                    res = (a / div) * b;
            }

            return res;
        }

        #endregion
    }
}
