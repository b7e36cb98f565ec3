/*
 * Fills a CellGridControl from domain objects. A facade becomes one row per floor with one cell
 * per opening, and its security and comfort zones become CellGroups whose borders the grid draws.
 * A flat actuator list becomes rows of fixed width. The UI wrappers created for the cells are
 * returned so callers can reach them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;
using ZalnoTo.DomainModel;

namespace AnimeoGUIControls
{
    public static class ControlExtensions
    {
        public static List<UIOpening> SetFacade(this CellGridControl ctrl, ZalnoTo.DomainModel.Facade facade, double securityLineThickness, Brush securityStroke, double comfortLineThickness, Brush comfortStroke, double minCellWidth, double minCellHeight, double maxCellWidth, double maxCellHeight, bool SeenFromOutside)
        {
            List<UIOpening> newCells = new List<UIOpening>();
            if (ctrl == null)
                return newCells;
            // Old groups are cleared before Rows is replaced, so the rebuild that triggers does
            // not draw borders for cells no longer in the grid.
            ctrl.Groups = null;
            if (facade == null)
            {
                return newCells;
            }
            List<List<Cell>> rows = new List<List<Cell>>();

            int maxCells = 0;
            foreach (Floor floor in facade.Floors)
            {
                int numCells = 0;
                List<Cell> cells = new List<Cell>();
                foreach (Opening opening in floor.Openings)
                {
                    numCells++;
                    UIOpening uiOpening = new UIOpening(opening);
                    newCells.Add(uiOpening);
                    Cell cell = new Cell(10, uiOpening);
                    cells.Add(cell);
                }
                if (numCells > maxCells)
                    maxCells = numCells;
                // Seen from inside, each floor's openings run in reverse order; the returned list
                // keeps facade order because items are added to it before the reversal.
                if (!SeenFromOutside)
                    cells.Reverse();
                rows.Add(cells);
            }

            ctrl.Rows = rows;

            UpdateGroups(ctrl, facade, securityLineThickness, securityStroke, comfortLineThickness, comfortStroke);

            return newCells;
        }

        public static void UpdateGroups(this CellGridControl ctrl, Facade facade, double securityLineThickness, Brush securityStroke, double comfortLineThickness, Brush comfortStroke)
        {
            // A deferred query over ctrl.Rows, enumerated again on each SetGroup call, so it
            // reflects the rows at that moment.
            IEnumerable<Cell> awnLookup = from r in ctrl.Rows from awn in r select awn;

            List<CellGroup> groups = new List<CellGroup>();

            if (securityLineThickness > 0.0)
            {
                // Each security zone gets two groups, drawn in this order: a red one flush with
                // the cell edge (padding 0) and one in securityStroke inset by 1.
                foreach (ZalnoTo.DomainModel.Group zone in facade.SecurityZones)
                {
                    CellGroup grp = new CellGroup();

                    SetGroup(grp, zone, awnLookup, securityLineThickness, Brushes.Red, 0);

                    groups.Add(grp);

                    grp = new CellGroup();

                    SetGroup(grp, zone, awnLookup, securityLineThickness, securityStroke, 1);

                    groups.Add(grp);
                }
            }

            if (comfortLineThickness > 0.0)
            {
                foreach (ZalnoTo.DomainModel.Group zone in facade.ComfortZones)
                {
                    CellGroup grp = new CellGroup();

                    // Comfort borders are inset by securityLineThickness + 1, e.g. 3 when security
                    // lines are 2 thick, which places them inside the security borders. A
                    // thickness of 0 or less skips that kind of zone entirely.
                    SetGroup(grp, zone, awnLookup, comfortLineThickness, comfortStroke, securityLineThickness + 1);

                    groups.Add(grp);
                }
            }

            ctrl.Groups = groups;
        }

        public static void SetGroup(this CellGroup grp, ZalnoTo.DomainModel.Group zone, IEnumerable<Cell> awnLookup, double lineThickness, Brush stroke, double padding)
        {
            grp.BorderColour = stroke;
            grp.BorderThickness = lineThickness;
            grp.Padding = padding;
            foreach (var actuator in zone.Actuators)
            {
                var act = actuator;
                // Every cell's content must be a UIOpening, as SetFacade creates; any other
                // content makes the cast throw. The query is enumerated within the same iteration,
                // so act matches this iteration's actuator.
                var cells = from c in awnLookup where ((UIOpening)c.Content).Opening.HasActuator && ((UIOpening)c.Content).Opening.Actuator == act select c;
                foreach (var cell in cells)
                    grp.Add(cell);
            }
        }

        public static List<UIActuator> SetActuators(this CellGridControl ctrl, List<Actuator> actuators, int numColumns)
        {
            int i = 0;
            List<UIActuator> ret = new List<UIActuator>();
            List<List<Cell>> rows = new List<List<Cell>>();
            // numColumns must be at least 1 because of the integer division. Example: 7 actuators
            // in 3 columns run y from 0 to 2, giving rows of 3, 3 and 1; with 6 actuators the
            // third row is empty and is dropped.
            for (int y = 0; y <= actuators.Count / numColumns; y++)
            {
                List<Cell> cells = new List<Cell>();
                for (int x = 0; x < numColumns; x++)
                {
                    if (i >= actuators.Count)
                        break;
                    UIActuator act = new UIActuator { Actuator = actuators[i] };
                    cells.Add(new Cell(10, act));
                    ret.Add(act);
                    i++;
                }
                if (cells.Count > 0)
                    rows.Add(cells);
            }
            ctrl.Rows = rows;
            return ret;
        }
    }
}
