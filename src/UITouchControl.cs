/*
 * Holds one GameObject reference, mTouchControlObject, settable from any code.
 */
using UnityEngine;

public class UITouchControl : MonoBehaviour {

	public GameObject mTouchControlObject { get; set; }

}
