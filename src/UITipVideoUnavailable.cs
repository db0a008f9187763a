/*
 * A float dialog adding nothing to UIFloatDialog's own behavior.
 */
using UnityEngine;

public class UITipVideoUnavailable : UIFloatDialog {
}
