/*
 * A Button subclass whose Awake and click overrides only call the base Button behavior.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIButton : Button {

	private string mAudioName;

    protected override void Awake() {
        base.Awake();
    }
	
	public override void OnPointerClick(PointerEventData eventData) {
		base.OnPointerClick(eventData);
    }
}
