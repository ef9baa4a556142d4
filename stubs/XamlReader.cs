// Stand-in for the Windows Runtime (Windows.UI.Xaml.Markup.XamlReader): one small XAML reader for resource
// dictionaries and templates: elements by xmlns (using: namespaces too), attributes and property elements,
// x:Key, x:Name, Style/Setter, templates kept as deferred content, {TemplateBinding}, {StaticResource}, {Binding}.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Media;

namespace Windows.UI.Xaml.Markup
{
    public static class XamlReader
    {
        const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        static readonly Lazy<Dictionary<string, Type>> _PresentationTypes = new Lazy<Dictionary<string, Type>>(() =>
            typeof(UIElement).GetTypeInfo().Assembly.GetTypes()
                .Where(t => t.IsPublic && t.Namespace != null && t.Namespace.StartsWith("Windows.UI.Xaml"))
                .GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First()));

        sealed class Context
        {
            public ResourceDictionary Resources;
            public DependencyObject TemplatedParent;
            public Dictionary<string, object> Names;
            public Type StyleTargetType;
        }

        public static object Load(string xaml)
        {
            return Create(XDocument.Parse(xaml).Root, new Context { Resources = new ResourceDictionary(), Names = new Dictionary<string, object>() });
        }

        internal static void LoadInto(string xaml, ResourceDictionary dictionary)
        {
            var context = new Context { Resources = dictionary, Names = new Dictionary<string, object>() };
            foreach (var child in XDocument.Parse(xaml).Root.Elements())
                AddResource(dictionary, child, context);
        }

        internal static object Build(XElement content, ResourceDictionary resources, DependencyObject templatedParent, Dictionary<string, object> names)
        {
            return Create(content, new Context { Resources = resources, TemplatedParent = templatedParent, Names = names });
        }

        static void AddResource(ResourceDictionary dictionary, XElement element, Context context)
        {
            var value = Create(element, context);
            var key = element.Attribute(X + "Key");
            dictionary[key != null ? key.Value : (object)((Style)value).TargetType] = value;
        }

        static object Create(XElement element, Context context)
        {
            var type = ResolveType(element, element.Name);
            if (typeof(FrameworkTemplate).IsAssignableFrom(type))
            {
                var template = (FrameworkTemplate)Activator.CreateInstance(type);
                var targetType = element.Attribute("TargetType");
                if (targetType != null && template is ControlTemplate)
                    ((ControlTemplate)template).TargetType = ResolveTypeName(element, targetType.Value);
                template.Content = element.Elements().FirstOrDefault();
                template.Resources = context.Resources;
                return template;
            }

            var instance = Activator.CreateInstance(type);
            var style = instance as Style;
            if (style != null)
            {
                var targetType = element.Attribute("TargetType");
                style.TargetType = targetType == null ? null : ResolveTypeName(element, targetType.Value);
                context = new Context { Resources = context.Resources, TemplatedParent = context.TemplatedParent, Names = context.Names, StyleTargetType = style.TargetType };
            }

            foreach (var attribute in element.Attributes().Where(a => !a.IsNamespaceDeclaration))
            {
                if (attribute.Name == X + "Name" || (attribute.Name.LocalName == "Name" && attribute.Name.Namespace == XNamespace.None))
                {
                    context.Names[attribute.Value] = instance;
                    if (instance is FrameworkElement) ((FrameworkElement)instance).Name = attribute.Value;
                }
                else if (attribute.Name.Namespace == XNamespace.None && !(style != null && attribute.Name.LocalName == "TargetType"))
                    SetAttribute(instance, element, attribute.Name.LocalName, attribute.Value, context);
            }

            var dictionary = instance as ResourceDictionary;
            foreach (var child in element.Elements())
            {
                var local = child.Name.LocalName;
                if (dictionary != null)
                    AddResource(dictionary, child, context);
                else if (local.Contains('.'))
                    Assign(instance, local.Substring(local.IndexOf('.') + 1), child.Elements().Select(e => Create(e, context)).ToList());
                else
                    Assign(instance, ContentPropertyOf(type), new List<object> { Create(child, context) });
            }
            if (!element.HasElements && !string.IsNullOrWhiteSpace(element.Value))
                SetAttribute(instance, element, ContentPropertyOf(type), element.Value, context);
            return instance;
        }

        static string ContentPropertyOf(Type type)
        {
            var attribute = type.GetTypeInfo().GetCustomAttribute<ContentPropertyAttribute>(true);
            if (attribute == null) throw new NotSupportedException(type.Name + " takes no content.");
            return attribute.Name;
        }

        /// <summary>Adds the values to a collection property, or sets the property to the single value.</summary>
        static void Assign(object instance, string name, List<object> values)
        {
            var property = FindProperty(instance.GetType(), name);
            var current = property == null ? null : property.GetValue(instance) as IList;
            if (current != null && (!property.CanWrite || property.SetMethod == null || !property.SetMethod.IsPublic || values.Count != 1 || !property.PropertyType.IsInstanceOfType(values[0])))
            {
                foreach (var value in values) current.Add(value);
                return;
            }
            SetValue(instance, name, values.SingleOrDefault());
        }

        static void SetValue(object instance, string name, object value)
        {
            var dependencyObject = instance as DependencyObject;
            var dp = dependencyObject == null ? null : DependencyProperty.Find(instance.GetType(), name);
            if (dp != null)
                dependencyObject.SetValue(dp, value);
            else
            {
                var property = FindProperty(instance.GetType(), name);
                if (property == null) throw new NotSupportedException(instance.GetType().Name + " has no property " + name + ".");
                property.SetValue(instance, value);
            }
        }

