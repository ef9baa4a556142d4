/*
 * Holds a list of PropertySetter items so they can be declared together in XAML.
 */
using System.Collections.ObjectModel;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Markup;

namespace Windows8Accelerator.Core.Xaml.Controls
{
    /// <summary>
    /// This attribute lets child elements in markup be added straight into Setters without naming
    /// the property.
    /// </summary>
    [ContentProperty(Name = "Setters")]
    public class PropertySetters : DependencyObject
    {
        public ObservableCollection<PropertySetter> Setters { get { return _Setters; } }
        private ObservableCollection<PropertySetter> _Setters = new ObservableCollection<PropertySetter>();
    }
}
