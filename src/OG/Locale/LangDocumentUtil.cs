/*
 * Reads and edits localization XML made of a data root holding string elements keyed by an id
 * attribute, each with text children tagged by a lang attribute named after a SystemLanguage
 * value. Documents come from Resources through LoadFile or from DefaultXml; lookups and edits use
 * XPath on id and lang, and the audit methods compare each entry's child count with the language
 * list in the settings. The SaveFile overloads only log a message.
 */
using System.Collections.Generic;
using System.Text;
using System.Xml;
using UnityEngine;

namespace OG.Locale
{
	class LangDocumentUtil
	{
	    public enum FileMode
	    {
	        CREATE,
	        REWRITE
	    }

		const string BASE_ELEMENT_NAME = "data";
		const string LANG_ELEMENT_NAME = "string";
	    const string LANG_VALUE_NAME = "text";

		const string LANGUAGE_ATTRIBUTE_NAME = "lang";

		const string FILENAME_PATH_FORMAT = "Assets/Resources/{0}.xml";
		/// <summary>
		/// The id goes inside a single-quoted XPath literal, so it must not contain an apostrophe.
		/// </summary>
		const string NODE_FORMAT = "data/string[@id = '{0}']";

		const string PATH_FORMAT = "data/string[@id = '{0}']/text[@lang = '{1}']";

		public LangDocumentUtil() { }

		public static XmlDocument LoadFile(string fileName)
		{
			TextAsset asset = UnityEngine.Resources.Load<TextAsset>(fileName);
			if (!asset)
			{
				return null;
			}

			XmlDocument doc = new XmlDocument();
			// A null resolver stops the parser from fetching external resources.
			doc.XmlResolver = null;
			doc.LoadXml(asset.text);
			// The text is already parsed into the document, so the asset can be released.
			Resources.UnloadAsset(asset);
			return doc;
		}

		public static XmlDocument LoadFile(TextAsset asset)
		{
			XmlDocument doc = new XmlDocument();
			doc.XmlResolver = null;
			doc.LoadXml(asset.text);

			// Releases assets nothing references any more; the call runs asynchronously and is not
			// awaited.
			Resources.UnloadUnusedAssets();
			return doc;
		}

		public static void SaveFile(XmlDocument doc, string fileName, FileMode fileMode, bool usedAbsolutePath = false)
		{
			Debug.Log("Saving lang data available only in UnityEditor");
		}

		public static void SaveFile(XmlDocument doc, TextAsset asset, FileMode fileMode, bool saveBackup = false)
		{
            Debug.Log("Saving lang data available only in UnityEditor");
        }

		public static XmlDocument DefaultXml
		{
			get {
				XmlDocument doc = new XmlDocument();
				doc.LoadXml(DefaultXmlRaw);

				Debug.Log(doc.InnerXml);

	            WriteValue(doc, "hello_world", new Dictionary<SystemLanguage, string>()
	            {
		            {
			            SystemLanguage.English, "Hello, world!"
		            }
		        });
				return doc;
			}
		}

		public static string DefaultXmlRaw
		{
			get {
				StringBuilder sb = new StringBuilder();

				// A writer over a StringBuilder declares UTF-16 encoding, which LoadXml accepts;
				// the result is a declaration plus an empty data element.
				XmlWriter writer = XmlWriter.Create(sb);

				writer.WriteStartDocument();
				writer.WriteStartElement(BASE_ELEMENT_NAME);
				writer.WriteEndElement();
				writer.WriteEndDocument();
				writer.Flush();
				return sb.ToString();
			}
		}

		public static string GetValueFrom(XmlDocument document, string id, SystemLanguage lang)
		{
			// Returns null when the id or language is missing, e.g. id play with
			// SystemLanguage.German looks for a text child with lang German.
			XmlNode node = document.SelectSingleNode(string.Format(PATH_FORMAT, id, lang.ToString()));

			if (node != null)
			{
				return node.InnerText;
			}

			return null;
		}

		public static void WriteValue(XmlDocument doc, string id, Dictionary<SystemLanguage, string> values)
		{
			// Requires a data element; the first one is used.
			XmlElement root = (XmlElement)doc.GetElementsByTagName(BASE_ELEMENT_NAME)[0];

			XmlNode newNode = null;

			if (ContainsValue(doc, id))
			{
				// An existing entry is emptied and rebuilt, so languages absent from values are
				// dropped from it.
				newNode = doc.SelectSingleNode(string.Format(NODE_FORMAT, id));
				newNode.Attributes.RemoveAll();
				newNode.RemoveAll();
			}
			else
			{
				newNode = doc.CreateNode(XmlNodeType.Element, LANG_ELEMENT_NAME, null);
			}
			
			XmlAttribute id_attribute = doc.CreateAttribute("id");
			id_attribute.Value = id;
			newNode.Attributes.Append(id_attribute);

            foreach (KeyValuePair<SystemLanguage, string> value in values)
			{
				XmlNode langNode = doc.CreateNode(XmlNodeType.Element, LANG_VALUE_NAME, null);

				XmlAttribute langAttrib = doc.CreateAttribute(LANGUAGE_ATTRIBUTE_NAME);
				langAttrib.Value = value.Key.ToString();
				
				langNode.Attributes.Append(langAttrib);
				langNode.AppendChild(doc.CreateTextNode(value.Value));

				newNode.AppendChild(langNode);
			}
			
			if (root.ChildNodes.Count == 0)
			{
				root.AppendChild(newNode);
			}
			else
			{
				// Prepending also moves an entry already in the tree, so new and rewritten entries
				// both end up first.
				root.PrependChild(newNode);
			}
		}

