using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Xml.Linq;
using ZalnoTo.DomainModel;

namespace Sydera.Milania.FloorPlans
{
    /// <summary>
    /// The floor plans of the shown configuration. The drawings are kept in the configuration's
    /// floorplans XML; the items' positions are kept on the items themselves.
    /// </summary>
    public class FloorPlanManager
    {
        private readonly FloorPlanStore store = new FloorPlanStore();
        private IList<IDrawingLocation> items = new List<IDrawingLocation>();
        private bool readOnly;

        public FloorPlanManager()
        {
            FloorPlans = new ObservableCollection<FloorPlan>();
        }

        public ObservableCollection<FloorPlan> FloorPlans { get; private set; }

        /// <summary>
        /// Read-only floor plans take no drops and do not move their items.
        /// </summary>
        public bool ReadOnly
        {
            get { return readOnly; }
            set
            {
                readOnly = value;
                foreach (var floorPlan in FloorPlans)
                {
                    floorPlan.ReadOnly = value;
                }
            }
        }

        /// <summary>
        /// Replaces the floor plans by those of the controller's floorplans XML (null when it has
        /// none), each showing the items placed on its floor.
        /// </summary>
        public void Load(XElement floorplans, IEnumerable<IDrawingLocation> items)
        {
            this.items = items.ToList();
            foreach (var floorPlan in FloorPlans)
            {
                floorPlan.PropertyChanged -= FloorPlan_PropertyChanged;
            }
            FloorPlans.Clear();
            foreach (var drawing in FloorPlanStore.Read(floorplans))
            {
                Add(new FloorPlan(drawing, this.items));
            }
            store.Keep(FloorPlans.Select(f => f.Drawing), false);
        }

        /// <summary>
        /// Writes the floor plans into the configuration's floorplans XML when they changed since
        /// they were loaded or last saved, or when forced. Returns whether they were written, i.e.
        /// whether they need uploading.
        /// </summary>
        public bool Save(XElement floorplans, bool force = false)
        {
            return store.Save(floorplans, force);
        }

        /// <summary>
        /// Adds a floor plan for the floor from the drawing file; done gets it once imported. A
        /// file that can not be read adds nothing.
        /// </summary>
        public void Import(string file, string floorName, Action<FloorPlan> done, double scale, bool blackAndWhite)
        {
            var floorPlan = new FloorPlan(new FloorPlanDrawing { Name = floorName }, items);
            if (floorPlan.Import(file, scale, blackAndWhite))
            {
                Add(floorPlan);
                CacheFloorplans();
                if (done != null)
                {
                    done(floorPlan);
                }
            }
        }

        /// <summary>
        /// Takes the drawings as they are now for the next Save.
        /// </summary>
        public void CacheFloorplans()
        {
            store.Keep(FloorPlans.Select(f => f.Drawing), true);
        }

        /// <summary>
        /// Removes the floor plan; the items that were on it are no longer on a floor plan.
        /// </summary>
        public void Remove(FloorPlan floorPlan)
        {
            foreach (var item in items.Where(i => i.OnFloorPlan && i.FloorPlan == floorPlan.FloorName))
            {
                item.OnFloorPlan = false;
            }
            floorPlan.PropertyChanged -= FloorPlan_PropertyChanged;
            FloorPlans.Remove(floorPlan);
            CacheFloorplans();
        }

        private void Add(FloorPlan floorPlan)
        {
            floorPlan.ReadOnly = readOnly;
            floorPlan.PropertyChanged += FloorPlan_PropertyChanged;
            FloorPlans.Add(floorPlan);
        }

        private void FloorPlan_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "FloorName")
            {
                CacheFloorplans();
            }
        }
    }
}
