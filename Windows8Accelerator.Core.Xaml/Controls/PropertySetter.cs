using Windows.UI.Xaml;

namespace Windows8Accelerator.Core.Xaml.Controls
{
    /// <summary>
    /// One entry of PropertySetters: the property to set and its value.
    /// </summary>
    public class PropertySetter : DependencyObject
    {
        public string PropertyName { get; set; }

        public object Value { get; set; }
    }
}
