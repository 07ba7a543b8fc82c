/*
 * Keeps one screen-wide blocker object under the NGUI camera and shows it while any interaction
 * group has disabled input. Each group has its own flag; disabling a group activates the blocker,
 * and enabling a group hides it only when no other flag remains set. ApplyStackHeight turns a
 * stack height into a panel depth, render queue and z so blockers and popups can be layered above
 * the base level.
 */
using System;
using System.Collections.Generic;
using com.next.utils;
using UnityEngine;

namespace com.seldelix.reader.presentation.utils
{
	public class UserInteractionBlocker : MonoSingleton<UserInteractionBlocker>
	{

		public enum InteractionGroup
		{
			Master,
			BaseApp,
			Popup,
			Flow,
			OpenClose,
			Gap
		}

		private const string USER_INTERACTION_BLOCKER = "USER_INTERACTION_BLOCKER";
		private const string OFFLINE_INTERACTION_BLOCKER = "OFFLINE_INTERACTION_BLOCKER";

		public static int DefaultStackHeight = 0;

		public const int BaseQueue = 4100;
		public const int BaseDepth = 4100;
		public const float BaseZ = 100;
        
		private UserInteractionBlockerObject interactionBlockerObject;
		private Dictionary<InteractionGroup, bool> interactiongroupsWithDisabledState = new Dictionary<InteractionGroup, bool>();

		private GameObject Anchor
		{
			get { return UICamera.mainCamera.gameObject; }
		}

		protected override void Init()
		{
			// The other methods rely on this object; it is instantiated from a Resources prefab as
			// a child of the main UI camera and reset to its origin.
			interactionBlockerObject =
              NGUITools.AddChild(Anchor.gameObject, Resources.Load("Prefabs/BlockUserinteractionOnScreen") as GameObject).
              GetComponent<UserInteractionBlockerObject>();
			interactionBlockerObject.transform.localPosition = Vector3.zero;
			interactionBlockerObject.gameObject.name = USER_INTERACTION_BLOCKER;
            initInteractionGroupsDictionary();
		}

          private void initInteractionGroupsDictionary()
          {
               // Every InteractionGroup value is seeded as not disabled, so the indexer in the
               // enable and disable methods finds each key.
               var arrayOfGroups = Enum.GetValues(typeof(InteractionGroup));
               foreach (InteractionGroup interactionGroup in arrayOfGroups)
               {
                    interactiongroupsWithDisabledState.Add(interactionGroup, false);
               }
          }


		/// <summary>
		/// Calculates the add z.
		/// </summary>
		/// <returns>The add z.</returns>
		/// <param name="stackheight">Stackheight.</param>
		public static int CalculateAddZ(int stackheight)
		{
			return stackheight * 1;
		}
	
		/// <summary>
		/// Calculates the add depth.
		/// </summary>
		/// <returns>The add depth.</returns>
		/// <param name="stackheight">Stackheight.</param>
		public static int CalculateAddDepth(int stackheight)
		{
			return stackheight * 100;
		}
	
		/// <summary>
		/// Apply the stack height to a UIPanel object. 
		/// </summary>
		/// <param name="panel">Panel.</param>
		/// <param name="stackheight">Stackheight.</param>
		/// <param name="offset">Offset.</param>
		public static void ApplyStackHeight(UIPanel panel, int stackheight, int offset)
		{
			// e.g. stack 2 with offset -1: depth and queue 4100 + 200 - 10 = 4290, z = 100 - (2 -
			// 0.1) = 98.1; higher stacks get higher depth and smaller z.
			int addDepth = CalculateAddDepth(stackheight) + (offset * 10);
			float addZ = CalculateAddZ(stackheight) + (offset * 0.1f);

			panel.depth = UserInteractionBlocker.BaseDepth + addDepth;
			panel.startingRenderQueue = UserInteractionBlocker.BaseQueue + addDepth;
            
			Vector3 pos = panel.transform.localPosition;
			pos.z = BaseZ - addZ;
			panel.transform.localPosition = pos;
		}
        
		public void SetStackHeight(int stackheight)
		{
			interactionBlockerObject.SetStackHeight(stackheight);
		}
        
		public void DisableUserInteractionAndDarken()
		{
            DisableUserInteractionForInteractionGroupAndDarken(InteractionGroup.BaseApp);
		}

        public void DisableUserInteractionForInteractionGroupAndDarken(InteractionGroup group)
        {
            DisableUserInteractionForInteractionGroup(group);
            // Darken runs even when the group was already disabled, so it also darkens an existing
            // plain block.
            interactionBlockerObject.Darken();
        }

		public void DisableUserInteraction()
		{
			DisableUserInteractionForInteractionGroup(InteractionGroup.BaseApp);
		}

        public void DisableUserInteractionForInteractionGroup(InteractionGroup group)
        {
            // A group already disabled is left alone, so calls don't nest: one enable for the
            // group undoes any number of disables. Activating the blocker runs its OnEnable, which
            // turns on the collider.
            if (interactiongroupsWithDisabledState[group]) return;
            TBLog.LogInfo("STATE DisableUserInteraction " + group);
            interactiongroupsWithDisabledState[group] = true;
            interactionBlockerObject.gameObject.SetActive(true);
            SetStackHeight(DefaultStackHeight);
        }

		public void DisableUserInteractionMaster()
		{
			DisableUserInteractionForInteractionGroup(InteractionGroup.Master);
		}

		public void EnableUserInteractionMaster()
		{
			EnableUserInteractionForInteractionGroup(InteractionGroup.Master);
		}

		public void EnableUserInteraction()
		{
			EnableUserInteractionForInteractionGroup(InteractionGroup.BaseApp);
		}

		public void EnableUserInteractionForInteractionGroup(InteractionGroup group)
		{
			if (!interactiongroupsWithDisabledState[group]) return;
			TBLog.LogInfo("STATE EnableUserInteractionFor " + group);
			interactiongroupsWithDisabledState[group] = false;

			// Clears this group's flag first, then keeps the blocker while any other group still
			// disables input; deactivating it also removes any darkening through the object's
			// OnDisable.
			if (blockedByAnyInteractionGroup())
			{
				TBLog.LogInfo("STATE Blocked EnableUserInteraction by other InteractionGroup ");
				return; // one group wants to Block User Interaction
			}

			if (interactionBlockerObject != null)
			{
				interactionBlockerObject.gameObject.SetActive(false);
			}
		}

		private bool blockedByAnyInteractionGroup()
		{
			foreach (bool groupBlocking in interactiongroupsWithDisabledState.Values)
			{
				if (groupBlocking) return true;
			}
			return false;
		}

		public bool IsUserInteractionEnabled()
		{
			if (interactionBlockerObject == null)
			{
				return true;
			}

			// Reports from the blocker's activity, not the flags; without a blocker object input
			// counts as enabled.
			return !(interactionBlockerObject.gameObject.activeInHierarchy);
		}
	}
}
