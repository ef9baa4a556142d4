// Stand-in for the Windows Runtime (Windows.UI.Xaml dependency properties and Windows.UI.Xaml.Data bindings):
// local value, else style value, else metadata default; change callbacks; one-way bindings that follow their source.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Windows.UI.Xaml.Data;

namespace Windows.UI.Xaml
{
    public delegate void PropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e);

    public sealed class DependencyPropertyChangedEventArgs
    {
        internal DependencyPropertyChangedEventArgs(DependencyProperty property, object oldValue, object newValue)
        {
            Property = property; OldValue = oldValue; NewValue = newValue;
        }
        public DependencyProperty Property { get; private set; }
        public object OldValue { get; private set; }
        public object NewValue { get; private set; }
    }

    public class PropertyMetadata
    {
        public PropertyMetadata(object defaultValue) : this(defaultValue, null) { }
        public PropertyMetadata(object defaultValue, PropertyChangedCallback propertyChangedCallback)
        {
            DefaultValue = defaultValue;
            PropertyChangedCallback = propertyChangedCallback;
        }
        public object DefaultValue { get; private set; }
        public PropertyChangedCallback PropertyChangedCallback { get; private set; }
    }

    public sealed class DependencyProperty
    {
        public static readonly object UnsetValue = new object();

        internal string Name { get; private set; }
        internal Type PropertyType { get; private set; }
        internal Type OwnerType { get; private set; }
        internal PropertyMetadata Metadata { get; private set; }
        internal bool Inherits { get; set; }

        public static DependencyProperty Register(string name, Type propertyType, Type ownerType, PropertyMetadata typeMetadata)
        {
            var metadata = typeMetadata ?? new PropertyMetadata(null);
            // Value types get their default when the metadata gives none, as the runtime does.
            if (metadata.DefaultValue == null && propertyType.GetTypeInfo().IsValueType)
                metadata = new PropertyMetadata(Activator.CreateInstance(propertyType), metadata.PropertyChangedCallback);
            return new DependencyProperty { Name = name, PropertyType = propertyType, OwnerType = ownerType, Metadata = metadata };
        }

        public static DependencyProperty RegisterAttached(string name, Type propertyType, Type ownerType, PropertyMetadata defaultMetadata)
        {
            return Register(name, propertyType, ownerType, defaultMetadata);
        }

        static readonly Dictionary<KeyValuePair<Type, string>, DependencyProperty> _Found = new Dictionary<KeyValuePair<Type, string>, DependencyProperty>();

        /// <summary>The property registered as <paramref name="name"/> on the type or its bases (the most derived first).</summary>
        internal static DependencyProperty Find(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            lock (_Found)
            {
                DependencyProperty found;
                if (_Found.TryGetValue(key, out found)) return found;
                for (var t = type; t != null && found == null; t = t.GetTypeInfo().BaseType)
                    found = t.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.DeclaredOnly)
                        .Where(f => f.FieldType == typeof(DependencyProperty))
                        .Select(f => (DependencyProperty)f.GetValue(null))
                        .FirstOrDefault(dp => dp != null && dp.Name == name);
                return _Found[key] = found;
            }
        }
    }

    public class DependencyObject
    {
        readonly Dictionary<DependencyProperty, object> _LocalValues = new Dictionary<DependencyProperty, object>();
        readonly Dictionary<DependencyProperty, object> _StyleValues = new Dictionary<DependencyProperty, object>();
        readonly Dictionary<DependencyProperty, object> _DefaultStyleValues = new Dictionary<DependencyProperty, object>();
        readonly List<BindingExpression> _Bindings = new List<BindingExpression>();

        /// <summary>Raised after the effective value of any property changed.</summary>
        internal event Action<DependencyObject, DependencyProperty> EffectiveValueChanged;

        /// <summary>Parent in the element tree, for Parent, VisualTreeHelper and inherited values.</summary>
        internal DependencyObject TreeParent { get; set; }

        public object GetValue(DependencyProperty dp)
        {
            object value;
            if (_LocalValues.TryGetValue(dp, out value) || _StyleValues.TryGetValue(dp, out value) || _DefaultStyleValues.TryGetValue(dp, out value))
                return value;
            if (dp.Inherits && TreeParent != null)
                return TreeParent.GetValue(dp);
            return dp.Metadata.DefaultValue;
        }

        /// <summary>
        /// No thread or value-type check is made here. The Windows Runtime throws when a
        /// DependencyObject is used from a thread other than the UI thread it belongs to.
        /// </summary>
        public void SetValue(DependencyProperty dp, object value)
        {
            ChangeLayer(_LocalValues, dp, value);
        }

        internal void SetStyleValue(DependencyProperty dp, object value, bool defaultStyle)
        {
            ChangeLayer(defaultStyle ? _DefaultStyleValues : _StyleValues, dp, value);
        }

        internal void ClearStyleValues(bool defaultStyle)
        {
            var layer = defaultStyle ? _DefaultStyleValues : _StyleValues;
            foreach (var dp in layer.Keys.ToList())
                ChangeLayer(layer, dp, DependencyProperty.UnsetValue);
        }

        void ChangeLayer(Dictionary<DependencyProperty, object> layer, DependencyProperty dp, object value)
        {
            var oldValue = GetValue(dp);
            if (value == DependencyProperty.UnsetValue)
                layer.Remove(dp);
            else
                layer[dp] = value;
            var newValue = GetValue(dp);
            if (!Equals(oldValue, newValue))
                OnEffectiveValueChanged(dp, oldValue, newValue);
        }

        internal void OnEffectiveValueChanged(DependencyProperty dp, object oldValue, object newValue)
        {
            if (dp.Metadata.PropertyChangedCallback != null)
                dp.Metadata.PropertyChangedCallback(this, new DependencyPropertyChangedEventArgs(dp, oldValue, newValue));
            OnPropertyChangedInternal(dp, oldValue, newValue);
            var handler = EffectiveValueChanged;
            if (handler != null) handler(this, dp);
        }

        /// <summary>Hook for the stand-in's own classes, after the callback.</summary>
        internal virtual void OnPropertyChangedInternal(DependencyProperty dp, object oldValue, object newValue) { }

        internal void SetBindingCore(DependencyProperty dp, BindingBase binding, DependencyObject templatedParent)
        {
            _Bindings.RemoveAll(b => { if (b.TargetProperty == dp) { b.Detach(); return true; } return false; });
            var expression = new BindingExpression(this, dp, binding, templatedParent);
            _Bindings.Add(expression);
            expression.Attach();
        }

        /// <summary>Bindings that read the DataContext look again after it changed here or above.</summary>
        internal void RefreshDataContextBindings()
        {
            foreach (var b in _Bindings.ToList()) b.RefreshIfDataContext();
        }
    }

    public sealed class PropertyPath
    {
        public PropertyPath(string path) { Path = path; }
        public string Path { get; private set; }
    }
}

