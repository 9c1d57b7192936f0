// Stand-in for the gauge control library's serializer: loads a template and sets the properties
// that SerializableContent names.
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;

namespace Dundas.Gauges.WinControl
{
    public class GaugeSerializer
    {
        readonly GaugeContainer m_container;

        internal GaugeSerializer(GaugeContainer p_container)
        {
            m_container = p_container;
        }

        /// <summary>
        /// In template mode an element marked _Template_="All" styles every element of its
        /// collection; otherwise an element styles the one of the same Name.
        /// </summary>
        public bool TemplateMode { get; set; }

        /// <summary>
        /// Comma-separated "Element.Property" entries, "*" standing for any element; only these
        /// properties are loaded.
        /// </summary>
        public string SerializableContent { get; set; } = "";

        public void Load(Stream p_stream)
        {
            XmlDocument document = new XmlDocument();
            document.Load(p_stream);
            string[] content = SerializableContent.Split(',').Select(s => s.Trim()).ToArray();
            apply(document.DocumentElement, m_container, content);
            m_container.Invalidate();
        }

        private void apply(XmlElement p_element, object p_target, string[] p_content)
        {
            foreach (XmlAttribute attribute in p_element.Attributes)
            {
                PropertyInfo property = p_target.GetType().GetProperty(attribute.Name);
                if (property != null && property.CanWrite &&
                    (p_content.Contains("*." + attribute.Name) || p_content.Contains(p_element.Name + "." + attribute.Name)))
                {
                    // colours read as "A, R, G, B", "R, G, B" or a name
                    property.SetValue(p_target, TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(attribute.Value));
                }
            }

            foreach (XmlElement child in p_element.ChildNodes.OfType<XmlElement>())
            {
                // elements the container lacks, such as Ranges, are passed over
                object value = p_target.GetType().GetProperty(child.Name)?.GetValue(p_target);
                IEnumerable<NamedElement> items = value as IEnumerable<NamedElement>;
                if (items == null)
                {
                    if (value != null)
                    {
                        apply(child, value, p_content);
                    }
                    continue;
                }

                foreach (XmlElement item_element in child.ChildNodes.OfType<XmlElement>())
                {
                    bool all = TemplateMode && item_element.GetAttribute("_Template_") == "All";
                    foreach (NamedElement item in items.Where(i => i.GetType().Name == item_element.Name))
                    {
                        if (all || item.Name == item_element.GetAttribute("Name"))
                        {
                            apply(item_element, item, p_content);
                        }
                    }
                }
            }
        }
    }
}
