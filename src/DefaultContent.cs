using UnityEngine;

/// <summary>
/// Can be used as a prefab for the content of a popup
/// </summary>
public class DefaultContent : UIContent
{
	public UIScrollView ScrollView;
	public UILabel Label;

	public float MaxHeightBeforeScrolling = 240;

	/// <summary>
	/// Needed, if we also need to adjust the scrollview, when using ngui's scrollview for popup content
	/// </summary>
	public void AdjustOrRemoveScrollView()
	{
		// The scroll view is kept only when the printed text is taller than
		// MaxHeightBeforeScrolling; otherwise the label is moved out and the scroll view is
		// destroyed.
		if (shouldUseScrollView())
		{
			adjustLabelCollider();
		}
		else
		{
			// The label has to be reparented before the scroll view is destroyed, or it would be
			// destroyed along with it.
			takeLabelOutOfScrollView();
			Destroy(ScrollView.gameObject);

			updateAnchors();

			Label.pivot = UIWidget.Pivot.Bottom;
		}
	}

	private bool shouldUseScrollView()
	{
		// Loads this label's settings into NGUIText before measuring.
		Label.UpdateNGUIText();
		Vector2 labelSize = NGUIText.CalculatePrintedSize(Label.processedText);
		return (MaxHeightBeforeScrolling < labelSize.y);
	}

	private void adjustLabelCollider()
	{
		var labelCollider = Label.GetComponent<BoxCollider>();
		NGUITools.UpdateWidgetCollider(labelCollider, true);
	}

	private void takeLabelOutOfScrollView()
	{
		Label.gameObject.transform.parent = Container.gameObject.transform;
	}

	private void updateAnchors()
	{
		// The container now grows with the label, with 20 units of space above it and the label
		// inset 20 on each side.
		Container.topAnchor.target = Label.gameObject.transform;
		Container.topAnchor.Set(1f, 20);

		Label.leftAnchor.target = Container.gameObject.transform;
		Label.leftAnchor.Set(0f, 20);

		Label.rightAnchor.target = Container.gameObject.transform;
		Label.rightAnchor.Set(1f, -20);

		Label.bottomAnchor.target = Container.gameObject.transform;
		Label.bottomAnchor.Set(0f, 10);
	}
}
