/*
 * Keeps cursor visibility and lock mode in step with one locked flag; locking hides the cursor and
 * pins it.
 */
using UnityEngine;

public static class MouseLock {

	private static bool mouseLocked = false;
	public static bool MouseLocked {
		get { return mouseLocked; }
		set {
			mouseLocked = value;
			Cursor.visible = !value;
			if(Cursor.visible) {
				Cursor.lockState = CursorLockMode.None;
			}
			else { 
				Cursor.lockState = CursorLockMode.Locked;
			}
		}
	}
}
