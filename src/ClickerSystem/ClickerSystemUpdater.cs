/*
 * Turns a click on a UI rect into a world point for spell effects and runs
 * ClickerSystemMain.ClickOnPlane. Start shares the static charge object, publishes the effect
 * pointer, fills the elemental bonuses and starts a recharge coroutine. Each pass of the coroutine
 * adds MageRestoreModify to every charge below 1, clamps it at 1, clears exhausted flags at full,
 * and then waits the frame count returned by CorroutineHelper.Skiper. LateUpdate reopens the
 * once-per-frame click gate and clears DamageFrame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using HelpersScript;
using ClickerSystem.UI;

namespace ClickerSystem
{
    public class ClickerSystemUpdater : MonoBehaviour, IPointerClickHandler
    {
        private Vector3 PointerPosition = Vector3.zero;
        public Transform ClickerEffectPointer;
        public Transform GameCamera;
        private RectTransform ThisRect;

        /// <summary>
        /// Holds the same object as ClickerSystemMain.ElementsCharge, assigned in Start, so changes
        /// on either side show in both.
        /// </summary>
        public ClickerSystem.ClickerSystemMain.ElementsChargeClass ElementsCharge;

        /// <summary>
        /// Static, so all instances share a single click per frame.
        /// </summary>
        private static bool ActiveFrame = false;

        private void LateUpdate()
        {
            ActiveFrame = false;

            if (ClickerSystem.ClickerSystemMain.DamageFrame)
            {
                ClickerSystem.ClickerSystemMain.DamageFrame = false;
            }
        }

        private void Start()
        {
            ElementsCharge = ClickerSystem.ClickerSystemMain.ElementsCharge;
            ThisRect = GetComponent<RectTransform>();
            ClickerSystem.ClickerSystemMain.ClickerEffectPointer = ClickerEffectPointer;

            // Bonuses must be summed before the first click, because ClickOnPlane reads them
            // directly.
            ClickerSystem.ClickerSystemMain.ElementsDamageEffects();

            StartCoroutine(ElementsRecharge());
        }

        IEnumerator ElementsRecharge()
        {
            while (true)
            {
                if (ClickerSystem.ClickerSystemMain.ElementsCharge.Thunder < 1f)
                {
                    ClickerSystem.ClickerSystemMain.ElementsCharge.Thunder += AppSettings.SettingsGlobal.Instance.MageRestoreModify;
                }
                if (ClickerSystem.ClickerSystemMain.ElementsCharge.Fire < 1f)
                {
                    ClickerSystem.ClickerSystemMain.ElementsCharge.Fire += AppSettings.SettingsGlobal.Instance.MageRestoreModify;
                }
                if (ClickerSystem.ClickerSystemMain.ElementsCharge.Blizzard < 1f)
                {
                    ClickerSystem.ClickerSystemMain.ElementsCharge.Blizzard += AppSettings.SettingsGlobal.Instance.MageRestoreModify;
                }

                // Clamping to exactly 1 lets the equality checks below clear the exhausted flags.
                if (ClickerSystem.ClickerSystemMain.ElementsCharge.Thunder > 1f)
                {
                    ClickerSystem.ClickerSystemMain.ElementsCharge.Thunder = 1f;
                }
                if (ClickerSystem.ClickerSystemMain.ElementsCharge.Fire > 1f)
                {
                    ClickerSystem.ClickerSystemMain.ElementsCharge.Fire = 1f;
                }
                if (ClickerSystem.ClickerSystemMain.ElementsCharge.Blizzard > 1f)
                {
                    ClickerSystem.ClickerSystemMain.ElementsCharge.Blizzard = 1f;
                }

                if (ClickerSystem.ClickerSystemMain.ElementsCharge.ThunderExhausted)
                {
                    if (ClickerSystem.ClickerSystemMain.ElementsCharge.Thunder == 1f)
                    {
                        ClickerSystem.ClickerSystemMain.ElementsCharge.ThunderExhausted = false;
                    }
                }

                if (ClickerSystem.ClickerSystemMain.ElementsCharge.FireExhausted)
                {
                    if (ClickerSystem.ClickerSystemMain.ElementsCharge.Fire == 1f)
                    {
                        ClickerSystem.ClickerSystemMain.ElementsCharge.FireExhausted = false;
                    }
                }
                if (ClickerSystem.ClickerSystemMain.ElementsCharge.BlizzardExhausted)
                {
                    if (ClickerSystem.ClickerSystemMain.ElementsCharge.Blizzard == 1f)
                    {
                        ClickerSystem.ClickerSystemMain.ElementsCharge.BlizzardExhausted = false;
                    }
                }

                // The loop yields once per frame for the count returned by Skiper, so one recharge
                // step happens per wait.
                for (int i = 0; i < CorroutineHelper.Skiper(3.0f, false); i++)
                {
                    yield return null;
                }
            }
        }

        public void OnPointerClick(PointerEventData ped)
        {
            if (ActiveFrame)
            {
                return;
            }
            else
            {
                ActiveFrame = true;
            }

            // Converts the screen position into this rect's local space; if the conversion fails,
            // the click does nothing.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), ped.position, ped.pressEventCamera, out Vector2 Postion))
            {
                // With a centred pivot, this maps local y from the range -h/2..h/2 onto 0..h,
                // measuring from the bottom edge.
                Postion.y = (ThisRect.rect.height / 2) + Postion.y;

                // The camera position is added before scaling by 1/50: a camera x of 100 and a
                // local x of 150 give 5.
                PointerPosition.x = (GameCamera.position.x + Postion.x) / 50;
                PointerPosition.y = (GameCamera.position.y + Postion.y) / 50;
                PointerPosition.z = 0;

                // The y value is floored at 5, so effects never start lower than that.
                if (PointerPosition.y < 5)
                {
                    PointerPosition.y = 5;
                }

                ClickerEffectPointer.localPosition = PointerPosition;

                ClickerSystem.ClickerSystemMain.ClickOnPlane();
            }

        }
    }
}
