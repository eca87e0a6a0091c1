using UnityEngine;
using UnityEngine.UI;

static class CanvasExtensions {
	/// <summary>
	/// Fits the image in its parent at the texture's aspect ratio; padding 0.1 keeps 90% of each
	/// side.
	/// </summary>
	public static Vector2 SizeToParent(this RawImage image, float padding = 0f) {
		var parent = image.transform.parent.GetComponentInParent<RectTransform>();
		var imageTransform = image.GetComponent<RectTransform>();
		if (!parent) { return imageTransform.sizeDelta; } //if we don't have a parent, just return our current width;
		padding = 1 - padding;
		float w = 0, h = 0;
		float ratio = (float)image.texture.width / (float)image.texture.height;
		var bounds = new Rect(0, 0, parent.rect.width, parent.rect.height);
		if (Mathf.RoundToInt(imageTransform.eulerAngles.z) % 180 == 90) {
			//Invert the bounds if the image is rotated
			bounds.size = new Vector2(bounds.height, bounds.width);
		}
		//Size by height first
		h = bounds.height * padding;
		// With a 400x300 parent and a 200x100 texture, h=300 gives w=600, which is too wide, so
		// w=400 and h=200.
		w = h * ratio;
		if (w > bounds.width * padding) { //If it doesn't fit, fallback to width;
			w = bounds.width * padding;
			h = w / ratio;
		}
		imageTransform.sizeDelta = new Vector2(w, h);
		return imageTransform.sizeDelta;
	}
}
