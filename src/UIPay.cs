/*
 * Declares UIPay, a UIFloatDialog subclass with no members of its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIPay : UIFloatDialog
{
}
