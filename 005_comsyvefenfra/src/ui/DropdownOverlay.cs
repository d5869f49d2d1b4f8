/*
 * Provides a base overlay with a display time and empty overridable hooks. Its static factory
 * attaches or reuses a currency dropdown on a given object.
 */
using UnityEngine;
using com.syvefen.fra.utils;

namespace com.syvefen.fra.ui
{
public class DropdownOverlay : MonoBehaviour 
{
    public int StayTimeMs = 3500;

    protected virtual void Start()
    {
    }

    protected virtual void Update()
    {
    }

    /// <summary>
    /// Reuses an existing CurrencyDropdownOverlay before adding one, so repeated calls leave only
    /// one on the object. A null object returns null.
    /// </summary>
    public static CurrencyDropdownOverlay CreateDropdown(GameObject o, int startValue = -1, int targetValue = -1, bool showdelta = false)
    {
        if (o == null)
        {
            return null;
        }

        var dropdown = o.GetComponent<CurrencyDropdownOverlay>();
        if (dropdown == null)
        {
            dropdown = o.AddComponent<CurrencyDropdownOverlay>();
        }

        // Values are copied only when startValue is 0 or more, so the default of -1 leaves the
        // dropdown's existing values untouched.
        if(startValue > -1)
        {
            dropdown.StartValue = startValue;
            dropdown.EndValue = targetValue;
        }
        return dropdown;
    }       

}
}
