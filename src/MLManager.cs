/*
 * Looks up localized strings in language XML files through a lazily created single instance that
 * holds a parser for the current language. GetString reads that parser and falls back to a freshly
 * loaded English file when the text is missing. It then applies format arguments, upper-casing
 * and, for Hindi or Arabic, a script conversion. ChangeLanguage swaps the parser, and
 * GetSplashString reads a separate splash file on every call without using the instance.
 */
using System;
using UnityEngine;
using Bravavia;


/// <summary>
/// Lazily created on the first GetString or ChangeLanguage call.
/// </summary>
public class MLManager {
	#region Singleton

	private static MLManager instance;



	private ParseXml parseXml;
	/// <summary>
	/// Working buffer for the result; each GetString call overwrites it.
	/// </summary>
	private string translateText;

	/// <summary>
	/// Language last applied by the constructor or ChangeLanguage.
	/// </summary>
	public static string currentL;

	private MLManager ()
	{
        String currentLanguage = Utils.Language;
		parseXml = new ParseXml ("lang", currentLanguage);
		currentL = currentLanguage;
	}
    /// <summary>
    /// When no instance exists yet, one is first built for Utils.Language and its parser is then
    /// replaced, so two files are parsed on that first call.
    /// </summary>
    public static void ChangeLanguage(string newLanguage) {
        if (instance == null) {
            instance = new MLManager ();
        }
        instance.parseXml = new ParseXml("lang", newLanguage);
        currentL = newLanguage;
    }

	public static string GetString(string name, bool upper = false, params object[] values)
	{

        if (string.IsNullOrEmpty(name)) {
            return null;
        }

		if (instance == null) {
			instance = new MLManager ();
		}


        // Cleared when the text came from the English fallback, so English text skips the Hindi
        // and Arabic conversions.
        bool canTranslate_Hindi_Arabic = true;

		instance.translateText = instance.parseXml.getString (name);

        // The fallback test uses Utils.Language, not currentL. With English current and the key
        // missing, translateText stays null and null is returned. Otherwise a key missing from
        // English too yields the six-dash placeholder.
        if (string.IsNullOrEmpty(instance.translateText ) && !Utils.Language.Equals(SystemLanguage.English.ToString())) {

            canTranslate_Hindi_Arabic = false;

            ParseXml parseXml = new ParseXml("lang", SystemLanguage.English.ToString());

            instance.translateText = parseXml.getString(name);

            if (string.IsNullOrEmpty(instance.translateText)) {

                instance.translateText = "------";
            }
        }

		if (instance.translateText != null) {

            if (values.Length > 0) {

				// A format error keeps the unformatted text.
				try {

					instance.translateText = string.Format(instance.translateText, values);

				} catch (Exception e) {

				}
			}

			if (upper) {

				instance.translateText = instance.translateText.ToUpper();
			}

            try {
                
                if (Utils.Language.Equals(SystemLanguage.Hindi.ToString()) && canTranslate_Hindi_Arabic) {
						
					instance.translateText = HindiToHindi.UnicodeToKrutiDev(instance.translateText);
				}
				if (Utils.Language.Equals(SystemLanguage.Arabic.ToString()) && canTranslate_Hindi_Arabic) {

                    if (FontManager.Instance != null) {

                        instance.translateText = FontManager.Instance.ArabicFixTextForUI(instance.translateText);
                    }
                }
			} catch (Exception e) {

				Debug.LogException (e);
			}

		}

		return instance.translateText;
	}
    
    /// <summary>
    /// The integer is looked up as its decimal text, so 42 reads the entry named 42.
    /// </summary>
    public static string GetString(int key, bool upper = false, params object[] values) {

		return GetString(key.ToString(), upper, values);
	}

    /// <summary>
    /// Reads Utils.Language rather than currentL. When both the current and English entries are
    /// missing, it returns the current file's -1 entry, or null if that is missing too.
    /// </summary>
    public static string GetSplashString(string name, bool upper = false, params object[] values) {

        ParseXml parseXmlSplash = new ParseXml("splashLang", Utils.Language);

        string translateText = parseXmlSplash.getString(name);

        bool canTranslate_Hindi_Arabic = true;

        if (string.IsNullOrEmpty(translateText) && !Utils.Language.Equals(SystemLanguage.English.ToString())) {

            canTranslate_Hindi_Arabic = false;
            ParseXml parseXml = new ParseXml("splashLang", SystemLanguage.English.ToString());
            translateText = parseXml.getString(name);
            if (string.IsNullOrEmpty(translateText)) {

                translateText = parseXmlSplash.getString("-1");
            }
        }

        if (translateText != null) {

            if (values.Length > 0) {

                try {

                    translateText = string.Format(translateText, values);

                } catch (Exception e) {

                }
            }

            if (upper) {

                translateText = translateText.ToUpper();
            }

            try {

                if (Utils.Language.Equals(SystemLanguage.Hindi.ToString()) && canTranslate_Hindi_Arabic) {

                    translateText = HindiToHindi.UnicodeToKrutiDev(translateText);
                }
                if (Utils.Language.Equals(SystemLanguage.Arabic.ToString()) && canTranslate_Hindi_Arabic) {

                    if (FontManager.Instance != null) {

                        translateText = FontManager.Instance.ArabicFixTextForUI(translateText);
                    }
                }
            } catch (Exception e) {

                Debug.LogException(e);
            }

        }

        return translateText;
    }


    #endregion

}
