// Stand-in for the GlossaryLibrary "api" interface (outside code, maker's string-table library).
// Written from its callers in 003, 006 and 007: only the members they call.
namespace GlossaryLibrary
{
    /// <summary>
    /// Looks texts up by number from a named glossary in one language.
    /// </summary>
    public interface api
    {
        /// <summary>
        /// Loads glossary <paramref name="pid"/> (file "&lt;pid&gt;.loc" beside the program) in
        /// language <paramref name="lang"/> ("ENU", "DEU", ...). An empty language takes the OS language.
        /// </summary>
        OlyDataKeep.GlossaryResult OlyCreateGlossInstance(string pid, string lang);

        /// <summary>
        /// The text of <paramref name="id"/> in the loaded language; "" when the ID or the glossary is missing.
        /// </summary>
        string GetDataString(int id);

        /// <summary>
        /// Turns an OS three-letter Windows language name ("ENU", "ESN", "DES", ...) into the
        /// glossary's language ID ("ENU", "ESP", "DEU", ...).
        /// </summary>
        string ChangeOSIDtoLangID(string osId);

        /// <summary>
        /// The language ID the glossary instance was created with.
        /// </summary>
        string GetInitLanguage();
    }
}
