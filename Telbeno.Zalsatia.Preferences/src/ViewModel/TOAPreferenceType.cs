/*
 * Names two preference scopes, global or document-specific, with explicit integer values.
 */
namespace Telbeno.Zalsatia.Preferences.ViewModel
{
    public enum TOAPreferenceType
    {
        Global=0,
        DocumentSpecific=1
    }
}
