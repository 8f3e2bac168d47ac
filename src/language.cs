using System.Collections.Generic;

/// <summary>
/// The program's texts are written in French; gettranslation gives them in the chosen language,
/// newlang ("en" or "fr").
/// </summary>
public class language {
	public static string newlang = "en";

	static readonly Dictionary<string, string> english = new Dictionary<string, string> {
		{ "Chargement d'une vignette (png 100x100)", "Load a thumbnail (png 100x100)" },
		{ "Sélectionner", "Select" },
		{ "Annuler", "Cancel" },
		{ "Impossible de charger la vignette", "Unable to load the thumbnail" },
		{ "Un corps ne doit pas avoir d'objet parent", "A body must not have a parent object" },
		{ "Cet objet doit avoir un objet parent", "This object must have a parent object" },
		{ "Défini l'angle en degrés", "Set the angle in degrees" },
		{ "Défini la position en cm", "Set the position in cm" },
		{ "pour", "for" },
		{ "à", "to" },
		{ "Lien Rotation Ext : impossible de créer un lien avec l'objet", "Rotation Ext link: unable to link with the object" },
		{ "Lien Translation Ext : impossible de créer un lien avec l'objet", "Translation Ext link: unable to link with the object" },
		{ "Lien Double fixe: impossible de créer un lien avec l'objet", "Double fix link: unable to link with the object" },
		{ " : objet non trouvé", ": object not found" },
	};

	/// <summary>
	/// A text missing from the table comes back as written.
	/// </summary>
	public static string gettranslation(string text) {
		string t;
		if (newlang == "en" && text != null && english.TryGetValue(text, out t)) {
			return t;
		}
		return text;
	}
}
