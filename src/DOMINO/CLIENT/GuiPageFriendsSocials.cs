/*
 * A friends page variant that takes its list, prefab and viewport from the Inspector and reports
 * the social friends title. Selection, Init and Esc handling come unchanged from the base page.
 */
using UnityEngine;
using UnityEngine.UI;

namespace DOMINO.CLIENT
{
	public class GuiPageFriendsSocials : GuiPage
	{
		public static GuiPageFriendsSocials Instance = null;

		[Tooltip("Cписок друзей.")]
		public Transform mFriendsList;
		[Tooltip("Префаб друга.")]
		public GameObject mFriendPrefab;
		[Tooltip(".")]
		public RectTransform mFriendsViewport;

		public void OnAddFriend(FriendPrefabSocials _friend)
		{
		}

		public void OnShowInviteBox()
		{
		}

		public override EnumGuiId GetTitleText() { return EnumGuiId.PAGE_FRIENDS_VK; }
	}
}
