/*
 * Declares an InputField subtype that adds no members of its own.
 */
using UnityEngine.UI;

public class AdvancedInputField : InputField
{
}
