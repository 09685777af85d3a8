/*
 * Static helpers that decorate UI elements by the sprite they show. The guide effects swap an
 * element's material and fire its "Scale" animator trigger. The screen-wide passes collect child
 * Images whose sprite is the shared Utils.AssetBundles sprite, then restyle or animate them.
 */
using UnityEngine;
using System.Linq;
using System;
using UnityEngine.Networking;
using UnityEngine.UI;
using GoShared;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using DigitalRuby.Tween;

namespace Bravavia
{
	public partial class Utils
	{
		public static class UI
		{
			public static void AddGuideFX(Selectable selectable)
			{
				if(selectable == null)
				{
					return;
				}

				// Matching is by the cached sprite object from Utils.AssetBundles, or by a sprite
				// name containing "Power". Any other selectable is left unchanged.
				if(selectable.image.sprite == Utils.AssetBundles.Button01 || selectable.image.sprite.name.Contains("Power"))
				{
					selectable.image.material = Resources.Load<Material>("ButtonEffect1");
					selectable.animator.SetTrigger("Scale");


				} else
					if(selectable.image.sprite == Utils.AssetBundles.Panel01)
				{
					selectable.image.material = Resources.Load<Material>("PanelEffect1");
					selectable.animator.SetTrigger("Scale");


				}
			}

			public static void RemoveGuideFX(Selectable selectable)
			{
				// A fresh material is assigned rather than the earlier one being restored.
				selectable.image.material = new Material(Shader.Find("Sprites/DefaultColorFlash"));
			}

			public static void AddUIFXToScreen(Screen screen)
			{
				
				var panels = screen.GetComponentsInChildren<Image>().Where(x => x.sprite == AssetBundles.Panel01);

				foreach (Image panel in panels)
				{
					panel.material = Resources.Load<Material>("Test");
				}  
			}

			public static void PlayEntryAnimation(Screen screen)
			{
				var buttons = screen.GetComponentsInChildren<Image>().Where(x => x.sprite == AssetBundles.Button01);

				foreach (Image button in buttons)
				{
					// Worked start point: position minus (sizeDelta + anchorMin) mapped through
					// ToVector3xz. The tween then moves linearly back to the current position over
					// 0.75 seconds.
					Vector3 from = button.rectTransform.position - (button.rectTransform.sizeDelta.ToVector3xz() + button.rectTransform.anchorMin.ToVector3xz());
					Vector3 to = button.rectTransform.position;

					button.gameObject.Tween(button, from, to, 0.75f, TweenScaleFunctions.Linear, t =>
						{
							button.rectTransform.position = t.CurrentValue;

						}, null);

				}
			}
		}
	}
}
