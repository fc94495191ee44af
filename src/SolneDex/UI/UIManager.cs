/*
 * Keeps a registry of popups with one slot per UIPopupNameType value, plus a linked-list stack
 * whose last node is the front popup. Each popup carries its own stack node, and a node whose List
 * is non-null means that popup is on the stack. Pushing shows a popup and can hide the previous
 * front one; popping or hiding the front popup shows the next one down again.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SolneDex.UI
{
	public class UIManager : Singleton<UIManager>
	{
		private UIPopup[] _popupList;
		public UIPopup[] m_popupList
		{
			get
			{
				if (_popupList == null)
				{
					// Fixed at 21 slots, indexed by the UIPopupNameType value.
					_popupList = new UIPopup[21];
				}
				return _popupList;
			}
		}

		private LinkedList<UIPopup> _popupStack;
		public LinkedList<UIPopup> m_popupStack
		{
			get
			{
				if (_popupStack == null)
				{
					_popupStack = new LinkedList<UIPopup>();
				}
				return _popupStack;
			}
		}

		[SerializeField]
		private Camera _UICamera;
		public Camera m_UICamera
		{
			get { return _UICamera; }
		}

		[SerializeField]
		private RectTransform _UIContainerTr;
		public RectTransform m_UIContainerTr
		{
			get
			{
				return _UIContainerTr;
			}
		}

		/// <summary>
		/// Broadcasts OnBackKeyPressed to the front popup and all its children. Returns true
		/// whenever the stack is non-empty, whether or not any receiver handled the message.
		/// </summary>
		public bool BackKeyPressed()
		{
			if (m_popupStack.Count == 0)
			{
				return false;
			}
			var popup = m_popupStack.Last.Value;
			popup.gameObject.BroadcastMessage("OnBackKeyPressed", SendMessageOptions.DontRequireReceiver);
			return true;
		}

		/// <summary>
		/// Scans the registry in name order rather than stack order, and checks only activeSelf.
		/// </summary>
		public UIPopup GetFirstActivePopup()
		{
			for (int i = 0; i < m_popupList.Length; ++i)
			{
				var popup = m_popupList[i];
				if (popup != null && popup.gameObject.activeSelf)
				{
					return popup;
				}
			}
			return null;
		}

		public bool HasPopupActive()
		{
			return GetFirstActivePopup() != null;
		}

		public UIPopup PushPopup(UIPopupNameType name, bool hidePre = false, bool instant = false)
		{
			var popup = GetPopupByName(name);
			PushPopup(popup, hidePre, instant);
			return popup;
		}

		/// <summary>
		/// A popup already on the stack is moved to the front instead of being added twice. A
		/// previous popup hidden here stays on the stack, so popping the new popup shows it again.
		/// </summary>
		public void PushPopup(UIPopup popup, bool hidePrev, bool instant)
		{
			if (popup.m_stackNode.List != null)
			{
				Debug.Log("popup has been added to stack " + popup + " bring it to front");
				BringPopupToFront(popup, hidePrev, instant);
				return;
			}
			var old = m_popupStack.Last;
			m_popupStack.AddLast(popup.m_stackNode);
			popup.Show(instant, false);

			if (hidePrev && old != null)
			{
				UIPopup preFrontPopup = old.Value;
				if (preFrontPopup.m_canHideOnStack)
				{
					preFrontPopup.Hide(instant);
				}
			}
		}

		/// <summary>
		/// Removing the node clears its List, so the following PushPopup call appends the popup
		/// instead of returning here. When the popup is already at the front, hidePrev has no
		/// effect.
		/// </summary>
		public void BringPopupToFront(UIPopup popup, bool hidePrev, bool instant)
		{
			if (m_popupStack.Last == popup.m_stackNode)
			{
				Debug.Log("Popup is the front, ignore");
				return;
			}
			if (popup.m_stackNode.List != null)
			{
				m_popupStack.Remove(popup.m_stackNode);
			}
			PushPopup(popup, hidePrev, instant);
		}

		/// <summary>
		/// The first popup registered under a name keeps the slot; later ones are logged and
		/// ignored.
		/// </summary>
		public void AddPopup(UIPopup popup)
		{
			if (popup.m_popupName == UIPopupNameType.Other)
			{
				Debug.LogError("UIPopupNameType.Other cannot be added to list " + popup);
				return;
			}
			if (m_popupList[(int)popup.m_popupName] != null)
			{
				Debug.LogError("popup has been added to list " + popup);
				return;
			}
			m_popupList[(int)popup.m_popupName] = popup;
		}

		public bool PopFrontPopup(bool instant)
		{
			if (m_popupStack.Count == 0)
			{
				return false;
			}
			var popup = m_popupStack.Last.Value;
			m_popupStack.Remove(popup.m_stackNode);
			popup.Hide(instant);
			if (m_popupStack.Count > 0)
			{
				var end = m_popupStack.Last.Value;
				end.Show(instant, false);
			}
			return true;
		}

		/// <summary>
		/// Clears only the registry slot and leaves the stack as it is.
		/// </summary>
		public void RemovePopup(UIPopup popup)
		{
			m_popupList[(int)popup.m_popupName] = null;
		}

		public UIPopup ShowPopup(UIPopupNameType name, bool instant = false)
		{
			var popup = GetPopupByName(name);
			if (popup != null)
			{
				popup.Show(instant, false);
			}
			return popup;
		}

		public UIPopup HidePopup(UIPopupNameType name, bool instant = false)
		{
			var popup = GetPopupByName(name);
			if (popup != null)
			{
				HidePopup(popup, instant);
			}
			return popup;
		}

		/// <summary>
		/// Hiding the front popup pops it, which also shows the popup beneath it again. Hiding a
		/// popup lower down removes it without showing any other popup.
		/// </summary>
		public UIPopup HidePopup(UIPopup popup, bool instant = false)
		{
			if (popup != null)
			{
				if (popup.m_stackNode == m_popupStack.Last)
				{
					PopFrontPopup(instant);
				}
				else
				{
					if (popup.m_stackNode.List != null)
					{
						m_popupStack.Remove(popup.m_stackNode);
					}
					popup.Hide(instant);
				}
			}

			return popup;
		}

		public UIPopup GetPopupByName(UIPopupNameType name)
		{
			return m_popupList[(int)name];
		}

		/// <summary>
		/// Hides from the bottom of the stack, so the lower popups are removed without being shown
		/// again. Each HidePopup call removes one node, which is what ends the loop.
		/// </summary>
		public void ClearPopupStack(bool instant)
		{
			while (m_popupStack.Count > 0)
			{
				var popup = m_popupStack.First.Value;
				HidePopup(popup, instant);
			}
		}
	}

}
