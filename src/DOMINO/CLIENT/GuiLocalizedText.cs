/*
 * Replaces the Text's content with the localized string for mId, then removes this component.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
	[RequireComponent(typeof(Text))]
	public class GuiLocalizedText : MonoBehaviour
	{
		public EnumGuiId mId;

		private void Start()
		{
			GetComponent<Text>().text = LocalizeManager.GetGuiText(mId);
			DestroyImmediate(this);
		}
	}
}
