using UnityEngine;
using System.Xml;
using System.IO;
using System.Text;

using ValnoNor.Sound;

namespace ValnoNor.Data
{
	public class SB_XML_Parser
	{
		private XmlDocument _xml;
		
		/// <summary>
		/// With no string given, the document is loaded lazily from the config file on first
		/// access.
		/// </summary>
		public SB_XML_Parser(string xmlString = null)
		{
			if(xmlString != null)
			{
				_xml = new XmlDocument();
				// A null resolver stops the parser fetching external entities or DTDs.
				_xml.XmlResolver = null;
				_xml.LoadXml(xmlString);
			}
		}
		
		public XmlDocument xml
		{
			get
			{
				if(_xml == null)
				{
					// Reads from the data folder on disk, not through Resources.Load, so the file
					// must exist at that path at run time.
					string path = Application.dataPath + "/Resources/Localised/Data/config.xml";
			
					string configXML = File.ReadAllText(path, Encoding.UTF8);

					_xml = new XmlDocument();
					_xml.XmlResolver = null;
					
					_xml.LoadXml(configXML);	
				}
				
				return _xml;
			}
		}
		
		public XmlNodeList GetNodeList(string nodePath)
		{
			return xml.SelectNodes(nodePath);
		}
		
		public string GetNodeAttribute(XmlNode node, string attributeName)
		{
			// Throws if the node lacks the named attribute, since GetNamedItem then returns null.
			return node.Attributes.GetNamedItem(attributeName).Value;
		}
		
		public string GetNodeValue(XmlNode node, string attributeName)
		{
			// The attribute name is ignored; the node's whole inner text is returned.
			return node.InnerText;
		}
		
		// note: uses the first node only
		public XmlNode GetNode(string nodePath)
		{
			// Indexing an empty list returns null here, so a missing path gives null.
			return xml.SelectNodes(nodePath)[0];
		}

		/// finds the node based on the attribute name and attribute value.
		/// returns the first one only - use GetNodeList() for getting a collection based on this attribute name/value
		/// returns null if no nodes are found
		public XmlNode GetNode(string nodePath, string attributeName, string attributeValue)
		{
			XmlNodeList nodes = xml.SelectNodes(nodePath);
			
			// Assumes every matched node is an element; a text or attribute match would fail the
			// cast.
			foreach(XmlElement node in nodes)
				if(node.GetAttribute(attributeName) == attributeValue)
					return node;
			
			return null;
		}
	}
}
