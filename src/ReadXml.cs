using System.Linq;
using System.Xml.Linq;
using UnityEngine;

/// <summary>
/// Tables live in Resources/xml/&lt;table&gt;.xml, one element a row and an attribute a key.
/// </summary>
public class ReadXml
{
    public static XmlData GetData(string table, int id)
    {
        TextAsset asset = Resources.Load("xml/" + table, typeof(TextAsset)) as TextAsset;
        return new XmlData(XElement.Parse(asset.text).Elements().First(row => (int)row.Attribute("id") == id));
    }
}

public class XmlData
{
    private XElement row;

    public XmlData(XElement row)
    {
        this.row = row;
    }

    public string GetString(string key)
    {
        return (string)row.Attribute(key);
    }

    public int GetInt(string key)
    {
        return (int)row.Attribute(key);
    }
}
