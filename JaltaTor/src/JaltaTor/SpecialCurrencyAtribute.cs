/*
 * Empty PropertyAttribute with no members; any effect comes from code that checks for it.
 */
using UnityEngine;

namespace JaltaTor
{
    public class SpecialCurrencyAtribute : PropertyAttribute
    {

    }
}
