/*
 * Declares two converters that inherit StringConverter unchanged and add no members.
 */
using System.ComponentModel;

namespace AbFlexTransEditor
{
    class ProgramSelectionConverter : StringConverter
    {
    }

    class LanguageSelectionConverter : StringConverter
    {
    }
}
