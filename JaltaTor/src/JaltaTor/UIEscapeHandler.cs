/*
 * Maps the Escape key to a click on a visible back button. On each press it goes through every
 * ButtonEscapeHandler in the scene and uses a UI raycast to check whether that button's graphic is
 * the topmost thing at its own screen position. If it is, and the button and every enclosing
 * CanvasGroup are interactable, it invokes the button's onClick. At most one button is acted on
 * per press, because the first button found on top ends the search whether or not it could be
 * clicked.
 */
using System.Collections.Generic;
using MitaRenGames;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace JaltaTor
{
    public class UIEscapeHandler : MonoBehaviour
    {
        /// <summary>
        /// Cached once in Awake and passed to every PointerEventData built for the raycasts.
        /// </summary>
        private EventSystem _eventSystem;

        private void Awake()
        {
            _eventSystem = FindObjectOfType<EventSystem>();
        }

        private void Update()
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                // The handlers are looked up fresh on each press, so buttons created or enabled
                // since the last press are included.
                ButtonEscapeHandler[] escapeHandlers = FindObjectsOfType<ButtonEscapeHandler>();
                for (int i = 0; i < escapeHandlers.Length; i++)
                {
                    Button currentButton = escapeHandlers[i].GetComponent<Button>();
                    Check.IsTrue(currentButton != null);
                    Graphic currentGraphics = currentButton.targetGraphic;
                    Check.IsTrue(currentGraphics != null);

                    PointerEventData pointerData = new PointerEventData(_eventSystem);
                    Vector3 transformPosition = currentGraphics.transform.position;
                    // The probe point is the target graphic's transform position projected through
                    // Camera.main, so the raycast asks what sits on top at exactly that pixel.
                    pointerData.position = Camera.main.WorldToScreenPoint(transformPosition);

                    GraphicRaycaster raycaster = escapeHandlers[i].GetComponentInParent<GraphicRaycaster>();
                    Check.IsTrue(raycaster != null);
                    List<RaycastResult> listResults = new List<RaycastResult>();
                    raycaster.Raycast(pointerData, listResults);
                    if (listResults.Count > 0)
                    {
                        // Only the first raycast result counts. Any other graphic in front means
                        // the button is covered, and the loop moves on to the next handler.
                        if (listResults[0].gameObject == currentGraphics.gameObject)
                        {
                            bool isActiveAndEnable = currentButton.interactable && currentButton.enabled;

                            if (isActiveAndEnable)
                            {
                                // A parent CanvasGroup with interactable off disables the button
                                // too, even when the button itself is interactable and enabled.
                                CanvasGroup[] canvasGroups = currentButton.GetComponentsInParent<CanvasGroup>();
                                foreach (var canvasGroup in canvasGroups)
                                {
                                    if (!canvasGroup.interactable)
                                    {
                                        isActiveAndEnable = false;
                                        break;
                                    }
                                }
                            }

                            // Both outcomes return. Once a topmost button is found, the press is
                            // consumed, clickable or not, and no later handler is tried.
                            if (isActiveAndEnable) // is active !!
                            {
                                currentButton.onClick.Invoke();
                                JALNERIA.Log(currentGraphics.gameObject.name + " (parent: " + currentGraphics.gameObject.transform.parent.name + ") invoked!");
                                return;
                            }
                            else
                            {
                                JALNERIA.Log(currentGraphics.gameObject.name + " (parent: " + currentGraphics.gameObject.transform.parent.name + ") is inactive!");
                                return;
                            }
                        }
                        else
                        {
                            JALNERIA.Log(currentGraphics.gameObject.name + " (parent: " + currentGraphics.gameObject.transform.parent.name + ") is hidden by " + listResults[0].gameObject.name
                                    + " (parent: " + listResults[0].gameObject.transform.parent.name + ")");
                        }
                    }
                    else
                    {
                        JALNERIA.Log(currentGraphics.gameObject.name + " (parent: " + currentGraphics.gameObject.transform.parent.name + ") cannot be touched!");
                    }
                }
            }
        }
    }
}