		public static bool DeleteValue(XmlDocument doc, string id)
		{
			// Only the first entry with the id is removed; the result tells whether one was found.
			bool isValueContained = ContainsValue(doc, id);

			if (isValueContained)
			{
				XmlNode targetNode = doc.SelectSingleNode(string.Format(NODE_FORMAT, id));

				if (targetNode.ParentNode != null)
				{
					targetNode.ParentNode.RemoveChild(targetNode);
				}
				else
				{
					doc.RemoveChild(targetNode);
				}
			}

			return isValueContained;
		}

		public static string[] GetNonLocalizedValues(XmlDocument doc)
		{
			List<string> results = new List<string>();
			int languageCount = LangManager.Settings.languages.Count;

			XmlElement root = (XmlElement)doc.GetElementsByTagName(BASE_ELEMENT_NAME)[0];

			foreach (XmlNode node in root.ChildNodes)
			{
				// Only children are counted, so an entry is reported when it has fewer than the
				// configured languages, e.g. 2 texts with 3 languages, whichever languages they
				// are.
				if (node.ChildNodes.Count < languageCount && node.Attributes["id"] != null)
				{
					results.Add(node.Attributes["id"].InnerText);
				}
			}

			return results.ToArray();
		}

		public static string[] GetConflictValues(XmlDocument doc)
		{
			List<string> results = new List<string>();
			int languageCount = LangManager.Settings.languages.Count;

			XmlElement root = (XmlElement)doc.GetElementsByTagName(BASE_ELEMENT_NAME)[0];

            foreach (XmlNode node in root.ChildNodes)
            {
                if (node.Attributes["id"] != null)
                {
                    // An id is listed at most once: for a wrong child count, or, through the
                    // break, for its first empty text.
                    if (node.ChildNodes.Count != languageCount)
                    {
                        results.Add(node.Attributes["id"].InnerText);
                    }
                    else
                    {
                        foreach (XmlNode languageNode in node.ChildNodes)
                        {
                            if (string.IsNullOrEmpty(languageNode.InnerText))
                            {
                                results.Add(node.Attributes["id"].InnerText);
                                break;
                            }
                        }
                    }
                }
            }

			return results.ToArray();
		}

		public static string[] GetAllValues(XmlDocument doc)
		{
			List<string> results = new List<string>();

			XmlElement root = (XmlElement)doc.GetElementsByTagName(BASE_ELEMENT_NAME)[0];
			foreach (XmlNode node in root.ChildNodes)
			{
				if (node.Attributes["id"] != null)
				{
					results.Add(node.Attributes["id"].InnerText);
				}
			}

			return results.ToArray();
		}

		public int CleanDocument(XmlDocument doc, TextAsset textAsset)
		{
			int cleanedCount = 0;
			int languageCount = LangManager.Settings.languages.Count;

			XmlElement root = (XmlElement)doc.GetElementsByTagName(BASE_ELEMENT_NAME)[0];
			foreach (XmlNode node in root.ChildNodes)
			{
				// Only entries whose child count differs from the language count are cleaned;
				// missing languages are not added.
				if (node.Attributes["id"] != null && node.ChildNodes.Count != languageCount)
				{
					if (CleanNode(node))
					{
						cleanedCount++;
					}
					
				}
			}

			SaveFile(doc, textAsset, FileMode.REWRITE);
			return cleanedCount;
		}

		private bool CleanNode(XmlNode node)
		{
			bool changes = false;

		    List<string> languages = new List<string>(0);

            foreach (SystemLanguage language in LangManager.Settings.languages)
            {
                languages.Add(language.ToString());
            }

			List<XmlNode> langNodes = new List<XmlNode>();
			// Children are copied first, because removing them while iterating the live ChildNodes
			// list would disturb the enumeration.
			foreach (XmlNode langNode in node.ChildNodes)
			{
				langNodes.Add(langNode);
			}

            foreach (XmlNode langNode in langNodes)
			{
				// Drops children with no lang attribute or a language not in the settings.
				if (langNode.Attributes[LANGUAGE_ATTRIBUTE_NAME] == null || !languages.Contains(langNode.Attributes[LANGUAGE_ATTRIBUTE_NAME].InnerText))
				{
					node.RemoveChild(langNode);

					changes = true;
				}
			}
			return changes;
		}

		public static bool ContainsValue(XmlDocument doc, string id)
		{
			return doc.SelectSingleNode(string.Format(NODE_FORMAT, id)) != null;
		}
		
		public static string[] GetElements(XmlDocument doc)
		{
			List<string> elements = new List<string>();

			// The first item is a placeholder for making a new entry; a null document yields only
			// this item.
			elements.Add("< CREATE NEW >");

			if (doc != null)
			{
				XmlElement baseNode = (XmlElement)doc.GetElementsByTagName(BASE_ELEMENT_NAME)[0];

				foreach (XmlNode node in baseNode.ChildNodes)
				{
					// Takes each entry's first attribute, which is id for entries written by
					// WriteValue.
					if (node.Attributes.Count > 0)
					{
						elements.Add(node.Attributes.Item(0).InnerText);
					}
				}
			}
			
			return elements.ToArray();
		}
	}
}
