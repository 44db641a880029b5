/*
 * Cycles a set of screens through fade-in, hold and fade-out. All screens show the same sprite.
 * Update moves each group's alpha according to the current stage. A self-restarting coroutine
 * advances the stage after each fade or hold period and picks a new random sprite whenever a
 * fade-in begins (a lone sprite stays).
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class TVImageChanger : MonoBehaviour
{
	public enum TVStage
	{
		FADE_IN,
		HOLD,
		FADE_OUT
	}

	[System.Serializable]
	public class TVHolder
	{
		public Image image;
		public CanvasGroup group;
	}

	/// <summary>
	/// Index of the sprite currently shown; each new pick always differs from it.
	/// </summary>
	internal int spriteNumber;
	internal Sprite targetSprite;

	public TVStage stage;

	public TVHolder[] televisors = new TVHolder[0];

	public Sprite[] sprites = new Sprite[0];

	[Space]
	public float fadeSeconds = 0.5f;
	public float holdSeconds = 1;

	void Start()
	{
		spriteNumber = 0;
		targetSprite = sprites.Length > 0 ? sprites[spriteNumber] : null;

		UpdateTV();
		StartCoroutine(ChangeStage());
	}

	void Update()
	{
		UpdateTV();
	}

	/// <summary>
	/// Alpha changes by deltaTime / fadeSeconds per frame. With 0.5 seconds at 0.02 per frame, the
	/// step is 0.04, so a full fade takes 25 frames.
	/// </summary>
	void UpdateTV()
	{
		float step = Time.deltaTime / fadeSeconds;

		switch (stage)
		{
			case TVStage.FADE_IN:
				foreach (TVHolder tv in televisors)
				{
					// The sprite is swapped only during fade-in, so fade-out still shows the old
					// picture.
					tv.image.sprite = targetSprite;
					tv.group.alpha = Mathf.Clamp01(tv.group.alpha + step);
				}
				break;

			case TVStage.FADE_OUT:
				foreach (TVHolder tv in televisors)
				{
					tv.group.alpha = Mathf.Clamp01(tv.group.alpha - step);
				}
				break;
			case TVStage.HOLD:
				break;
		}
	}

	IEnumerator ChangeStage()
	{
		// Advances the stage once right away, so the inspector's starting stage lasts no time at
		// all.
		switch (stage)
		{
			case TVStage.FADE_IN:
				stage = TVStage.HOLD;
				break;
			case TVStage.FADE_OUT:
				stage = TVStage.FADE_IN;
				break;
			case TVStage.HOLD:
				stage = TVStage.FADE_OUT;
				break;
		}

		if (stage == TVStage.FADE_IN && sprites.Length > 1)
		{
			int currentIndex = spriteNumber;
			// Draws again until the index differs from the current one.
			while (currentIndex == spriteNumber)
			{
				currentIndex = Random.Range(0, sprites.Length);
			}
			spriteNumber = currentIndex;
			targetSprite = sprites[spriteNumber];
		}

		yield return new WaitForSeconds(stage == TVStage.HOLD ? holdSeconds : fadeSeconds);

		StartCoroutine(ChangeStage());
	}
}
