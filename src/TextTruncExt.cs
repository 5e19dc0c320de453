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
			// Below 4 characters nothing of the text is kept before the dots.
			updatedText = text.Substring(0, System.Math.Max(0, cachedTextGenerator.characterCount - 4));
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
			// Applied once: a later text that fits is not overwritten with this one.
			this.updatedText = string.Empty;
		}
	}
}
