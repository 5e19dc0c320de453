using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;

/// <summary>
/// Text truncate extension
/// </summary>
public class TextTruncExt : UnityEngine.UI.Text {
    private string updatedText = string.Empty;

    /// <summary>
    /// Text mesh update
    /// </summary>
    /// <param name="toFill">vertices</param>
    protected override void OnPopulateMesh (VertexHelper toFill) {
        Vector2 textRectSize = rectTransform.rect.size;
        TextGenerationSettings settings = GetGenerationSettings (textRectSize);

        cachedTextGenerator.Populate (text, settings);
		if (textRectSize.x/preferredWidth < 1f)
		{
			// If characterCount is below 4, the length passed to Substring is negative and the
			// call throws.
			updatedText = text.Substring(0, cachedTextGenerator.characterCount - 4);
			updatedText += "...";
		}

		base.OnPopulateMesh (toFill);
    }

    /// <summary>
    /// Update meth
    /// </summary>
	private void Update()
	{
		// The truncated text is applied in Update rather than during mesh population. Setting text
		// here triggers a new layout on the next pass.
		if ( this.updatedText != string.Empty && this.updatedText != this.text )
		{
			this.text = this.updatedText;
		}
	}
}
