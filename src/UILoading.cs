/*
 * Declares UILoading, a UIDialog subclass with no members of its own.
 */
using UnityEngine;

public class UILoading : UIDialog
{
}
