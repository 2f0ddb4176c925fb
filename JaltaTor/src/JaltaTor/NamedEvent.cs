/*
 * Six event names numbered 0 to 5, with BATTLEWIN first and STARTBATTLE last.
 */
namespace JaltaTor
{
    public enum NamedEvent
    {
        BATTLEWIN,
        BATTLELOSE,
        RESYNC,
        OPENCAGE,
        OPENMENU,
        STARTBATTLE
    }
}
