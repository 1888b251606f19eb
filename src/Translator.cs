/*
 * Translates a fixed set of English game messages by looking up a per-language table chosen by
 * Application.systemLanguage. Any language or message missing from the table gives back the input
 * text unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Translates the game's messages into the system language.
/// </summary>
public static class Translator
{
    private static readonly Dictionary<SystemLanguage, Dictionary<string, string>> table = new Dictionary<SystemLanguage, Dictionary<string, string>>
    {
        { SystemLanguage.French, new Dictionary<string, string> { { "Last ball!", "Dernière balle !" }, { "Level failed", "Niveau perdu" }, { "Level complete!", "Niveau réussi !" }, { "3 more balls!", "3 balles de plus !" } } },
        { SystemLanguage.German, new Dictionary<string, string> { { "Last ball!", "Letzter Ball!" }, { "Level failed", "Level verloren" }, { "Level complete!", "Level geschafft!" }, { "3 more balls!", "3 Bälle mehr!" } } },
        { SystemLanguage.Spanish, new Dictionary<string, string> { { "Last ball!", "¡Última bola!" }, { "Level failed", "Nivel perdido" }, { "Level complete!", "¡Nivel superado!" }, { "3 more balls!", "¡3 bolas más!" } } },
    };

    /// <summary>
    /// The text in the system language, or the text itself where there is none.
    /// </summary>
    public static string Translate(string text)
    {
        Dictionary<string, string> words;
        string translated;
        // Both lookups must match exactly: on a French system "Level failed" gives "Niveau perdu",
        // but an English system, or "Level failed " with a trailing space, returns the text as is.
        // A null text throws ArgumentNullException when the language has a table, and comes back
        // null otherwise.
        if (table.TryGetValue(Application.systemLanguage, out words) && words.TryGetValue(text, out translated))
        {
            return translated;
        }
        return text;
    }
}
