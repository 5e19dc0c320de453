/*
 * Shows an input field's current length against its character limit, such as "12/40", on Awake and
 * whenever UpdateDisplay is called.
 */
using UnityEngine;
using UnityEngine.UI;

public class InputFieldLimitDisplay : MonoBehaviour {
    [SerializeField] private InputField field;
    [SerializeField] private Text limitDisplay;

    void Awake() {
        UpdateDisplay();
    }

    public void UpdateDisplay()
    {
        limitDisplay.text = field.text.Length + "/" + field.characterLimit;
    }
}
