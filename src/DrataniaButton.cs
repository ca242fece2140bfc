using UnityEngine.UI;

/// <summary>
/// The game's own button. It is a Button in every way its users need: listeners are added to
/// onClick, and interactable turns it on and off. Being a Button, it is also found by
/// GetComponent&lt;Button&gt;() on its object, which some screens use instead of this type.
/// </summary>
public class DrataniaButton : Button
{
}
