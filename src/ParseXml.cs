/*
 * Loads one language section of an XML string table into a name-to-text table. The file comes from
 * the asset bundle manager, or from Resources when the bundle lacks it, and getString reads the
 * finished table.
 */
using UnityEngine;
using System.Collections;
using System.Xml;
using System.Collections.Generic;
using Bravavia;

public class ParseXml {

    private TextAsset textAsset;

	private Hashtable Strings;

	public ParseXml (string xmlName, string language) {
        setLanguage(xmlName, language);
	}

   public void setLanguage(string xmlName, string language) {

        textAsset = AssetBundlesManager.GetAsset<TextAsset>("general/language", xmlName);

        if (textAsset == null) {
            textAsset = (TextAsset)Resources.Load(xmlName, typeof(TextAsset));
        }
       
		XmlDocument xml = new XmlDocument ();
		// Leaves external resources referenced by the XML unresolved.
		xml.XmlResolver = null;
		xml.LoadXml (textAsset.text);

		Strings = new Hashtable ();

        // The root's first child element named after the language supplies the strings. Without
        // one, the English section is used, and if that is missing too the table stays empty.
        XmlElement languageElement = xml.DocumentElement[language];

		if (languageElement == null) {

			Debug.LogWarning ("The specified language does not exist: " + language + ". English selected.");
			languageElement = xml.DocumentElement["English"];
		}

		if (languageElement != null) {

			// Strings
			IEnumerator iter = languageElement.GetEnumerator ();
			while (iter.MoveNext ()) {
				XmlElement stringElement = (XmlElement)iter.Current;
				// When a name repeats, the first entry is kept.
				if (!Strings.ContainsKey (stringElement.GetAttribute ("name"))) {
					Strings.Add (stringElement.GetAttribute ("name"), stringElement.InnerText);
				}
			}
		}
	}


	/**
     * Returns the value of the specified string.
     */
	public string getString (string name) {

		// Null or empty names return null, and unknown names return null with a warning.
		if (string.IsNullOrEmpty (name)) {
			return null;
		}
		if (!Strings.ContainsKey (name)) {

			Debug.LogWarning ("The specified string does not exist: " + name);
			return null;
		}

		return (string)Strings [name];

	}
}
