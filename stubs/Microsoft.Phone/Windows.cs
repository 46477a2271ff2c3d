// Stand-in for the Windows Phone runtime's System.Windows: only what the app uses, with no renderer.
// LoadComponent builds the XAML that the app embeds; the console is the screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Controls;
using System.Xml.Linq;

namespace System.Windows
{
    public enum HorizontalAlignment { Stretch, Center }

    public enum VerticalAlignment { Stretch, Top, Bottom }

    public enum MessageBoxButton { OK, OKCancel }

    public enum MessageBoxResult { None, OK, Cancel }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs { }

    public class FrameworkElement
    {
        internal readonly Dictionary<string, object> Names = new Dictionary<string, object>();

        /// <summary>
        /// Width and Height start at 0 in this stub; in the runtime they start as NaN, which means
        /// the element sizes itself.
        /// </summary>
        public double Width { get; set; }
        public double Height { get; set; }
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }

        public object FindName(string name) => Names.GetValueOrDefault(name);
    }

    public static class MessageBox
    {
        /// <summary>
        /// Prints the caption and the text and reads the answer from standard input: OK is OK,
        /// anything else, or no input, is Cancel.
        /// </summary>
        public static MessageBoxResult Show(string messageBoxText, string caption, MessageBoxButton button)
        {
            Console.WriteLine(caption);
            Console.WriteLine(messageBoxText);
            return string.Equals(Console.ReadLine()?.Trim(), "OK", StringComparison.OrdinalIgnoreCase) ? MessageBoxResult.OK : MessageBoxResult.Cancel;
        }
    }

    public class Application
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        public static Application Current { get; private set; }
        public FrameworkElement RootVisual { get; set; }
        public IList ApplicationLifetimeObjects { get; } = new List<object>();
        /// <summary>
        /// Nothing in this stub raises this event, unlike the runtime, which raises it for an
        /// exception that no code catches.
        /// </summary>
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public Application()
        {
            Current = this;
        }

        /// <summary>
        /// Builds the XAML that resourceLocator ("/Assembly;component/File.xaml") names into component:
        /// creates its elements, registers each x:Name for FindName and wires event attributes to
        /// component's methods.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            string[] parts = resourceLocator.OriginalString.TrimStart('/').Split(";component/");
            Build(component, ReadXaml(Assembly.Load(parts[0]), parts[1]), component, (component as FrameworkElement)?.Names ?? new Dictionary<string, object>());
        }

        internal static XElement ReadXaml(Assembly assembly, string file)
        {
            using var stream = assembly.GetManifestResourceStream(file);
            return XDocument.Load(stream).Root;
        }

        static void Build(object target, XElement element, object component, Dictionary<string, object> names)
        {
            foreach (XAttribute attribute in element.Attributes())
            {
                if (attribute.Name == X + "Name")
                    names[attribute.Value] = target;
                else if (attribute.IsNamespaceDeclaration || attribute.Name.Namespace != XNamespace.None)
                    continue;
                else if (target.GetType().GetEvent(attribute.Name.LocalName) is EventInfo handled)
                    handled.AddEventHandler(target, Delegate.CreateDelegate(handled.EventHandlerType, component, attribute.Value));
                else
                {
                    PropertyInfo property = target.GetType().GetProperty(attribute.Name.LocalName);
                    // Attribute text goes straight to the property type's converter; markup
                    // extensions such as {StaticResource} or {Binding} are not evaluated as the
                    // runtime's XAML parser does.
                    property.SetValue(target, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(attribute.Value));
                }
            }
            foreach (XElement child in element.Elements())
            {
                int dot = child.Name.LocalName.IndexOf('.');
                // A property element (Owner.Property) is handled only as a list that its children
                // are added to; the runtime's XAML also lets a property element set a single
                // value.
                if (dot > 0)
                {
                    IList items = (IList)target.GetType().GetProperty(child.Name.LocalName.Substring(dot + 1)).GetValue(target);
                    foreach (XElement item in child.Elements())
                        items.Add(Create(item, component, names));
                }
                else if (target is Grid grid)
                    grid.Children.Add((FrameworkElement)Create(child, component, names));
                else
                    target.GetType().GetProperty("Content").SetValue(target, Create(child, component, names));
            }
        }

        static object Create(XElement element, object component, Dictionary<string, object> names)
        {
            // Elements of the default namespace are controls; others name their clr-namespace and assembly.
            string[] clr = element.Name.NamespaceName.Replace("clr-namespace:", "").Split(";assembly=");
            Type type = clr.Length == 2
                ? Assembly.Load(clr[1]).GetType(clr[0] + "." + element.Name.LocalName, true)
                : typeof(Grid).Assembly.GetType("System.Windows.Controls." + element.Name.LocalName, true);
            object created = Activator.CreateInstance(type);
            Build(created, element, component, names);
            return created;
        }
    }
}

// Empty placeholders for the namespaces that the app imports and uses nothing from.
namespace System.Windows.Automation { class Placeholder { } }
namespace System.Windows.Automation.Peers { class Placeholder { } }
namespace System.Windows.Automation.Provider { class Placeholder { } }
namespace System.Windows.Controls.Primitives { class Placeholder { } }
namespace System.Windows.Ink { class Placeholder { } }
namespace System.Windows.Media.Animation { class Placeholder { } }
namespace System.Windows.Resources { class Placeholder { } }
