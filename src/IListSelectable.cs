/*
 * Contract for objects that supply a display string for an integer mode.
 */
using UnityEngine;

public interface IListSelectable
{
    string GetListSelectableString(int mode);
}