        static PropertyInfo FindProperty(Type type, string name)
        {
            for (var t = type; t != null; t = t.GetTypeInfo().BaseType)
            {
                var property = t.GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (property != null) return property;
            }
            return null;
        }

        static void SetAttribute(object instance, XElement element, string name, string text, Context context)
        {
            var setter = instance as Setter;
            if (setter != null && name == "Property")
            {
                setter.Property = FindDependencyProperty(element, context.StyleTargetType, text);
                return;
            }

            DependencyProperty dp;
            Type valueType;
            if (name.Contains('.'))
            {
                dp = FindDependencyProperty(element, null, name);
                valueType = dp.PropertyType;
            }
            else
            {
                dp = instance is DependencyObject ? DependencyProperty.Find(instance.GetType(), name) : null;
                var property = dp == null ? FindProperty(instance.GetType(), name) : null;
                if (dp == null && property == null) throw new NotSupportedException(instance.GetType().Name + " has no property " + name + ".");
                valueType = setter != null && name == "Value" ? setter.Property.PropertyType : dp != null ? dp.PropertyType : property.PropertyType;
            }

            object value;
            if (text.StartsWith("{") && !text.StartsWith("{}"))
            {
                // The stub keeps only the first word after the extension name and drops the rest,
                // so "{Binding Name, Mode=TwoWay}" binds the path Name with the mode ignored;
                // Windows Runtime XAML applies Mode, Converter and the other binding settings.
                var parts = text.Trim('{', '}').Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                var argument = parts.Length > 1 ? parts[1].Replace("Path=", "") : null;
                switch (parts[0])
                {
                    case "TemplateBinding":
                        ((DependencyObject)instance).SetBindingCore(dp, new Binding { Path = new PropertyPath(argument), FromTemplatedParent = true }, context.TemplatedParent);
                        return;
                    case "Binding":
                        ((DependencyObject)instance).SetBindingCore(dp, new Binding { Path = new PropertyPath(argument) }, null);
                        return;
                    case "StaticResource":
                        value = context.Resources[argument] ?? (Application.Current == null ? null : Application.Current.Resources[argument]);
                        if (value == null) throw new KeyNotFoundException("No resource " + argument + ".");
                        break;
                    case "x:Null":
                        value = null;
                        break;
                    default:
                        throw new NotSupportedException("Markup extension " + parts[0] + ".");
                }
            }
            else
                value = Convert(text, valueType, element);

            if (name.Contains('.'))
                ((DependencyObject)instance).SetValue(dp, value);
            else
                SetValue(instance, name, value);
        }

        /// <summary>"Template" on the style's target type, or an attached "Canvas.Left".</summary>
        static DependencyProperty FindDependencyProperty(XElement element, Type targetType, string name)
        {
            var dot = name.IndexOf('.');
            var owner = dot < 0 ? targetType : ResolveTypeName(element, name.Substring(0, dot));
            var dp = DependencyProperty.Find(owner, name.Substring(dot + 1));
            if (dp == null) throw new NotSupportedException(owner.Name + " has no dependency property " + name + ".");
            return dp;
        }

        static object Convert(string text, Type type, XElement element)
        {
            if (type == typeof(string) || type == typeof(object)) return text;
            if (type.GetTypeInfo().IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(double)) return text == "Auto" ? double.NaN : double.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(int)) return int.Parse(text, CultureInfo.InvariantCulture);
            if (type == typeof(bool)) return bool.Parse(text);
            if (type == typeof(Type)) return ResolveTypeName(element, text);
            if (type == typeof(Uri)) return new Uri(text, UriKind.RelativeOrAbsolute);
            if (type == typeof(PropertyPath)) return new PropertyPath(text);
            if (type == typeof(Color)) return ParseColor(text);
            if (type == typeof(Brush) || type == typeof(SolidColorBrush)) return new SolidColorBrush(ParseColor(text));
            if (type == typeof(ImageSource)) return new Windows.UI.Xaml.Media.Imaging.BitmapImage(new Uri(text));
            if (type == typeof(Thickness))
            {
                // Only commas split the values here, so "4 8" fails in double.Parse; Windows
                // Runtime XAML also accepts spaces between Thickness values.
                var v = text.Split(',').Select(p => double.Parse(p, CultureInfo.InvariantCulture)).ToArray();
                return v.Length == 1 ? new Thickness(v[0]) : v.Length == 2 ? new Thickness(v[0], v[1], v[0], v[1]) : new Thickness(v[0], v[1], v[2], v[3]);
            }
            throw new NotSupportedException("No conversion from text to " + type.Name + ".");
        }

        static Color ParseColor(string text)
        {
            if (!text.StartsWith("#"))
                return (Color)typeof(Colors).GetRuntimeProperty(text).GetValue(null);
            var argb = uint.Parse(text.Substring(1), NumberStyles.HexNumber);
            if (text.Length == 7) argb |= 0xff000000;
            return Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
        }

        static Type ResolveTypeName(XElement element, string name)
        {
            var colon = name.IndexOf(':');
            var ns = colon < 0 ? element.GetDefaultNamespace() : element.GetNamespaceOfPrefix(name.Substring(0, colon));
            return ResolveType(element, ns + name.Substring(colon + 1));
        }

        static Type ResolveType(XElement element, XName name)
        {
            Type type = null;
            if (name.NamespaceName == Presentation)
                _PresentationTypes.Value.TryGetValue(name.LocalName, out type);
            else if (name.NamespaceName.StartsWith("using:"))
            {
                var fullName = name.NamespaceName.Substring("using:".Length) + "." + name.LocalName;
                type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(fullName)).FirstOrDefault(t => t != null);
            }
            if (type == null) throw new NotSupportedException("Unknown XAML type " + name + ".");
            return type;
        }
    }
}
