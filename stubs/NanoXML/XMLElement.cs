// Replacement for NanoXML's XMLElement, the XML element class the game's XMLParser reads (its
// XMLParseException sibling is in the game). Parsing is handed on to System.Xml; a malformed document
// throws System.Xml.XmlException.
using System.Collections;
using System.IO;
using System.Xml.Linq;

public class XMLElement
{
    string name = string.Empty;
    string content = string.Empty;
    readonly Hashtable attributes = new Hashtable();
    readonly ArrayList children = new ArrayList();

    /// <summary>Reads one document; this element becomes its root.</summary>
    public void parseFromReader(TextReader reader) => Read(XDocument.Load(reader).Root);

    void Read(XElement element)
    {
        name = element.Name.LocalName;
        foreach (var attribute in element.Attributes()) attributes[attribute.Name.LocalName] = attribute.Value;
        foreach (var childElement in element.Elements())
        {
            var child = new XMLElement();
            child.Read(childElement);
            children.Add(child);
        }
        // Only an element without child elements has content: its text, trimmed.
        content = element.HasElements ? string.Empty : element.Value.Trim();
    }

    public string getName() => name;
    public string getContent() => content;
    /// <summary>The attribute's value as a string, or null when the element has none of that name.</summary>
    public object getAttribute(string attributeName) => attributes[attributeName];
    public IEnumerator enumerateChildren() => children.GetEnumerator();
    public ArrayList getChildren() => new ArrayList(children);
}
