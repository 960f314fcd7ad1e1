/*
 * An Expander with an added ExpanderMargin dependency property of type Thickness. The static
 * constructor registers this property and overrides the default style key, so a style keyed to
 * this type is used for it.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuaraRia.Views
{
    public class ToggleButtonCustomMarginExpander : Expander
    {
        public static readonly DependencyProperty ExpanderMarginProperty;

        public Thickness ExpanderMargin
        {
            set
            {
                this.SetValue(ExpanderMarginProperty, value);
            }
            get
            {
                return (Thickness)this.GetValue(ExpanderMarginProperty);
            }
        }

        static ToggleButtonCustomMarginExpander()
        {
            ExpanderMarginProperty = DependencyProperty.Register("ExpanderMargin", typeof(Thickness), typeof(ToggleButtonCustomMarginExpander));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToggleButtonCustomMarginExpander), new FrameworkPropertyMetadata(typeof(ToggleButtonCustomMarginExpander)));
        }
    }
}
