/*
 * Animates one slot-machine reel by scrolling a half-height texture window. SpinTheWheel tweens
 * the window's vertical UV offset from 0 towards a target. It shows the blurred strip while the
 * tween value is below 0.8 and the sharp strip after that. When it finishes it lights the frame
 * glow only for a zero target, then calls the callback.
 */
using UnityEngine;

public class Component_NGUI_LiveEvent_RewardDisc_Slot : Component_NGUI_LiveEvent_RewardDisc
{
	public GameObject FrameGlow;
	public UITexture BlurredNumbers;
	public UITexture UnblurredImage;

	private void Start()
	{
		FrameGlow.gameObject.SetActive(false);
		SetWheel(0.5f);
		UnblurredImage.gameObject.SetActive(true);
		BlurredNumbers.gameObject.SetActive(false);
	}

	private void SetWheel(float value)
	{
		UnblurredImage.uvRect = new Rect(0f, value, 1f, 0.5f);
		BlurredNumbers.uvRect = new Rect(0f, value, 1f, 0.5f);
	}

	public void SpinTheWheel(int targetNumber, System.Action onSpinComplete = null, int slotIndex = 0)
	{
		FrameGlow.gameObject.SetActive(false);

		// The window is 0.5 high, so a nonzero target stops one window height past the zero stop.
		var target_y = targetNumber != 0 ? 5.5f : 5.0f;

		// Duration is 1.2s plus 0.2s per slotIndex plus up to 0.1s random, so slot 2 spins
		// 1.6–1.7s and reels stop in index order.
		LeanTween.value(gameObject, 0f, 1.0f, 1.2f + slotIndex * 0.2f + UnityEngine.Random.Range(0.0f, 0.1f)).setOnUpdate(
			(float value) =>
			{
				SetWheel(value * target_y);
				if (value < 0.8f) {
					UnblurredImage.gameObject.SetActive(false);
					BlurredNumbers.gameObject.SetActive(true);
				} else {
					UnblurredImage.gameObject.SetActive(true);
					BlurredNumbers.gameObject.SetActive(false);
				}
			}).setEase(
					LeanTweenType.easeOutBack
				).setOnComplete(
					() =>
					{
						FrameGlow.gameObject.SetActive(targetNumber == 0);

						if (onSpinComplete != null) {
							onSpinComplete();
						}
					}
				);
	}
}
