/*
 * Draws a facade group as one outline shape made from the cells of its actuators, shrunk inward by
 * ContentMargin, and, when ShowActuators is true, adds one row of content controls per floor
 * showing each opening's actuator. All the drawing happens once, in OnApplyTemplate, which reads
 * Group and the styling properties at that moment. Both GetRect overloads split the control's
 * Height evenly among the facade's floors and the Width evenly among the slots of one row, so
 * every cell in a row has the same size, though rows can differ. Group must be non-null before the
 * template is applied.
 */
using ZalnoTo.DomainModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Linq;
using System.Windows.Media.Effects;
using Utilities;

namespace AnimeoGUIControls {
    public partial class FacadeGroupControl {
        #region DependencyProperties
        /// <summary>
        /// Fill, Stroke and StrokeThickness are copied onto the outline path only in
        /// OnApplyTemplate, so changing them afterwards does not restyle a path that is already
        /// drawn.
        /// </summary>
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush), typeof(FacadeGroupControl), new UIPropertyMetadata());
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush), typeof(FacadeGroupControl), new UIPropertyMetadata());
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(FacadeGroupControl), new UIPropertyMetadata(0.0));
        /// <summary>
        /// Inset applied to each side of the outline, in the outline's own units, by scaling it
        /// around its center.
        /// </summary>
        public static readonly DependencyProperty ContentMarginProperty = DependencyProperty.Register("ContentMargin", typeof(double), typeof(FacadeGroupControl), new UIPropertyMetadata(0.0));

        public Brush Fill {
            get { return (Brush) GetValue(FillProperty); }
            set { SetValue(FillProperty, value); }
        }
        public Brush Stroke {
            get { return (Brush) GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }
        public double StrokeThickness {
            get { return (double) GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }
        public double ContentMargin {
            get { return (double) GetValue(ContentMarginProperty); }
            set { SetValue(ContentMarginProperty, value); }
        }

        #endregion

        public static readonly DependencyProperty GroupProperty = DependencyProperty.Register("Group", typeof(Group), typeof(FacadeGroupControl), new UIPropertyMetadata());

        /// <summary>
        /// Facade group to display in this control
        /// </summary>
        public Group Group {
            get { return (Group) GetValue(GroupProperty); }
            set { SetValue(GroupProperty, value); }
        }

        /// <summary>
        /// When true, OnApplyTemplate also fills ActuatorPanel with one horizontal row per floor of
        /// the facade.
        /// </summary>
        public static readonly DependencyProperty ShowActuatorsProperty = DependencyProperty.Register("ShowActuators", typeof(bool), typeof(FacadeGroupControl), new UIPropertyMetadata(false));

        public bool ShowActuators {
            get { return (bool) GetValue(ShowActuatorsProperty); }
            set { SetValue(ShowActuatorsProperty, value); }
        }

        public FacadeGroupControl() {
            InitializeComponent();
        }

        public override void OnApplyTemplate() {
            var outlinePath = new Path();
            outlinePath.Fill = this.Fill;
            outlinePath.Stroke = this.Stroke;
            outlinePath.StrokeThickness = this.StrokeThickness;

            var shadow = new DropShadowEffect();
            shadow.Color = Colors.Red;
            shadow.BlurRadius = 2;
            shadow.ShadowDepth = 0;

            var points = new PointCollection();
            RectangleGeometry rect;
            // The first actuator cell becomes the PathGeometry, and every later cell is appended
            // to it as another figure, so all cells end up in one geometry.
            foreach (var actuator in Group.Actuators) {
                var rectAngle = GetRect(actuator);
                rect = new RectangleGeometry(rectAngle);
                if (outlinePath.Data == null) {
                    outlinePath.Data = PathGeometry.CreateFromGeometry(rect);
                } else {
                    var pathGeometry = outlinePath.Data as PathGeometry;
                    if (pathGeometry != null)
                        pathGeometry.AddGeometry(rect);
                    else
                        throw new System.NullReferenceException("PathGeometry is NULL");
                }
                
            }

            // Data is still null when the group has no actuators; in that case no outline is
            // added.
            if (outlinePath.Data != null) {
                // Outlining merges the overlapping and touching cell rectangles into the border of
                // their combined area, so neighbouring cells form one shape instead of separate
                // boxes. Flattening then replaces any curves with straight segments.
                outlinePath.Data = outlinePath.Data.GetOutlinedPathGeometry();
                outlinePath.Data = outlinePath.Data.GetFlattenedPathGeometry();

                // Example: with bounds 200 wide and ContentMargin 10, scaleX = 1 - 20/200 = 0.9.
                // Scaling around the center makes the width 180, leaving 10 free on each side.
                var scaleX = 1 - ContentMargin * 2 / outlinePath.Data.Bounds.Width;
                var scaleY = 1 - ContentMargin * 2 / outlinePath.Data.Bounds.Height;

                outlinePath.Data.Transform = new ScaleTransform(scaleX, scaleY, outlinePath.Data.Bounds.CenterX(), outlinePath.Data.Bounds.CenterY());
                var text = new TextBlock();
                text.Text = Group.Name;

                outlinePath.HorizontalAlignment = HorizontalAlignment.Stretch;

                ItemsGrid.Children.Add(outlinePath);
            }
            if (ShowActuators) {
                var facade = Group.Facade;
                // Rows follow the order of facade.Floors. Each opening gets a control sized to its
                // cell plus a margin of 2 on every side, and the control's content is the
                // opening's Actuator.
                foreach (var floor in facade.Floors) {
                    var panel = new StackPanel();
                    panel.Orientation = Orientation.Horizontal;
                    panel.HorizontalAlignment = HorizontalAlignment.Stretch;

                    foreach (var actuator in floor.Openings) {
                        var newCC = new ContentControl();

                        var openingRect = GetRect(actuator);

                        newCC.Height = openingRect.Height;
                        newCC.Width = openingRect.Width;

                        newCC.Margin = new Thickness(2.0);

                        newCC.Content = actuator.Actuator;
                        panel.Children.Add(newCC);
                    }
                    ActuatorPanel.Children.Add(panel);

                }
                var maxColumns = facade.FacadeLayout.Max();
            }
            base.OnApplyTemplate();
        }

        /// <summary>
        /// Gets an actuator's cell, using FacadeLayout[row] as the number of columns in that row.
        /// Example: Height 300 with 3 floors gives a height of 100, and Width 400 with
        /// FacadeLayout[1] = 4 gives a width of 100. An actuator at row 1, column 2 then gets
        /// Rect(200, 100, 100, 100).
        /// </summary>
        Rect GetRect(Actuator actuator) {
            var facade = Group.Facade;

            var height = Height / facade.Floors.Count;
            var width = Width / facade.FacadeLayout[actuator.FacadeRow];

            double x = width * actuator.FacadeColumn;
            double y = height * actuator.FacadeRow;

            return new Rect(x, y, width, height);
        }

        /// <summary>
        /// Gets an opening's cell the same way, but takes the column count from the number of
        /// openings on the opening's own floor, and takes the row from Floor.Number.
        /// </summary>
        Rect GetRect(Opening opening) {
            var facade = Group.Facade;

            var height = Height / facade.Floors.Count;
            var width = Width / opening.Floor.Openings.Count;

            double x = width * opening.Column;
            double y = height * opening.Floor.Number;

            return new Rect(x, y, width, height);
        }
    }
}
