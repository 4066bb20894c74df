/*
 * Holds only a reference to a label and has no behaviour.
 */
using UnityEngine;

public class GUIButton : MonoBehaviour {
	public UILabel label;
}
