/*
 * Wraps a single child element and keeps MousePosition set to the pointer location relative to
 * that child whenever the mouse moves over it. Replacing the child moves the MouseMove
 * subscription to the new child.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace WELVINIA.Controls.ZendeBex.Controls
{
    public class MouseTrackerDecorator : Decorator
    {
        private static readonly DependencyProperty MousePositionProperty;

        static MouseTrackerDecorator()
        {
            MousePositionProperty = DependencyProperty.Register("MousePosition", typeof(Point), typeof(MouseTrackerDecorator));
        }

        /// <summary>
        /// Unhooks the previous child before replacing it, so a removed child no longer updates
        /// MousePosition; a null value leaves no handler attached.
        /// </summary>
        public override UIElement Child
        {
            get
            {
                return base.Child;
            }
            set
            {

                if (base.Child != null)
                {
                    base.Child.MouseMove -= new MouseEventHandler(controlledObject_MouseMove);
                }
                base.Child = value;
                if (base.Child != null)
                {
                    base.Child.MouseMove += new MouseEventHandler(controlledObject_MouseMove);
                }
            }
        }

        public Point MousePosition
        {
            get { return (Point)GetValue(MousePositionProperty); }
            set { SetValue(MousePositionProperty, value); }
        }

        private void controlledObject_MouseMove(object sender, MouseEventArgs e) {
            // Coordinates are measured from the child's top-left corner, not the decorator's.
            Point relativePosition = e.GetPosition(Child);
            MousePosition = relativePosition;
        }
    }
}