namespace Windows.UI.Xaml.Data
{
    public interface IValueConverter
    {
        object Convert(object value, Type targetType, object parameter, string language);
        object ConvertBack(object value, Type targetType, object parameter, string language);
    }

    public class BindingBase : DependencyObject { }

    /// <summary>One way: the target follows the source.</summary>
    public class Binding : BindingBase
    {
        /// <summary>
        /// This Binding has no Mode, so every binding here is one way. A Windows Runtime Binding
        /// can also be set to OneTime or TwoWay.
        /// </summary>
        public object Source { get; set; }
        public PropertyPath Path { get; set; }
        public IValueConverter Converter { get; set; }
        /// <summary>Set by the XAML reader for {TemplateBinding}: the source is the templated parent.</summary>
        internal bool FromTemplatedParent { get; set; }
    }

    /// <summary>One binding on one target: reads the source along the path, converts, sets; follows the source.</summary>
    internal sealed class BindingExpression
    {
        readonly DependencyObject _Target;
        readonly Binding _Binding;
        readonly DependencyObject _TemplatedParent;
        readonly List<Action> _Unsubscribe = new List<Action>();

        internal BindingExpression(DependencyObject target, DependencyProperty dp, BindingBase binding, DependencyObject templatedParent)
        {
            _Target = target;
            TargetProperty = dp;
            _Binding = (Binding)binding;
            _TemplatedParent = templatedParent;
        }

        internal DependencyProperty TargetProperty { get; private set; }

        bool UsesDataContext { get { return _Binding.Source == null && !_Binding.FromTemplatedParent; } }

        internal void Attach() { Update(); }

        internal void Detach()
        {
            foreach (var u in _Unsubscribe) u();
            _Unsubscribe.Clear();
        }

        internal void RefreshIfDataContext()
        {
            if (UsesDataContext) Update();
        }

        void Update()
        {
            Detach();
            object source = _Binding.FromTemplatedParent ? _TemplatedParent
                : _Binding.Source ?? _Target.GetValue(FrameworkElement.DataContextProperty);
            // The path is split only at dots, and each segment is read as a plain property name.
            // Windows Runtime paths also accept indexers such as [0] and attached properties in
            // parentheses. Here such a segment finds no member, reads as null and ends the walk.
            var segments = (_Binding.Path == null || string.IsNullOrEmpty(_Binding.Path.Path)) ? new string[0] : _Binding.Path.Path.Split('.');
            object value = source;
            foreach (var segment in segments)
            {
                if (value == null) break;
                Listen(value, segment);
                value = ReadMember(value, segment);
            }
            if (_Binding.Converter != null)
                value = _Binding.Converter.Convert(value, TargetProperty.PropertyType, null, null);
            _Target.SetValue(TargetProperty, value);
        }

        void Listen(object source, string member)
        {
            var dependencyObject = source as DependencyObject;
            if (dependencyObject != null)
            {
                Action<DependencyObject, DependencyProperty> handler = (d, dp) => { if (dp.Name == member) Update(); };
                dependencyObject.EffectiveValueChanged += handler;
                _Unsubscribe.Add(() => dependencyObject.EffectiveValueChanged -= handler);
            }
            var notifying = source as INotifyPropertyChanged;
            if (notifying != null)
            {
                PropertyChangedEventHandler handler = (s, e) => { if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == member) Update(); };
                notifying.PropertyChanged += handler;
                _Unsubscribe.Add(() => notifying.PropertyChanged -= handler);
            }
        }

        internal static object ReadMember(object source, string member)
        {
            var dependencyObject = source as DependencyObject;
            var dp = dependencyObject == null ? null : DependencyProperty.Find(source.GetType(), member);
            if (dp != null) return dependencyObject.GetValue(dp);
            for (var t = source.GetType(); t != null; t = t.GetTypeInfo().BaseType)
            {
                var property = t.GetProperty(member, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null) return property.GetValue(source);
            }
            return null;
        }
    }
}
